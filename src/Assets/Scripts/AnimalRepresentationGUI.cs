/*
 * Drives one tile in the animal selector: shows the animal's picture, weight and either its coin
 * price or a special-condition icon, and colors the button by owned, affordable or locked state. A
 * press while the parent canvas is enabled picks an owned animal as avatar and switches to the
 * pre-game UI, buys an unowned priced animal, or opens the social flow of SettingsUI for a special
 * animal. After a purchase or social call, UpdateColors is broadcast to the sibling tiles so their
 * colors follow the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class AnimalRepresentationGUI : MonoBehaviour 
{
	SettingsUI _SettingsUI;

	[SerializeField]
	ColorBlock[] _Colors;
	
	// Variables based on animal info
	PlayableAnimalList.Animal _RepresentedAnimal;
	
	// Variables used for GUI
	[SerializeField]
	Image _AnimalImage;
	[SerializeField]
	Button _Button;
	[SerializeField]
	RectTransform _PriceHolder;
	[SerializeField]
	Text _WeightText;

    /// <summary>
    /// Used to initialize the animal representation GUI with assigned animal
    /// </summary>
    public void InitAnimalRepresentation(PlayableAnimalList.Animal Animal, SettingsUI SettingsUiRef)
    {
	    _RepresentedAnimal = Animal;
        _AnimalImage.sprite = Animal.Image;
        _SettingsUI = SettingsUiRef;

        var animalOwner = FindObjectOfType<AnimalOwner>();
        var isAnimalOwned = animalOwner.IsAnimalOwned(Animal.Name);
        
        _Button.onClick.AddListener(OnAnimalButtonPressed);

        UpdateColors();

        _WeightText.text = _RepresentedAnimal.WeightInKg + " kg";
        // An empty SpecialCondition marks a coin-bought animal; otherwise the price text is hidden
        // and child 1 shows an icon loaded from Resources by the condition name plus "Icon", e.g.
        // "Social" loads "SocialIcon".
        if (string.IsNullOrEmpty(_RepresentedAnimal.SpecialCondition))
        {
        	_PriceHolder.gameObject.SetActive(!isAnimalOwned);
        	var priceText = _PriceHolder.GetChild(0).GetComponent<Text>();
        	priceText.text = Animal.Price.ToString();
	    }
	    else
	    {
		    _PriceHolder.GetChild(0).gameObject.SetActive(false);
		    _PriceHolder.GetChild(1).GetComponent<Image>().sprite = Resources.Load<Sprite>(Animal.SpecialCondition + "Icon");
	    }

    }

	/// <summary>
	/// Selects the animal as avatar if owned, opens the social settings if special, or buys the animal with coins if purchaseable
	/// </summary>
	private void OnAnimalButtonPressed()
	{
		var canvas = GetComponentInParent<Canvas>();

		// Presses are ignored while the selector canvas is hidden, as it is after an avatar has
		// been chosen.
		if (canvas.enabled)
		{
			var avatarController = FindObjectOfType<AvatarController>();
			var animalOwner = FindObjectOfType<AnimalOwner>();

			if ((avatarController != null) && (animalOwner != null))
			{
				// If animal is owned - select as avatar
				if (animalOwner.IsAnimalOwned(_RepresentedAnimal.Name))
				{
					avatarController.SetAvatar(_RepresentedAnimal.Image);
					PlayerPrefs.SetString("LastAvatar", _RepresentedAnimal.Name);
					avatarController.SetupAvatar(); //PRE GAME UI SETUP

					canvas.enabled = false;
					canvas.GetComponent<AnimalSelectorGUI>().Cloak(true);

                    FindObjectOfType<PreGameUI>().GetComponent<Canvas>().enabled = true;

					// Disable buttons to prevent further selection
					foreach (var button in GetComponentsInChildren<Button>())
					{
						button.interactable = false;
					}

					FindObjectOfType<BlurOptimized>().enabled = false;
					GameObject.FindWithTag("ScoreUI").GetComponent<Canvas>().enabled = true;

                    // Show slingshot tutorial gizmo if needed
                    var tutHandler = FindObjectOfType<TutorialHandler>();
				    if (tutHandler != null)
				    {
				        tutHandler.StartSlingshotRefGizmo.GetComponentInChildren<Canvas>().enabled = true;
                    }
                }
				// Animal not owned - check if purchaseable animal
				else if (string.IsNullOrEmpty(_RepresentedAnimal.SpecialCondition))
				{
					var coinOwner = FindObjectOfType<CoinOwner>();
					if (coinOwner != null)
					{
						var cost = _RepresentedAnimal.Price;

						// e.g. with Price 30 and 45 coins the animal is unlocked and -30 is passed
						// to ModCoins; with 20 coins nothing happens.
						if (coinOwner.Coins >= cost)
						{
							animalOwner.UnlockAnimal(_RepresentedAnimal.Name);
							coinOwner.ModCoins(-cost);
							_Button.colors = _Colors[0];
							_PriceHolder.gameObject.SetActive(false);
							// Other tiles' affordable or locked colors depend on the coin total,
							// so every sibling recomputes its own.
							transform.parent.BroadcastMessage("UpdateColors");
							transform.root.BroadcastMessage("OnCoinAmountChanged", SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				// Social animal
				else
				{
					// When none was passed in, falls back to the first SettingsUI under the
					// "SettingsUI"-tagged object, inactive ones included.
					if (_SettingsUI == null)
					{
						var settingsUIHolder = GameObject.FindGameObjectWithTag("SettingsUI");
                        var settingsUIArray = settingsUIHolder.GetComponentsInChildren<SettingsUI>(true);

						if (settingsUIArray.Length > 0)
						{
							_SettingsUI = settingsUIArray[0];
						}
					}

					if (_SettingsUI != null)
					{
						_SettingsUI.gameObject.SetActive(true);
						// The object is activated but its canvas is left hidden.
						_SettingsUI.GetComponent<Canvas>().enabled = false;
						_SettingsUI.OnSocialButtonPressed();
						// When the social call reports done, the sibling tiles recolor.
						_SettingsUI.OnSocialWebcallDone += () =>
						{
							transform.parent.BroadcastMessage("UpdateColors");
						};
					}
				}
			}
		}
    }


	/// <summary>
	/// Updates the colors of the buttons based on current coins and unlock state
	/// </summary>
	void UpdateColors()
	{
		// An animal without a name leaves the button and image colors unchanged.
		if (string.IsNullOrEmpty(_RepresentedAnimal.Name))
		{
			Debug.LogError("This is some seriously extinct animal...");
			return;
		}

		var animalOwner = FindObjectOfType<AnimalOwner>();
		var coinOwner = FindObjectOfType<CoinOwner>();
		
		if ((coinOwner != null) && (animalOwner != null))
		{
			var isAnimalOwned = animalOwner.IsAnimalOwned(_RepresentedAnimal.Name);

			if (_PriceHolder != null)
			{
				_PriceHolder.gameObject.SetActive(!isAnimalOwned);
			}
			
			// _Colors holds three blocks: 0 for owned, 1 for buyable now, 2 for too expensive or
			// special-condition animals.
			if (!isAnimalOwned)
			{
				if ((coinOwner.Coins >= _RepresentedAnimal.Price) && string.IsNullOrEmpty(_RepresentedAnimal.SpecialCondition))
				{
					_Button.colors = _Colors[1];
				}
				else
				{
					_Button.colors = _Colors[2];
				}
			}
			else
			{
				_Button.colors = _Colors[0];
			}	
		}
		
		// The picture takes the button's normal color so it is tinted with the state; this runs
		// even when no owner or coin object was found.
		_AnimalImage.color = _Button.colors.normalColor;
	}
}
