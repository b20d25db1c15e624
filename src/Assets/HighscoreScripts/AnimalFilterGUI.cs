/*
 * Builds a horizontal roll-down strip of animal buttons that sets or clears the animal filter for
 * the highscore list, and animates the strip open and shut. Start creates one button per animal
 * and restores the current-filter icon. Each press or clear stores the choice in the static
 * _LastFilter, updates the icon, rolls the strip and tells the parent HighscoreListGUI that the
 * filter changed. RollAnimalList and the handlers share _IsBeingRolled, so only one roll runs at a
 * time.
 */
using Welsato;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class AnimalFilterGUI : MonoBehaviour 
{
	[SerializeField]
	Button _AnimalFilterButtonPrefab;
	
	PlayableAnimalList _AnimalList;

	/// <summary>
	/// Set while RollAnimalList runs; checks on it stop a second roll from starting mid-animation
	/// and make animal presses wait until it ends.
	/// </summary>
	bool _IsBeingRolled = false;
	
	/// <summary>
	/// Static, so the chosen filter outlives this component and is shown again the next time Start
	/// runs; null or empty means no filter.
	/// </summary>
	static string _LastFilter = null;
	
	[SerializeField]
    private RectTransform _AnimalListHolder;

[SerializeField]
	Image _CurrentFilterImage;

	void Start()
	{
		// Fetch animal list
		_AnimalList = FindObjectOfType<PlayableAnimalList>();
		var animalNames = _AnimalList.GetAnimalNames();

		// Setup and add filters
		StartCoroutine("SetupRolldownMenu");
		// The icon only shows when a filter was kept from earlier; null or empty leaves it hidden.
		_CurrentFilterImage.gameObject.SetActive(!string.IsNullOrEmpty(_LastFilter));
		if (_CurrentFilterImage.gameObject.activeSelf)
		{
			var animal = _AnimalList.GetAnimalByName(_LastFilter);
			_CurrentFilterImage.sprite = animal.Image;
		}
		for (var i = 0; i < animalNames.Length; i++)
		{
			var animButton = Instantiate(_AnimalFilterButtonPrefab);
			animButton.transform.SetParent(_AnimalListHolder, false);
			
			// Declared inside the loop body, so each listener closure captures its own animal
			// rather than the last one.
			var animal = _AnimalList.GetAnimalByName(animalNames[i]);
		    animButton.onClick.AddListener(() => OnAnimalFilterPressed(animal));
		    animButton.GetComponent<Image>().sprite = animal.Image;
        }
	}
	
	/// <summary>
	/// Used for the animation of the selector
	/// </summary>
	IEnumerator RollAnimalList(float AnimTime)
	{
		if (_IsBeingRolled) yield break;

		_IsBeingRolled = true;

		// Wait until end of frame to allow layout update of parent
		yield return new WaitForEndOfFrame();
		
		var time = 0.0f;
		var scrollRect = _AnimalListHolder.parent as RectTransform;
	    var maxSize = ((RectTransform) transform).rect.height;

		// Toggles: a strip shorter than the full height expands, anything else collapses.
		if (scrollRect.sizeDelta.y < maxSize)
		{
			while (time < AnimTime)
			{
				// Height is linear in elapsed time; e.g. with AnimTime 0.5 and maxSize 200, the
				// height is 100 after 0.25 s.
				scrollRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(0.0f, maxSize, (time / AnimTime)));
				time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
			}

			// The loop ends once time passes AnimTime without landing exactly on the end value, so
			// the size is snapped to the target.
			scrollRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxSize);
		}
        else
		{
			while (time < AnimTime)
			{
				scrollRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(maxSize, 0.0f, (time / AnimTime)));
				time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

			scrollRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0.0f);
		}

		_IsBeingRolled = false;
	}

	private IEnumerator SetupRolldownMenu()
	{
		// wait a short while before sizing the animal list
		yield return new WaitForSeconds(0.25f);

	    // Width is one panel-height per animal; e.g. 6 animals on a 120-unit-tall panel give a
	    // 720-unit-wide holder.
	    _AnimalListHolder.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _AnimalList.AnimalCount * ((RectTransform) transform).rect.height);
	}

	public void OnSelectAnimalFilterButtonPressed()
	{
		if (!_IsBeingRolled)
		{
			StartCoroutine(RollAnimalList(0.5f));
		}
	}

	public void OnClearAnimalFilterButtonPressed()
	{
		// Empty rather than null, which Start's icon check treats the same way.
		_LastFilter = string.Empty;
		_CurrentFilterImage.gameObject.SetActive(false);
		// Uses the shorter 0.25 s roll, and only when the holder has height and no roll is
		// running.
		if ((_AnimalListHolder.rect.height > 0.0f) && (!_IsBeingRolled))
		{
			StartCoroutine(RollAnimalList(0.25f));
		}
		GetComponentInParent<HighscoreListGUI>().OnAnimalFilterChanged();

		Tracking.SendEvent("Highscore", "ClearFilter");
		GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(new EventHitBuilder()
				.SetEventCategory("Highscore")
				.SetEventAction("ClearFilter"));
	}

    private void OnAnimalFilterPressed(PlayableAnimalList.Animal Animal)
    {
        if (!_IsBeingRolled)
        {
	        // Stored before HighscoreListGUI is notified, so LastFilter already returns the new
	        // name during that call.
	        _LastFilter = Animal.Name;
			_CurrentFilterImage.gameObject.SetActive(true);
            _CurrentFilterImage.sprite = Animal.Image;
            StartCoroutine(RollAnimalList(0.25f));
            GetComponentInParent<HighscoreListGUI>().OnAnimalFilterChanged();

            Tracking.SendEvent("Highscore", "Set animal filter - " + Animal.Name);
	        GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(new EventHitBuilder()
		        .SetEventCategory("Highscore")
		        .SetEventAction("SetFilter")
		        .SetEventLabel(Animal.ToString()));
		}
    }

	public static string LastFilter
	{
		get
		{
			return _LastFilter;
		}
	}
}
