// Stand-in for Unity's 2D physics (Box2D): Unity can't be had here. A plain version: bodies integrated each
// fixed step, colliders overlapping as boxes, trigger and collision messages to both sides (a collision's as it
// starts, before the bodies are stopped), a dynamic body pushed out of a solid collider, distance joints, a point raycast.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public bool isKinematic;
		public float gravityScale = 1f, mass = 1f, drag;
		internal Vector2 _Force;

		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public void AddForce(Vector2 force) { _Force += force; }
		/// <summary>
		/// Only subtracts the body's position and ignores its rotation, whereas Unity turns the
		/// world point into the body's local space, rotation included.
		/// </summary>
		public Vector2 GetPoint(Vector2 point) { return point - position; }
		internal bool Dynamic { get { return !isKinematic; } }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal virtual Vector2 LocalSize { get { return Vector2.zero; } }
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, LocalSize)); }
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override Vector2 LocalSize { get { return size; } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Vector2 LocalSize { get { return new Vector2(radius * 2, radius * 2); } }
	}

	public class DistanceJoint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public float distance = 1f;
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Vector2 relativeVelocity;
		public ContactPoint2D[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		static HashSet<(Collider2D, Collider2D)> _Contacts = new HashSet<(Collider2D, Collider2D)>();
		const float Skin = 0.01f;

		internal static void Reset() { _Contacts.Clear(); gravity = new Vector2(0, -9.81f); }

		static List<T> Live<T>() where T : Component
		{
			return World.SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go._components.OfType<T>())
				.Where(c => !c._destroyed && (!(c is Behaviour b) || b.enabled)).ToList();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			// The direction is ignored and no ray is cast: only a collider whose bounds contain
			// the origin is hit, while Unity casts along the direction. The point is the origin
			// even on a miss.
			var hit = Live<Collider2D>().FirstOrDefault(c => c.bounds.Contains(origin));
			return new RaycastHit2D { collider = hit, point = origin };
		}

		static bool Overlap(Bounds a, Bounds b, float skin)
		{
			return a.min.x < b.max.x + skin && b.min.x < a.max.x + skin && a.min.y < b.max.y + skin && b.min.y < a.max.y + skin;
		}

		internal static void Step(float dt)
		{
			foreach (var body in Live<Rigidbody2D>())
			{
				// Kinematic bodies stay where they are here, while in Unity a kinematic body still
				// moves by its velocity.
				if (body.Dynamic)
				{
					body.velocity += (gravity * body.gravityScale + body._Force / body.mass) * dt;
					body.velocity *= 1f / (1f + dt * body.drag);
					body.position += body.velocity * dt;
				}
				body._Force = Vector2.zero;
			}
			foreach (var joint in Live<DistanceJoint2D>()) Constrain(joint);

			var colliders = Live<Collider2D>();
			var now = new HashSet<(Collider2D, Collider2D)>();
			var events = new List<System.Action>();
			for (var i = 0; i < colliders.Count; i++)
				for (var j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					var trigger = a.isTrigger || b.isTrigger;
					if (ra == rb || (trigger ? ra == null && rb == null : !(ra != null && ra.Dynamic) && !(rb != null && rb.Dynamic))) continue;
					if (!Overlap(a.bounds, b.bounds, trigger ? 0 : Skin)) continue;
					now.Add((a, b));
					var started = !_Contacts.Contains((a, b));
					if (trigger)
					{
						if (started) events.Add(() => { Tell(a, "OnTriggerEnter2D", b); Tell(b, "OnTriggerEnter2D", a); });
						continue;
					}
					Vector2 va = ra != null ? ra.velocity : Vector2.zero, vb = rb != null ? rb.velocity : Vector2.zero;
					if (started)
					{
						var point = new[] { new ContactPoint2D { point = ContactPoint(a.bounds, b.bounds) } };
						Tell(a, "OnCollisionEnter2D", new Collision2D { collider = b, relativeVelocity = vb - va, contacts = point });
						Tell(b, "OnCollisionEnter2D", new Collision2D { collider = a, relativeVelocity = va - vb, contacts = point });
					}
					PushOut(a, ra, b, rb);
				}
			// Only trigger exits are sent. OnCollisionExit2D and the Stay messages never come
			// here, unlike in Unity.
			foreach (var (a, b) in _Contacts.Where(p => !now.Contains(p) && p.Item1.isTrigger | p.Item2.isTrigger && p.Item1 != null && p.Item2 != null).ToList())
				events.Add(() => { Tell(a, "OnTriggerExit2D", b); Tell(b, "OnTriggerExit2D", a); });
			_Contacts = now;
			events.ForEach(e => e());
		}

		static void Tell(Collider2D collider, string message, object other)
		{
			if (collider == null) return;
			collider.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			var body = collider.attachedRigidbody;
			if (body != null && body.gameObject != collider.gameObject) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		static Vector2 ContactPoint(Bounds a, Bounds b)
		{
			return new Vector2((Mathf.Max(a.min.x, b.min.x) + Mathf.Min(a.max.x, b.max.x)) / 2, (Mathf.Max(a.min.y, b.min.y) + Mathf.Min(a.max.y, b.max.y)) / 2);
		}

		/// <summary>Moves the dynamic side(s) out of the overlap along the shallower axis and stops them along it (resting on a surface halves the sliding speed).</summary>
		static void PushOut(Collider2D a, Rigidbody2D ra, Collider2D b, Rigidbody2D rb)
		{
			Bounds ba = a.bounds, bb = b.bounds;
			float dx = Mathf.Min(ba.max.x, bb.max.x) - Mathf.Max(ba.min.x, bb.min.x), dy = Mathf.Min(ba.max.y, bb.max.y) - Mathf.Max(ba.min.y, bb.min.y);
			bool alongX = dx < dy;
			var sign = alongX ? Mathf.Sign(ba.center.x - bb.center.x) : Mathf.Sign(ba.center.y - bb.center.y);
			var push = (alongX ? new Vector2(Mathf.Max(dx, 0), 0) : new Vector2(0, Mathf.Max(dy, 0))) * sign;
			bool movesA = ra != null && ra.Dynamic, movesB = rb != null && rb.Dynamic;
			var share = movesA && movesB ? 0.5f : 1f;
			if (movesA) Stop(ra, push * share, alongX);
			if (movesB) Stop(rb, -push * share, alongX);
		}

		static void Stop(Rigidbody2D body, Vector2 push, bool alongX)
		{
			body.position += push;
			var v = body.velocity;
			if (alongX && v.x * push.x < 0) v.x = 0;
			if (!alongX && v.y * push.y < 0) v.y = 0;
			if (!alongX) v.x *= 0.5f;
			body.velocity = v;
		}

		/// <summary>Keeps the joint's body within its distance of the connected body, sharing the correction by mass.</summary>
		static void Constrain(DistanceJoint2D joint)
		{
			var own = joint.GetComponent<Rigidbody2D>();
			var other = joint.connectedBody;
			// With no connected body, Unity ties the joint to a fixed point in world space; here
			// the joint does nothing.
			if (own == null || other == null) return;
			var delta = other.position - own.position;
			var stretch = delta.magnitude - joint.distance;
			// Only a stretched joint is corrected, as if maxDistanceOnly were set. By default,
			// Unity also pushes bodies apart when they come closer than the distance.
			if (stretch <= 0) return;
			float wOwn = own.Dynamic ? 1f / own.mass : 0, wOther = other.Dynamic ? 1f / other.mass : 0;
			if (wOwn + wOther == 0) return;
			var n = delta.normalized;
			own.position += n * (stretch * wOwn / (wOwn + wOther));
			other.position -= n * (stretch * wOther / (wOwn + wOther));
			var separating = (other.velocity.x - own.velocity.x) * n.x + (other.velocity.y - own.velocity.y) * n.y;
			if (separating <= 0) return;
			own.velocity += n * (separating * wOwn / (wOwn + wOther));
			other.velocity -= n * (separating * wOther / (wOwn + wOther));
		}
	}
}
