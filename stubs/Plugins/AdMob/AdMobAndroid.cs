// Stands in for the Prime31 AdMob plugin for Android (AdMobAndroid): an interstitial is ready and,
// once shown, closed on the following frames; PluginSettings.AdsAvailable = false makes none
// available. Answers come through AdMobAndroidManager on the next frame.
using UnityEngine;

namespace Prime31
{
	public static class AdMobAndroid
	{
		public static void requestInterstitial(string adUnitId)
		{
			PluginFrame.Post(() =>
			{
				if (PluginSettings.AdsAvailable)
					AdMobAndroidManager.Raise(AdMobAndroidManager.Event.Received);
				else
					AdMobAndroidManager.RaiseFailedToReceive("No fill");
			});
		}

		public static bool isInterstitialReady()
		{
			return PluginSettings.AdsAvailable;
		}

		// Shown on the next frame, closed by the player the frame after.
		public static void displayInterstitial()
		{
			if (!PluginSettings.AdsAvailable)
			{
				Debug.Log("AdMobAndroid: no interstitial to show");
				return;
			}
			PluginFrame.Post(() =>
			{
				AdMobAndroidManager.Raise(AdMobAndroidManager.Event.Presenting);
				PluginFrame.Post(() => AdMobAndroidManager.Raise(AdMobAndroidManager.Event.Dismissing));
			});
		}
	}
}
