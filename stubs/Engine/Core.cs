// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour), its messages by name, lifecycle, coroutines, Invoke, Instantiate and scene loading.
// Unity itself can't be had here; this does the same work for the game's scripts and the host in example/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool _destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a._destroyed, bNull = (object)b == null || b._destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Returns only the name; Unity's Object.ToString also appends the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)World.Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return World.Clone(original, position); }
		public static void Destroy(Object obj, float t = 0f) { if (obj != null) World.PendingDestroys.Add((obj, Time.time + t)); }
		public static void DontDestroyOnLoad(Object target) { World.GameObjectOf(target).transform.root.gameObject._keep = true; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in World.SceneObjects())
				if (go.activeInHierarchy)
					foreach (var c in go._components)
						if (type.IsInstanceOfType(c)) return c;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true, _prefab, _keep;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			var ui = components.Contains(typeof(RectTransform));
			transform = ui ? new RectTransform() : new Transform();
			transform.gameObject = this;
			_components.Add(transform);
			World.Objects.Add(this);
			foreach (var type in components.Where(t => t != typeof(RectTransform))) AddComponent(type);
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy { get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			World.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			_components.Add(c);
			World.Refresh(this);
			return c;
		}

		public Component GetComponent(Type type) { return _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return _components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			foreach (var go in World.Subtree(this))
				if (includeInactive || go.activeInHierarchy) found.AddRange(go.GetComponents<T>());
			return found.ToArray();
		}
		public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>()); }
		public T GetComponentInParent<T>()
		{
			// This stub checks every parent, active or not; Unity's GetComponentInParent without
			// includeInactive returns components only from active objects.
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			World.Message(new[] { this }, methodName, value, options);
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			World.Message(World.Subtree(this).Where(go => go.activeInHierarchy), methodName, parameter, options);
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public static GameObject Find(string name) { return World.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy); }
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return World.SceneObjects().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { gameObject.GetComponentsInChildren(results); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, parameter, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, options); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> _children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

		public Vector3 position
		{
			// Parent rotation is ignored here; Unity's Transform also rotates the local position
			// by the parent's rotation.
			get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
			set { localPosition = _parent == null ? value : Vector3.Divide(value - _parent.position, _parent.lossyScale); }
		}

		public void Translate(Vector3 translation) { position += translation; }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 worldPosition = position, worldScale = lossyScale;
			if (_parent != null) _parent._children.Remove(this);
			_parent = parent;
			if (parent != null) parent._children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				localScale = parent == null ? worldScale : Vector3.Divide(worldScale, parent.lossyScale);
			}
			World.Refresh(gameObject);
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place in this stub, whereas Unity reorders root objects
			// in the scene.
			if (_parent == null) return;
			_parent._children.Remove(this);
			_parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb) World.Refresh(mb); }
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _on, _started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = World.FindMethod(GetType(), methodName);
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return World.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { World.Coroutines.ForEach(c => { if (c.Owner == this && c.Name == methodName) c.Done = true; }); }
		public void StopAllCoroutines() { World.Coroutines.ForEach(c => { if (c.Owner == this) c.Done = true; }); }
		public void Invoke(string methodName, float time) { World.Invokes.Add((this, methodName, Time.time + time)); }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal string Name;
		internal bool Done;
		internal float ResumeAt;
	}

	/// <summary>The engine's side of the loop: the objects of the scene, the frame, messages by name.</summary>
	internal static class World
	{
		internal static List<GameObject> Objects = new List<GameObject>();
		internal static List<Coroutine> Coroutines = new List<Coroutine>();
		internal static List<(MonoBehaviour Target, string Method, float At)> Invokes = new List<(MonoBehaviour, string, float)>();
		internal static List<(Object Target, float At)> PendingDestroys = new List<(Object, float)>();
		internal static Action SceneBuilder;
		internal static bool Building, LoadPending, FocusPending, QuitRequested;
		static readonly Dictionary<(Type, string), MethodInfo> _Methods = new Dictionary<(Type, string), MethodInfo>();

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return Objects.ToList().Where(go => !go._destroyed && !go.transform.root.gameObject._prefab);
		}

		internal static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (var child in go.transform._children.ToList())
				foreach (var g in Subtree(child.gameObject)) yield return g;
		}

		internal static IEnumerable<MonoBehaviour> Behaviours(IEnumerable<GameObject> objects)
		{
			return objects.SelectMany(go => go._components.OfType<MonoBehaviour>()).Where(mb => !mb._destroyed).ToList();
		}

		internal static GameObject GameObjectOf(Object o) { return o as GameObject ?? ((Component)o).gameObject; }

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (_Methods.TryGetValue((type, name), out var found)) return found;
			MethodInfo m = null;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return _Methods[(type, name)] = m;
		}

		internal static void Log(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Debug.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		/// <summary>Calls a message by name, as Unity does: private methods too, a coroutine if it returns one.</summary>
		internal static bool Send(MonoBehaviour mb, string name, object arg = null)
		{
			var m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			try
			{
				var result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine) StartCoroutine(mb, routine, null);
			}
			catch (Exception e) { Log(e); }
			return true;
		}

		internal static void Message(IEnumerable<GameObject> objects, string name, object arg, SendMessageOptions options)
		{
			var received = false;
			foreach (var mb in Behaviours(objects)) received |= Send(mb, name, arg);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		/// <summary>Brings each script of the object and its children to the state Unity gives it: Awake once active, OnEnable/OnDisable as it turns on and off.</summary>
		internal static void Refresh(GameObject go)
		{
			foreach (var mb in Behaviours(Subtree(go))) Refresh(mb);
		}

		internal static void Refresh(MonoBehaviour mb)
		{
			var go = mb.gameObject;
			if (Building || go.transform.root.gameObject._prefab) return;
			if (!mb._awoken && go.activeInHierarchy && !mb._destroyed)
			{
				mb._awoken = true;
				Send(mb, "Awake");
			}
			var on = mb._awoken && !mb._destroyed && mb._enabled && go.activeInHierarchy;
			if (on != mb._on)
			{
				mb._on = on;
				Send(mb, on ? "OnEnable" : "OnDisable");
			}
			if (!go.activeInHierarchy || mb._destroyed) Coroutines.ForEach(c => { if (c.Owner == mb) c.Done = true; });
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { Owner = owner, Routine = routine, Name = name };
			Coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			try
			{
				if (!c.Routine.MoveNext()) { c.Done = true; return; }
				if (c.Routine.Current is WaitForSeconds w) c.ResumeAt = Time.time + w.Seconds;
			}
			catch (Exception e) { Log(e); c.Done = true; }
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (var c in Coroutines.ToList())
			{
				if (c.Done || c.Owner == null || !c.Owner.gameObject.activeInHierarchy) { c.Done = true; continue; }
				var wait = c.Routine.Current;
				if (endOfFrame != wait is WaitForEndOfFrame) continue;
				if (wait is WaitForSeconds && Time.time < c.ResumeAt) continue;
				if (wait is Coroutine other && !other.Done) continue;
				if (wait is WWW www) www.WaitUntilDone();
				Step(c);
			}
			Coroutines.RemoveAll(c => c.Done);
		}

		/// <summary>Copies an object the way Unity's Instantiate does: the whole hierarchy, engine components with their state, of scripts the serialized fields; references inside the copy point to the copies.</summary>
		internal static Object Clone(Object original, Vector3? position)
		{
			var source = GameObjectOf(original);
			var map = new Dictionary<Object, Object>();
			var sources = Subtree(source).ToList();
			foreach (var go in sources)
			{
				var copy = new GameObject(go == source ? go.name + "(Clone)" : go.name) { tag = go.tag, _activeSelf = go._activeSelf };
				copy._components.Clear();
				map[go] = copy;
				foreach (var c in go._components.Where(c => !c._destroyed))
				{
					var cc = c is MonoBehaviour ? (Component)Activator.CreateInstance(c.GetType()) : (Component)c.MemberwiseCloneComponent();
					cc.gameObject = copy;
					copy._components.Add(cc);
					map[c] = cc;
					if (cc is Transform t) { copy.transform = t; t._children = new List<Transform>(); }
				}
			}
			foreach (var go in sources)
				foreach (var c in go._components.Where(c => !c._destroyed))
				{
					var cc = (Component)map[c];
					if (c is Transform t)
					{
						var ct = (Transform)cc;
						ct._parent = go == source ? null : (Transform)map[t._parent];
						ct._parent?._children.Add(ct);
						continue;
					}
					if (c is Behaviour b) ((Behaviour)cc)._enabled = b._enabled;
					for (var type = c.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
						foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (!(c is MonoBehaviour) || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
								f.SetValue(cc, CopyValue(f.GetValue(c), map));
				}
			var root = ((GameObject)map[source]).transform;
			root.localPosition = position ?? source.transform.position;
			root.localScale = source.transform.lossyScale;
			Refresh(root.gameObject);
			return map[original];
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
				case Events.UnityEventBase e: return e.CopyFor(map);
				case Array a:
					var array = (Array)a.Clone();
					for (var i = 0; i < array.Length; i++) array.SetValue(CopyValue(array.GetValue(i), map), i);
					return array;
				case IList list when value.GetType().IsGenericType:
					var newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (var item in list) newList.Add(CopyValue(item, map));
					return newList;
			}
			var type = value.GetType();
			if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Namespace != "UnityEngine")
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(value, CopyValue(f.GetValue(value), map));
			return value;
		}

		static void DestroyNow(Object target)
		{
			if (target._destroyed) return;
			if (target is Component c && !(c is Transform))
			{
				c._destroyed = true;
				if (c is MonoBehaviour mb) { Refresh(mb); if (mb._awoken) Send(mb, "OnDestroy"); }
				c.gameObject._components.Remove(c);
				return;
			}
			var root = GameObjectOf(target);
			var all = Subtree(root).ToList();
			foreach (var go in all) go._destroyed = true;
			foreach (var go in all)
				foreach (var comp in go._components.ToList()) { comp._destroyed = true; if (comp is MonoBehaviour mb) { Refresh(mb); if (mb._awoken) Send(mb, "OnDestroy"); } }
			root.transform._parent?._children.Remove(root.transform);
			Objects.RemoveAll(go => go._destroyed);
		}

		static void ProcessDestroys(bool all)
		{
			foreach (var d in PendingDestroys.ToList())
				if (all || d.At <= Time.time) { PendingDestroys.Remove(d); DestroyNow(d.Target); }
		}

		internal static void LoadScene(bool first)
		{
			foreach (var go in SceneObjects().Where(go => go.transform.parent == null && !go._keep).ToList()) DestroyNow(go);
			var before = new HashSet<GameObject>(Objects);
			Building = true;
			try { SceneBuilder(); }
			finally { Building = false; }
			foreach (var go in Objects.Where(go => !before.Contains(go) && go.transform.parent == null).ToList()) Refresh(go);
			ProcessDestroys(true);
			// The level index is always passed as 0 here; Unity passes the index of the level that
			// was loaded.
			if (!first) foreach (var mb in Behaviours(SceneObjects().Where(go => go.activeInHierarchy))) Send(mb, "OnLevelWasLoaded", 0);
		}

		/// <summary>One frame in Unity's order.</summary>
		internal static void Frame()
		{
			Time.BeginFrame();
			if (FocusPending)
			{
				FocusPending = false;
				foreach (var mb in Behaviours(SceneObjects().Where(go => go.activeInHierarchy))) Send(mb, "OnApplicationFocus", true);
			}
			var behaviours = Behaviours(SceneObjects());
			foreach (var mb in behaviours.Where(mb => mb._on && !mb._started && !mb._destroyed)) { mb._started = true; Send(mb, "Start"); }
			// Only Physics2D is stepped at the fixed rate; scripts get no FixedUpdate message in
			// this stub, unlike Unity.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Physics2D.Step(Time.fixedDeltaTime);
			}
			foreach (var mb in behaviours.Where(mb => mb._on && mb._started && !mb._destroyed)) Send(mb, "Update");
			foreach (var i in Invokes.Where(i => i.At <= Time.time).ToList())
			{
				Invokes.Remove(i);
				if (i.Target != null) Send(i.Target, i.Method);
			}
			ResumeCoroutines(false);
			foreach (var mb in behaviours.Where(mb => mb._on && mb._started && !mb._destroyed)) Send(mb, "LateUpdate");
			GUI.Labels.Clear();
			// OnGUI is sent once per frame here; Unity calls it once for each GUI event, at least
			// a layout and a repaint pass.
			foreach (var mb in behaviours.Where(mb => mb._on && mb._started && !mb._destroyed)) Send(mb, "OnGUI");
			GUI.PendingClick = null;
			ResumeCoroutines(true);
			ProcessDestroys(false);
			if (LoadPending) { LoadPending = false; LoadScene(false); }
			Input.EndFrame();
		}
	}

	internal static class CloneExtensions
	{
		static readonly MethodInfo _MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		internal static object MemberwiseCloneComponent(this Component c) { return _MemberwiseClone.Invoke(c, null); }
	}
}
