/*
 * Pushes a UI bubble around with device tilt, and sizes its circle collider to half the laid-out
 * width after a short delay.
 */
using UnityEngine;
using System.Collections;

public class CreditsBubbleController : MonoBehaviour {
	
	[SerializeField] float _ControlForce;
	Rigidbody2D _Rigidbody;
	
	// Use this for initialization
	IEnumerator Start () {
		_Rigidbody = GetComponent<Rigidbody2D>();
		
		yield return new WaitForSeconds(0.25f);
		
		GetComponent<CircleCollider2D>().radius = GetComponent<RectTransform>().rect.width / 2f;
	}
	
	// Update is called once per frame
	void Update () {
		var xForce = Input.acceleration.x * _ControlForce;
		// Clamps the vertical force at zero, so tilting down adds no downward push and only
		// sideways or upward tilt moves the bubble.
		var yForce = Mathf.Max(0, Input.acceleration.y * _ControlForce);
		
		if(xForce != 0 || yForce != 0) {
			_Rigidbody.AddForce(new Vector3(xForce, yForce, 0));
		}
	}
}
