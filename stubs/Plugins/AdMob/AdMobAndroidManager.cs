// Stands in for the Prime31 AdMob plugin's Android manager (AdMobAndroidManager): the events
// through which interstitials answer.
using System;

namespace Prime31
{
	public static class AdMobAndroidManager
	{
		internal enum Event
		{
			Received,
			Presenting,
			Dismissing
		}

		public static event Action interstitialReceivedAdEvent;

		// Error.
		public static event Action<string> interstitialFailedToReceiveAdEvent;

		public static event Action interstitialPresentingScreenEvent;

		/// <summary>
		/// Never raised here; the plugin raises it when an ad tap leaves the app.
		/// </summary>
		public static event Action interstitialLeavingApplicationEvent;

		public static event Action interstitialDismissingScreenEvent;

		internal static void Raise(Event e)
		{
			Action handler = e == Event.Received ? interstitialReceivedAdEvent : e == Event.Presenting ? interstitialPresentingScreenEvent : interstitialDismissingScreenEvent;
			if (handler != null)
				handler();
		}

		internal static void RaiseFailedToReceive(string error)
		{
			if (interstitialFailedToReceiveAdEvent != null)
				interstitialFailedToReceiveAdEvent(error);
		}
	}
}
