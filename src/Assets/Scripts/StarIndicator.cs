/*
 * Shows one star object per combo level and refreshes them whenever the ScoreTracker's combo
 * changes.
 */
using UnityEngine;

public class StarIndicator : MonoBehaviour {

    public ScoreTracker ScoreTrackerRef;
    public GameObject[] StarsIndicators;

	// Use this for initialization
	void Start () 
    {
        ScoreTrackerRef.OnComboChanged += SetStars;
	}

    public void SetStars()
    {
        int Counter = 0;
        foreach (GameObject Star in StarsIndicators)
        {
            // Star i shows when StarCombo exceeds i; a combo of 2 lights the first two.
            Star.SetActive( ScoreTrackerRef.StarCombo > Counter++);
        }
    }
}
