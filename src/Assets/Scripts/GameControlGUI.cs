/*
 * Hides this panel and sets ScoreTracker.JumpStarted when the avatar's OnJump fires, writes the
 * formatted score into a child Text on landing, and restarts through the animal selector. Sharing
 * runs a chain of callbacks: FBInitialized after init, FacebookLoginCallback after login, then
 * FBLoggedIn, with init and login skipped when FB reports them done. A missing token shows
 * InternetConnectionText for five seconds instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook.MiniJSON;

public class GameControlGUI : MonoBehaviour {
	
	ScoreTracker _ScoreTrackerRef;
	
	public Collider2D JumpPlatform;
	
	[SerializeField] AnimalSelectorGUI _AnimalSelector;
	
	public Text InternetConnectionText;
	
	// Use this for initialization
	void Start () {
		_ScoreTrackerRef = FindObjectOfType(typeof(ScoreTracker)) as ScoreTracker;
		var player = GameObject.FindGameObjectWithTag("Player");
		player.GetComponent<AvatarController>().OnJump += () => StartGame();
	
		// Replaces any value set in the Inspector.
		_AnimalSelector = FindObjectOfType<AnimalSelectorGUI>();
	}
	
	public void OnPlayerLanded() {
		// Depends on the fourth child, at index 3, carrying a Text component.
		var finalScore = transform.GetChild(3).GetComponent<Text>();
        finalScore.text = _ScoreTrackerRef.GetFormattedScoreString();
	}
	
	public void StartGame() {
		// Ignores jumps made with no avatar chosen or after landing, so the panel stays up.
		if(!AvatarController.HasAvatar || FindObjectOfType<LandingDetector>().PlayerLanded) return;
		
		_ScoreTrackerRef.JumpStarted = true;
		gameObject.SetActive(false);
	}
	
	public void RestartGame() {
		StartCoroutine(FindObjectOfType<AnimalSelectorGUI>().FadeInThenRestart());
	}
	
	public void OnHighscoreButtonPressed(Button HighscoreButton){
		HighscoreButton.interactable = false;
	}
	
	public void OnFacebookPostButtonPressed() {
		if(!FB.IsInitialized) {
			FB.Init(FBInitialized);
		} else {
			FBInitialized();
		}
	}
	
	void FBInitialized() {
		Debug.LogWarning("Init callback");
		if(!FB.IsLoggedIn) {
			FB.Login(string.Empty, FacebookLoginCallback);
		} else {
			FBLoggedIn();
		}
	}
	
	void FacebookLoginCallback(FBResult result) {
		// Treats unparsable text, no access_token, a null token and an empty token alike as a
		// failed login.
		var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
		if(dict == null ||
			!dict.ContainsKey("access_token") || 
			dict["access_token"] == null ||
			dict["access_token"] as string == string.Empty) {
			StartCoroutine(NoInternetConnectionTextDisplay());
			return;
		}
		FBLoggedIn();
	}
	
	void FBLoggedIn() {
		if(FB.IsLoggedIn) {
			ScoreTracker scr = FindObjectOfType<ScoreTracker>();
			// The score and the PlayerPrefs LastAvatar name fill the description and the image
			// file name.
			FB.Feed(
				string.Empty,
				"https://www.facebook.com/examplestudiogames?fref=ts",
				"Fall of Cutie",
				"I just finished a round in Fall of Cutie.",
				string.Concat("I got ", scr.CurrentScore, " score with the ", PlayerPrefs.GetString("LastAvatar"), "."),
				"http://games.example/fallofcutie/facebook_images/face_" + PlayerPrefs.GetString("LastAvatar") + ".png",
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				null,
				null);
		}
	}
	
	IEnumerator NoInternetConnectionTextDisplay(){
		InternetConnectionText.gameObject.SetActive(true);
		yield return new WaitForSeconds(5.0f);
		InternetConnectionText.gameObject.SetActive(false);
	}
}
