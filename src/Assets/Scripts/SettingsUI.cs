/*
 * Runs the settings screen: Start restores the mute and tutorial choices from PlayerPrefs, each
 * toggle writes its choice back there, and every button handler reports the press to two analytics
 * trackers. Closing returns either to the pre-game canvas or to the animal selector, as chosen by
 * FromAnimalselector, and the pre-game path turns off the background blur that Start turned on.
 * The social button opens an external page in the browser and sets a flag. When the app regains
 * focus, three coroutines ask the server whether each social action was done, unlock the matching
 * animal, and raise OnSocialWebcallDone after each readable reply.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static GoogleAnalyticsHandler;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class SettingsUI : MonoBehaviour
{
    /// <summary>
    /// Signature for listeners that run after a social check coroutine has parsed a server reply.
    /// </summary>
    public delegate void OnSocialWebcallDoneEvent();

    public GameObject PreGameCanvas;
    public GameObject CreditsCanvas;
    public HighscoreListGUI HighscoreWindowPrefab;
    public AudioListener Listener;
    public Sprite AudioOn;
    public Sprite AudioOff;
    public GameObject TutorialHolder;
    public Sprite TutorialOn;
    public Sprite TutorialOff;
    public Image SoundButtonImage;
    public Image ToggleButtonImage;
    public bool FromAnimalselector = false;

    /// <summary>
    /// Set when the external social page is opened, and cleared on the next focus gain so the
    /// server checks run once per visit.
    /// </summary>
    private bool _SocialActionActive = false;

    [SerializeField]
    private Canvas _IntroHelper;

    public event OnSocialWebcallDoneEvent OnSocialWebcallDone;

    private void Start()
    {
        // Mute is stored as 0 or 1, so this gives a volume of 1 or 0; a missing key reads as 0,
        // which starts with sound on.
        int SoundIsPlaying = 1 - PlayerPrefs.GetInt("Mute");
        AudioListener.volume = SoundIsPlaying;
        SoundButtonImage.sprite = (SoundIsPlaying > 0) ? AudioOn : AudioOff;
                
        // A missing Experience key reads as 0, so new players see the tutorial.
        var ShowTutorial = PlayerPrefs.GetInt("Experience") == 0;
        TutorialHolder.SetActive(ShowTutorial);
        ToggleButtonImage.sprite = (ShowTutorial) ? TutorialOn : TutorialOff;
        // Blurs the scene behind the settings screen; CloseSettings turns it off again on the
        // pre-game path.
        FindObjectOfType<BlurOptimized>().enabled = true;
    }

    private void OnEnable()
    {
        // The intro helper canvas stays hidden while settings are open and is re-enabled only on
        // the pre-game close path.
        _IntroHelper.enabled = false;
    }

    /// <summary>
    /// Flips between silent and full volume based on the current listener volume rather than the
    /// stored key, then saves the new state for Start to read on the next load.
    /// </summary>
    public void ToggleSounds(GameObject source)
    {
        if (AudioListener.volume > 0)
        {
            AudioListener.volume = 0;
            SoundButtonImage.sprite = AudioOff;
            PlayerPrefs.SetInt("Mute", 1);
        }
        else
        {
            AudioListener.volume = 1;
            SoundButtonImage.sprite = AudioOn;
            PlayerPrefs.SetInt("Mute", 0);
        }

        Welsato.Tracking.SendEvent("Settings", "ButtonPress - Mute - " + PlayerPrefs.GetInt("Mute"));
        GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Settings").SetEventAction("ButtonPress").
            SetEventLabel("Mute").SetEventValue(PlayerPrefs.GetInt("Mute")));
    }

    public void ToggleTutorial(GameObject source)
    {
        if (TutorialHolder.activeSelf)
        {
            TutorialHolder.SetActive(false);
            ToggleButtonImage.sprite = TutorialOff;
            PlayerPrefs.SetInt("Experience", 1);
        }
        else
        {
            TutorialHolder.SetActive(true);
            ToggleButtonImage.sprite = TutorialOn;
            PlayerPrefs.SetInt("Experience", 0);
            // Schedules the handler's Start method by name with no delay, so re-enabling the
            // tutorial runs its setup again.
            TutorialHolder.GetComponent<TutorialHandler>().Invoke("Start", 0f);
        }
        Welsato.Tracking.SendEvent("Settings", "ButtonPress - Experience - " + PlayerPrefs.GetInt("Experience"));
        GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Settings").SetEventAction("ButtonPress").
            SetEventLabel("Experience").SetEventValue(PlayerPrefs.GetInt("Experience")));
    }

    public void CloseSettings()
    {
        print("From Animal selector: " + FromAnimalselector);
        // Chooses which screen to bring back: the pre-game canvas and score overlay, or the animal
        // selector that opened these settings.
        if (!FromAnimalselector)
        {
            PreGameCanvas.SetActive(true);
            PreGameCanvas.GetComponent<Canvas>().enabled = true;
            GameObject Score = GameObject.FindWithTag("ScoreUI");
            if (Score != null)
            {
                Score.GetComponent<Canvas>().enabled = true;
            }
            FindObjectOfType<BlurOptimized>().enabled = false;
            _IntroHelper.enabled = true;
        }
        else
        {
            AnimalSelectorGUI animalSelector = FindObjectOfType<AnimalSelectorGUI>();
            animalSelector.gameObject.SetActive(true);
            animalSelector.GetComponent<Canvas>().enabled = true;
        }


        // The settings object is deactivated only after the other screen is shown, so OnEnable
        // hides the intro helper again on the next open.
        gameObject.SetActive(false);

        Welsato.Tracking.SendEvent("Settings", "ButtonPress - CloseSettings");
        GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Settings").SetEventAction("ButtonPress").
            SetEventLabel("CloseSettings"));
        Welsato.Tracking.SendScreenView("PreGame");
        GoogleAnalytics.LogScreen(new AppViewHitBuilder().SetScreenName("PreGame"));
    }

    public void OnSocialButtonPressed()
    {
        // Lets OnApplicationFocus know that the focus coming back is a return from the social
        // page.
        _SocialActionActive = true;
        // Passes the device identifier so the server can later match social actions to this device
        // in Webcall.
        Application.OpenURL("http://games.example/focweb/Social.php?DeviceUID=" + SystemInfo.deviceUniqueIdentifier);
        Welsato.Tracking.SendEvent("Settings", "ButtonPress - Social");
        GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Settings").SetEventAction("ButtonPress").
            SetEventLabel("Social"));
        
    }

    public void OnCreditsButtonPressed()
    {
        // Instantiate the Credits prefab object if not already opened
        if (CreditsCanvas != null)
        {
            // Check if Credits Prefab is already spawned. Return match by name.
            GameObject PrefCanvas = GameObject.Find("CreditsGUI");
            // The spawned copy is renamed so GameObject.Find can locate it; pressing again
            // destroys it, making the button a toggle.
            if (PrefCanvas == null)
            {
                PrefCanvas = Instantiate (CreditsCanvas);
                PrefCanvas.name = "CreditsGUI";
            }
            else
            {
                Destroy (PrefCanvas);
            }
        }
        Welsato.Tracking.SendEvent("Settings", "ButtonPress - Credits");
        GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Settings").SetEventAction("ButtonPress").
            SetEventLabel("Credits"));
        Welsato.Tracking.SendScreenView("Credits");
        GoogleAnalytics.LogScreen(new AppViewHitBuilder().SetScreenName("Credits"));
    }

    private void OnApplicationFocus(bool focusStatus)
    {
        if(focusStatus && _SocialActionActive)
        {
            _SocialActionActive = false;
            // One check per service; each coroutine runs on its own, so OnSocialWebcallDone may be
            // raised up to three times.
            string[] Services = new string[] {"FacebookLike", "GooglePlusOne", "TwitterFollow"};
            foreach(string ServiceString in Services)
            {
                StartCoroutine(Webcall(ServiceString));
            }
            
        }
    }

    /// <summary>
    /// Posts the service name and device identifier, then expects a reply of the form name:flag,
    /// for example "FacebookLike:1", which splits into result[0] "FacebookLike" and result[1] "1".
    /// </summary>
    private IEnumerator Webcall(string Service)
    {
        WWWForm form = new WWWForm();
        form.AddField("CheckSocialAction", Service);
        form.AddField("DeviceUID", SystemInfo.deviceUniqueIdentifier);
		WWW www = new WWW("http://games.example/focweb/Social.php", form); 
		yield return www;
        string[] result = www.text.Split(':');
        if(result.Length > 1)
        {
            Debug.LogWarning("Result of check for " + result[0] + " was " + result[1]);
            // Only a flag of "1" unlocks anything, but any reply with a colon still raises the
            // done event below.
            if(result[1] == "1")
            {
                PlayableAnimalList UnlockableAnimals = FindObjectOfType<PlayableAnimalList>();
                if(UnlockableAnimals != null)
                {
                    string[] AnimalNames = UnlockableAnimals.GetAnimalNames();
                    foreach(string Name in AnimalNames)
                    {
                        PlayableAnimalList.Animal animal = UnlockableAnimals.GetAnimalByName(Name);
                        // An animal is unlocked when its SpecialCondition equals the service name
                        // sent back by the server; the loop stops after the first unlock.
                        if (animal.SpecialCondition == result[0])
                        {
                            AnimalOwner animalOwner = FindObjectOfType<AnimalOwner>();
                            if (animalOwner != null)
                            {
                                animalOwner.UnlockAnimal(Name);
                                break;
                            }
                        }
                    }
                }
            }
            // Tell any interested parties we are done
            if(OnSocialWebcallDone != null)
            {
                OnSocialWebcallDone();
            }
        }
        else
        {
            Debug.LogWarning("Result: " + www.text);
        }
    }

    public void OnHighscoreButtonPressed()
    {
        // Only one highscore window can exist at a time; while it is open this canvas is hidden
        // but its object stays active.
        if(FindObjectOfType<HighscoreListGUI>() == null)
        {
            // Create window instance
            HighscoreListGUI HighscoreWindow = Instantiate(HighscoreWindowPrefab);
            // Initialize the window
            HighscoreWindow.InitializeWindow();
            // Disable Settings Window
            GetComponent<Canvas>().enabled = false;
            // Disable PreGame score & hide it. Only active in gameplay. (Added to make it look better)
            GameObject Score = GameObject.FindWithTag("ScoreUI");
            if (Score != null)
            {
                Score.GetComponent<Canvas>().enabled = false;
            }
        }
        Welsato.Tracking.SendEvent("Settings", "ButtonPress - Highscore");
        GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Settings").SetEventAction("ButtonPress").
            SetEventLabel("HighScore"));
        Welsato.Tracking.SendScreenView("Highscore");
        GoogleAnalytics.LogScreen(new AppViewHitBuilder().SetScreenName("HighScore"));
    }
}
