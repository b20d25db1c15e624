using UnityEngine;
using System.Collections.Generic;

public class SpriteRandomizer : MonoBehaviour
{
    public List<Sprite> Sprites;

	// Use this for initialization
	void Start ()
	{
	    SpriteRenderer Renderer = GetComponent<SpriteRenderer>();
	    // The integer Random.Range excludes its max, giving an index from 0 to Count-1. An empty
	    // list throws.
	    Renderer.sprite = Sprites[Random.Range(0, Sprites.Count)];
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
