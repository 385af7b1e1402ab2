// Helpers that build a scene's objects as the engine loads them from a scene file: the objects are built
// inactive, their components added and inspector fields set, then the roots are activated together, so
// each Awake sees its fields. Prefabs and assets that scenes name live in a kept, inactive holder.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	static class Kit
	{
		static readonly List<GameObject> m_vRoots = new List<GameObject>();
		static readonly List<Cue> m_vCues = new List<Cue>();
		static GameObject m_goPrefabs;

		// A step of a scene's animation clips (their events) or physics that the engine plays.
		class Cue
		{
			public float m_fTime;
			public Func<bool> m_Ready;
			public Action m_Action;
		}

		// A root object of the scene being built; it wakes in Wake().
		public static GameObject Root(string strName)
		{
			GameObject go = new GameObject(strName);
			go.SetActive(false);
			m_vRoots.Add(go);
			return go;
		}

		public static GameObject Child(GameObject goParent, string strName)
		{
			GameObject go = new GameObject(strName);
			go.transform.parent = goParent.transform;
			return go;
		}

		// A child object with one component.
		public static T Part<T>(GameObject goParent, string strName) where T : Component
		{
			return Child(goParent, strName).AddComponent<T>();
		}

		// A child object that starts hidden (a dialog or effect the code shows later).
		public static T HiddenPart<T>(GameObject goParent, string strName) where T : Component
		{
			GameObject go = Child(goParent, strName);
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		// The scene is loaded: its roots become active, in the order they were made.
		public static void Wake()
		{
			List<GameObject> vRoots = new List<GameObject>(m_vRoots);
			m_vRoots.Clear();
			foreach (GameObject go in vRoots)
			{
				if (go)
				{
					go.SetActive(true);
				}
			}
		}

		// After fSeconds of the scene, once bReady says so (null: at once), the engine plays that step.
		public static void At(float fSeconds, Func<bool> bReady, Action coAction)
		{
			m_vCues.Add(new Cue { m_fTime = Time.timeSinceLevelLoad + fSeconds, m_Ready = bReady, m_Action = coAction });
		}

		// Forgets the steps of the scene that goes.
		public static void ClearCues()
		{
			m_vCues.Clear();
		}

		// Plays the steps that are due; called after each frame.
		public static void Tick()
		{
			foreach (Cue coCue in m_vCues.ToArray())
			{
				if (Time.timeSinceLevelLoad >= coCue.m_fTime && (coCue.m_Ready == null || coCue.m_Ready()))
				{
					m_vCues.Remove(coCue);
					coCue.m_Action();
				}
			}
		}

		// A prefab: an object outside the scene (under a kept, inactive holder), copied by Instantiate.
		public static GameObject Prefab(string strName)
		{
			if (!m_goPrefabs)
			{
				m_goPrefabs = new GameObject("#Prefabs");
				m_goPrefabs.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(m_goPrefabs);
			}
			return Child(m_goPrefabs, strName);
		}

		// A prefab that Resources.Load finds under that path.
		public static GameObject ResourcePrefab(string strPath)
		{
			GameObject go = Prefab(System.IO.Path.GetFileName(strPath));
			EngineLoop.Assets[strPath] = go;
			return go;
		}

		public static AnimationCurve Linear()
		{
			return AnimationCurve.Linear(0f, 0f, 1f, 1f);
		}

		// A blank asset (texture, material, sound, font...) as the scene file references one.
		public static T Asset<T>(string strName) where T : UnityEngine.Object
		{
			T coAsset = (T)Activator.CreateInstance(typeof(T), true);
			coAsset.name = strName;
			return coAsset;
		}

		// Sets the component's empty engine references (objects, renderers, texts, cameras, sounds, materials...)
		// to parts of their own under the owner, as the scene holds them; fields of the game's own classes are
		// set by the scene builder. Serializable values inside the component are filled the same way.
		public static void Leaves(object coTarget, GameObject goOwner)
		{
			Fill(coTarget, goOwner, 0, -1);
		}

		// As Leaves, and the empty references to the game's own components too: each gets a part of its own
		// (filled the same way, nDepth levels down), or the component of that type on the owner or above it
		// (a part's dialog or button). Managers (singletons) are found at run time and stay empty.
		public static void Parts(object coTarget, GameObject goOwner, int nDepth)
		{
			Fill(coTarget, goOwner, 0, nDepth);
		}

		static void Fill(object coTarget, GameObject goOwner, int nLevel, int nDepth)
		{
			if (coTarget == null || nLevel > 3)
			{
				return;
			}
			for (Type tType = coTarget.GetType(); tType != null && tType != typeof(object) && tType.Assembly != typeof(UnityEngine.Object).Assembly; tType = tType.BaseType)
			{
				foreach (FieldInfo coField in tType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (coField.IsInitOnly || coField.IsNotSerialized || !coField.IsPublic && !Attribute.IsDefined(coField, typeof(SerializeField)))
					{
						continue;
					}
					object coValue = coField.GetValue(coTarget);
					Type tField = coField.FieldType;
					if (typeof(UnityEngine.Object).IsAssignableFrom(tField))
					{
						if ((coValue as UnityEngine.Object) == null)
						{
							UnityEngine.Object coLeaf = MakeLeaf(tField, coField.Name, goOwner);
							if (coLeaf == null && nDepth > 0)
							{
								coLeaf = MakePart(tField, coField.Name, goOwner, nDepth);
							}
							if (coLeaf != null)
							{
								coField.SetValue(coTarget, coLeaf);
							}
						}
					}
					else if (coValue is Array && tField.GetElementType().IsClass && tField.GetElementType().IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(tField.GetElementType()))
					{
						foreach (object coElement in (Array)coValue)
						{
							Fill(coElement, goOwner, nLevel + 1, nDepth);
						}
					}
					else if (coValue != null && tField.IsClass && tField.IsSerializable && tField.Assembly != typeof(UnityEngine.Object).Assembly && tField.Assembly != typeof(object).Assembly)
					{
						Fill(coValue, goOwner, nLevel + 1, nDepth);
					}
				}
			}
		}

		// A game component for the field: the one on the owner or above it, else a new part, itself filled.
		static UnityEngine.Object MakePart(Type tField, string strField, GameObject goOwner, int nDepth)
		{
			if (!typeof(MonoBehaviour).IsAssignableFrom(tField) || IsSingleton(tField))
			{
				return null;
			}
			for (Transform t = goOwner.transform; t != null; t = t.parent)
			{
				Component coFound = t.gameObject.GetComponent(tField);
				if (coFound != null)
				{
					return coFound;
				}
			}
			if (tField.IsAbstract)
			{
				return null;
			}
			Component coPart = Child(goOwner, strField.TrimStart('_')).AddComponent(tField);
			Fill(coPart, coPart.gameObject, 0, nDepth - 1);
			return coPart;
		}

		static bool IsSingleton(Type tType)
		{
			for (Type t = tType; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(TSingleton<>))
				{
					return true;
				}
			}
			return false;
		}

		static UnityEngine.Object MakeLeaf(Type tField, string strField, GameObject goOwner)
		{
			if (tField.Assembly != typeof(UnityEngine.Object).Assembly)
			{
				return null;
			}
			string strName = strField.TrimStart('_');
			if (tField == typeof(GameObject))
			{
				return Child(goOwner, strName);
			}
			if (tField == typeof(Transform))
			{
				return Child(goOwner, strName).transform;
			}
			if (typeof(Component).IsAssignableFrom(tField))
			{
				Type tPart = tField == typeof(Renderer) ? typeof(MeshRenderer) : tField == typeof(Collider) ? typeof(BoxCollider) : tField;
				if (tPart.IsAbstract || tPart == typeof(Component) || tPart == typeof(Behaviour) || tPart == typeof(MonoBehaviour))
				{
					return null;
				}
				return Child(goOwner, strName).AddComponent(tPart);
			}
			Type tAsset = tField == typeof(Texture) ? typeof(Texture2D) : tField;
			if (tAsset.IsAbstract || tAsset == typeof(UnityEngine.Object) || tAsset.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
			{
				return null;
			}
			UnityEngine.Object coAsset = (UnityEngine.Object)Activator.CreateInstance(tAsset, true);
			coAsset.name = strName;
			return coAsset;
		}
	}
}
