using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start of the game for each test (the engine, the plug-ins, the scripts' static state); the log is captured.</summary>
public abstract class GameTest : IDisposable
{
	readonly StringWriter _Log = new StringWriter();
	readonly TextWriter _Out = Console.Out;

	/// <summary>
	/// Tests share static engine state and Console, so the assembly turns off parallel runs.
	/// </summary>
	protected GameTest()
	{
		Restart();
		// Debug.Log writes to Console.Out at call time, so the game's output lands in Log until
		// Dispose.
		Console.SetOut(_Log);
	}

	/// <summary>A new start of the player program.</summary>
	protected static void Restart()
	{
		Host.Reset();
		Scene.Press = false;
		foreach (var (field, value) in Statics) field.SetValue(null, value);
	}

	/// <summary>The scripts' static fields as a new start of the program has them.</summary>
	static readonly (FieldInfo, object)[] Statics = typeof(ScoreTracker).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral && !f.IsInitOnly)
		.Select(f => (f, f.GetValue(null))).ToArray();

	protected string Log { get { return _Log.ToString(); } }

	protected static T Set<T>(T target, string field, object value) { return Scene.Set(target, field, value); }

	protected static object Get(object target, string field) { return Scene.Field(target, field).GetValue(target); }

	protected static void Frames(int n) { for (var i = 0; i < n; i++) Host.Frame(); }

	/// <summary>Host commands, as typed on its standard input; answers what they printed.</summary>
	protected static string Play(params string[] commands)
	{
		var output = new StringWriter();
		foreach (var command in commands) Program.Run(command, output);
		return output.ToString();
	}

	protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
	protected static GameObject Named(string name) { return Host.SceneObjects.FirstOrDefault(go => go.name == name); }
	protected static AvatarController Avatar { get { return Find<AvatarController>(); } }

	/// <summary>The game started as the player starts it, the splash faded.</summary>
	protected static void StartGame(string prefsFile = null)
	{
		Program.Start(prefsFile);
		Play("frames 180");
	}

	protected static void SelectAndLaunch(string animal = "fox")
	{
		Play("click Representation_" + animal, "frames 5", "touch 360 700", "drag 360 600", "drag 360 500", "release");
	}

	/// <summary>Plays the fall: steers by tilt toward a target x (off whatever the avatar rests on), taps inside bells when asked, until the condition holds.</summary>
	protected static void Steer(Func<float?> targetX, Func<bool> until, bool tap = false, int maxFrames = 1500)
	{
		for (var i = 0; i < maxFrames && !until(); i++)
		{
			var body = Avatar.GetComponent<Rigidbody2D>();
			var x = targetX();
			// Resting but not landed: full tilt right to slide off. Otherwise tilt is the gap to
			// the target over 5, clamped to ±1 (a target 2.5 units to the right gives 0.5); no
			// target gives no tilt.
			var tilt = body.velocity.y == 0 && !Find<LandingDetector>().PlayerLanded ? 1f : x.HasValue ? Mathf.Clamp((x.Value - body.position.x) / 5f, -1f, 1f) : 0f;
			Play("tilt " + tilt.ToString(System.Globalization.CultureInfo.InvariantCulture));
			// Taps only in a bell with no touch held; a held touch is released the next time
			// round, so each tap is one press.
			Play(tap && InBell() && Input.touchCount == 0 ? "touch 360 300" : Input.touchCount > 0 ? "release" : "frames 1");
		}
		Assert.True(until(), "the condition was not reached");
	}

	protected static bool InBell()
	{
		return Host.SceneObjects.Select(go => go.GetComponent<Checkpoints>()).Any(c => c != null && c.Clickable && c._IsEntered && !c._Checked && Mathf.Abs(c.transform.position.y - Avatar.transform.position.y) < 1.5f);
	}

	protected static void Land(bool tap = false) { Steer(() => 0f, () => Find<LandingDetector>().PlayerLanded, tap); }

	public void Dispose() { Console.SetOut(_Out); }
}
