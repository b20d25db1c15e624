/*
 * Penalises the player on their first collision with this object. It plays any attached sound,
 * records the impact speed, then raises OnHit, whose two handlers deduct score, shake the camera,
 * spawn an effect and notify the player's AvatarController. Start must run first to wire them.
 */
using UnityEngine;

public class CollisionPenalty : MonoBehaviour {
	
	private ScoreTracker _ScoreTracker;
	private GameObject _Player;
	public GameObject OuchPrefab;
	
	[SerializeField] private float PenaltyBase;
	
	public delegate void HitHandler();
	public event HitHandler OnHit;
	
	bool _Activated;
	float _HitVelocity;
	
	// Use this for initialization
	void Start () {
		_ScoreTracker = FindObjectOfType(typeof(ScoreTracker)) as ScoreTracker;
		_Player = GameObject.FindGameObjectWithTag("Player");
		OnHit += OnHitHandler;
		OnHit += _Player.GetComponent<AvatarController>().OnHit;
	}
	
	void OnCollisionEnter2D(Collision2D coll) {
		// Only OnHitHandler sets _Activated, so once the penalty has applied, later player
		// collisions are ignored.
		if(!_Activated && coll.collider.gameObject.tag == "Player") {
			var source = GetComponent<AudioSource>();
			
			// Play audio source :)
			if(source != null) {
				source.Play();
				
			}
			
			_HitVelocity = coll.relativeVelocity.magnitude;
			
			if(OnHit != null) {
				OnHit();
			}
			
		}
	}
	
	void OnHitHandler(){
		_Activated = true;
		// Deducts a fraction of the current score: with PenaltyBase 0.1 and a score of 250, it
		// adds RoundToInt(-25) = -25 points.
		_ScoreTracker.AddSpecialPoints(Mathf.RoundToInt(_ScoreTracker.CurrentScore * PenaltyBase * -1f), string.Empty);
		Camera.main.GetComponent<CameraController>().ShakeCamera(0.02f * _HitVelocity, 0.2f);
		if(OuchPrefab != null) {
			var ouch = GameObject.Instantiate(OuchPrefab, transform.position, transform.rotation) as GameObject;
			ouch.transform.SetParent(transform);
		}
	}
	
	void ResetTime(){
		Time.timeScale = 1;
	}
}
