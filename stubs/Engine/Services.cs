// Stand-in for Unity's services (Time, Input, Screen, PlayerPrefs, Debug, Application, SystemInfo, Resources),
// its assets, renderers, audio, animation, camera and immediate GUI, and the host's side of the engine (Host).
// Unity can't be had here: renderers, audio and animation only keep their state; the rest does the real work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; internal set; }
		public static float fixedTime { get; internal set; }
		/// <summary>
		/// Fixed at 0.02 and read-only here, while Unity lets fixedDeltaTime be set.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale = 1f;

		internal static void BeginFrame()
		{
			// Every frame lasts a fixed 1/60 s times timeScale, unlike Unity, which measures real
			// frame time; at timeScale 0.5 a frame is about 0.0083 s.
			deltaTime = timeScale / 60f;
			time += deltaTime;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None, Backspace, Return, Escape, Space, Home, Menu }

	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static List<Touch> _Touches = new List<Touch>();
		internal static HashSet<KeyCode> _Down = new HashSet<KeyCode>(), _Up = new HashSet<KeyCode>();
		public static Vector3 acceleration { get; internal set; }
		public static Touch[] touches { get { return _Touches.ToArray(); } }
		public static int touchCount { get { return _Touches.Count; } }
		public static Touch GetTouch(int index) { return _Touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return _Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _Up.Contains(key); }

		internal static void EndFrame()
		{
			// A key pressed in one frame reads as up in the next whether or not it was let go,
			// while Unity reports the real release.
			_Up = _Down;
			_Down = new HashSet<KeyCode>();
			_Touches = _Touches.Where(t => t.phase != TouchPhase.Ended)
				.Select(t => new Touch { position = t.position, phase = TouchPhase.Stationary }).ToList();
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 720;
		public static int height { get; internal set; } = 1280;
	}

	/// <summary>Kept in memory, and in a file when the host names one (a line a key: name=value).</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> _Values = new Dictionary<string, string>();
		internal static string _Path;

		public static int GetInt(string key, int defaultValue = 0) { return _Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return _Values.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetString(string key, string value) { Set(key, value); }

		static void Set(string key, string value)
		{
			_Values[key] = value;
			// The whole file is rewritten on every set, while Unity writes prefs to disk on
			// PlayerPrefs.Save or at quit.
			if (_Path != null) File.WriteAllLines(_Path, _Values.Select(p => p.Key + "=" + p.Value));
		}

		internal static void Load(string path)
		{
			_Path = path;
			_Values = new Dictionary<string, string>();
			if (path != null && File.Exists(path))
				foreach (var line in File.ReadAllLines(path).Where(l => l.Contains('=')))
					_Values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine(message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { World.Log(exception); }
	}

	public static class Application
	{
		/// <summary>
		/// Always 0, and LoadLevel ignores its index and only flags a reload, while Unity loads the
		/// scene it is given.
		/// </summary>
		public static int loadedLevel { get { return 0; } }
		public static void LoadLevel(int index) { World.LoadPending = true; }
		public static void Quit() { World.QuitRequested = true; }

		/// <summary>The player opens the page in a browser and comes back to the game on the next frame.</summary>
		public static void OpenURL(string url)
		{
			// The page is fetched and waited for instead of being opened in a browser, as Unity
			// does.
			var page = new WWW(url);
			page.WaitUntilDone();
			Debug.Log("Opened " + url + (page.error == null ? string.Empty : " (" + page.error + ")"));
			World.FocusPending = true;
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; } =
			Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName))).ToLowerInvariant();
	}

	public class Sprite : Object { }
	public class AudioClip : Object { }
	public class RuntimeAnimatorController : Object { }

	public class Shader : Object
	{
		/// <summary>
		/// Never null here: any name gives a new shader, while Unity returns null for a shader it
		/// can't find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		internal Material() { }
		public Material(Shader shader) { }
		readonly Dictionary<string, Color> _Colors = new Dictionary<string, Color>();
		public void SetColor(string propertyName, Color color) { _Colors[propertyName] = color; }
		public Color GetColor(string propertyName) { return _Colors.TryGetValue(propertyName, out var c) ? c : Color.white; }
	}

	/// <summary>Missing art: a blank placeholder of the asked name.</summary>
	public static class Resources
	{
		/// <summary>
		/// Never null: any path gives a new blank object, while Unity returns null when nothing is
		/// at the path.
		/// </summary>
		public static T Load<T>(string path) where T : Object, new() { return new T { name = path }; }
	}

	public class Renderer : Behaviour
	{
		public Material material = new Material();
		public Material[] materials { get { return new[] { material }; } set { material = value[0]; } }
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public float startWidth, endWidth;
		Vector3[] _Positions = new Vector3[2];
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetVertexCount(int count) { Array.Resize(ref _Positions, count); }
		public void SetPosition(int index, Vector3 position) { _Positions[index] = position; }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 1f;
	}

	public class AudioSource : Behaviour
	{
		public float pitch = 1f, volume = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Only flags playing: no sound is made and isPlaying never turns false again, unlike
		/// Unity.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void PlayOneShot(AudioClip clip) { isPlaying = true; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public string state;
		public void Play(string stateName) { state = stateName; }
		/// <summary>
		/// The state switches at once and the duration Unity would blend over is ignored.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration) { state = stateName; }
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true;
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
		}
	}

	/// <summary>An orthographic camera whose view is the portrait screen.</summary>
	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public float orthographicSize = 50f;
		public static Camera main { get { var go = GameObject.FindWithTag("MainCamera"); return go == null ? null : go.GetComponent<Camera>(); } }
		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return transform.position + new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);
		}
	}

	/// <summary>Immediate GUI: labels are kept for the host to read, the host types into the field and presses buttons by their text.</summary>
	public static class GUI
	{
		internal static List<string> Labels = new List<string>();
		internal static string PendingText, PendingClick;
		public static void Label(Rect position, string text) { Labels.Add(text); }
		public static string TextField(Rect position, string text)
		{
			Labels.Add(text);
			if (PendingText == null) return text;
			text = PendingText;
			PendingText = null;
			return text;
		}
		public static bool Button(Rect position, string text) { Labels.Add("[" + text + "]"); return PendingClick == text; }
	}

	/// <summary>Not Unity's: the host's side of the engine (what the player and the Unity player program do).</summary>
	public static class Host
	{
		public static void LoadLevel0(Action sceneBuilder) { World.SceneBuilder = sceneBuilder; World.LoadScene(true); }
		public static void Frame() { World.Frame(); }
		public static bool QuitRequested { get { return World.QuitRequested; } }
		public static void MakePrefab(GameObject prefab) { prefab._prefab = true; }
		public static IEnumerable<GameObject> SceneObjects { get { return World.SceneObjects(); } }
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		public static void UsePrefsFile(string path) { PlayerPrefs.Load(path); }
		public static void Tilt(float x) { Input.acceleration = new Vector3(x, Input.acceleration.y, Input.acceleration.z); }
		public static void Key(KeyCode key) { Input._Down.Add(key); }
		public static void Touch(TouchPhase phase, Vector2 position)
		{
			var last = Input._Touches.Count > 0 ? Input._Touches[0].position : position;
			Input._Touches = new List<Touch> { new Touch { position = position, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : position - last, phase = phase } };
		}
		public static List<string> GuiLabels { get { return GUI.Labels; } }
		public static void GuiType(string text) { GUI.PendingText = text; }
		public static void GuiClick(string text) { GUI.PendingClick = text; }

		/// <summary>A fresh start of the player program: nothing of the last run is left.</summary>
		public static void Reset()
		{
			foreach (var go in World.Objects) go._destroyed = true;
			World.Objects.Clear();
			World.Coroutines.Clear();
			World.Invokes.Clear();
			World.PendingDestroys.Clear();
			World.LoadPending = World.FocusPending = World.QuitRequested = false;
			Physics2D.Reset();
			Random.Reset();
			Input._Touches.Clear();
			Input._Down.Clear();
			Input._Up.Clear();
			Input.acceleration = Vector3.zero;
			Time.time = Time.fixedTime = 0;
			Time.timeScale = 1f;
			AudioListener.volume = 1f;
			PlayerPrefs.Load(null);
			FB.Reset();
			Welsato.Tracking.User = string.Empty;
		}
	}
}
