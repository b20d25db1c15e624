/*
 * Drives the game headless from standard input: Main parses options, Start sets the prefs file and
 * loads level 0 through Scene.Build, and each input line goes to Run, which turns it into a touch,
 * tilt, key, button click, text entry or screen dump and usually steps one frame. While InputGate
 * is non-null, raw input is dropped and clicks and typing reach only objects under a PRHandler.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The host: starts level 0 and runs Unity's frame loop on commands from standard input, one a line.</summary>
public static class Program
{
	public static int Main(string[] args)
	{
		var prefs = "fallofcutie.prefs";
		for (var i = 0; i < args.Length; i++)
		{
			// A trailing --prefs with no file after it falls through to the usage error and exit
			// code 2.
			if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
			else if (args[i] == "--press") Scene.Press = true;
			else { Console.Error.WriteLine("usage: example [--prefs FILE] [--press]"); return 2; }
		}
		Start(prefs);
		string line;
		// QuitRequested is tested before each read, so a quit raised by the game during a frame
		// ends the loop without consuming another line.
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit") break;
			Run(line, Console.Out);
		}
		// Only a quit requested by the game prints this; a quit line or end of input exits
		// silently with 0.
		if (Host.QuitRequested) Console.WriteLine("Application quit");
		return 0;
	}

	public static void Start(string prefsFile)
	{
		if (prefsFile != null) Host.UsePrefsFile(prefsFile);
		Host.LoadLevel0(Scene.Build);
	}

	static GameObject InputGate
	{
		get { var press = UnityEngine.Object.FindObjectOfType<PRHandler>(); return press == null ? null : press.PRWindow; }
	}

	static bool Visible(Component c)
	{
		var canvas = c.GetComponentInParent<Canvas>();
		var group = c.GetComponentInParent<CanvasGroup>();
		// Visible means active in the hierarchy, under an enabled Canvas, and with the nearest
		// CanvasGroup, if there is one, at an alpha above zero.
		return c.gameObject.activeInHierarchy && canvas != null && canvas.enabled && (group == null || group.alpha > 0);
	}

	static T[] Named<T>(string name) where T : Component
	{
		var gate = InputGate;
		return Host.SceneObjects.Where(go => go.name == name && (gate == null || go.transform.GetComponentInParent<PRHandler>() != null))
			.Select(go => go.GetComponent<T>()).Where(c => c != null && Visible(c)).ToArray();
	}

	/// <summary>One command: frames N, touch X Y, drag X Y, release, tilt X, key NAME, click NAME [N], type NAME TEXT, show.</summary>
	public static void Run(string line, TextWriter output)
	{
		var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		var gated = InputGate != null;
		float Number(int i) { return float.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture); }
		switch (words[0])
		{
			case "frames":
				// N is truncated to an int; zero or less runs no frame, and this command skips the
				// frame at the end of Run.
				for (var i = 0; i < (int)Number(1) && !Host.QuitRequested; i++) Host.Frame();
				return;
			case "touch":
			case "drag":
				if (!gated) Host.Touch(words[0] == "touch" ? TouchPhase.Began : TouchPhase.Moved, new Vector2(Number(1), Number(2)));
				break;
			case "release":
				if (!gated && Input.touchCount > 0) Host.Touch(TouchPhase.Ended, Input.GetTouch(0).position);
				break;
			case "tilt":
				if (!gated) Host.Tilt(Number(1));
				return;
			case "key":
				if (!gated) Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				break;
			case "click":
				var buttons = Named<Button>(words[1]);
				// The optional count is 1-based: "click Next 2" gives index 1, the second visible
				// button named Next.
				var index = words.Length > 2 ? (int)Number(2) - 1 : 0;
				// Otherwise the rest of the line goes to the immediate GUI only when no visible
				// button has that name and input is not gated; any other miss, such as a locked
				// button or too high an index, prints the message.
				if (index < buttons.Length && buttons[index].interactable) buttons[index].onClick.Invoke();
				else if (!gated && buttons.Length == 0) Host.GuiClick(string.Join(" ", words.Skip(1)));
				else output.WriteLine("no active button " + words[1]);
				break;
			case "type":
				var text = string.Join(" ", words.Skip(2));
				var field = Named<InputField>(words[1]).FirstOrDefault();
				// The text is set before onEndEdit fires, so listeners that read field.text see
				// the new value.
				if (field != null) { field.text = text; field.onEndEdit.Invoke(text); }
				else if (!gated) Host.GuiType(text);
				break;
			case "show":
				Show(output);
				return;
			default:
				output.WriteLine("unknown command: " + words[0]);
				return;
		}
		// One frame after each input command lets the game react to it; frames, tilt, show and
		// unknown words return before this.
		Host.Frame();
	}

	/// <summary>The screen: each enabled canvas with its visible texts and buttons, and the immediate GUI.</summary>
	public static void Show(TextWriter output)
	{
		foreach (var canvas in Host.SceneObjects.Select(go => go.GetComponent<Canvas>()).Where(c => c != null && Visible(c)))
		{
			var lines = new System.Collections.Generic.List<string>();
			foreach (var go in canvas.GetComponentsInChildren<Component>().Select(c => c.gameObject).Distinct())
			{
				// Skips objects whose nearest Canvas is a nested one, so each element is listed
				// under its own canvas only.
				if (go != canvas.gameObject && go.GetComponentInParent<Canvas>() != canvas) continue;
				var text = go.GetComponent<Text>();
				var button = go.GetComponent<Button>();
				var field = go.GetComponent<InputField>();
				if (button != null) lines.Add("  button " + go.name + (button.interactable ? string.Empty : " (locked)"));
				else if (field != null) lines.Add("  field " + go.name + ": " + field.text);
				else if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) lines.Add("  " + go.name + ": " + text.text);
			}
			if (lines.Count > 0) output.WriteLine("[" + canvas.name + "]\n" + string.Join("\n", lines));
		}
		if (Host.GuiLabels.Count > 0) output.WriteLine("[gui] " + string.Join(" | ", Host.GuiLabels));
	}
}
