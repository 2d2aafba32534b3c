// Stand-in for the game engine's 2D physics (UnityEngine): axis-aligned box colliders, raycasts and
// circle casts, Rigidbody2D bodies moved in the fixed step and stopped by solid colliders, and the
// trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public abstract class Collider2D : Behaviour
	{
		[field: SerializeField] public bool isTrigger { get; set; }
		[field: SerializeField] public Vector2 offset { get; set; }

		public abstract Bounds bounds { get; }

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body && body) return body;
				return null;
			}
		}

		internal bool Live => !destroyed && enabled && go.inScene && go.activeInHierarchy;
	}

	public class BoxCollider2D : Collider2D
	{
		[field: SerializeField] public Vector2 size { get; set; } = new Vector2(1, 1);

		/// <summary>Axis-aligned: rotation is left out, the scale's sign too.</summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				var scale = new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0);
				return new Bounds(transform.position + Vector3.Scale(offset, s), Vector3.Scale(size, scale));
			}
		}
	}

	public class Rigidbody2D : Component
	{
		[field: SerializeField] public float mass { get; set; } = 1;
		[field: SerializeField] public float gravityScale { get; set; } = 1;
		[field: SerializeField] public bool isKinematic { get; set; }

		public Vector2 velocity { get; set; }
		internal Vector2 force;

		/// <summary>A force acts over the next fixed step; an impulse changes the velocity at once.</summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) velocity += force / mass;
			else this.force += force;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;

		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

		static HashSet<(Collider2D, Collider2D)> triggers = new HashSet<(Collider2D, Collider2D)>();
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		static Collider2D[] colliderCache;
		static int colliderVersion = -1;

		internal static IEnumerable<Collider2D> Colliders()
		{
			if (colliderVersion != Engine.version)
			{
				colliderCache = Engine.ActiveComponents().OfType<Collider2D>().ToArray();
				colliderVersion = Engine.version;
			}
			return colliderCache.Where(c => c.enabled);
		}

		internal static void Reset()
		{
			triggers.Clear();
			contacts.Clear();
			gravity = new Vector2(0, -9.81f);
		}

		/// <summary>Nearest collider on the ray; one that holds the origin is hit at distance 0.
		/// Triggers are hit too.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(origin, direction, distance, layerMask, 0, null, true);

		/// <summary>Sweeps a circle: each box is grown by the radius.</summary>
		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(origin, direction, distance, layerMask, radius, null, true);

		internal static RaycastHit2D Cast(Vector2 origin, Vector2 direction, float distance, int layerMask, float radius, Collider2D ignore, bool hitTriggers)
		{
			var best = new RaycastHit2D();
			Vector3 dir = direction.normalized;
			foreach (var c in Colliders())
			{
				if (c == ignore || (layerMask & (1 << c.gameObject.layer)) == 0 || (!hitTriggers && c.isTrigger)) continue;
				Bounds b = c.bounds;
				var grow = new Vector3(radius, radius, 0);
				Vector3 min = b.min - grow, max = b.max + grow;
				if (!Ray.IntersectBox(origin, dir, min, max, 2, out float enter) || enter > distance) continue;
				if (best.collider == null || enter < best.distance) best = new RaycastHit2D { collider = c, distance = enter };
			}
			return best;
		}

		static bool Overlap(Bounds a, Bounds b) =>
			a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;

		static (Collider2D, Collider2D) Pair(Collider2D a, Collider2D b) => a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);

		/// <summary>Moves the dynamic bodies one axis at a time, stops them at solid colliders, then
		/// sends the trigger and collision messages.</summary>
		internal static void Step(float dt)
		{
			var colliders = Colliders().ToList();
			var bodyOf = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
			var touching = new HashSet<(Collider2D, Collider2D)>();
			var hits = new List<(Collider2D self, Collider2D other)>();
			foreach (var body in Engine.ActiveComponents().OfType<Rigidbody2D>().ToArray())
			{
				if (body.destroyed) continue;
				if (!body.isKinematic) body.velocity += (gravity * body.gravityScale + body.force / body.mass) * dt;
				body.force = Vector2.zero;
				Vector2 move = body.velocity * dt;
				var own = colliders.Where(c => bodyOf[c] == body).ToList();
				for (int axis = 0; axis < 2; axis++)
				{
					var delta = Vector3.zero;
					delta[axis] = axis == 0 ? move.x : move.y;
					body.transform.position += delta;
					if (body.isKinematic || delta[axis] == 0) continue;
					foreach (var self in own.Where(c => !c.isTrigger))
						foreach (var other in colliders.Where(c => !c.isTrigger && bodyOf[c] != body))
						{
							Bounds a = self.bounds, b = other.bounds;
							if (!Overlap(a, b)) continue;
							var back = Vector3.zero;
							back[axis] = delta[axis] > 0 ? b.min[axis] - a.max[axis] : b.max[axis] - a.min[axis];
							body.transform.position += back;
							Vector2 v = body.velocity;
							if (axis == 0) v.x = 0; else v.y = 0;
							hits.Add((self, other));
							body.velocity = v;
							touching.Add(Pair(self, other));
						}
				}
			}
			foreach (var (self, other) in hits)
			{
				if (contacts.Contains(Pair(self, other)) || self.destroyed || other.destroyed) continue;
				contacts.Add(Pair(self, other));
				self.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = other });
				other.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = self });
			}
			contacts = touching;

			var overlapping = new HashSet<(Collider2D, Collider2D)>();
			var boundsOf = colliders.ToDictionary(c => c, c => c.bounds);
			foreach (var a in colliders.Where(c => bodyOf[c] != null))
				foreach (var b in colliders)
					if ((a.isTrigger || b.isTrigger) && bodyOf[a] != bodyOf[b] && Overlap(boundsOf[a], boundsOf[b]))
						overlapping.Add(Pair(a, b));
			foreach (var (a, b) in triggers.Except(overlapping).ToArray())
				if (!a.destroyed && !b.destroyed)
				{
					a.gameObject.SendMessage("OnTriggerExit2D", b);
					b.gameObject.SendMessage("OnTriggerExit2D", a);
				}
			foreach (var (a, b) in overlapping.Except(triggers).ToArray())
			{
				if (!a.Live || !b.Live) continue;
				a.gameObject.SendMessage("OnTriggerEnter2D", b);
				if (b.Live && a.Live) b.gameObject.SendMessage("OnTriggerEnter2D", a);
			}
			triggers = overlapping;
		}
	}
}
