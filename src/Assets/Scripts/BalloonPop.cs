/*
 * On the first collision, or at start when PopOnStart is set, hides the sprite, shows PopAnim and
 * destroys the object after DestructionDelay; PhysicsPop decides whether the collider becomes a
 * trigger.
 */
using UnityEngine;

public class BalloonPop : MonoBehaviour
{

	public float DestructionDelay;

	public GameObject PopAnim;

	public bool PopOnStart;
	public bool PhysicsPop;

	// Use this for initialization
	void Start()
	{
		if(PopOnStart)
			OnCollisionEnter2D(null);
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		GetComponent<SpriteRenderer>().enabled = false;
		Destroy(gameObject, DestructionDelay);
		PopAnim.SetActive(true);

		GetComponent<CircleCollider2D>().isTrigger = PhysicsPop;
	}
}
