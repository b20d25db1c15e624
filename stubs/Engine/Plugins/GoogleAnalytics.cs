// Stand-in for the Google Analytics v3 Unity plug-in, which can't be had here: each hit is written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	/// <summary>
	/// Each call here only writes to the log, while the Google Analytics v3 plug-in sends these
	/// session, event and screen hits to Google Analytics.
	/// </summary>
	public void StartSession() { Debug.Log("[GA] session started"); }
	public void LogEvent(EventHitBuilder builder) { Debug.Log("[GA] event " + builder); }
	public void LogScreen(AppViewHitBuilder builder) { Debug.Log("[GA] screen " + builder.GetScreenName()); }
}

public class EventHitBuilder
{
	string _Category, _Action, _Label;
	long _Value;
	public EventHitBuilder SetEventCategory(string category) { _Category = category; return this; }
	public EventHitBuilder SetEventAction(string action) { _Action = action; return this; }
	public EventHitBuilder SetEventLabel(string label) { _Label = label; return this; }
	public EventHitBuilder SetEventValue(long value) { _Value = value; return this; }
	public string GetEventCategory() { return _Category; }
	public string GetEventAction() { return _Action; }
	public string GetEventLabel() { return _Label; }
	public long GetEventValue() { return _Value; }
	public override string ToString() { return string.Join(" / ", new[] { _Category, _Action, _Label, _Value == 0 ? null : _Value.ToString() }.Where(s => s != null)); }
}

public class AppViewHitBuilder
{
	string _ScreenName;
	public AppViewHitBuilder SetScreenName(string screenName) { _ScreenName = screenName; return this; }
	public string GetScreenName() { return _ScreenName; }
}
