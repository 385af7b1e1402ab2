// Stand-in for the Unity engine's physics: colliders with real ray casts (box and sphere), Physics.Raycast
// over the scene's colliders, rigid bodies that hold their values. Nothing is simulated.
using System;

namespace UnityEngine
{
	// The game reads nothing of a hit: the collider and distance are kept for Physics.Raycast.
	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal float m_fDistance;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;

		public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

		// Casts the ray against this collider only (enabled or not, as the engine does).
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			// In the collider's local space (rotation and scale of the transform).
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float t;
			if (!LocalRaycast(o, d, out t))
				return false;
			float dist = Vector3.Distance(ray.origin, transform.TransformPoint(o + d * t));
			if (dist > maxDistance)
				return false;
			hitInfo.m_Collider = this;
			hitInfo.m_fDistance = dist;
			return true;
		}

		// Local ray (origin o, direction d): parameter t >= 0 of the first hit (0 when o is inside).
		internal abstract bool LocalRaycast(Vector3 o, Vector3 d, out float t);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t)
		{
			float tMin = 0f, tMax = float.PositiveInfinity;
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				float lo = center[i] - Math.Abs(size[i]) * 0.5f, hi = center[i] + Math.Abs(size[i]) * 0.5f;
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < lo || o[i] > hi)
						return false;
					continue;
				}
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax)
					return false;
			}
			t = tMin;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t)
		{
			t = 0f;
			Vector3 m = o - center;
			float a = Vector3.Dot(d, d), b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - radius * radius;
			if (a <= 0f)
				return false;
			float disc = b * b - a * c;
			if (disc < 0f)
				return false;
			float s = (float)Math.Sqrt(disc);
			float t0 = (-b - s) / a, t1 = (-b + s) / a;
			if (t1 < 0f)
				return false;
			t = Math.Max(t0, 0f);
			return true;
		}
	}

	public class BoxCollider2D : Behaviour
	{
		public Vector2 size = Vector2.one;
	}

	// Holds its values; forces move nothing.
	public class Rigidbody : Component
	{
		public bool detectCollisions = true;

		public Vector3 worldCenterOfMass { get { return transform.position; } }

		public void AddForceAtPosition(Vector3 force, Vector3 position) { }

		public void SetDensity(float density) { }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				RaycastHit hit;
				if (c.enabled && c.Raycast(ray, out hit, maxDistance) && (!found || hit.m_fDistance < hitInfo.m_fDistance))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2) { }
	}

	public partial class GameObject
	{
		public Collider collider { get { return GetComponent<Collider>(); } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	public partial class Component
	{
		public Collider collider { get { return GetComponent<Collider>(); } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}
}
