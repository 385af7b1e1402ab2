// Stands in for the Unity Ads package (UnityEngine.Advertisements: Advertisement, ShowOptions,
// ShowResult): an ad is ready and, once shown, finishes on the next frame;
// PluginSettings.AdsAvailable = false makes none ready (showing one then fails).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		// Told how the ad ended.
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static void Initialize(string appId, bool testMode)
		{
			Debug.Log("UnityAds: init");
		}

		public static bool IsReady()
		{
			return PluginSettings.AdsAvailable;
		}

		// The player watches it to the end on the next frame.
		public static void Show(string zoneId, ShowOptions options)
		{
			ShowResult result = PluginSettings.AdsAvailable ? ShowResult.Finished : ShowResult.Failed;
			PluginFrame.Post(() =>
			{
				if (options != null && options.resultCallback != null)
					options.resultCallback(result);
			});
		}
	}
}
