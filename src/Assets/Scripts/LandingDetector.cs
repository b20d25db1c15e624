/*
 * Ends a run when a "Player"-tagged object first touches this platform, by trigger or by
 * collision; _Active makes only the first contact count. The player's speed scales a bonus or
 * penalty of the current score. The handlers then show the post-game canvas and set PlayerLanded,
 * which HighscoreListGUI reads on close. The collision path also shakes the camera and spawns
 * confetti. It adds a highscore banner when the score beats the stored best under the same
 * PlayerPrefs key scheme HighscoreListGUI uses.
 */
using UnityEngine;

public class LandingDetector : MonoBehaviour
{
	public bool _Active;
	private ScoreTracker _ScoreTracker;

	public GameObject PostGameCanvasRef;
	public GameObject HighscorePrefab;
	public GameObject BackgroundLightPrefab;
	public float SoftLandingVelocity = 0f;
	public GameObject ConfettiPrefab;

	// Use this for initialization
	private void Start()
	{
		this._Active = true;
		this._ScoreTracker = FindObjectOfType<ScoreTracker>();
		// Overwrites any reference assigned before Start, such as the one LevelGenerator sets, and
		// hides the canvas until landing.
		PostGameCanvasRef = GameObject.FindGameObjectWithTag("PostGameCanvas");

		if (PostGameCanvasRef != null)
		{
			PostGameCanvasRef.SetActive(false);
		}
	}
	
	void OnTriggerEnter2D(Collider2D coll)
	{
		if (_Active && coll.tag == "Player")
		{
			_Active = false;
			Rigidbody2D rb2d = coll.gameObject.GetComponent<Rigidbody2D>();

			if (rb2d != null)
			{
				// Speeds below SoftLandingVelocity add and others subtract the score times
				// round(Soft / speed), clamped to 0..2. With Soft 10, speed 5 gives +2 × score and
				// speed 30 gives 0. With the default Soft of 0 the factor is always 0.
				int landingFactor = Mathf.Clamp(Mathf.RoundToInt(SoftLandingVelocity / rb2d.velocity.magnitude), 0, 2);
				_ScoreTracker.AddSpecialPoints((rb2d.velocity.magnitude < SoftLandingVelocity ? 1 : -1) * _ScoreTracker.CurrentScore * landingFactor, rb2d.velocity.magnitude < SoftLandingVelocity ? "Smooth :)" : "Ouch :(");
			}

			if (PostGameCanvasRef != null)
			{
				PostGameCanvasRef.SetActive(true);
			}

			PlayerLanded = true;
			Welsato.Tracking.SendEvent("Avatar", "Landing");
			GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(new EventHitBuilder().
					                                       SetEventCategory("Avatar").
					                                       SetEventAction("Landing"));
		}
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		if(_Active && coll.gameObject.tag == "Player")
		{
			_Active = false;
			Rigidbody2D rb2d = coll.gameObject.GetComponent<Rigidbody2D>();

			if(rb2d != null)
			{
				// Here the threshold is fixed at 21 and the factor is not rounded: speed 14 gives
				// +1.5 × score, speed 42 gives −0.5 × score.
				float landingFactor = Mathf.Clamp(21f / rb2d.velocity.magnitude, 0, 2);
				_ScoreTracker.AddSpecialPoints((rb2d.velocity.magnitude < 21f ? 1 : -1) * Mathf.RoundToInt(_ScoreTracker.CurrentScore * landingFactor), rb2d.velocity.magnitude < 21f ? "Smooth :)" : "Ouch :(");
				Camera.main.GetComponent<CameraController>().ShakeCamera(0.02f * rb2d.velocity.magnitude, 0.2f);
			}

			if (PostGameCanvasRef != null)
			{
				PostGameCanvasRef.SetActive(true);
				PostGameCanvasRef.GetComponent<GameControlGUI>().OnPlayerLanded();
			}

			_ScoreTracker.JumpStarted = false;
			PlayerLanded = true;

			// Compared after the landing points were applied.
			if(_ScoreTracker.CurrentScore > PlayerPrefs.GetInt(
				PlayerPrefs.GetString("LastName") +
				PlayerPrefs.GetString("LastAvatar") +
				"Score"))
			{
				GameObject Highscore = Instantiate(HighscorePrefab);
				Highscore.transform.SetParent(GameObject.FindWithTag("PostGameCanvas").transform, false);
				// Both objects are moved to index 3. The light, moved second, pushes the banner to
				// index 4, so the banner draws on top.
				Highscore.transform.SetSiblingIndex(3);

				if(BackgroundLightPrefab != null)
				{
					GameObject BGLight = Instantiate(BackgroundLightPrefab);
					BGLight.transform.SetParent(GameObject.FindWithTag("PostGameCanvas").transform, false);
					BGLight.transform.SetSiblingIndex(3);
				}
			}

			GameObject ScoreGUI = GameObject.FindWithTag("ScoreUI");

			if (ScoreGUI != null)
			{
				ScoreGUI.SetActive(false);
			}

			// Confetti spawns at x 0, 25 units above the first contact point.
			Instantiate(ConfettiPrefab, new Vector3(0,coll.contacts[0].point.y + 25f), Quaternion.identity);
			GetComponent<AudioSource>().Play();
			Welsato.Tracking.SendEvent("Avatar", "Landing");
			GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(new EventHitBuilder().
					                                       SetEventCategory("Avatar").
					                                       SetEventAction("Landing"));
		}
	}

	public bool PlayerLanded
	{
		get; private set;
	}
}
