using System;
using UnityEngine;

public class PlayableAnimalList : MonoBehaviour
{
	[Serializable]
	public struct Animal
	{
		public string Name;
		public Sprite Image;
		public int Price;
		public float WeightInKg;
		public string SpecialCondition;
		public float GravityScale;
		public float SlingshotForce;
		public float ControlForce;
	}

	[SerializeField]
	Animal[] _Animals;

	/// <summary>
	/// Names come in inspector order. AnimalSelectorGUI uses that order to break price ties.
	/// </summary>
	public string[] GetAnimalNames()
	{
		var names = new string[_Animals.Length];
		for (var i = 0; i < _Animals.Length; i++)
		{
			names[i] = _Animals[i].Name;
		}
		return names;
	}

	/// <summary>
	/// Used to fetch an animal by its name, whatever its case; an unknown name gives an empty animal
	/// </summary>
	public Animal GetAnimalByName(string Name)
	{
		foreach (var animal in _Animals)
		{
			if (string.Equals(animal.Name, Name, StringComparison.OrdinalIgnoreCase))
			{
				return animal;
			}
		}
		// With names that differ only by case, the first entry always wins. The empty animal has a
		// null name and price 0.
		return new Animal();
	}

	public int AnimalCount
	{
		get
		{
			return _Animals.Length;
		}
	}
}
