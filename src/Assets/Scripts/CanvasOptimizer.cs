/*
 * Each frame, shows the objects in subjects that are within 60 units vertically of the main
 * camera, hides the rest, and prunes destroyed entries.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Canvas))]
public class CanvasOptimizer : MonoBehaviour {

	public List<GameObject> subjects;

	// Use this for initialization
	void Start () {
		subjects = new List<GameObject>();
	}
	
	// Update is called once per frame
	void Update () {
		GameObject nullObject = null;
		foreach (GameObject gObj in subjects) {
			if(gObj != null) {
				if(gObj.transform.position.y < Camera.main.transform.position.y + 60f &&
					gObj.transform.position.y > Camera.main.transform.position.y - 60f) {
					gObj.SetActive(true);
				} else {
					gObj.SetActive(false);
				}
			} else {
				nullObject = gObj;
			}
		}
		// Removal waits until after the loop because the list can't change during foreach, so at
		// most one destroyed entry is dropped per frame.
		if(!ReferenceEquals(nullObject, null)) {
			subjects.Remove(nullObject);
		}
	}
}
