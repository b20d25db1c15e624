using System;
using UnityEngine;

public class PlayableLevelList : MonoBehaviour
{
	[Serializable]
	public struct Level
	{
		public string Name;
		public Sprite Image;
		public int Price;
		public bool Available;
		public GameObject SpecialAccessory;
		public LevelGenerator LevelGenerator;
		public GameObject[] Additional;
	}

	[SerializeField]
	private Level[] _Levels;

	public string[] GetLevelNames()
	{
		string[] names = new string[_Levels.Length];

		for (int i = 0; i < _Levels.Length; i++)
		{
			names[i] = _Levels[i].Name;
		}

		return names;
	}

	/// <summary>
	/// Used to fetch a level by its name, whatever its case; an unknown name gives an empty level
	/// </summary>
	public Level GetLevelByName(string Name)
	{
		// With names that differ only by case, the first entry always wins.
		foreach (Level level in _Levels)
		{
			if (string.Equals(level.Name, Name, StringComparison.OrdinalIgnoreCase))
			{
				return level;
			}
		}

		// The empty level has null references and Available false.
		return new Level();
	}
}
