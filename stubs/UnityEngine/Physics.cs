// Stand-in for the game engine's 3D physics queries (UnityEngine): box colliders with world bounds,
// Physics.Raycast (nearest hit, layer mask) and Collider.Raycast.
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Carries only the collider and the distance, whereas Unity's RaycastHit also gives the hit
	/// point, the normal and more.
	/// </summary>
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		/// <summary>
		/// This is always the collider's own transform, whereas Unity gives the attached
		/// Rigidbody's transform when there is one.
		/// </summary>
		public Transform transform => collider != null ? collider.transform : null;
	}

	public abstract class Collider : Behaviour
	{
		[field: SerializeField] public bool isTrigger { get; set; }

		public abstract Bounds bounds { get; }

		/// <summary>A ray that starts inside the box does not hit it.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Bounds b = bounds;
			if (b.Contains(ray.origin) || !Ray.IntersectBox(ray.origin, ray.direction, b.min, b.max, 3, out float enter) || enter > maxDistance)
				return false;
			hitInfo = new RaycastHit { collider = this, distance = enter };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		[field: SerializeField] public Vector3 center { get; set; }
		[field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

		/// <summary>The axis-aligned box around the eight transformed corners.</summary>
		public override Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 e = size / 2;
				Bounds b = new Bounds(m.MultiplyPoint3x4(center - e), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
				return b;
			}
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (var c in Engine.ActiveComponents().OfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0))
				if (c.Raycast(ray, out var hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			return found;
		}
	}
}
