/*
 * Keeps the unlocked animal names, lowercased, and persists them to PlayerPrefs under
 * "OwnedAnimals" as one comma-separated string. Awake loads them, or on first run unlocks "fox";
 * UnlockAnimal adds a name once, saves, and grants a coin for four particular animals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class AnimalOwner : MonoBehaviour 
{
	List<string> _OwnedAnimals;
    public GameObject NotificationPrefab;

	// Use this for initialization
	void Awake () 
	{
		var animals = PlayerPrefs.GetString("OwnedAnimals");
		if (!string.IsNullOrEmpty(animals))
		{
			var animalNames = animals.Split(',');
			_OwnedAnimals =  new List<string>(animalNames);
		}
		else
		{
			_OwnedAnimals = new List<string>();
			// UnlockAnimal also saves, so "fox" is stored on the very first run.
			UnlockAnimal("fox");
		}
	}

	public bool IsAnimalOwned(string Animal)
	{
		if ((_OwnedAnimals == null) || (string.IsNullOrEmpty(Animal))) return false;
		return _OwnedAnimals.Contains(Animal.ToLower());
	}

	public void UnlockAnimal(string Animal)
	{
		if (!_OwnedAnimals.Contains(Animal.ToLower()))
		{
			_OwnedAnimals.Add(Animal.ToLower());
			SaveAnimalList();
            // Only reached for newly added names, so the coin reward is paid once per animal.
            if (Animal.ToLower() == "elephant" || Animal.ToLower() == "tiger" || Animal.ToLower() == "panda" || Animal.ToLower() == "polarbear")
            {
				var coinHandler = FindObjectOfType<OtterCoinHandler>();
				if (coinHandler != null)
				{
					Instantiate(NotificationPrefab);
					PlayerPrefs.SetInt("PendingCoins", PlayerPrefs.GetInt("PendingCoins") + 1);
					coinHandler.AddCoin(1);

                    print("Add coin");
                }
            }
        }
	}

	void SaveAnimalList()
	{
		var animals = new string[_OwnedAnimals.Count];
		for (var i = 0; i < _OwnedAnimals.Count; i++)
		{
			animals[i] = _OwnedAnimals[i];
		}
		
		// e.g. ["fox","tiger"] is stored as "fox,tiger", which Awake's Split(',') turns back into
		// the same list.
		PlayerPrefs.SetString("OwnedAnimals", string.Join(",", animals));
	}

	/// <summary>
	/// Used for fetching owned animals from front-end
	/// </summary>
	public ReadOnlyCollection<string> OwnedAnimals
	{
		get
		{
			return _OwnedAnimals.AsReadOnly();
		}
	}
}
