/*
 * Spawns one randomly chosen prefab from Animals as a child of this object at start, with the
 * configured local position and scale.
 */
using UnityEngine;

public class AnimalGenerator : MonoBehaviour 
{
	public GameObject[] Animals;

	public Vector3 Position;
	public Vector3 Scale;

    public int GeneratedLayerOrder = 4;

	void Start ()
	{
        GenerateRandomAnimal();
	}
	
	void GenerateRandomAnimal()
	{
        GameObject animal = Instantiate(Animals[Random.Range(0, Animals.Length)], Position, Quaternion.identity) as GameObject;
        animal.transform.SetParent(transform);
        animal.transform.localScale = Scale;
        animal.transform.localPosition = Position;

	    // Zero leaves the prefab's own sorting order untouched.
	    if (GeneratedLayerOrder != 0)
	    {
	        animal.GetComponent<SpriteRenderer>().sortingOrder = GeneratedLayerOrder;
	    }
    }
}
