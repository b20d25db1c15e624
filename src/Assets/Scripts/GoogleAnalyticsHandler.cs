/*
 * Starts a Google Analytics session, looking up the scene's GoogleAnalyticsV3 object on every
 * property access.
 */
using UnityEngine;

public class GoogleAnalyticsHandler : MonoBehaviour {

	public static GoogleAnalyticsV3 GoogleAnalytics {
		get {
			return FindObjectOfType<GoogleAnalyticsV3>();
		}
	}

	// Use this for initialization
	void Start () {
		GoogleAnalytics.StartSession();
	}
}
