/*
 * Adapts the Prime31 AdMob Android plugin for interstitials only, with banners marked unsupported.
 * Awake subscribes to the plugin's static interstitial events and OnDestroy removes the same
 * handlers, so each instance detaches what it attached. Requests and shows are gated by the shared
 * InterstitialEnabled flag, and showing an ad that isn't ready triggers a fresh request instead. A
 * visibility flag set when an ad is displayed makes sure the finish event is raised at most once
 * per display, when the plugin reports that the screen was dismissed.
 */
using UnityEngine;
using Prime31;

public class IDAdsAdapter_AdMob : IDAdsAdapter
{
    bool m_bInitialized;
    bool m_bInterstitialVisible;

    public override string AdapterName
    {
        get { return "AdMob"; }
    }

    protected override void Awake()
    {
        base.Awake();

        m_bBannersSupported = false;
        m_bInterstitialSupported = true;

        // Listen to all impression-related events
        AdMobAndroidManager.interstitialReceivedAdEvent += EvInterstitialReceivedAd;
        AdMobAndroidManager.interstitialFailedToReceiveAdEvent += EvInterstitialFailedToReceiveAd;
        AdMobAndroidManager.interstitialPresentingScreenEvent += EvInterstitialPresentingScreen;
        AdMobAndroidManager.interstitialLeavingApplicationEvent += EvInterstitialLeavingApplication;
        AdMobAndroidManager.interstitialDismissingScreenEvent += EvInterstitialDismissingScreen;
    }

    public override void Init(string location, bool bBanner)
    {
        // Only interstitials are preloaded here: a banner init or an empty location does nothing,
        // and an ad that is already loaded is not requested again.
        if (!bBanner && InterstitialEnabled && location != string.Empty && location.Length > 0)
        {
            if (!IsInterstitialReady(location))
            {
                AdMobAndroid.requestInterstitial(location);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        AdMobAndroidManager.interstitialReceivedAdEvent -= EvInterstitialReceivedAd;
        AdMobAndroidManager.interstitialFailedToReceiveAdEvent -= EvInterstitialFailedToReceiveAd;
        AdMobAndroidManager.interstitialPresentingScreenEvent -= EvInterstitialPresentingScreen;
        AdMobAndroidManager.interstitialLeavingApplicationEvent -= EvInterstitialLeavingApplication;
        AdMobAndroidManager.interstitialDismissingScreenEvent -= EvInterstitialDismissingScreen;
    }

    ////////////////////////////////////////////////////////////////////////////

    // INTERSTITIAL

	public override bool IsInterstitialReady(string location = "") {
		if(InterstitialEnabled)
			return AdMobAndroid.isInterstitialReady ();
		return false;
	}

    public override void RequestInterstitial(string location = "")
    {
        // Skips the request entirely when the device reports no network.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (InterstitialEnabled)
            {
                if (!IsInterstitialReady(location))
                {
                    AdMobAndroid.requestInterstitial(location);
                }
            }
        }
    }

    public override bool ShowInterstitial(string location = "")
    {
        if (InterstitialEnabled)
        {
            // IsInterstitialReady ignores its location, so leaving it out here changes nothing.
            if (IsInterstitialReady())
            {
                m_bInterstitialVisible = true;
                AdMobAndroid.displayInterstitial();
                return true;
            }
            else
            {
                // An ad that isn't ready starts a load and the call reports false, so the caller
                // has to try again later to show it.
                RequestInterstitial(location);
            }
        }

        return false;
    }

    void EvInterstitialReceivedAd()
    {
    }

    void EvInterstitialFailedToReceiveAd(string error)
    {
    }

    void EvInterstitialPresentingScreen()
    {
    }

    void EvInterstitialLeavingApplication()
    {
    }

    void EvInterstitialDismissingScreen()
    {
        InterstialFinished();
    }

    void EvInterstitialWillPresentScreen()
    {
    }

    void EvInterstitialWillDismissScreen()
    {
    }

    void EvInterstitialDidDismissScreen()
    {
        InterstialFinished();
    }

    void EvInterstitialWillLeaveApplication()
    {
    }

    /// <summary>
    /// Guarded by m_bInterstitialVisible, so a dismissal when this adapter displayed nothing, or a
    /// second dismissal, raises no finish event.
    /// </summary>
    void InterstialFinished()
    {
        if (m_bInterstitialVisible)
        {
            m_bInterstitialVisible = false;
            LaunchEventInterstitialDidFinish();
        }
    }
}
