// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and the standard
// assets' blur effect: Unity can't be had here. Graphics only keep their state; events really call their
// runtime listeners and their persistent ones (target object + method name, as a scene stores them).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		List<(Object Target, string Method, object Argument)> _Persistent = new List<(Object, string, object)>();

		/// <summary>What the editor stores: a target object and a public method's name, with an optional fixed argument.</summary>
		public void AddPersistentListener(Object target, string methodName, object argument = null) { _Persistent.Add((target, methodName, argument)); }

		protected void InvokePersistent(object dynamicArgument)
		{
			foreach (var (target, methodName, argument) in _Persistent.ToList())
			{
				if (target == null) continue;
				var m = target.GetType().GetMethods().First(x => x.Name == methodName && x.GetParameters().Length <= 1);
				Call(() => m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { argument ?? dynamicArgument }));
			}
		}

		protected static void Call(Action call)
		{
			try { call(); }
			catch (Exception e) { World.Log(e); }
		}

		static Object Remap(Object o, Dictionary<Object, Object> map) { return o != null && map.TryGetValue(o, out var copy) ? copy : o; }

		protected abstract void ClearRuntimeListeners();

		internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
		{
			var copy = (UnityEventBase)MemberwiseClone();
			copy._Persistent = _Persistent.Select(p => (Remap(p.Target, map), p.Method, p.Argument is Object o ? Remap(o, map) : p.Argument)).ToList();
			copy.ClearRuntimeListeners();
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> _Calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { _Calls.Add(call); }
		protected override void ClearRuntimeListeners() { _Calls = new List<UnityAction>(); }
		public void Invoke()
		{
			InvokePersistent(null);
			foreach (var call in _Calls.ToList()) Call(() => call());
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> _Calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { _Calls.Add(call); }
		protected override void ClearRuntimeListeners() { _Calls = new List<UnityAction<T0>>(); }
		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0);
			foreach (var call in _Calls.ToList()) Call(() => call(arg0));
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	/// <summary>UI raycasting belongs to the renderer, which is not rebuilt: nothing is hit.</summary>
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
	}

	public class PointerEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public static ColorBlock defaultColorBlock
		{
			// All four colours are white here, whereas Unity's default block uses light greys for
			// highlighted and pressed and a half-transparent grey for disabled.
			get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, disabledColor = Color.white }; }
		}
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		string _Text = string.Empty;

		public string text
		{
			get { return _Text; }
			set
			{
				value = value ?? string.Empty;
				if (_Text == value) return;
				_Text = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ScrollRect : Behaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public Vector2 velocity;
		public bool vertical = true;
		/// <summary>
		/// A plain field: setting it moves no content and fires no onValueChanged, unlike Unity's
		/// property.
		/// </summary>
		public float verticalNormalizedPosition = 1f;
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}

	public abstract class BaseVertexEffect : UIBehaviour
	{
		public abstract void ModifyVertices(List<UIVertex> verts);
	}
}

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>The standard assets' blur: a camera effect of the renderer, which only keeps its state here.</summary>
	public class BlurOptimized : UnityEngine.Behaviour { }
}
