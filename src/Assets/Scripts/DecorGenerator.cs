/*
 * After a 0.2 s wait, places a start cliff, scatters random decor prefabs down a vertical band and
 * stacks random background tiles, all under DecorHolder, then sets the camera background colour.
 * Both loops run up to DecorHeight, which is derived from the level generator's LevelHeight.
 */
using UnityEngine;
using System.Collections;

public class DecorGenerator : MonoBehaviour {
	
	public Color AmbientColor;
	
	public LevelGenerator LevelGeneratorRef;
	
	public GameObject EasterEgg;
	public GameObject[] Backgrounds;
	public float EasterEggChance;
	
	public GameObject[] Decors;
	public Transform DecorHolder;
	
	
	public float BackgroundHeight;
	public float BackgroundOffset;
	
	public GameObject StartCliffPrefab;
	public Vector3 StartPointPosition;

	private float DecorHeight {
		get {
			// For example, LevelHeight 20 gives 170; with no LevelGenerator found, it is 1000.
			return (LevelGeneratorRef != null) ? this.LevelGeneratorRef.LevelHeight * 8.5f : 1000.0f;
		}
	}
	
	// Use this for initialization
	IEnumerator Start () {
		yield return new WaitForSeconds(0.2f);
		
		if(LevelGeneratorRef == null) {
			LevelGeneratorRef = FindObjectOfType<LevelGenerator>();
		}
		
		GenerateDecoration();
		
		Camera.main.backgroundColor = this.AmbientColor;
	}
	
	void GenerateDecoration(){
		var cliff = Instantiate<GameObject>(StartCliffPrefab);
		cliff.transform.SetParent(DecorHolder);
		cliff.transform.position = StartPointPosition;
		print("Startcliff position: " + cliff.transform.position);
		
		if(Decors.Length > 0) {
			// Steps are 4 to 11, and an easter egg can appear only while y is below -25, that is,
			// in the first few slots.
			for (int y = -50; y < DecorHeight; y += Random.Range(4, 12)) {	
				var decor = (y < -25 && Random.Range(0.0f, 1.0f) < EasterEggChance) ?  this.EasterEgg : GetRandomDecor();
		
				var newDecor = Instantiate(decor);
				// x is -15, -5, 5 or 15, and positive y steps place decor 8.91 units lower each.
				newDecor.transform.position = new Vector3(Random.Range(1, 5) * 10 - 25, y * -8.91f, 200);
				float scale = newDecor.transform.localScale.x * Random.Range(0.8f, 2.3f);
				newDecor.transform.localScale = Vector3.one * scale;
				newDecor.transform.SetParent(DecorHolder, true);
			}
		}
		
		if(Backgrounds.Length > 0) {
			// One tile per unit of DecorHeight, each BackgroundHeight above the last, starting at
			// BackgroundOffset.
			for (int y = 0; y < DecorHeight; y++) {
				int index = Random.Range(0, Backgrounds.Length);
				var background = Backgrounds[index];
				
				var newBackground = (GameObject)Instantiate(background, new Vector3(0, y * this.BackgroundHeight + this.BackgroundOffset, 200f), Quaternion.identity);
				newBackground.transform.localScale = new Vector3(12f, 12f, 1f);
				newBackground.transform.SetParent(DecorHolder, true);
			}
		}
	}
	
	GameObject GetRandomDecor() {
		var i = Random.Range(0, Decors.Length);
		return Decors[i];
	}
}
