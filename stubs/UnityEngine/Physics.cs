// Stand-in for Unity's physics: Collider (+Box/Sphere), Rigidbody, Collision and the Physics queries. There is no
// simulation; the queries test the colliders of the scene (enabled, on active objects, in the layer mask;
// triggers included, as in Unity) against their boxes and spheres. Each physics step sends the trigger messages
// (OnTriggerEnter/Stay/Exit) for triggers that overlap other colliders on layers that touch.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A collider shape placed by its transform. A plain Collider counts as a unit box.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }

		internal Vector3 WorldCenter { get { return transform.TransformPoint(LocalCenter); } }
		internal Vector3 HalfExtents
		{
			get
			{
				Vector3 s = transform.lossyScale, z = LocalSize;
				return new Vector3(Math.Abs(z.x * s.x), Math.Abs(z.y * s.y), Math.Abs(z.z * s.z)) * 0.5f;
			}
		}

		/// <summary>The point of the collider's axis-aligned world bounds nearest to position.</summary>
		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Vector3 c = WorldCenter, e = HalfExtents;
			Quaternion r = transform.rotation;
			Vector3 ax = r * new Vector3(e.x, 0f, 0f), ay = r * new Vector3(0f, e.y, 0f), az = r * new Vector3(0f, 0f, e.z);
			Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Vector3(Mathf.Clamp(position.x, c.x - ext.x, c.x + ext.x), Mathf.Clamp(position.y, c.y - ext.y, c.y + ext.y), Mathf.Clamp(position.z, c.z - ext.z, c.z + ext.z));
		}

		/// <summary>Distance along the ray to where it enters the shape, or -1 (also when it starts inside, as in Unity).</summary>
		internal virtual float Intersect(Ray ray, out Vector3 normal)
		{
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 o = inv * (ray.origin - WorldCenter), d = inv * ray.direction, e = HalfExtents;
			float tMin = 0f, tMax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < -e[i] || o[i] > e[i]) { normal = Vector3.zero; return -1f; } continue; }
				float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) { normal = Vector3.zero; return -1f; }
			}
			normal = Vector3.zero;
			if (axis < 0) return -1f;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			normal = transform.rotation * n;
			return tMin;
		}

		/// <summary>Whether the shape reaches within radius of point.</summary>
		internal virtual bool Overlaps(Vector3 point, float radius)
		{
			Vector3 o = Quaternion.Inverse(transform.rotation) * (point - WorldCenter), e = HalfExtents;
			Vector3 c = new Vector3(Mathf.Clamp(o.x, -e.x, e.x), Mathf.Clamp(o.y, -e.y, e.y), Mathf.Clamp(o.z, -e.z, e.z));
			return (o - c).sqrMagnitude <= radius * radius;
		}

		/// <summary>Whether the two shapes overlap (boxes by their axis-aligned world bounds).</summary>
		internal virtual bool Touches(Collider other)
		{
			if (other is SphereCollider) return other.Touches(this);
			Vector3 a = ClosestPointOnBounds(other.WorldCenter), b = other.ClosestPointOnBounds(a);
			return (a - b).sqrMagnitude <= 1e-6f;
		}

		/// <summary>The Rigidbody on this object or a parent, which the collider moves with.</summary>
		internal Rigidbody AttachedBody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if (body) return body;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	/// <summary>A sphere around the object's position.</summary>
	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override Vector3 LocalSize { get { return Vector3.one * (2f * radius); } }

		private float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		}

		internal override float Intersect(Ray ray, out Vector3 normal)
		{
			Vector3 c = WorldCenter, oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
			normal = Vector3.zero;
			if (q <= 0f) return -1f;
			float disc = b * b - q;
			if (b > 0f || disc < 0f) return -1f;
			float t = -b - (float)Math.Sqrt(disc);
			normal = (ray.GetPoint(t) - c).normalized;
			return t;
		}

		internal override bool Overlaps(Vector3 point, float radius)
		{
			float r = WorldRadius + radius;
			return (point - WorldCenter).sqrMagnitude <= r * r;
		}

		internal override bool Touches(Collider other)
		{
			return other.Overlaps(WorldCenter, WorldRadius);
		}
	}

	/// <summary>Holds the body's settings and velocity; nothing moves it.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;

		/// <summary>Pushes the body (of unit mass) away from position, weaker with distance, as one physics step of
		/// that force.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
		{
			if (isKinematic) return;
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 d = transform.position - from;
			float dist = d.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			velocity += (dist > 0f ? d / dist : Vector3.up) * (explosionForce * falloff * 0.02f);
		}

		public void Sleep() { velocity = Vector3.zero; }
	}

	/// <summary>Passed to OnCollisionEnter/Exit; the game reads nothing from it.</summary>
	public class Collision { }

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		/// <summary>The nearest collider hit within distance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			if (hits.Length == 0) return false;
			hitInfo = hits[0];
			return true;
		}

		/// <summary>Every collider hit within distance, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			return RaycastAll(new Ray(origin, direction), distance, layerMask);
		}

		private static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (ray.direction.sqrMagnitude == 0f) return hits.ToArray();
			foreach (Collider c in SceneColliders(layerMask))
			{
				Vector3 n;
				float t = c.Intersect(ray, out n);
				if (t < 0f || t > distance) continue;
				RaycastHit h = new RaycastHit();
				h.point = ray.GetPoint(t);
				h.normal = n;
				h.distance = t;
				h.collider = c;
				hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		/// <summary>The colliders that touch the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in SceneColliders(layerMask)) if (c.Overlaps(position, radius)) list.Add(c);
			return list.ToArray();
		}

		private static List<KeyValuePair<Collider, Collider>> _touching = new List<KeyValuePair<Collider, Collider>>();

		/// <summary>
		/// One physics step of trigger contacts: where a trigger and another collider overlap and at least one of them
		/// has a Rigidbody (and not the same one), both objects get OnTriggerEnter with the other collider when they
		/// come to overlap, OnTriggerStay on each later step and OnTriggerExit when they part.
		/// </summary>
		internal static void StepTriggers()
		{
			List<Collider> all = new List<Collider>(SceneColliders(-1));
			List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a || !b || !a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
					if ((!a.isTrigger && !b.isTrigger) || !LayersTouch(a.gameObject.layer, b.gameObject.layer)) continue;
					Rigidbody bodyA = a.AttachedBody, bodyB = b.AttachedBody;
					if ((!bodyA && !bodyB) || (bodyA && bodyA == bodyB) || !a.Touches(b)) continue;
					bool stay = _touching.Exists(p => (p.Key == a && p.Value == b) || (p.Key == b && p.Value == a));
					now.Add(new KeyValuePair<Collider, Collider>(a, b));
					SendTrigger(a.gameObject, stay ? "OnTriggerStay" : "OnTriggerEnter", b);
					SendTrigger(b.gameObject, stay ? "OnTriggerStay" : "OnTriggerEnter", a);
				}
			foreach (KeyValuePair<Collider, Collider> p in _touching)
			{
				if (!p.Key || !p.Value || now.Exists(n => (n.Key == p.Key && n.Value == p.Value) || (n.Key == p.Value && n.Value == p.Key))) continue;
				SendTrigger(p.Key.gameObject, "OnTriggerExit", p.Value);
				SendTrigger(p.Value.gameObject, "OnTriggerExit", p.Key);
			}
			_touching = now;
		}

		/// <summary>
		/// The project's layer collision matrix as far as the game relies on it: an attack never touches its own
		/// side (the player attack layer 18 not the player layer 12, the enemy attack layer 19 not the enemy layer 16).
		/// </summary>
		private static bool LayersTouch(int a, int b)
		{
			return !((a == 18 && b == 12) || (a == 12 && b == 18) || (a == 19 && b == 16) || (a == 16 && b == 19));
		}

		internal static void ResetContacts() { _touching = new List<KeyValuePair<Collider, Collider>>(); }

		/// <summary>As in Unity, trigger messages also reach disabled scripts.</summary>
		private static void SendTrigger(GameObject go, string message, Collider other)
		{
			foreach (Component c in go._components.ToArray())
				if (c is MonoBehaviour mb && !mb._destroyed) Lifecycle.Call(mb, message, other, true);
		}

		private static IEnumerable<Collider> SceneColliders(int layerMask)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
			}
		}
	}
}
