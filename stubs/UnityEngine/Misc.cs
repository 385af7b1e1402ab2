// Stand-in for the smaller parts of the Unity engine that no other area covers: ScriptableObject,
// MissingComponentException, ColorUtility, the Android Java bridge (AndroidJavaObject, AndroidJavaClass:
// there is no Java, calls answer empty values) and the UnityEngine.SocialPlatforms namespace.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}

	public class MissingComponentException : SystemException
	{
		public MissingComponentException(string message) : base(message) { }
	}

	public static class ColorUtility
	{
		// "RRGGBBAA" in upper-case hexadecimal.
		public static string ToHtmlStringRGBA(Color color)
		{
			return Hex(color.r) + Hex(color.g) + Hex(color.b) + Hex(color.a);
		}

		static string Hex(float f) { return ((int)Math.Round(Mathf.Clamp01(f) * 255f)).ToString("X2"); }
	}

	// A Java object seen from C#: there is no Java here, so a call answers an empty object, an empty string or the default value.
	public class AndroidJavaObject : IDisposable
	{
		internal AndroidJavaObject() { }

		static T Empty<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject();
			if (typeof(T) == typeof(string))
				return (T)(object)"";
			return default(T);
		}

		public T Call<T>(string methodName, params object[] args) { return Empty<T>(); }

		public T Get<T>(string fieldName) { return Empty<T>(); }

		public T GetStatic<T>(string fieldName) { return Empty<T>(); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}

// The game imports this namespace but uses none of its members: a placeholder makes it exist.
namespace UnityEngine.SocialPlatforms
{
	internal static class NamespacePlaceholder
	{
	}
}
