// Stand-in for the Unity engine's physics: colliders with real ray casts (box and sphere), Physics.Raycast
// over the scene's colliders, and trigger contacts reported at each fixed step (OnTriggerEnter/Stay/Exit);
// rigid bodies hold their values and nothing is moved by forces.
using System;
using System.Collections.Generic;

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
		public bool isTrigger;

		public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

		// Casts the ray against this collider only; a disabled collider or one of an inactive object is not hit.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy)
				return false;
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

		// The shape in the world: a sphere (centre, radius) or a box (centre, axes, half sizes).
		internal abstract void WorldShape(out Vector3 c, out Vector3[] axes, out Vector3 half, out float radius);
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

		internal override void WorldShape(out Vector3 c, out Vector3[] axes, out Vector3 half, out float radius)
		{
			c = transform.TransformPoint(center);
			Quaternion q = transform.rotation;
			axes = new Vector3[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward };
			Vector3 s = transform.lossyScale;
			half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
			radius = -1f;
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

		internal override void WorldShape(out Vector3 c, out Vector3[] axes, out Vector3 half, out float r)
		{
			c = transform.TransformPoint(center);
			axes = null;
			half = Vector3.zero;
			Vector3 s = transform.lossyScale;
			r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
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

		static readonly HashSet<(Collider, Collider)> s_vIgnored = new HashSet<(Collider, Collider)>();
		static Dictionary<(Collider, Collider), bool> s_vContacts = new Dictionary<(Collider, Collider), bool>();

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			s_vIgnored.Add((collider1, collider2));
			s_vIgnored.Add((collider2, collider1));
		}

		// The engine's part at each fixed step: enabled colliders of active objects that overlap, one a trigger and
		// one side with a Rigidbody, get OnTriggerEnter on the step they meet, OnTriggerStay after, OnTriggerExit when
		// they part, are disabled or gone.
		internal static void ReportTriggers()
		{
			List<Collider> vAll = new List<Collider>();
			List<Rigidbody> vBodies = new List<Rigidbody>();
			foreach (Object o in Scene.FindObjects(typeof(Collider)))
			{
				Collider c = (Collider)o;
				Rigidbody rb = c.attachedRigidbody;
				if (c.enabled && (rb == null || rb.detectCollisions))
				{
					vAll.Add(c);
					vBodies.Add(rb);
				}
			}
			Dictionary<(Collider, Collider), bool> vNow = new Dictionary<(Collider, Collider), bool>();
			for (int i = 0; i < vAll.Count; i++)
				for (int j = i + 1; j < vAll.Count; j++)
				{
					Collider a = vAll[i], b = vAll[j];
					if ((a.isTrigger || b.isTrigger) && vBodies[i] != vBodies[j]
						&& !s_vIgnored.Contains((a, b)) && Overlap(a, b))
						vNow[(a, b)] = true;
				}
			Dictionary<(Collider, Collider), bool> vBefore = s_vContacts;
			s_vContacts = vNow;
			foreach ((Collider, Collider) p in vNow.Keys)
				Report(p.Item1, p.Item2, vBefore.Remove(p) || vBefore.Remove((p.Item2, p.Item1)) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach ((Collider, Collider) p in vBefore.Keys)
				Report(p.Item1, p.Item2, "OnTriggerExit");
		}

		// Both sides get the message with the other's collider: on the collider's object, and on its body's object above it.
		static void Report(Collider a, Collider b, string message)
		{
			Tell(a, b, message);
			Tell(b, a, message);
		}

		static void Tell(Collider c, Collider other, string message)
		{
			if (!c || !c.gameObject.activeInHierarchy)
				return;
			Messages.Send(c.gameObject, message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != c.gameObject && rb.gameObject.activeInHierarchy)
				Messages.Send(rb.gameObject, message, other, SendMessageOptions.DontRequireReceiver);
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 ca, ha, cb, hb;
			Vector3[] xa, xb;
			float ra, rb;
			a.WorldShape(out ca, out xa, out ha, out ra);
			b.WorldShape(out cb, out xb, out hb, out rb);
			if (xa == null && xb == null)
				return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
			if (xa == null)
				return SphereInBox(ca, ra, cb, xb, hb);
			if (xb == null)
				return SphereInBox(cb, rb, ca, xa, ha);
			// Two boxes: no separating axis among their faces' normals and the cross products of their edges.
			List<Vector3> vAxes = new List<Vector3>(xa);
			vAxes.AddRange(xb);
			foreach (Vector3 u in xa)
				foreach (Vector3 v in xb)
				{
					Vector3 w = Vector3.Cross(u, v);
					if (w.sqrMagnitude > 1e-6f)
						vAxes.Add(w);
				}
			Vector3 d = cb - ca;
			foreach (Vector3 l in vAxes)
				if (Math.Abs(Vector3.Dot(d, l)) > Reach(xa, ha, l) + Reach(xb, hb, l))
					return false;
			return true;
		}

		// Half the box's length along the direction l.
		static float Reach(Vector3[] axes, Vector3 half, Vector3 l)
		{
			return Math.Abs(Vector3.Dot(axes[0], l)) * half.x + Math.Abs(Vector3.Dot(axes[1], l)) * half.y + Math.Abs(Vector3.Dot(axes[2], l)) * half.z;
		}

		// The box's point nearest the sphere's centre lies within the radius.
		static bool SphereInBox(Vector3 c, float r, Vector3 cb, Vector3[] axes, Vector3 half)
		{
			Vector3 d = c - cb, nearest = cb;
			for (int i = 0; i < 3; i++)
				nearest += axes[i] * Mathf.Clamp(Vector3.Dot(d, axes[i]), -half[i], half[i]);
			return (c - nearest).sqrMagnitude <= r * r;
		}

		// A new run forgets the contacts and ignored pairs of the last.
		internal static void Reset()
		{
			s_vIgnored.Clear();
			s_vContacts.Clear();
		}
	}

	public partial class GameObject
	{
		public Collider collider { get { return GetComponent<Collider>(); } }
	}

	public partial class Component
	{
		public Collider collider { get { return GetComponent<Collider>(); } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}
}
