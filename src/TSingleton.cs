using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the game's managers: one registered instance per type, reached through the static
/// `singleton`. The first instance to wake registers itself; a subclass may register as its base
/// (IDCloudManagerAndroid is TSingleton&lt;IDCloudManager&gt;.singleton). A later copy, as a kept
/// (DontDestroyOnLoad) manager gets when the scene that holds it is loaded again, does not replace
/// it: it switches itself off and is destroyed, so only the registered instance runs. The
/// subclasses test `this == singleton` before their own set-up and clean-up for that reason.
/// SingletonStart runs once, from the registered instance's Start, when every object of the
/// scene has woken, so it may use the other singletons.
/// </summary>
public class TSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_Instance;

	private bool m_bSingletonStarted;

	/// <summary>
	/// The registered instance, or null (also after it was destroyed). Nothing creates it here.
	/// </summary>
	public static T singleton
	{
		get { return m_Instance; }
	}

	public static bool IsSingletonCreated
	{
		get { return m_Instance != null; }
	}

	protected virtual void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this as T;
			if (m_Instance == null)
			{
				Debug.LogError("TSingleton: " + GetType().Name + " is no " + typeof(T).Name);
			}
		}
		else if (!ReferenceEquals(m_Instance, this))
		{
			RemoveDuplicate();
		}
	}

	/// <summary>
	/// Clears the registration only when the registered instance goes.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (ReferenceEquals(m_Instance, this))
		{
			m_Instance = null;
		}
	}

	/// <summary>
	/// Called once on the registered instance, before its first Update.
	/// </summary>
	protected virtual void SingletonStart()
	{
	}

	// A subclass with its own Start calls base.Start() to keep SingletonStart.
	protected virtual void Start()
	{
		if (!m_bSingletonStarted && ReferenceEquals(m_Instance, this))
		{
			m_bSingletonStarted = true;
			SingletonStart();
		}
	}

	/// <summary>
	/// The copy gets no Start or Update. Its whole object goes (it is the copy of the kept object),
	/// unless the object also holds another type's registered singleton; then only this component.
	/// </summary>
	private void RemoveDuplicate()
	{
		enabled = false;

		if (HoldsOtherSingleton())
		{
			Destroy(this);
		}
		else
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}

	private bool HoldsOtherSingleton()
	{
		foreach (MonoBehaviour coBehaviour in GetComponents<MonoBehaviour>())
		{
			if (coBehaviour == null || ReferenceEquals(coBehaviour, this))
			{
				continue;
			}

			for (Type tType = coBehaviour.GetType(); tType != null && tType != typeof(MonoBehaviour); tType = tType.BaseType)
			{
				if (tType.IsGenericType && tType.GetGenericTypeDefinition() == typeof(TSingleton<>))
				{
					PropertyInfo coProperty = tType.GetProperty("singleton", BindingFlags.Public | BindingFlags.Static);
					object coRegistered = coProperty != null ? coProperty.GetValue(null) : null;
					if (ReferenceEquals(coRegistered, coBehaviour))
					{
						return true;
					}
					break;
				}
			}
		}
		return false;
	}
}
