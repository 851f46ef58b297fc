// Stand-in for UnityEngine's physics: sphere and box colliders (boxes as their world-aligned bounds),
// 2D box and circle colliders, raycasts and linecasts, and trigger messages (OnTriggerEnter / Stay / Exit)
// between overlapping enabled colliders, one of them a trigger, sent once a frame by Engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float d) { return origin + direction * d; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	// like Unity's, a ray that starts inside a collider does not hit it
	public abstract class Collider : Component
	{
		[SerializeField] bool enabledFlag = true;
		public bool isTrigger;
		public Vector3 center;
		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		// the world-aligned half size of the shape
		internal abstract Vector3 Extents { get; }
		internal abstract float? Hit(Ray ray);

		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			float? d = Hit(ray);
			hit = new RaycastHit();
			if (d == null || d > maxDistance) return false;
			hit = new RaycastHit { collider = this, distance = d.Value, point = ray.GetPoint(d.Value) };
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
		internal override Vector3 Extents { get { float r = WorldRadius; return new Vector3(r, r, r); } }
		internal override float? Hit(Ray ray)
		{
			Vector3 oc = ray.origin - WorldCenter;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
			if (c <= 0) return null;
			float disc = b * b - c;
			if (disc < 0 || b > 0) return null;
			return -b - Mathf.Sqrt(disc);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override Vector3 Extents
		{
			get
			{
				Vector3 s = transform.lossyScale, e = Vector3.zero;
				Quaternion q = transform.rotation;
				for (int i = 0; i < 3; i++)
				{
					Vector3 axis = Vector3.zero;
					axis[i] = s[i] * size[i] / 2;
					Vector3 w = q * axis;
					e += new Vector3(Mathf.Abs(w.x), Mathf.Abs(w.y), Mathf.Abs(w.z));
				}
				return e;
			}
		}
		internal override float? Hit(Ray ray)
		{
			Vector3 c = WorldCenter, e = Extents;
			float near = 0, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = c[i] - e[i], hi = c[i] + e[i];
				if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) return null; continue; }
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
				if (near > far) return null;
			}
			return near > 0 ? near : (float?)null;
		}
	}

	public abstract class Collider2D : Component
	{
		[SerializeField] bool enabledFlag = true;
		public bool isTrigger;
		public Vector2 offset;
		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
		public abstract bool OverlapPoint(Vector2 point);
		internal Vector2 WorldCenter { get { return transform.TransformPoint(offset); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public override bool OverlapPoint(Vector2 p)
		{
			Vector2 local = transform.InverseTransformPoint(new Vector3(p.x, p.y, transform.position.z)) - (Vector3)offset;
			return Mathf.Abs(local.x) <= size.x / 2 && Mathf.Abs(local.y) <= size.y / 2;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		public override bool OverlapPoint(Vector2 p)
		{
			Vector3 s = transform.lossyScale;
			return (p - WorldCenter).magnitude <= radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		static IEnumerable<Collider> Live(int mask)
		{
			return Engine.FindAll(typeof(Collider)).Cast<Collider>().Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hit = new RaycastHit { distance = float.PositiveInfinity };
			foreach (Collider c in Live(layerMask))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, maxDistance) && h.distance < hit.distance) hit = h;
			}
			return hit.collider != null;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(start, end - start), out hit, (end - start).magnitude, layerMask);
		}

		static bool Overlap(Collider a, Collider b)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null && sb != null) return (sa.WorldCenter - sb.WorldCenter).magnitude <= sa.WorldRadius + sb.WorldRadius;
			if (sa != null || sb != null)
			{
				SphereCollider s = sa ?? sb;
				Collider box = sa != null ? b : a;
				Vector3 c = box.WorldCenter, e = box.Extents, p = s.WorldCenter, q = p;
				for (int i = 0; i < 3; i++) q[i] = Mathf.Clamp(p[i], c[i] - e[i], c[i] + e[i]);
				return (q - p).magnitude <= s.WorldRadius;
			}
			Vector3 ca = a.WorldCenter, cb = b.WorldCenter, ea = a.Extents, eb = b.Extents;
			for (int i = 0; i < 3; i++) if (Mathf.Abs(ca[i] - cb[i]) > ea[i] + eb[i]) return false;
			return true;
		}

		// run by Engine once a frame, before Update
		internal static void SendTriggers()
		{
			List<Collider> all = Live(~0).ToList();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					// A pair needs only one trigger and two different GameObjects, with no
					// Rigidbody asked for, unlike Unity, which sends trigger messages only when
					// one of the pair has a Rigidbody.
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b)) now.Add(Tuple.Create(a, b));
				}
			foreach (var p in now)
			{
				string message = touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(p.Item1, message, p.Item2);
				Send(p.Item2, message, p.Item1);
			}
			foreach (var p in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2 && all.Contains(p.Item1) && all.Contains(p.Item2)))
			{
				Send(p.Item1, "OnTriggerExit", p.Item2);
				Send(p.Item2, "OnTriggerExit", p.Item1);
			}
			touching = now;
		}

		static void Send(Collider to, string message, Collider other)
		{
			if (!to || !other) return;
			foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
				if (b.awakened && !b.destroyed) Engine.Call(b, message, other);
		}
	}

	public static class Physics2D
	{
		/// <summary>
		/// Direction and distance are ignored here: the result is the first enabled Collider2D that
		/// contains origin, with point set to origin, whereas Unity casts along direction up to
		/// distance.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = 0)
		{
			Collider2D hit = Engine.FindAll(typeof(Collider2D)).Cast<Collider2D>().FirstOrDefault(c => c.enabled && c.OverlapPoint(origin));
			return new RaycastHit2D { collider = hit, point = origin };
		}
		public static Collider2D OverlapPoint(Vector2 point) { return Raycast(point, Vector2.zero).collider; }
	}
}
