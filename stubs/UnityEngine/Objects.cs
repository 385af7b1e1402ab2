// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
// Objects live in one scene list; a destroyed object compares equal to null and is false.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public enum Space { World = 0, Self = 1 }

	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

	public class Object
	{
		static int s_nNextId = 1;
		int m_nId = s_nNextId++;
		internal bool m_bDestroyed;
		string m_strName = "";

		public HideFlags hideFlags;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_strName; }
		internal virtual void SetName(string value) { m_strName = value; }

		public override int GetHashCode() { return m_nId; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
				return false;
			return this == o;
		}

		/// <summary>
		/// This stub writes the short type name, as "Player (GameObject)", while Unity writes the
		/// namespace-qualified one, as "Player (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.m_bDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original) { return Scene.Instantiate(original, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Scene.Instantiate(original, position, rotation); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Scene.Instantiate(original, null, null); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Scene.Instantiate(original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				Scene.Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				Scene.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.m_bKeepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Scene.FindObjects(type))
				return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		// The array is of the asked type, as the engine's is (callers cast it).
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> v = Scene.FindObjects(type);
			Object[] found = (Object[])Array.CreateInstance(type, v.Count);
			v.CopyTo(found);
			return found;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return Scene.FindObjects(typeof(T)).ConvertAll(o => (T)o).ToArray(); }
	}

	public partial class GameObject : Object
	{
		internal readonly List<Component> m_vComponents = new List<Component>();
		internal bool m_bActiveSelf = true;
		internal bool m_bKeepOnLoad;
		internal bool m_bAwoken;
		Transform m_Transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_vComponents.Add(m_Transform);
			Scene.Register(this);
			if (components != null)
				foreach (Type t in components)
					AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_bActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_bDestroyed)
					return false;
				Transform p = m_Transform.parent;
				return m_bActiveSelf && (p == null || p.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (m_bActiveSelf == value)
				return;
			bool wasActive = activeInHierarchy;
			m_bActiveSelf = value;
			if (wasActive != activeInHierarchy)
				Scene.HierarchyActivated(this, !wasActive);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
					if (t != null && GetComponent(t) == null)
						AddComponent(t.IsAbstract ? typeof(BoxCollider) : t);
			Component c = (Component)Activator.CreateInstance(type, true);
			Scene.InitSerialized(c, 0);
			c.m_GameObject = this;
			m_vComponents.Add(c);
			if (activeInHierarchy)
				Scene.Awaken(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_vComponents)
				if (!c.m_bDestroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(string type)
		{
			foreach (Component c in m_vComponents)
				if (!c.m_bDestroyed && c.GetType().Name == type)
					return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> v = new List<Component>();
			foreach (Component c in m_vComponents)
				if (!c.m_bDestroyed && type.IsInstanceOfType(c))
					v.Add(c);
			return v.ToArray();
		}

		public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component[] v = GetComponentsInChildren(type, includeInactive);
			return v.Length > 0 ? v[0] : null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> v = new List<Component>();
			CollectInChildren(type, includeInactive, v);
			return v.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> v)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			v.AddRange(GetComponents(type));
			foreach (Transform child in m_Transform.m_vChildren.ToArray())
				child.gameObject.CollectInChildren(type, includeInactive, v);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				// Each object up the chain is searched whether it is active or not, while Unity's
				// GetComponentInParent<T>() without an includeInactive argument returns only
				// components on active game objects.
				Component c = t.gameObject.GetComponent(typeof(T));
				if (c != null)
					return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> v = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					v.AddRange(t.gameObject.GetComponents<T>());
			return v.ToArray();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Messages.Send(this, methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public static GameObject Find(string name) { return Scene.Find(name); }

		// A primitive holds its renderer and an empty mesh: nothing is drawn.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Unity also gives a primitive a collider that fits its shape and a default material;
			// here no collider is added, so code that looks for one on a primitive finds null.
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			go.AddComponent<MeshRenderer>();
			return go;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// Any tag string is accepted, and a tag that is not defined simply matches nothing and
			// gives null in this stub, unlike Unity, which throws for a tag the project does not
			// define.
			return Scene.Live().Find(go => go.activeInHierarchy && go.tag == tag);
		}
	}

	public partial class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject?.transform; } }

		internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }

		internal override void SetName(string value)
		{
			if (m_GameObject != null)
				m_GameObject.name = value;
			else
				base.SetName(value);
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public bool CompareTag(string tag) { return m_GameObject.tag == tag; }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }

		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }

		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }

		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }

		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.SendMessage(methodName, value, options); }

		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, null, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;

		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value)
					return;
				m_bEnabled = value;
				if (m_GameObject != null && m_GameObject.activeInHierarchy && !m_bDestroyed)
					Messages.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled { get { return m_bEnabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken;
		internal bool m_bStarted;
		internal readonly List<Coroutine> m_vCoroutines = new List<Coroutine>();
		internal readonly List<Scheduled> m_vInvokes = new List<Scheduled>();

		internal class Scheduled
		{
			public string m_strMethod;
			public float m_fTime;
			public float m_fRepeat;
		}

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// As the engine: an inactive object starts no coroutine, and the log says so.
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, null);
			m_vCoroutines.Add(co);
			co.Resume();
			return co;
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			// Unlike the IEnumerator overload above and unlike Unity, this overload does not check
			// activeInHierarchy, so on an inactive object the method still runs and its coroutine
			// is started.
			IEnumerator routine = (IEnumerator)Messages.Call(this, methodName, value, true);
			if (routine == null)
				return null;
			Coroutine co = new Coroutine(this, routine, methodName);
			m_vCoroutines.Add(co);
			co.Resume();
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in m_vCoroutines.ToArray())
				if (co.m_Root == routine)
					co.Stop();
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.Stop();
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in m_vCoroutines.ToArray())
				if (co.m_strMethod == methodName)
					co.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_vCoroutines.ToArray())
				co.Stop();
		}

		public void Invoke(string methodName, float time)
		{
			m_vInvokes.Add(new Scheduled { m_strMethod = methodName, m_fTime = Time.time + time, m_fRepeat = -1f });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			m_vInvokes.Add(new Scheduled { m_strMethod = methodName, m_fTime = Time.time + time, m_fRepeat = repeatRate });
		}

		public void CancelInvoke() { m_vInvokes.Clear(); }

		public void CancelInvoke(string methodName) { m_vInvokes.RemoveAll(s => s.m_strMethod == methodName); }

		public bool IsInvoking(string methodName) { return m_vInvokes.Exists(s => s.m_strMethod == methodName); }

		public bool IsInvoking() { return m_vInvokes.Count > 0; }
	}
}
