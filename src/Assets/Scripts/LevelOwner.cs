/*
 * Keeps the set of owned level names, stored comma-joined in PlayerPrefs "OwnedLevels". With
 * nothing stored, only "mountains" is owned, and that default is written only on the next unlock.
 * Queries and unlocks lower-case the name, while names loaded from prefs are kept as stored.
 * OwnedLevels exposes a read-only view of the same list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class LevelOwner : MonoBehaviour 
{
	private List<string> _OwnedLevels;

	// Use this for initialization
	void Awake () 
	{
		string OwnedLevels = PlayerPrefs.GetString("OwnedLevels");

		if(!string.IsNullOrEmpty(OwnedLevels))
		{
			string[] LevelList = OwnedLevels.Split(',');
			_OwnedLevels = new List<string>(LevelList);
		}
		else
		{
			_OwnedLevels = new List<string>();
			_OwnedLevels.Add("mountains");
		}
	}

	public bool IsLevelOwned(string Level)
	{
		if(_OwnedLevels == null || string.IsNullOrEmpty(Level))
		{
			return false;
		}

		// A null or empty name counts as not owned.
		return _OwnedLevels.Contains(Level.ToLower());
	}

	public void UnlockLevel(string Level)
	{
		// Duplicates are ignored and nothing is saved for them.
		if(!_OwnedLevels.Contains(Level.ToLower()))
		{
			_OwnedLevels.Add(Level.ToLower());
			SaveLevelList();
		}
	}

	private void SaveLevelList()
	{
		string[] levels = new string[_OwnedLevels.Count];

		for (int i = 0; i < _OwnedLevels.Count; i++)
		{
			levels[i] = _OwnedLevels[i];
		}

		PlayerPrefs.SetString("OwnedLevels", string.Join(",", levels));
	}

	public ReadOnlyCollection<string> OwnedLevels
	{
		get
		{
			return _OwnedLevels.AsReadOnly();
		}
	}
}
