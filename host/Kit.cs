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
		static Font m_coFont;

		// A step of a scene's animation clips (their events) or physics that the engine plays.
		class Cue
		{
			public float m_fTime;
			public Func<bool> m_Ready;
			public Action m_Action;
		}

		// Forgets what an earlier run left (its objects are gone with the engine's reset).
		public static void Reset()
		{
			m_vRoots.Clear();
			m_vCues.Clear();
			m_goPrefabs = null;
			m_coFont = null;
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
			// At its parent's place, as a scene file's child is (its local position is zero).
			go.transform.SetParent(goParent.transform, false);
			return go;
		}

		// A child object with one component.
		public static T Part<T>(GameObject goParent, string strName) where T : Component
		{
			return Child(goParent, strName).AddComponent<T>();
		}

		// The scene is loaded: its roots become active, in the order they were made.
		public static void Wake()
		{
			List<GameObject> vRoots = new List<GameObject>(m_vRoots);
			m_vRoots.Clear();
			DressPrefabs();
			foreach (GameObject go in vRoots)
			{
				if (go)
				{
					Dress(go);
				}
			}
			foreach (GameObject go in vRoots)
			{
				if (go)
				{
					go.SetActive(true);
				}
			}
		}

		// What every renderer and text of a scene file has: a material (with a texture) and a font.
		public static void Dress(GameObject go)
		{
			foreach (TextMesh coText in go.GetComponentsInChildren<TextMesh>(true))
			{
				if (coText.font == null)
				{
					coText.font = m_coFont ?? (m_coFont = NewFont());
				}
				if (coText.GetComponent<Renderer>() == null)
				{
					coText.gameObject.AddComponent<MeshRenderer>();
				}
			}
			foreach (Renderer coRenderer in go.GetComponentsInChildren<Renderer>(true))
			{
				if (coRenderer.sharedMaterial == null)
				{
					coRenderer.sharedMaterial = NewMaterial(coRenderer.name);
				}
			}
		}

		static Font NewFont()
		{
			Font coFont = Asset<Font>("Font");
			coFont.material = NewMaterial("Font");
			return coFont;
		}

		public static Material NewMaterial(string strName)
		{
			Material coMaterial = Asset<Material>(strName);
			coMaterial.mainTexture = Asset<Texture2D>(strName);
			return coMaterial;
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

		// Gives the prefabs made so far their materials and fonts.
		public static void DressPrefabs()
		{
			if (m_goPrefabs)
			{
				Dress(m_goPrefabs);
			}
		}

		// A prefab that Resources.Load finds under that path.
		public static GameObject ResourcePrefab(string strPath)
		{
			GameObject go = Prefab(System.IO.Path.GetFileName(strPath));
			EngineLoop.Assets[strPath] = go;
			return go;
		}

		// An animation clip of half a second, as a scene's animations hold one.
		public static AnimationClip Clip(string strName)
		{
			AnimationClip coClip = Asset<AnimationClip>(strName);
			coClip.length = 0.5f;
			return coClip;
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
			Fill(coTarget, goOwner, 0, -1, 0);
		}

		// As Leaves, and the empty references to the game's own components too: each gets a part of its own
		// (filled the same way, nDepth levels down), or the component of that type on the owner or above it
		// (a part's dialog or button). Managers (singletons) are found at run time and stay empty. Empty lists
		// of parts or of serializable entries get nItems each (rows of a table: stages, missions, difficulties).
		public static void Parts(object coTarget, GameObject goOwner, int nDepth, int nItems)
		{
			Fill(coTarget, goOwner, 0, nDepth, nItems);
		}

		static void Fill(object coTarget, GameObject goOwner, int nLevel, int nDepth, int nItems)
		{
			if (coTarget == null || nLevel > 3)
			{
				return;
			}
			for (Type tType = coTarget.GetType(); tType != null && tType != typeof(object) && tType.Assembly != typeof(UnityEngine.Object).Assembly; tType = tType.BaseType)
			{
				foreach (FieldInfo coField in tType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (coField.IsInitOnly || coField.IsStatic || coField.IsNotSerialized || !coField.IsPublic && !Attribute.IsDefined(coField, typeof(SerializeField)))
					{
						continue;
					}
					object coValue = coField.GetValue(coTarget);
					Type tField = coField.FieldType;
					if (typeof(UnityEngine.Object).IsAssignableFrom(tField))
					{
						if ((coValue as UnityEngine.Object) == null)
						{
							UnityEngine.Object coItem = MakeItem(tField, coField.Name, goOwner, nLevel, nDepth, nItems) as UnityEngine.Object;
							if (coItem != null)
							{
								coField.SetValue(coTarget, coItem);
							}
						}
					}
					else if (tField.IsArray)
					{
						Type tElement = tField.GetElementType();
						Array vItems = coValue as Array;
						// A dialog's buttons are the scene builder's to list, under the names the dialog knows.
						bool bButtons = tType == typeof(TDialog) && coField.Name == "_Components";
						if ((vItems == null || vItems.Length == 0) && nItems > 0 && CanMake(tElement, nDepth) && !bButtons)
						{
							vItems = Array.CreateInstance(tElement, nItems);
							for (int i = 0; i < nItems; i++)
							{
								vItems.SetValue(MakeItem(tElement, coField.Name + i, goOwner, nLevel, nDepth, nItems), i);
							}
							coField.SetValue(coTarget, vItems);
						}
						else if (vItems == null)
						{
							coField.SetValue(coTarget, Array.CreateInstance(tElement, 0));
						}
						else if (IsEntry(tElement))
						{
							foreach (object coElement in vItems)
							{
								Fill(coElement, goOwner, nLevel + 1, nDepth, nItems);
							}
						}
					}
					else if (tField == typeof(string))
					{
						if (coValue == null)
						{
							coField.SetValue(coTarget, "");
						}
					}
					else if (tField == typeof(AnimationCurve))
					{
						if (coValue == null)
						{
							coField.SetValue(coTarget, Linear());
						}
					}
					else if (IsEntry(tField))
					{
						if (coValue == null)
						{
							coValue = MakeItem(tField, coField.Name, goOwner, nLevel, nDepth, nItems);
							coField.SetValue(coTarget, coValue);
						}
						else
						{
							Fill(coValue, goOwner, nLevel + 1, nDepth, nItems);
						}
					}
				}
			}
		}

		// A serializable entry of the game's own (a row of settings inside a component).
		static bool IsEntry(Type tType)
		{
			return tType.IsClass && !tType.IsAbstract && tType.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(tType) && !typeof(Delegate).IsAssignableFrom(tType)
				&& tType.Assembly != typeof(UnityEngine.Object).Assembly && tType.Assembly != typeof(object).Assembly
				&& tType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		static bool CanMake(Type tType, int nDepth)
		{
			if (IsEntry(tType))
			{
				return true;
			}
			if (!typeof(UnityEngine.Object).IsAssignableFrom(tType))
			{
				return false;
			}
			if (tType.Assembly == typeof(UnityEngine.Object).Assembly)
			{
				return true;
			}
			return typeof(ScriptableObject).IsAssignableFrom(tType) && !tType.IsAbstract
				|| nDepth > 0 && typeof(MonoBehaviour).IsAssignableFrom(tType) && !tType.IsAbstract && !IsSingleton(tType);
		}

		// A value for a field or a list item: an entry (filled), an engine part or asset, or a game part.
		static object MakeItem(Type tType, string strName, GameObject goOwner, int nLevel, int nDepth, int nItems)
		{
			if (IsEntry(tType))
			{
				object coEntry = Activator.CreateInstance(tType, true);
				Fill(coEntry, goOwner, nLevel + 1, nDepth, nItems);
				return coEntry;
			}
			UnityEngine.Object coLeaf = MakeLeaf(tType, strName, goOwner);
			if (coLeaf == null && typeof(ScriptableObject).IsAssignableFrom(tType) && !tType.IsAbstract)
			{
				// A data asset of the game's own (a colour, a table) with its default values.
				coLeaf = (UnityEngine.Object)Activator.CreateInstance(tType, true);
				coLeaf.name = strName.TrimStart('_');
				Fill(coLeaf, goOwner, nLevel + 1, -1, 0);
			}
			if (coLeaf == null && nDepth > 0)
			{
				coLeaf = MakePart(tType, strName, goOwner, nDepth, nItems);
			}
			return coLeaf;
		}

		// A game component for the field: the one on the owner or above it (but for panels), else a new part, itself filled.
		static UnityEngine.Object MakePart(Type tField, string strField, GameObject goOwner, int nDepth, int nItems)
		{
			if (!typeof(MonoBehaviour).IsAssignableFrom(tField) || IsSingleton(tField))
			{
				return null;
			}
			// A fade or animation panel field is a panel of its own, not the dialog's own in/out.
			for (Transform t = goOwner.transform; t != null && !typeof(DialogInOut).IsAssignableFrom(tField); t = t.parent)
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
			GameObject goPart = Child(goOwner, strField.TrimStart('_'));
			if (NeedsAnimation(tField))
			{
				goPart.AddComponent<Animation>().clip = Clip(strField.TrimStart('_'));
			}
			Component coPart = goPart.AddComponent(tField);
			Fill(coPart, goPart, 0, nDepth - 1, nItems);
			return coPart;
		}

		// Components that play the animation on their own object (the legacy `animation` shortcut).
		public static bool NeedsAnimation(Type tType)
		{
			return typeof(AnimControl).IsAssignableFrom(tType);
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
				Component coPart = Child(goOwner, strName).AddComponent(tPart);
				if (coPart is Animation)
				{
					((Animation)coPart).clip = Clip(strName);
				}
				return coPart;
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
