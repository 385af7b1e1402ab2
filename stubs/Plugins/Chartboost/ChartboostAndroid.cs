// Stands in for the Prime31 Chartboost plugin for Android (ChartboostAndroid): an interstitial is
// cached and, once shown, closed on the next frame; PluginSettings.AdsAvailable = false makes none
// available. Answers come through ChartboostAndroidManager on the next frame.
using UnityEngine;

namespace Prime31
{
	public static class ChartboostAndroid
	{
		public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
		{
			Debug.Log("ChartboostAndroid: init");
		}

		public static bool hasCachedInterstitial(string location)
		{
			return PluginSettings.AdsAvailable;
		}

		public static void cacheInterstitial(string location)
		{
			PluginFrame.Post(() =>
			{
				if (PluginSettings.AdsAvailable)
					ChartboostAndroidManager.RaiseDidCache(location);
				else
					ChartboostAndroidManager.RaiseDidFailToCache(location, "No ad found");
			});
		}

		// The player closes it on the next frame.
		public static void showInterstitial(string location)
		{
			if (!PluginSettings.AdsAvailable)
			{
				Debug.Log("ChartboostAndroid: no interstitial to show at " + location);
				return;
			}
			PluginFrame.Post(() => ChartboostAndroidManager.RaiseDidFinish(location, "close"));
		}
	}
}
