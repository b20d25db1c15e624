using UnityEngine;
using UnityEngine.UI;

public class ScoreTracker : MonoBehaviour
{
	public delegate void ComboChangedEventHandler();
	public event ComboChangedEventHandler OnComboChanged;

	[SerializeField]
	Text _ScoreText;

	[SerializeField]
	BonusPoint _BonusPointPrefab;

	int _CurrentCombo = 1;
	int _CoinCombo;
	int _StarCombo;

	public int CurrentScore { get; private set; }

	public int LastCoinIndex { get; set; }

	public bool JumpStarted { get; set; }

	/// <summary>
	/// Adds the points to the score and shows them with the reason
	/// </summary>
	public void AddSpecialPoints(int Points, string Reason)
	{
		// Points may be negative, as in the landing penalty, and nothing stops the score going
		// below zero.
		CurrentScore += Points;

		if (_BonusPointPrefab != null)
		{
			var bonus = Instantiate(_BonusPointPrefab);
			bonus.transform.SetParent(transform, false);
			bonus.SetText(Points, Reason);
		}

		if (_ScoreText != null)
		{
			_ScoreText.text = GetFormattedScoreString();
		}
	}

	public string GetFormattedScoreString()
	{
		// The group separator comes from the current culture. Under an English culture, 1234567
		// shows as "1 234 567".
		return string.Format("{0:n0}", CurrentScore).Replace(",", " ");
	}

	public int CurrentCombo
	{
		get { return _CurrentCombo; }
		// Each combo setter raises OnComboChanged even when the value does not change.
		set { _CurrentCombo = value; ComboChanged(); }
	}

	public int CoinCombo
	{
		get { return _CoinCombo; }
		set { _CoinCombo = value; ComboChanged(); }
	}

	public int StarCombo
	{
		get { return _StarCombo; }
		set { _StarCombo = value; ComboChanged(); }
	}

	void ComboChanged()
	{
		if (OnComboChanged != null)
		{
			OnComboChanged();
		}
	}
}
