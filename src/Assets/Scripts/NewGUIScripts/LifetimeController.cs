/*
 * Ends its game object's life Lifetime seconds after Start, or after each enable when UseOnEnable
 * is set, by destroying it or only deactivating it.
 */
using UnityEngine;
using System.Collections;

public class LifetimeController : MonoBehaviour {
    public bool UseOnEnable = false;

	public float Lifetime = 10f;
	public bool DestroyAfterDone = true;


	// Use this for initialization
	void Start () {
		if (!UseOnEnable){
			StartCoroutine("DestroyTimer");
		}
	}

	private void OnEnable(){
		if (UseOnEnable){
			StartCoroutine("DestroyTimer");
		}
	}

	private void OnDestroy(){
		StopCoroutine("DestroyTimer");
	}

	private IEnumerator DestroyTimer(){
		yield return new WaitForSeconds(Lifetime);
		if (DestroyAfterDone){
			Destroy(gameObject);
		}else{
			// A deactivated object restarts this timer when it is enabled again only if
			// UseOnEnable is set.
			gameObject.SetActive(false);
		}
	}
}
