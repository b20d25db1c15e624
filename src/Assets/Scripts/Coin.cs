/*
 * Collects a coin once on player contact: notifies any CoinOwner, updates the ScoreTracker coin
 * and star combos, awards points and removes the coin.
 */
using UnityEngine;

public class Coin : MonoBehaviour {
	private bool _Enabled;
	
	public int CoinIndex;
	public PickupType Pickup;
	
	private ScoreTracker _ScoreTracker;
	
	public int ScoreValue = 10;	
	public GameObject CollectIndicatorPrefab;
		
	public AudioClip EnteredAudio;
	
	public delegate void CoinPickupEventHandler();
	public event CoinPickupEventHandler OnCoinPickup;
	
	// Use this for initialization
	void Start () {
		_ScoreTracker = FindObjectOfType(typeof(ScoreTracker)) as ScoreTracker;
		_Enabled = true;
		
		var anim = GetComponent<Animator>();
		if(anim != null) {
			// Only the Animator component is removed, after 0.35 s; the coin itself stays.
			Destroy(anim, .35f);
		}
	}
	
	void OnTriggerEnter2D(Collider2D coll) {
		if(_ScoreTracker != null && coll.gameObject.tag == "Player" && _Enabled) {
			// Cleared at once so a second overlap before destruction can't collect the coin twice.
			_Enabled = false;
			var coinOwner = FindObjectOfType<CoinOwner>();
			if(coinOwner != null) {
				coinOwner.SendMessage("OnCoinCollected", SendMessageOptions.DontRequireReceiver);
			}
			
			if(EnteredAudio) {
				var theAudio = GetComponent<AudioSource>();
				
				// A difference of 1 or less, including any negative one, counts as consecutive.
				// For example, combo 5 raises pitch by 5^1.4 × 0.01, about 0.095, and fires
				// OnCoinPickup.
				if((CoinIndex - _ScoreTracker.LastCoinIndex) <= 1) {
					_ScoreTracker.CoinCombo++;
					theAudio.pitch = theAudio.pitch + (Mathf.Pow(_ScoreTracker.CoinCombo, 1.4f)) * 0.01f;
					
					if (OnCoinPickup != null) {
                		OnCoinPickup();
            		}
				} else {
					_ScoreTracker.CoinCombo = 0;
				}
				
				if(Pickup == PickupType.STAR) {
					_ScoreTracker.StarCombo++;
				}

				_ScoreTracker.LastCoinIndex = this.CoinIndex;
				
				theAudio.PlayOneShot(EnteredAudio);
				GetComponentInChildren<Canvas>().enabled = false;
				_ScoreTracker.AddSpecialPoints(ScoreValue * _ScoreTracker.CurrentCombo, string.Empty);
				// The delayed destroy lets the one-shot play; without a clip, the flat ScoreValue
				// is awarded and the coin goes at once.
				Destroy(this.gameObject, 1.0f);
				enabled = false;
			} else {
				_ScoreTracker.AddSpecialPoints(ScoreValue, string.Empty);
				Destroy(this.gameObject);
			}
						
		}
	}
}
