// Stand-in for the Unity engine's physics: colliders with real ray casts (box and sphere), Physics.Raycast
// over the scene's colliders, rigid bodies that hold their values. Nothing is simulated.
using System;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Vector3 point;
		public Vector3 normal;
		public float distance;

		public Collider collider { get { return m_Collider; } }

		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }

		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

		// Casts the ray against this collider only (enabled or not, as the engine does).
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			// In the collider's local space (rotation and scale of the transform).
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float t;
			Vector3 n;
			if (!LocalRaycast(o, d, out t, out n))
				return false;
			Vector3 point = transform.TransformPoint(o + d * t);
			float dist = Vector3.Distance(ray.origin, point);
			if (dist > maxDistance)
				return false;
			hitInfo.m_Collider = this;
			hitInfo.point = point;
			hitInfo.distance = dist;
			hitInfo.normal = (transform.TransformPoint(o + d * t + n) - point).normalized;
			return true;
		}

		// Local ray (origin o, direction d): parameter t of the first hit at t >= 0 and the local normal there.
		internal abstract bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 normal);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			float tMin = 0f, tMax = float.PositiveInfinity;
			int axisMin = -1;
			float signMin = 0f;
			t = 0f;
			normal = Vector3.zero;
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
				float sign = -1f;
				if (t1 > t2)
				{
					float s = t1;
					t1 = t2;
					t2 = s;
					sign = 1f;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					axisMin = i;
					signMin = sign;
				}
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax)
					return false;
			}
			t = tMin;
			// A ray starting inside the box hits at its origin.
			if (axisMin >= 0)
				normal[axisMin] = signMin;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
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
			t = t0 >= 0f ? t0 : 0f;
			normal = (o + d * t - center).normalized;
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
				if (c.enabled && c.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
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
