// Stand-in for the Unity engine's player loop and scene: the frame loop that the host and the tests step
// (fixed time step), Time, the scene's object list, Instantiate, Destroy, activation and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// The entry point for the host and the tests: settings of the stand-in and the frame loop.
	public static class EngineLoop
	{
		// Length of one frame in seconds (unscaled).
		public static float FrameTime = 1f / 30f;

		// Called when a scene is loaded, after the old scene's objects are gone: the host builds the scene's objects.
		public static Action<string> SceneBuilder;

		// Folder of the game's own files (Application.dataPath) and of the saved data (Application.persistentDataPath).
		public static string DataPath = AppContext.BaseDirectory;
		public static string PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data");

		// Asset table: objects that scenes and prefabs would hold, loaded by Resources.Load(path).
		public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

		// Host names of the game's servers mapped to a base address (for instance "http://127.0.0.1:5000").
		public static readonly Dictionary<string, string> AddressMap = new Dictionary<string, string>();

		internal static string s_strPendingLevel;
		internal static AsyncOperation s_PendingOperation;
		internal static bool s_bQuit;

		public static bool QuitRequested { get { return s_bQuit; } }

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
				Step();
		}

		// Runs whole frames until the time has passed (scaled game time is not used).
		public static void RunSeconds(float seconds) { Run(Mathf.CeilToInt(seconds / FrameTime)); }

		public static void Step()
		{
			// Every frame advances by the same FrameTime here, so deltaTime never varies and
			// realtimeSinceStartup follows the frames stepped, whereas Unity measures both from
			// the real clock.
			Time.Advance(FrameTime);
			Input.BeginFrame();
			foreach (MonoBehaviour b in Scene.Behaviours())
				if (!b.m_bStarted && b.isActiveAndEnabled && b.m_bAwoken && !b.m_bDestroyed)
				{
					b.m_bStarted = true;
					object r = Messages.Call(b, "Start");
					if (r is IEnumerator)
						b.StartCoroutine((IEnumerator)r);
				}
			// FixedUpdate runs exactly once per frame here, before Update, even while timeScale is
			// 0, and Time.deltaTime inside it still holds the frame step; Unity runs it zero or
			// more times a frame to keep pace with fixedDeltaTime, reports fixedDeltaTime as
			// deltaTime inside it, and runs none while time stands still.
			CallAll("FixedUpdate");
			// The physics' step: no fixed step runs while time stands still.
			if (Time.timeScale > 0f)
				Physics.ReportTriggers();
			CallAll("Update");
			foreach (MonoBehaviour b in Scene.Behaviours())
				RunInvokes(b);
			RunCoroutines(false);
			CallAll("LateUpdate");
			RunCoroutines(true);
			Scene.DestroyDue();
			if (s_strPendingLevel != null)
				Scene.LoadNow();
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in Scene.Behaviours())
				if (b.m_bStarted && b.isActiveAndEnabled && !b.m_bDestroyed && Messages.Has(b, message))
					Messages.Call(b, message);
		}

		static void RunInvokes(MonoBehaviour b)
		{
			foreach (MonoBehaviour.Scheduled s in b.m_vInvokes.ToArray())
			{
				if (b.m_bDestroyed || s.m_fTime > Time.time || !b.m_vInvokes.Contains(s))
					continue;
				if (s.m_fRepeat >= 0f)
					s.m_fTime += Mathf.Max(s.m_fRepeat, 0.0001f);
				else
					b.m_vInvokes.Remove(s);
				Messages.Call(b, s.m_strMethod, null, true);
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour b in Scene.Behaviours())
				foreach (Coroutine co in b.m_vCoroutines.ToArray())
					if (!b.m_bDestroyed && co.IsReady(endOfFrame))
						co.Resume();
		}

		// Ends the run: every object destroyed, time back to zero, saved prefs read again on next use.
		public static void Reset()
		{
			foreach (GameObject go in Scene.Live())
				if (go.transform.parent == null)
					Scene.DestroyNow(go);
			Scene.Clear();
			Physics.Reset();
			Time.Reset();
			PlayerPrefs.Unload();
			Input.Clear();
			Random.Reseed(0);
			s_strPendingLevel = null;
			s_PendingOperation = null;
			s_bQuit = false;
			Application.s_strLoadedLevel = "";
		}
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time;
		public static float timeScale = 1f;
		public static float unscaledDeltaTime;
		public static float realtimeSinceStartup;
		public static float fixedDeltaTime = 0.02f;
		public static float timeSinceLevelLoad;
		public static int frameCount;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			realtimeSinceStartup += step;
			deltaTime = step * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void Reset()
		{
			deltaTime = time = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	internal static class Scene
	{
		static readonly List<GameObject> s_vObjects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> s_vToDestroy = new List<KeyValuePair<Object, float>>();

		internal static void Register(GameObject go) { s_vObjects.Add(go); }

		internal static void Clear()
		{
			s_vObjects.Clear();
			s_vToDestroy.Clear();
		}

		internal static List<GameObject> Live()
		{
			s_vObjects.RemoveAll(go => go.m_bDestroyed);
			return new List<GameObject>(s_vObjects);
		}

		internal static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> v = new List<MonoBehaviour>();
			foreach (GameObject go in Live())
				foreach (Component c in go.m_vComponents.ToArray())
					if (c is MonoBehaviour && !c.m_bDestroyed)
						v.Add((MonoBehaviour)c);
			return v;
		}

		internal static GameObject Find(string name)
		{
			// A leading slash is only dropped here, so a child with that name can match as well;
			// in Unity a name starting with "/" finds only objects without a parent.
			if (name.StartsWith("/"))
				name = name.Substring(1);
			string[] parts = name.Split(new[] { '/' }, 2);
			foreach (GameObject go in Live())
				if (go.activeInHierarchy && go.name == parts[0])
				{
					if (parts.Length == 1)
						return go;
					Transform t = go.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
			return null;
		}

		internal static List<Object> FindObjects(Type type)
		{
			List<Object> v = new List<Object>();
			foreach (GameObject go in Live())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					v.Add(go);
				else
					foreach (Component c in go.m_vComponents)
						if (!c.m_bDestroyed && type.IsInstanceOfType(c))
							v.Add(c);
			}
			return v;
		}

		internal static void Awaken(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.m_bAwoken || b.m_bDestroyed)
				return;
			b.m_bAwoken = true;
			Messages.Call(b, "Awake");
			if (b.m_bEnabled && !b.m_bDestroyed && b.gameObject.activeInHierarchy)
				Messages.Call(b, "OnEnable");
		}

		// The object's subtree became active or inactive in the hierarchy.
		internal static void HierarchyActivated(GameObject go, bool active)
		{
			foreach (Component c in go.m_vComponents.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.m_bDestroyed)
					continue;
				if (active)
				{
					if (!b.m_bAwoken)
						Awaken(b);
					else if (b.m_bEnabled)
						Messages.Call(b, "OnEnable");
				}
				else
				{
					if (b.m_bAwoken && b.m_bEnabled)
						Messages.Call(b, "OnDisable");
					b.StopAllCoroutines();
				}
				if (go.activeInHierarchy != active)
					return;
			}
			foreach (Transform child in go.transform.m_vChildren.ToArray())
				if (child.gameObject.m_bActiveSelf)
					HierarchyActivated(child.gameObject, active);
		}

		internal static void Destroy(Object obj, float delay)
		{
			s_vToDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyDue()
		{
			// The due entries leave in one pass: an object destroyed thousands of times in a frame stays cheap.
			List<KeyValuePair<Object, float>> vDue = s_vToDestroy.FindAll(p => p.Value <= Time.time);
			s_vToDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> p in vDue)
				if (p.Key)
					DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_vChildren.ToArray())
					DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (Component c in go.m_vComponents.ToArray())
					DestroyComponent(c, active);
				if (go.transform.m_Parent != null)
					go.transform.m_Parent.m_vChildren.Remove(go.transform);
				go.m_bDestroyed = true;
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				// Destroying a Transform is ignored silently here; Unity keeps it as well, but
				// logs an error.
				if (comp is Transform)
					return;
				DestroyComponent(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject.m_vComponents.Remove(comp);
				return;
			}
			obj.m_bDestroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.m_bDestroyed)
				return;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				if (active && b.m_bAwoken && b.m_bEnabled)
					Messages.Call(b, "OnDisable");
				b.StopAllCoroutines();
				b.CancelInvoke();
				if (b.m_bAwoken)
					Messages.Call(b, "OnDestroy");
			}
			c.m_bDestroyed = true;
		}

		internal static void LoadNow()
		{
			string level = EngineLoop.s_strPendingLevel;
			EngineLoop.s_strPendingLevel = null;
			foreach (GameObject go in Live())
				if (go.transform.parent == null && !go.m_bKeepOnLoad)
					DestroyNow(go);
			Application.s_strLoadedLevel = level;
			Time.timeSinceLevelLoad = 0f;
			// Unity logs nothing when a scene loads; this line is the stub's own.
			Debug.Log("Scene loaded: " + level);
			if (EngineLoop.SceneBuilder != null)
				EngineLoop.SceneBuilder(level);
			if (EngineLoop.s_PendingOperation != null)
				EngineLoop.s_PendingOperation.m_bDone = true;
			EngineLoop.s_PendingOperation = null;
			// Only objects kept across the load get OnLevelWasLoaded here, always with 0 as the
			// level, while Unity passes the index of the level that was loaded.
			foreach (GameObject go in Live())
				if (go.m_bKeepOnLoad)
					foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>())
						if (Messages.Has(b, "OnLevelWasLoaded"))
							Messages.Call(b, "OnLevelWasLoaded", 0);
		}

		// Copies the object tree with its components' fields; references inside the tree point at the copies.
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(srcRoot, null, map);
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component && !(p.Key is Transform))
					CopyFields(p.Key, p.Value, map);
			if (position.HasValue)
				copy.transform.position = position.Value;
			if (rotation.HasValue)
				copy.transform.rotation = rotation.Value;
			copy.name = srcRoot.name + "(Clone)";
			if (copy.activeInHierarchy)
				HierarchyActivated(copy, true);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.m_bActiveSelf = src.m_bActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null)
			{
				go.transform.m_Parent = parent;
				parent.m_vChildren.Add(go.transform);
			}
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.m_vComponents)
			{
				if (c is Transform || c.m_bDestroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_GameObject = go;
				go.m_vComponents.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform.m_vChildren)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static readonly HashSet<string> s_vEngineFields = new HashSet<string> { "m_nId", "m_bDestroyed", "m_strName", "m_GameObject", "m_bAwoken", "m_bStarted", "m_vCoroutines", "m_vInvokes" };

		// The engine copies serialized fields only: public or [SerializeField], not [NonSerialized], of a type it can save.
		static bool IsSerialized(FieldInfo f)
		{
			if (f.DeclaringType.Assembly == typeof(Object).Assembly)
				return !s_vEngineFields.Contains(f.Name);
			if (f.IsNotSerialized || !f.IsPublic && !Attribute.IsDefined(f, typeof(SerializeField)))
				return false;
			Type t = f.FieldType;
			if (t.IsArray)
				t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				t = t.GetGenericArguments()[0];
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && t.Namespace == "UnityEngine"
				|| IsEngineValueClass(t) || t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		// Engine classes the serializer keeps by value.
		static bool IsEngineValueClass(Type t) { return t == typeof(AnimationCurve) || t == typeof(Gradient); }

		// A new component's serialized fields hold empty values, not null, as the engine's serializer leaves them:
		// strings "", arrays and lists empty, serializable classes and curves new; object references stay null.
		internal static void InitSerialized(object obj, int depth)
		{
			if (depth > 7)
				return;
			for (Type t = obj.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || !IsSerialized(f) || f.GetValue(obj) != null)
						continue;
					object value = EmptyValue(f.FieldType, depth);
					if (value != null)
						f.SetValue(obj, value);
				}
		}

		static object EmptyValue(Type t, int depth)
		{
			if (t == typeof(string))
				return "";
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(t);
			if (!t.IsClass || t.IsAbstract || typeof(Object).IsAssignableFrom(t) || !IsEngineValueClass(t) && !t.IsSerializable || typeof(Delegate).IsAssignableFrom(t))
				return null;
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return null;
			object value = Activator.CreateInstance(t, true);
			InitSerialized(value, depth + 1);
			return value;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && IsSerialized(f))
						f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null)
				return null;
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array a = value as Array;
			if (a != null)
			{
				Array b = (Array)a.Clone();
				if (a.Rank == 1 && !a.GetType().GetElementType().IsPrimitive)
					for (int i = 0; i < a.Length; i++)
						b.SetValue(CopyValue(a.GetValue(i), map), i);
				return b;
			}
			Type t = value.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object e in src)
					dst.Add(CopyValue(e, map));
				return dst;
			}
			if (t.IsClass && t != typeof(string) && t.Assembly != typeof(object).Assembly && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t))
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
