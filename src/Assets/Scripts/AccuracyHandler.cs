using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AccuracyHandler : MonoBehaviour 
{
	private static AccuracyHandler _Handler;
	/// <summary>
	/// The order matters: RegisterHit shows the count for level i in child i of _InfoHolder.
	/// </summary>
	public enum AccuracyLevels
	{
		PERFECT, COOL, NICE, OK, BARELY, MISS
	}
	
	[SerializeField]
	private AccuracySettings[] _AccuracySettings;
	[Serializable]
	public struct AccuracySettings
	{
		public AccuracyLevels Level;
		public GameObject NotificationPrefab;
		public float Multiplier;
		public float DistanceCap;
	}

	[SerializeField]
	private RectTransform _InfoHolder;

	SortedDictionary<AccuracyLevels, int> _AccuracyStats = new SortedDictionary<AccuracyLevels, int>();


	/// <summary>
	/// Used for registering hit in player stats
	/// </summary>
	private void RegisterHit(AccuracyLevels Accuracy)
	{
		if (_AccuracyStats.ContainsKey(Accuracy))
		{
			_AccuracyStats[Accuracy]++;
		}
		else
		{
			_AccuracyStats[Accuracy] = 1;
		}

		// Update accuracy stats gui
		for (int i = 0; i < _InfoHolder.childCount; i++)
		{
			var childText = _InfoHolder.GetChild(i).GetComponent<Text>();
			
			if (_AccuracyStats.ContainsKey((AccuracyLevels)i) )
			{
				childText.text = _AccuracyStats[(AccuracyLevels)i].ToString();
			}
			else
			{
				childText.text = "0";
			}
		}
	}

	/// <summary>
	/// Used for fetching the prefab for accuracy display
	/// </summary>
	public static GameObject GetAccuracyNotificationPrefab(AccuracyLevels Accuracy)
	{
		// Fetching the prefab also counts the hit, so each call adds one to the stats.
		foreach (var accSetting in Handler._AccuracySettings)
		{
			if (accSetting.Level == Accuracy)
			{
				Handler.RegisterHit(Accuracy);
				return accSetting.NotificationPrefab;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Used to get the score multiplier for a given Accuracy
	/// </summary>
	public static float GetAccuracyMultiplier(AccuracyLevels Accuracy)
	{
		foreach (var accSetting in Handler._AccuracySettings)
		{
			if (accSetting.Level == Accuracy)
			{
				return accSetting.Multiplier;
			}
		}
		
		// A level with no settings entry scores unscaled.
		return 1.0f;
	}

	/// <summary>
	/// Used to get the accuracy achieved for a given distance from target launch
	/// </summary>
	public static AccuracyLevels GetAccuracyForDistance(float Distance, float MaxDistance)
	{
		// The first entry whose cap exceeds the distance wins, so settings must be in ascending
		// DistanceCap. DistanceCap is a percentage of MaxDistance: cap 25 with MaxDistance 8 gives
		// 2.
		foreach (AccuracySettings accSetting in Handler._AccuracySettings)
		{
			var maxDist = accSetting.DistanceCap / 100 * MaxDistance;
			
			if (Distance < maxDist)
			{
				return accSetting.Level;
			}
		}

		// A distance at or beyond every cap counts as a miss.
		return AccuracyLevels.MISS;
	}

	private static AccuracyHandler Handler
	{
		get
		{
			// The result is cached after the first lookup. With no handler in the scene it stays
			// null and the static methods throw.
			if (_Handler == null)
			{
				_Handler = FindObjectOfType<AccuracyHandler>();
			}
			
			return _Handler;
		}
	}

}
