/*
 * Drives a scrollable row of animal buttons on a canvas that persists across scene loads, along
 * with a load cloak and locks on the controls. Awake keeps only the first instance and destroys
 * later copies. Start and OnLevelWasLoaded re-find the current scene's objects, build or refresh
 * the buttons, hide the score canvas and turn on the blur. InitAnimalRows creates one button per
 * playable animal, ordered by price, then the placeholder representations, and records each one's
 * horizontal offset. OnScrollRectMoved uses those offsets to place the buttons relative to a
 * helper transform, shrinking and fading them away from the centre. RestartGame fades in with
 * everything locked and loads scene 0, and RevealCloak unlocks the controls after the load.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

public class AnimalSelectorGUI : MonoBehaviour
{
	[SerializeField]
	SettingsUI _SettingsUI;

	[SerializeField]
	GameObject _AnimalRepresentationPrefab;

	/// <summary>
	/// Object whose collider was under the first touch when it began; CheckInput compares it with
	/// the object under the touch when it ends, so only a press and release on the same object
	/// counts.
	/// </summary>
	GameObject _TouchObject;

	Canvas _Canvas;

	AvatarController _Controller;

	/// <summary>
	/// Static, so it outlives the instance and scene loads; the first Awake sets it, and every
	/// later copy sees it set and destroys itself.
	/// </summary>
	static bool _AlreadyHasAnimalSelector = false;

	/// <summary>
	/// Maps each created button or placeholder to its horizontal offset from the scroll helper;
	/// OnScrollRectMoved looks up every child of _AnimalHolder here, so each child needs an entry.
	/// </summary>
	Dictionary<GameObject, float> _InstantiatedButtons = new Dictionary<GameObject, float>();

	[SerializeField]
	RectTransform _ScrollRectHelper;

	[SerializeField]
	RectTransform _AnimalHolder;

	[SerializeField]
	Text _CoinText;

	[SerializeField]
	Image _LoadCloak;

	[SerializeField]
	GameObject[] _FutureRepresentations;

	[SerializeField]
	Button _CloseButton;

	/// <summary>
	/// Last helper position that OnScrollRectMoved accepted; it is restored when the row is dragged
	/// past either end.
	/// </summary>
	Vector3 _LastHelperPos;

	[SerializeField]
	Canvas _IntroHelp;

	/// <summary>
	/// OnLevelWasLoaded calls this again, so each newly loaded scene's controller, intro help and
	/// settings panel are found again.
	/// </summary>
	void Start()
	{
		_Canvas = GetComponent<Canvas>();
		_Controller = FindObjectOfType<AvatarController>();
		InitAnimalRows(true);
		OnCoinAmountChanged();

		GameObject.FindWithTag("ScoreUI").GetComponent<Canvas>().enabled = false;
		UnityStandardAssets.ImageEffects.BlurOptimized o = FindObjectOfType<UnityStandardAssets.ImageEffects.BlurOptimized>();
		if (o != null)
			o.enabled = true;
		
		TutorialHandler t = FindObjectOfType<TutorialHandler>();
		if(t != null)
		{
			// Includes inactive children, so a disabled help canvas is still found; the first
			// match is used.
			Canvas[] c = t.StartSlingshotRefGizmo.GetComponentsInChildren<Canvas>(true);
			if(c.Length > 0)
			{
				_IntroHelp = c[0];
			}
		}

		GameObject settings = GameObject.FindGameObjectWithTag("SettingsUI");
		// The first SettingsUI under the tagged object, including inactive ones, replaces the
		// serialized reference.
		SettingsUI[] s = settings.GetComponentsInChildren<SettingsUI>(true);
		if(s.Length > 0)
			_SettingsUI = s[0];
	}

	/// <summary>
	/// While the avatar has not jumped and the selector canvas is showing, keeps the intro help
	/// canvas hidden behind it; OnCloseButtonPressed turns it back on.
	/// </summary>
	void Update()
	{
		if (_Controller != null)
		{
			if (!_Controller.Jumped)
			{
				if(_IntroHelp != null && _Canvas.enabled)
				{
					_IntroHelp.enabled = false;
				}
			}
		}
	}

	void Awake()
	{
		// A copy that arrives with a newly loaded scene removes itself, so the persistent instance
		// stays the only selector.
		if(_AlreadyHasAnimalSelector)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			_AlreadyHasAnimalSelector = true;
			DontDestroyOnLoad(gameObject);
		}
	}
	
	/// <summary>
	/// Re-enabling the canvas and re-running Start rebinds to the new scene's objects before
	/// RevealCloak unlocks the controls.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		GetComponent<Canvas>().enabled = true;
		Start();
		StartCoroutine(RevealCloak());
	}

	public void ShowSettings()
	{
		print("showsettings");
		_SettingsUI.FromAnimalselector = true;
		_SettingsUI.gameObject.SetActive(true);
		
		_SettingsUI.GetComponent<Canvas>().enabled = true;
		GetComponent<Canvas>().enabled = false;
		print("showsettings2");
		GameObject.FindWithTag("ScoreUI").GetComponent<Canvas>().enabled = false;
		
		UnityStandardAssets.ImageEffects.BlurOptimized o = FindObjectOfType<UnityStandardAssets.ImageEffects.BlurOptimized>();
		if (o != null)
			o.enabled = true;

		//Send Analytics
		Welsato.Tracking.SendEvent("PreGameScreen", "ButtonPress - Settings");
		GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("PreGameScreen").SetEventAction("ButtonPress").SetEventLabel("Settings"));
	}

	//Menu orientated methods
	#region menu
	public void RestartGame()
	{
		print("Restart pressed");
		StartCoroutine(FadeInThenRestart());
	}

	/// <summary>
	/// Alpha rises by 0.04 after each wait of 0.01 s: 24 steps reach 0.96, and the 25th reaches 1.0
	/// and ends the loop. Each wait lasts at least one frame, so the fade takes at least 25 frames.
	/// </summary>
	public IEnumerator FadeIn()
	{
		GetComponent<CanvasGroup>().alpha = 0;
		
		GetComponent<Canvas>().enabled = true;
		Cloak(false);
		InitAnimalRows(true);
		
		GameObject.FindWithTag("ScoreUI").GetComponent<Canvas>().enabled = false;
		
		UnityStandardAssets.ImageEffects.BlurOptimized o = FindObjectOfType<UnityStandardAssets.ImageEffects.BlurOptimized>();
		if (o != null)
			o.enabled = true;
		
		CanvasGroup c = GetComponent<CanvasGroup>();
		while (c.alpha < 0.98f)
		{
			c.alpha += 0.04f;
			yield return new WaitForSeconds(0.01f);
		}
		c.alpha = 1;
	}

	/// <summary>
	/// Locks the level icons, animal buttons and close button and makes the cloak opaque before the
	/// fade, so nothing can be pressed during the fade or the load. They stay locked until
	/// RevealCloak runs in the next scene.
	/// </summary>
	public IEnumerator FadeInThenRestart()
	{
		LockLevelIcons(true);
		LockAnimalIcons(true);
		LockCloseButton(true);
		Cloak(true);
		GetComponent<CanvasGroup>().alpha = 0;

		GetComponent<Canvas>().enabled = true;

		CanvasGroup c = GetComponent<CanvasGroup>();
		while (c.alpha < 0.98f)
		{
			c.alpha += 0.04f;
			yield return new WaitForSeconds(0.01f);
		}
		c.alpha = 1;

		// This object survives the load through DontDestroyOnLoad, and OnLevelWasLoaded continues
		// from there.
		Application.LoadLevel(0);
	}

	/// <summary>
	/// After one second, lowers the cloak alpha from 1 in steps of 0.02 until it is no longer above
	/// 0.5, which takes about 25 steps. This is the same alpha that Cloak(false) sets. It then
	/// refreshes the row and unlocks every control.
	/// </summary>
	IEnumerator RevealCloak()
	{
		yield return new WaitForSeconds(1f);
		float fade = 1;
		Color cloak = _LoadCloak.color;
		while (fade > 0.5f)
		{
			_LoadCloak.color = new Color(cloak.r, cloak.g, cloak.b, fade);
			fade -= 0.02f;
			yield return new WaitForSeconds(0.01f);
		}

		InitAnimalRows(true);
		print("reveal");
		LockAnimalIcons(false);
		LockLevelIcons(false);
		LockCloseButton(false);
	}

	public void Cloak(bool cloaked)
	{
		// Keeps the cloak's colour and sets only its alpha: 1 when cloaked, 0.5 when not.
		_LoadCloak.color = new Color(_LoadCloak.color.r, _LoadCloak.color.g, _LoadCloak.color.b, cloaked ? 1 : 0.5f);
	}

	public void LockLevelIcons(bool locked)
	{
		GetComponentInChildren<LevelSelectorGUI>().LockLevelIcons(locked);
	}

	public void LockCloseButton(bool locked)
	{
		_CloseButton.interactable = !locked;
	}

	public void LockAnimalIcons(bool locked)
	{
		// With no children yet, there is nothing to lock.
		if (_AnimalHolder.childCount > 0)
		{
			foreach(Button b in _AnimalHolder.GetComponentsInChildren<Button>())
			{
				b.interactable = !locked;
			}
		}
	}

	public void DisplaySelector()
	{
		GetComponent<Canvas>().enabled = true;
		InitAnimalRows(true);
		GameObject.FindWithTag("ScoreUI").GetComponent<Canvas>().enabled = false;
		UnityStandardAssets.ImageEffects.BlurOptimized o = FindObjectOfType<UnityStandardAssets.ImageEffects.BlurOptimized>();
		if (o != null)
			o.enabled = true;
			
	}
	#endregion
	/// <summary>
	/// When buttons already exist, re-enables them and refreshes their colours. Otherwise the row
	/// is built, which happens only while _AnimalHolder is empty.
	/// </summary>
	public void InitAnimalRows(bool IgnoreAvatarState)
	{
		if (_AnimalHolder.childCount > 0)
		{
			foreach(Button b in _AnimalHolder.GetComponentsInChildren<Button>())
			{
				b.interactable = true;
				// Invoke calls UpdateColors by name through Unity's messaging, so the method must
				// keep exactly that name on AnimalRepresentationGUI.
				b.GetComponent<AnimalRepresentationGUI>().Invoke("UpdateColors", 0);
			}
		}
		else
		{
			PlayableAnimalList al = FindObjectOfType<PlayableAnimalList>();
			string[] AnimalNames = al.GetAnimalNames();
			
			// The key pairs price with list index, so equal prices never collide as duplicate keys
			// and ties keep list order. For example, prices 100, 0 and 100 at indices 0, 1 and 2
			// sort as (0,1), (100,0), (100,2).
			SortedList<(int Price, int Index), PlayableAnimalList.Animal> AnimalsSortedByPrice = new SortedList<(int Price, int Index), PlayableAnimalList.Animal>();
			for (int i = 0; i < AnimalNames.Length; i++)
			{
				PlayableAnimalList.Animal a = al.GetAnimalByName(AnimalNames[i]);
				AnimalsSortedByPrice.Add((a.Price, i), a);
			}
			
			int k = 0;
			foreach (KeyValuePair<(int Price, int Index), PlayableAnimalList.Animal> a in AnimalsSortedByPrice)
			{
				// Integer arithmetic that multiplies before dividing: with Screen.width 1080 and k
				// 3, the offset is 3240 / 4 = 810.
				CreateButtonForIndex(a.Value, k, k * Screen.width / 4);
				k++;
			}
			
			// Placeholders continue the same index and offset sequence after the last animal.
			foreach (GameObject f in _FutureRepresentations)
			{
				GameObject newF = Instantiate(f);
				newF.name = "Representation_future";
				newF.transform.SetParent(_AnimalHolder, false);
				newF.transform.Translate(Vector3.right * k * Screen.width / 4);
				_InstantiatedButtons[newF] = k * Screen.width / 4;
				k++;
			}
		}
		// Running the layout once at once positions, scales and fades the row that was just built
		// or refreshed.
		OnScrollRectMoved(Vector2.zero);
	}
	
	GameObject CreateButtonForIndex(PlayableAnimalList.Animal Animal, int Index, float Offset)
	{
		GameObject go = Instantiate(_AnimalRepresentationPrefab);
		go.name = "Representation_" + Animal.Name;
		AnimalRepresentationGUI gui = go.GetComponent<AnimalRepresentationGUI>();
		gui.InitAnimalRepresentation(Animal, _SettingsUI);
		go.transform.SetParent(_AnimalHolder, false);
		go.transform.Translate(Vector3.right * Offset);
		// The same offset applied by Translate is stored for the layout pass in OnScrollRectMoved.
		_InstantiatedButtons[go] = Offset;
		return go;
	}


	void CheckInput()
	{
		if(Input.touchCount > 0)
		{
			Touch t = Input.GetTouch(0);
			
			if(t.phase == TouchPhase.Began)
			{
				// A raycast with zero direction hits whatever 2D collider lies under the touch's
				// world point.
				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(t.position), Vector2.zero);
				if(hit.collider != null)
				{
					_TouchObject = hit.collider.gameObject;
				}
			}
			
			if(t.phase == TouchPhase.Ended)
			{
				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(t.position), Vector2.zero);
				if(hit.collider != null)
				{
					if(_TouchObject == hit.collider.gameObject)
					{
						AvatarController ac = FindObjectOfType<AvatarController>();
						if(_TouchObject == ac.gameObject)
						{
							if(!ac.Jumped)
							{
								GetComponent<Canvas>().enabled = true;
								InitAnimalRows(true);
							}
						}
					}
				}

			}
		}
	}

	/// <summary>
	/// Leaves the coin text unchanged when the scene has no CoinOwner.
	/// </summary>
	void OnCoinAmountChanged()
	{
		CoinOwner co = FindObjectOfType<CoinOwner>();
		if(co != null)
		{
			_CoinText.text = co.FormattedCoins;
		}
	}

	/// <summary>
	/// Reads the ScrollRect's horizontal velocity to stop scrolling past the ends. If the first
	/// child is at or right of local x 0 while moving right, or the last child is at or left of 0
	/// while moving left, the helper snaps back. Otherwise each child is placed at the helper's x
	/// plus its stored offset.
	/// </summary>
	public void OnScrollRectMoved(Vector2 Value)
	{

		float delta = _AnimalHolder.GetComponent<ScrollRect>().velocity.x;

		// Requires at least one child in _AnimalHolder; InitAnimalRows creates the children before
		// calling this.
		float left = _AnimalHolder.GetChild(0).localPosition.x;
		float right = _AnimalHolder.GetChild(_AnimalHolder.childCount - 1).localPosition.x;

		if((left >= 0 && delta > 0) || (right <= 0 && delta < 0))
		{
			_ScrollRectHelper.position = _LastHelperPos;
			return;
		}

		_LastHelperPos = _ScrollRectHelper.position;

		for(int i = 0 ; i < _AnimalHolder.childCount ; i++)
		{
			Transform rt = _AnimalHolder.GetChild(i);
			rt.position = new Vector3(_ScrollRectHelper.position.x + _InstantiatedButtons[rt.gameObject], rt.position.y);
			// Scale and alpha fall linearly from 1 at the centre to 0.5 at half the screen width,
			// and Lerp clamps anything farther out. With a width of 1080, a child at local x 270
			// gives 270 / 540 = 0.5, so the size is 0.75.
			float size = Mathf.Lerp(1f, 0.5f, Mathf.Abs((rt.localPosition.x ) / (Screen.width / 2)));
			rt.localScale = Vector3.one * size;
			rt.GetComponent<CanvasGroup>().alpha = size;
		}
	}

	/// <summary>
	/// Hides the selector and disables its buttons, restores the pre-game and score canvases, turns
	/// off the blur, re-enables the intro help, reports the close and screen view, and makes the
	/// cloak opaque.
	/// </summary>
	public void OnCloseButtonPressed()
	{
		GetComponent<Canvas>().enabled = false;
		foreach(Button b in _AnimalHolder.GetComponentsInChildren<Button>())
		{
			b.interactable = false;
		}
		//Enable PreGameUI
		FindObjectOfType<PreGameUI>().GetComponent<Canvas>().enabled = true;
		
		//Enable ScoreUI
		GameObject.FindWithTag("ScoreUI").GetComponent<Canvas>().enabled = true;
		
		//Disable AnimalSelector blur effect
		UnityStandardAssets.ImageEffects.BlurOptimized o = FindObjectOfType<UnityStandardAssets.ImageEffects.BlurOptimized>();
		if (o != null)
			o.enabled = false;
		
		if(_IntroHelp != null)
		{
			Debug.LogWarning("Enable intro halp");
			_IntroHelp.enabled = true;
		}


		//Send Analytics - Close Selector
		Welsato.Tracking.SendEvent("AnimalSelector", "ButtonPress - CloseAnimalSelector");
		GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("AnimalSelector").SetEventAction("ButtonPress").SetEventLabel("CloseAnimalSelector"));

		//Send Analytics - Enable PreGame View
		Welsato.Tracking.SendScreenView("PreGame", null);
		GoogleAnalyticsHandler.GoogleAnalytics.LogScreen(new AppViewHitBuilder().SetScreenName("PreGame"));

		Cloak(true);
	}
}
