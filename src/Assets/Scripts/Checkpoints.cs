/*
 * Scores a tap made while the player is inside this checkpoint's trigger, rating the vertical gap
 * to the centre against half the collider's height. A hit raises the ScoreTracker combo, plays a
 * sound, awards speed-scaled points and shows a notification. A MISS tap, or leaving the trigger
 * untapped while Clickable, resets the combo to 1. Trigger callbacks set _IsEntered and the sprite
 * colour, and OnEntered, OnChecked and OnMissed report each outcome.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Checkpoints : MonoBehaviour {
	
	private ScoreTracker _ScoreTracker;
	
	public GameObject Player;
	public bool _IsEntered;	

	public bool _IsEnabled = false;
	public bool _Checked = false;
	
	public bool Clickable = false;
	public float BonusBase;
	
	// Colors
	public Color Incoming;
	public Color Entered;
	public Color Checked;
	public Color Missed;
	
	// Sounds
	public AudioClip EnteredAudio;
	public AudioClip PerfectAudio;
	public AudioClip CheckedAudio;
	public AudioClip BotchedAudio;
	
	// Hit effects
	public GameObject NicePrefab;
	public GameObject BooPrefab;
	
	public delegate void CheckedEventHandler();
	public event CheckedEventHandler OnEntered;
	public event CheckedEventHandler OnChecked;
	public event CheckedEventHandler OnMissed;
	
	// Use this for initialization
	void Start () {
		_ScoreTracker = FindObjectOfType(typeof(ScoreTracker)) as ScoreTracker;
		Player = GameObject.FindGameObjectWithTag("Player");
		
		_IsEnabled = true;
	}
	
	/// <summary>
	/// Shows a text object, plays its Animator's Anim state, and hides both components again after
	/// time seconds via HideText.
	/// </summary>
	void ActivatePopText(GameObject text, float time){
		text.GetComponent<Text>().enabled = true;
		text.GetComponent<Animator>().enabled = true;
		text.GetComponent<Animator>().Play("Anim");
		StartCoroutine(HideText(time, text));
	}
	
	IEnumerator HideText(float time, GameObject text){
		
		yield return new WaitForSeconds(time);
		
		text.GetComponent<Text>().enabled = false;
		text.GetComponent<Animator>().enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(!_IsEnabled) return;
		
		var button = false;
		
		if(Input.touches.Length > 0){
			// Only the first touch in its Began phase counts, so a finger held down does not
			// register again on later frames.
			button = Input.GetTouch(0).phase == TouchPhase.Began;
		}
		
		if(_IsEntered && !_Checked && button && Clickable) {
			var distance = CalculateAccuracy();
			var accuracy = AccuracyHandler.GetAccuracyForDistance(distance, GetMaxDistanceFromCenter());
			
			if(accuracy == AccuracyHandler.AccuracyLevels.MISS) {
				// Runs the exit handler by hand while Clickable is still true, so it takes its
				// botch branch; Clickable is cleared only afterwards.
				OnTriggerExit2D(Player.GetComponent<Collider2D>());
				Clickable = false;
			} else {
				_ScoreTracker.CurrentCombo++;
				
				if(accuracy == AccuracyHandler.AccuracyLevels.PERFECT) {
					if(PerfectAudio) {
						GetComponent<AudioSource>().PlayOneShot(PerfectAudio);
					}
				} else {
					if(CheckedAudio) {
						GetComponent<AudioSource>().PlayOneShot(CheckedAudio);
					}
				}
				

				var vX = Player.GetComponent<Rigidbody2D>().velocity.x;
				var vY = Player.GetComponent<Rigidbody2D>().velocity.y;	
				// Vertical speed weighs 0.8 and horizontal 0.2. For example, vx 0 and vy -10 give
				// mag of about 8.94 and param 9.94^3.9, about 7760, which is then scaled by
				// BonusBase, the already raised combo and the accuracy multiplier.
				var mag = Mathf.Sqrt(vY * vY * 0.8f + vX * vX * 0.2f);
				var param = Mathf.Pow(mag+1, 3.9f);
				var bonus = AccuracyHandler.GetAccuracyMultiplier(accuracy);
				
				_ScoreTracker.AddSpecialPoints(Mathf.RoundToInt(param * BonusBase * _ScoreTracker.CurrentCombo * bonus), string.Empty);
				
				GameObject popText = AccuracyHandler.GetAccuracyNotificationPrefab(accuracy);
				// Deactivating first makes an already visible notification go through activation
				// again instead of staying as it is.
				if(popText.activeSelf) {
					popText.SetActive(false);
				}
				popText.SetActive(true);
				
				// _Checked stops further taps from scoring and makes the later trigger exit skip
				// the miss branch.
				_Checked = true;
				
				if(OnChecked != null) {
					OnChecked();
				}
			}
		}
		
		// Fires on the first frame the player is below the centre plus a quarter of the
		// half-height, 0.5 up for a collider 4 high; nulling the clip stops replays.
		if(Player.transform.position.y < transform.position.y + 0.25f * GetMaxDistanceFromCenter() && EnteredAudio) {
			GetComponent<AudioSource>().PlayOneShot(EnteredAudio);
			EnteredAudio = null;
		}
	}
	
	IEnumerator SetupPrefabForSuccess(AccuracyHandler.AccuracyLevels Accuracy){
		var notification = AccuracyHandler.GetAccuracyNotificationPrefab(Accuracy);
		StartCoroutine(AsyncInstantiate(notification));
		yield return new WaitForEndOfFrame();
	}
	
	IEnumerator AsyncInstantiate(GameObject PrefabToDisplay){
		PrefabToDisplay.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		PrefabToDisplay.SetActive(false);
	}

	float CalculateAccuracy(){
		var playerYPosition = Player.transform.position.y;
		var columnYPosition = transform.position.y;
		return Mathf.Abs(playerYPosition - columnYPosition);
	}
	
	float GetMaxDistanceFromCenter(){
		return GetComponent<BoxCollider2D>().bounds.size.y / 2f;
	}
	
	void OnTriggerEnter2D(Collider2D coll) {
		if(coll.gameObject.tag == "Player") { 
			_IsEntered = true;
			GetComponent<SpriteRenderer>().color = this.Entered;
			
			if(OnEntered != null) {
				OnEntered();
			}
		}
	}
	
	void OnTriggerExit2D(Collider2D coll) {
		// Runs for real exits and for the manual call on a MISS; a checked checkpoint or a
		// non-player collider only takes the Checked colour.
		if(coll.gameObject.tag == "Player" && !_Checked) { 
			// Activate BOTCH!
			if(Clickable) {
				_ScoreTracker.CurrentCombo = 1;
				
				if(BotchedAudio) {
					GetComponent<AudioSource>().PlayOneShot(BotchedAudio);
				}
				
				
				GameObject popText = AccuracyHandler.GetAccuracyNotificationPrefab(AccuracyHandler.AccuracyLevels.MISS);
				if(popText.activeSelf) {
					popText.SetActive(false);
				}
				popText.SetActive(true);
			}
			
			_IsEnabled = false;
			// Reset Checkpoint and activate MISSED FEEDBACK
			GetComponent<SpriteRenderer>().color = this.Missed;
			if(OnMissed != null) {
				OnMissed();
			}
		} else { 
			GetComponent<SpriteRenderer>().color = this.Checked;
		}
	}
}
