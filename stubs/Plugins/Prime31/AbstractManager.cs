// Stands in for Prime31.AbstractManager, the base of the Prime31 plugin managers: a component on
// a persistent object that the plugin's answers reach.
using System;
using UnityEngine;

namespace Prime31
{
	public class AbstractManager : MonoBehaviour
	{
		// Puts one component of the manager type on its own persistent object.
		public static void initialize(Type managerType)
		{
			if (UnityEngine.Object.FindObjectOfType(managerType) != null)
				return;
			GameObject go = new GameObject(managerType.Name);
			go.AddComponent(managerType);
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
	}
}
