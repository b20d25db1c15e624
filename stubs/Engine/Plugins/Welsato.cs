// Stand-in for the Welsato tracking plug-in, which can't be had here: events and screen views are written to the log,
// under the player name that TrackingHandler.UpdateUser takes from PlayerPrefs "LastName".
using UnityEngine;

namespace Welsato
{
	public static class Tracking
	{
		internal static string User = string.Empty;
		public static void SendEvent(string category, string action) { Debug.Log("[Tracking] event " + category + " / " + action + User); }
		public static void SendScreenView(string screen, string optional = null) { Debug.Log("[Tracking] screen " + screen + User); }
	}
}

public static class TrackingHandler
{
	public static void UpdateUser()
	{
		var name = PlayerPrefs.GetString("LastName");
		Welsato.Tracking.User = string.IsNullOrEmpty(name) ? string.Empty : " (" + name + ")";
	}
}
