/*
 * In Awake, activates the level named by PlayerPrefs "SelectedLevel" (default "mountains"), along
 * with its extra objects, and applies its height indicator colour. Activating the generator object
 * is what lets its Start coroutine build the level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LevelGeneratorHandler : MonoBehaviour 
{
	public Image LoadCloak;

	// Use this for initialization
	void Awake () 
	{
		ApplyLevel();
	}

	IEnumerator RevealCloak()
	{
		// After a 2 s wait, alpha drops 0.02 about every 0.01 s: 1, 0.98, … 0.52, so 25 steps that
		// stop near half opacity.
		yield return new WaitForSeconds(2f);
		float fade = 1f;
		Color cloak = LoadCloak.color;

		while (fade > 0.5f)
		{
			LoadCloak.color = new Color(cloak.r, cloak.g, cloak.b, fade);
			fade -= 0.02f;
			yield return new WaitForSeconds(0.01f);
		}
	}

	void ApplyLevel()
	{
		PlayableLevelList list = FindObjectOfType<PlayableLevelList>();

		PlayableLevelList.Level level = list.GetLevelByName(
			                                PlayerPrefs.GetString("SelectedLevel",
				                                "mountains"));

		// A level without a generator leaves everything, including its extra objects, inactive.
		if(level.LevelGenerator != null)
		{
			level.LevelGenerator.gameObject.SetActive(true);
			level.LevelGenerator.SetHeightIndicatorColor();

			foreach (GameObject go in level.Additional)
			{
				go.SetActive(true);
			}
		}
	}
}
