/*
 * Picks the ad client classes: banner and interstitial requests always get the Android clients,
 * each built around the listener the caller passes in.
 */
using GoogleMobileAds.Common;
using GoogleMobileAds.Android;
using UnityEngine;

namespace GoogleMobileAds
{
    internal class GoogleMobileAdsClientFactory
    {
        internal static IGoogleMobileAdsBannerClient GetGoogleMobileAdsBannerClient(
            IAdListener listener)
        {
            return new AndroidBannerClient(listener);
        }

        internal static IGoogleMobileAdsInterstitialClient
            GetGoogleMobileAdsInterstitialClient(IAdListener listener)
        {
            return new AndroidInterstitialClient(listener);
        }
    }
}
