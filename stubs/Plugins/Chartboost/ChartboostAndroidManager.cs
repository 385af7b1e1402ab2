// Stands in for the Prime31 Chartboost plugin's Android manager (ChartboostAndroidManager): the
// events through which interstitials answer.
using System;

namespace Prime31
{
	public static class ChartboostAndroidManager
	{
		// Location.
		public static event Action<string> didCacheInterstitialEvent;

		// Location and error.
		public static event Action<string, string> didFailToCacheInterstitialEvent;

		// Location and how it ended.
		public static event Action<string, string> didFinishInterstitialEvent;

		internal static void RaiseDidCache(string location)
		{
			if (didCacheInterstitialEvent != null)
				didCacheInterstitialEvent(location);
		}

		internal static void RaiseDidFailToCache(string location, string error)
		{
			if (didFailToCacheInterstitialEvent != null)
				didFailToCacheInterstitialEvent(location, error);
		}

		internal static void RaiseDidFinish(string location, string reason)
		{
			if (didFinishInterstitialEvent != null)
				didFinishInterstitialEvent(location, reason);
		}
	}
}
