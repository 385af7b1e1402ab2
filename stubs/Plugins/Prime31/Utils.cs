// Stands in for the Prime31 utility helpers: the null-safe `fire` extensions of delegates,
// Utils.logObject and JsonExtensions.toJson.
using System;
using System.Collections;
using UnityEngine;

namespace Prime31
{
	public static class ActionExtensions
	{
		// Invokes the delegate when it has listeners.
		public static void fire(this Action handler)
		{
			if (handler != null)
				handler();
		}

		public static void fire<T>(this Action<T> handler, T param)
		{
			if (handler != null)
				handler(param);
		}
	}

	public static class Utils
	{
		// Writes the object to the log as JSON.
		public static void logObject(object obj)
		{
			Debug.Log(Json.encode(obj));
		}
	}

	public static class JsonExtensions
	{
		public static string toJson(this IList obj)
		{
			return Json.encode(obj);
		}
	}
}
