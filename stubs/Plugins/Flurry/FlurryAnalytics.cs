// Stands in for the Prime31 Flurry Analytics plugin (FlurryAnalytics): what would be sent is logged.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// Each call only logs here; the Flurry SDK records and sends sessions and events to Flurry.
	/// </summary>
	public static class FlurryAnalytics
	{
		public static void startSession(string apiKey, bool initializeAds)
		{
			Debug.Log("Flurry: session started");
		}

		public static void logEvent(string eventName, bool isTimed)
		{
			Debug.Log("Flurry: event " + eventName + (isTimed ? " (timed)" : ""));
		}

		public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
		{
			List<string> vPairs = new List<string>();
			if (parameters != null)
				foreach (KeyValuePair<string, string> kv in parameters)
					vPairs.Add(kv.Key + "=" + kv.Value);
			Debug.Log("Flurry: event " + eventName + " {" + string.Join(", ", vPairs) + "}" + (isTimed ? " (timed)" : ""));
		}

		public static void endTimedEvent(string eventName)
		{
			Debug.Log("Flurry: end of timed event " + eventName);
		}

		public static void setUserID(string userID)
		{
			Debug.Log("Flurry: user " + userID);
		}
	}
}
