/*
 * Handles Escape by closing the topmost open screen: credits, then settings, then the animal
 * selector. During play, it either re-shows the splash or asks to quit; otherwise it restarts the
 * game. Start resets timeScale to 1.
 */
using UnityEngine;

public class EscapeKeyHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Time.timeScale = 1;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
		
			var splash = FindObjectOfType<SplashScreenGUI>();
			// FindObjectOfType skips inactive objects, so each lookup here finds only a screen
			// that is currently active.
			var settings = FindObjectOfType<SettingsUI>();
			var credits = GameObject.Find("Credits");
			var animalSelector = FindObjectOfType<AnimalSelectorGUI>();
			CanvasGroup splashAlpha = null;
			
			if(splash != null) {
				splashAlpha = splash.GetComponent<CanvasGroup>();
			}
			
			// Each branch handles one screen, so one press closes only one layer, in this order.
			if(credits != null && credits.activeSelf) {
				credits.gameObject.SetActive(false);
			} else if(settings != null) {
				settings.CloseSettings();
			} else if(animalSelector != null && animalSelector.GetComponent<Canvas>().enabled &&
				(splashAlpha == null || splashAlpha.alpha == 0f)) {
				animalSelector.OnCloseButtonPressed();
				return;
			} else if(FindObjectOfType<PreGameUI>() != null){
				// game is on
				if(splashAlpha != null && splashAlpha.alpha == 0) {
					splashAlpha.alpha = 1f;
					
					splashAlpha.interactable = true;
					splashAlpha.blocksRaycasts = true;
					
					splashAlpha.GetComponentInChildren<Animator>().enabled = true;
				} else {
					// The first Escape shows this canvas as a confirmation; a second press while
					// it is shown quits.
					var canvas = GetComponent<Canvas>();
					if(canvas.enabled) {
						OnEscapePressed();
					} else {
						canvas.enabled = true;
					}
				}
			} else {
				RestartGame();
			}
		}
	}
	
	void OnEscapePressed(){
		Application.Quit();
	}
	
	public void RestartGame(){
		
		var animalSelectorGUI = FindObjectOfType<AnimalSelectorGUI>();
		animalSelectorGUI.LockLevelIcons(true);
		animalSelectorGUI.LockCloseButton(true);
		
		var tut = FindObjectOfType<TutorialHandler>();
		if(tut != null) {
			tut.StopAllCoroutines();
			Time.timeScale = 1f;
		}
		
		print("Restart pressed");
		// The coroutine belongs to this component, so deactivating this object stops the fade and
		// the restart.
		StartCoroutine(animalSelectorGUI.FadeInThenRestart());
	}
	
	public void OnYesButtonPressed() {
		OnEscapePressed();
	}
	
	public void OnNoButtonPressed() {
		var canvas = GetComponent<Canvas>();
		canvas.enabled = false;
	}
}
