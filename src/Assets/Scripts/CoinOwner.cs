/*
 * Holds the coin total. It loads the total from PlayerPrefs on Awake, then saves it and refreshes
 * the text label after each change.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinOwner : MonoBehaviour {
	
	private int _Coins;
	
	[SerializeField] private Text _CoinText;
	
	void Awake(){
		_Coins = PlayerPrefs.GetInt("Coins");
		_CoinText.text = _Coins.ToString();
	}
	
	void OnCoinCollected() {
		ModCoins(1);
	}
	
	public void ModCoins(int Amount){
		_Coins += Amount;
		_CoinText.text = FormattedCoins;
		PlayerPrefs.SetInt("Coins", _Coins);	
	}
	
	public void SetCoins(int Amount){
		_Coins = Amount;
		_CoinText.text = FormattedCoins;
		PlayerPrefs.SetInt("Coins", _Coins);
	}
	
	public int Coins{
		get{ 
			return _Coins;
		}
	}
	
	public string FormattedCoins{
		get {
			// Groups thousands and turns commas into spaces, so where the culture groups with
			// commas, 1234567 shows as "1 234 567".
			return (string.Format("{0:n0}", Coins).Replace(",", " "));
		}
	}
}
