// Stand-in for the Facebook Unity SDK (a sign-in service, not rebuilt): a login answers an access token unless a
// test has set it to answer a cancelled login; a feed post is written to the log. Json hands parsing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public FBResult(string text) { Text = text; }
	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	/// <summary>Set by a test: the next logins are cancelled by the player.</summary>
	public static bool CancelLogin;
	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }

	public static void Init(InitDelegate onInitComplete) { IsInitialized = true; onInitComplete(); }

	public static void Login(string scope, FacebookDelegate callback)
	{
		IsLoggedIn = !CancelLogin;
		callback(new FBResult(CancelLogin ? "{\"cancelled\":true}" : "{\"access_token\":\"stand-in-token\",\"user_id\":\"1\"}"));
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture,
		string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		Debug.Log("[Facebook] feed: " + linkName + " | " + linkCaption + " | " + linkDescription + " | " + picture + " | " + link);
		if (callback != null) callback(new FBResult("{\"id\":\"1\"}"));
	}

	internal static void Reset() { IsInitialized = IsLoggedIn = CancelLogin = false; }
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			try { using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement); }
			catch (JsonException) { return null; }
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
