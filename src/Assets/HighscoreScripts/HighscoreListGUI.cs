/*
 * Shows a paged leaderboard fetched from a web service and lets the player submit their best score
 * under a name. InitializeWindow fills in the stored name and starts GetPlayerList. GetPlayerList
 * parses the reply into _HighscoreList and calls SetupRows, which builds one row per entry.
 * SetupRows then starts ResizeClientArea, which sizes the scroll area and calls
 * HighlightSelectedPlayerRow. Scores live in PlayerPrefs under the key name + avatar + "Score".
 * Submitting writes the new best there before uploading and restores the old value if the upload
 * fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class HighscoreListGUI : MonoBehaviour
{
	/// <summary>
	/// Page size, sent as PlayerPerPage; a page with this many entries is treated as a sign that
	/// more pages may follow.
	/// </summary>
	private const int ROW_PER_PAGE = 50;
	[SerializeField]
	private GameObject PlayerRowPrefab;
	[SerializeField]
	private Color _HighlightedRowColor;
	[SerializeField]
	private Color _NormalRowColor;

	/// <summary>
	/// Rank of the row just before the current page. It is added to displayed ranks, sent as
	/// PageOffset, and moved by ROW_PER_PAGE on each page button.
	/// </summary>
	private int _PlayerRowOffset = 0;
	/// <summary>
	/// Input value from the previous change event, used to undo a sudden clear of the field.
	/// </summary>
	private string _LatestText;
	/// <summary>
	/// Set when an upload starts and reset only on upload error, so a second press does nothing.
	/// </summary>
	private bool _AlreadySubmitted = false;

	[SerializeField]
	private Button _SubmitButton;
	[SerializeField]
	private RectTransform _LeaderboardHolder;
	[SerializeField]
	private GameObject _AutoCompleteButton;
	[SerializeField]
	private Button _PrevPageButton;
	[SerializeField]
	private Button _NextPageButton;
	[SerializeField]
	private Text _AutoCompleteSuggestion;

	/// <summary>
	/// Current page in server order; null until the first successful fetch.
	/// </summary>
	private List<HighscoreElement> _HighscoreList;

	/// <summary>
	/// Static so the LastName property can be read without an instance; mirrors PlayerPrefs
	/// "LastName".
	/// </summary>
	private static string _LastName;

	private struct HighscoreElement
	{
		internal readonly string UserName;
		internal readonly int UserScore;
		internal readonly string Animal;

		public HighscoreElement(string UserName, int UserScore, string Animal)
		{
			this.UserName = UserName;
			this.UserScore = UserScore;
			this.Animal = Animal;
		}
	}

	/// <summary>
	/// Submit starts enabled only when nothing was submitted yet, a positive score exists and a
	/// name is stored. A stored name is put into the suggestion and applied through
	/// OnAutoCompleteButtonPressed, which writes it into the input field.
	/// </summary>
	public void InitializeWindow()
	{
		_LastName = PlayerPrefs.GetString("LastName", string.Empty);
		_SubmitButton.interactable = !_AlreadySubmitted && GetScore() > 0 && _LastName.Length > 0;

		if (!string.IsNullOrEmpty(_LastName))
		{
			InputField inp = GetComponentInChildren<InputField>();

			if (inp != null)
			{
				_AutoCompleteSuggestion.text = _LastName;
				OnAutoCompleteButtonPressed();
			}
		}

		StartCoroutine(GetPlayerList(AnimalFilterGUI.LastFilter));
		FindObjectOfType<BlurOptimized>().enabled = false;
	}

	private void SetupRows()
	{
		for (int i = 0; i < _LeaderboardHolder.childCount; i++)
		{
			Destroy(_LeaderboardHolder.GetChild(i).gameObject);
		}

		// The holder parent's second child is the empty-list placeholder; GetPlayerList also
		// writes the network error text into it.
		RectTransform NoUsers = _LeaderboardHolder.parent.GetChild(1) as RectTransform;
		NoUsers.gameObject.SetActive(_HighscoreList == null || _HighscoreList.Count == 0);

		if (NoUsers.gameObject.activeSelf)
		{
			return;
		}

		// Ranks start at 1 on each page, e.g. the third entry with offset 50 shows 53.
		int row = 0;

		foreach (HighscoreElement elem in _HighscoreList)
		{
			row++;
			GameObject rowGO = GameObject.Instantiate(PlayerRowPrefab);
			rowGO.transform.SetParent(_LeaderboardHolder);

			List<Text> txts = new List<Text>();
			// Relies on the prefab's Text order: 0 rank, 1 name, 2 score;
			// HighlightSelectedPlayerRow reads index 1 too.
			rowGO.GetComponentsInChildren<Text>(txts);

			txts[0].text = (row + _PlayerRowOffset).ToString();
			txts[1].text = elem.UserName;
			// Under a culture that groups with commas, 1234567 becomes "1,234,567" and then "1 234
			// 567".
			txts[2].text = string.Format("{0:n0}", elem.UserScore).Replace(",", " ");

            Image rowAnimal = rowGO.transform.GetChild(2).GetComponent<Image>();
            PlayableAnimalList animalList = FindObjectOfType<PlayableAnimalList>();
			PlayableAnimalList.Animal Animal = animalList.GetAnimalByName(elem.Animal);

			// Without an image, the prefab's default sprite stays.
			if(Animal.Image != null)
			{
                rowAnimal.sprite = Animal.Image;
            }
		}

		StartCoroutine(ResizeClientArea());
	}

	/// <summary>
	/// Name matching is exact and case-sensitive. Each matching row scrolls the view to i / (count
	/// - 1), inverted because 1 is the top; e.g. row 10 of 50 gives 10/49 ≈ 0.20, so position 0.80.
	/// Max(1, …) avoids dividing by zero with one row. Returns whether any row matched.
	/// </summary>
	private bool HighlightSelectedPlayerRow()
	{
		InputField inp = GetComponentInChildren<InputField>();
		bool HighlightedRow = false;
		
		for (int i = 0; i < _LeaderboardHolder.childCount; i++)
		{
			List<Text> txts = new List<Text>();
			Transform plrRow = _LeaderboardHolder.GetChild(i);
			plrRow.GetComponentsInChildren<Text>(txts);
			
			if (txts[1].text == inp.text)
			{
				plrRow.GetComponent<Image>().color = _HighlightedRowColor;
				float rowPosition = Mathf.Clamp01((float)i / Mathf.Max(1, _LeaderboardHolder.childCount - 1));
				_LeaderboardHolder.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1 - rowPosition;
				HighlightedRow = true;
			}
			else
			{
				plrRow.GetComponent<Image>().color = _NormalRowColor;
			}
		}
		
		return HighlightedRow;
	}

	/// <summary>
	/// Returns 0 without a ScoreTracker, which keeps Submit disabled.
	/// </summary>
	private int GetScore()
	{
		ScoreTracker score = FindObjectOfType<ScoreTracker>();

		if(score != null)
		{
			return score.CurrentScore;
		}

		return 0;
	}

    public void OnAnimalFilterChanged() {
        StartCoroutine(GetPlayerList(AnimalFilterGUI.LastFilter));
    }

	/// <summary>
	/// Page buttons are shown once paging is possible. The holder height is the first row's height
	/// times the row count, e.g. 50 rows × 30 = 1500. Vertical scrolling is only ever turned on
	/// here, never off.
	/// </summary>
	IEnumerator ResizeClientArea()
	{
		yield return new WaitForEndOfFrame();

		_PrevPageButton.gameObject.SetActive(_PlayerRowOffset > 0 || _HighscoreList.Count >= ROW_PER_PAGE);
		_NextPageButton.gameObject.SetActive(_PlayerRowOffset > 0 || _HighscoreList.Count >= ROW_PER_PAGE);

		if (_LeaderboardHolder.childCount == 0)
		{
			yield break;
		}

        float rowHeight = 0;

		if (_LeaderboardHolder.GetChild(0) as RectTransform != null)
		{
			rowHeight = (_LeaderboardHolder.GetChild(0) as RectTransform).rect.height;
		}

		_LeaderboardHolder.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rowHeight * _LeaderboardHolder.childCount);

		if (_LeaderboardHolder.rect.height > (_LeaderboardHolder.parent as RectTransform).rect.height)
		{
			_LeaderboardHolder.GetComponentInParent<ScrollRect>().vertical = true;
		}

		_PrevPageButton.interactable = _PlayerRowOffset > 0;
		_NextPageButton.interactable = _HighscoreList.Count >= ROW_PER_PAGE;
		InputField inp = GetComponentInChildren<InputField>();

		// Jumps to the top unless a row matching the typed name was highlighted.
		if (inp == null || string.IsNullOrEmpty(inp.text) || !HighlightSelectedPlayerRow())
		{
			_LeaderboardHolder.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1;
		}
	}

	/// <summary>
	/// PreviousScore is the stored best from before OnSubmitButtonPressed overwrote it. The
	/// uploaded score is that new stored value. On error the old best is restored and Submit is
	/// re-enabled. The list is refetched in either case.
	/// </summary>
	IEnumerator SubmitScore(int PreviousScore)
	{
		WWWForm form = new WWWForm();
		form.AddField("Service", "SubmitScore");
		form.AddField("PlayerName", _LastName);
		form.AddField("PlayerScore", PlayerPrefs.GetInt(_LastName + PlayerPrefs.GetString("LastAvatar") + "Score"));
		form.AddField("AnimalName", PlayerPrefs.GetString("LastAvatar"));

		WWW www = new WWW("http://highscores.example/focweb/foc_highscore.php", form);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			_AlreadySubmitted = false;
			_SubmitButton.interactable = true;
			PlayerPrefs.SetInt(_LastName + PlayerPrefs.GetString("LastAvatar") + "Score", PreviousScore);
		}

		StartCoroutine(GetPlayerList(AnimalFilterGUI.LastFilter));
	}

	/// <summary>
	/// A null or empty ForAnimal leaves AnimalName out, so the request is unfiltered.
	/// </summary>
	IEnumerator GetPlayerList(string ForAnimal = null)
	{
		WWWForm form = new WWWForm();
		form.AddField("Service", "GetHighscores");
		form.AddField("PlayerPerPage", ROW_PER_PAGE);
		form.AddField("PageOffset", _PlayerRowOffset);

        if(!string.IsNullOrEmpty(ForAnimal))
        {
            form.AddField("AnimalName", ForAnimal);
        }

		WWW www = new WWW("http://highscores.example/focweb/foc_highscore.php", form);
		yield return www;

		// On error only the placeholder text changes; the current list and rows stay.
		if (!string.IsNullOrEmpty(www.error))
		{
			RectTransform holderSibling = _LeaderboardHolder.parent.GetChild(1) as RectTransform;
			holderSibling.GetComponent<Text>().text = "No internet connection.";
			yield break;
		}

		// A "no data" reply, in any case, gives an empty list and shows the placeholder.
		if (www.text.ToLower() == "no data")
		{
			_HighscoreList = new List<HighscoreElement>();
			SetupRows();
			yield break;
		}

		_HighscoreList = new List<HighscoreElement>();

		// Expects "OK!" followed by entries of name,score,animal separated by ';'. For example
		// "OK!Ann,1200,fox;Bob,900,cat;" gives two entries, and the empty piece after the last ';'
		// is skipped.
		string[] datas = www.text.Replace("OK!", string.Empty).Split(';');

		foreach (string data in datas)
		{
			if (string.IsNullOrEmpty(data))
			{
				continue;
			}

			string[] values = data.Split(',');
			
			_HighscoreList.Add(new HighscoreElement(values[0], int.Parse(values[1]), values[2]));
			// Mirrors each fetched score into the local best key, which OnSubmitButtonPressed and
			// LandingDetector compare against.
			PlayerPrefs.SetInt(values[0] + values[2] + "Score", int.Parse(values[1]));
		}

		SetupRows();
	}

	public void OnNameInputValueChanged(string Value)
	{
		InputField inp = GetComponentInChildren<InputField>();

		if (inp != null)
		{
			// Clearing a field that held more than one character puts the previous text back
			// instead.
			if (string.IsNullOrEmpty(Value) && _LatestText.Length > 1)
			{
				inp.text = _LatestText;
				return;
			}

			_SubmitButton.interactable = Value.Length > 0 && GetScore() > 0;
			RectTransform rt = inp.GetComponent<RectTransform>();

			if(rt != null)
			{
				bool NameAvail = true;
				
				// Suggests the first name on the current page that starts with the typed text,
				// case-insensitively, e.g. "an" suggests "Anna". No search runs once the text
				// equals the suggestion.
				if(Value.Length > 0 && Value != _AutoCompleteSuggestion.text && _HighscoreList != null)
				{
					foreach (HighscoreElement element in _HighscoreList)
					{
						if(element.UserName.Length >= Value.Length && element.UserName.ToLower().Substring(0, Value.Length) == Value.ToLower())
						{
							_AutoCompleteSuggestion.text = element.UserName;
							NameAvail = false;
							break;
						}
					}
				}
				
				// The button is active only when a match was found and it differs from the typed
				// text; with no match the suggestion is cleared.
				bool ShowButton = NameAvail || Value == _AutoCompleteSuggestion.text || string.IsNullOrEmpty(_AutoCompleteSuggestion.text);
				_AutoCompleteButton.SetActive(!ShowButton);

				if(NameAvail)
				{
					_AutoCompleteSuggestion.text = string.Empty;
				}
			}

			HighlightSelectedPlayerRow();
			_LatestText = Value;
		}
	}

	public void OnNameEditEnd(string Value)
	{
		// Persists the name in the static field and PlayerPrefs in one assignment, then updates
		// tracking.
		PlayerPrefs.SetString("LastName", _LastName = Value);
		TrackingHandler.UpdateUser();
	}

	/// <summary>
	/// Uploads only when the current score beats the stored best for this name and avatar, e.g.
	/// best 800 and current 1000 stores 1000 and calls SubmitScore(800). The analytics event and
	/// disabling Submit happen even without an upload.
	/// </summary>
	public void OnSubmitButtonPressed()
	{
		if (_AlreadySubmitted)
		{
			return;
		}

		string newLastName = GetComponentInChildren<InputField>().text;
		_LastName = newLastName;
		PlayerPrefs.SetString("LastName", _LastName);
		TrackingHandler.UpdateUser();
		ScoreTracker score = FindObjectOfType<ScoreTracker>();

		if(score != null)
		{
			int CurrentScore = score.CurrentScore;
			int HighScore = PlayerPrefs.GetInt(_LastName + PlayerPrefs.GetString("LastAvatar") + "Score");

			if (CurrentScore > HighScore)
			{
				_AlreadySubmitted = true;
				PlayerPrefs.SetInt(_LastName + PlayerPrefs.GetString("LastAvatar") + "Score", CurrentScore);
				StartCoroutine(SubmitScore(HighScore));
			}

			Welsato.Tracking.SendEvent("Highscore", "Submit");
			GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(new EventHitBuilder().
					                                       SetEventCategory("Highscore").
					                                       SetEventAction("Submit").
					                                       SetEventLabel("Playername: " + newLastName));
		}

		_SubmitButton.interactable = false;
	}

	public void OnCloseButtonPressed()
	{
		// Destroy is deferred, so the rest of this method still runs and restores the other
		// canvases.
		Destroy(gameObject);

		GameObject scoreUI = GameObject.FindWithTag("ScoreUI");

		if (scoreUI != null)
		{
            scoreUI.GetComponent<Canvas>().enabled = true;
        }

		PreGameUI preGameUI = FindObjectOfType<PreGameUI>();

		if (preGameUI != null)
		{
			preGameUI.GetComponent<Canvas>().enabled = true;
		}

		FindObjectOfType<BlurOptimized>().enabled = false;

		LandingDetector landingDetector = FindObjectOfType<LandingDetector>();

		// The post-game canvas comes back only after the player has landed.
		if(landingDetector != null && landingDetector.PlayerLanded)
		{
			GameObject PostGame = GameObject.FindWithTag("PostGameCanvas");
			PostGame.GetComponent<Canvas>().enabled = true;
		}
	}

	public void OnAutoCompleteButtonPressed()
	{
		InputField inp = GetComponentInChildren<InputField>();

		if (inp != null)
		{
			RectTransform rt = inp.GetComponent<RectTransform>();

			if(rt != null)
			{
				// Copies the suggestion into the field and saves it as LastName.
				inp.text = _AutoCompleteSuggestion.text;
				PlayerPrefs.SetString("LastName", _LastName = inp.text);
				TrackingHandler.UpdateUser();
			}
		}
	}

	public void OnNextPageButtonPressed()
	{
		// The next-page state is computed from the old page's count, e.g. offset 50 with 50 rows
		// gives 100 < 50, so disabled. ResizeClientArea recomputes it after the fetch.
		_PlayerRowOffset += ROW_PER_PAGE;
		_PrevPageButton.interactable = _PlayerRowOffset > 0;
		_NextPageButton.interactable = _PlayerRowOffset + ROW_PER_PAGE < _HighscoreList.Count;
		StartCoroutine(GetPlayerList(AnimalFilterGUI.LastFilter));
	}

	public void OnPrevPageButtonPressed()
	{
		// No lower bound is applied to the offset here; the prev button's interactable state gates
		// it.
		_PlayerRowOffset -= ROW_PER_PAGE;
		_PrevPageButton.interactable = _PlayerRowOffset > 0;
		_NextPageButton.interactable = _PlayerRowOffset + ROW_PER_PAGE < _HighscoreList.Count;
		StartCoroutine(GetPlayerList(AnimalFilterGUI.LastFilter));
	}

	public void OnGooglePlayButtonPressed()
	{
		Debug.LogWarning("Open the google play gui.");
	}

	public static string LastName
	{
		get
		{
			return _LastName;
		}
	}
}
