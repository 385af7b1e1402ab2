/*
 * Adapts the Prime31 Chartboost Android plugin for interstitials, with banners marked unsupported.
 * Awake subscribes to the plugin's cache and finish events and starts the SDK only once per
 * process, guarded by a static flag and the manager's AdsEnabled setting; OnDestroy removes the
 * handlers. Caching and showing are keyed by a location string and gated by the shared
 * InterstitialEnabled flag, and showing an ad that isn't cached requests caching instead. The
 * plugin's finish callback raises the shared finish event.
 */
using UnityEngine;
using Prime31;

public class IDAdsAdapter_Chartboost : IDAdsAdapter
{
    string m_strChartboostAppId = "YOUR_CHARTBOOST_APP_ID";
    string m_strChartboostAppSignature = "YOUR_CHARTBOOST_APP_SIGNATURE";

    private bool m_bShowInterstitial = false;

    public override string AdapterName
    {
        get { return "Chartboost"; }
    }

    /// <summary>
    /// Static, so the SDK init in Awake runs only once even when several instances of this adapter
    /// are created; the flag is set before the init call.
    /// </summary>
    static bool m_bChartboostInitialized = false;

    public static bool IsChartboostInitialized
    {
        get { return m_bChartboostInitialized; }

        set { m_bChartboostInitialized = value; }
    }

    protected override void Awake()
    {
        base.Awake();

        m_bBannersSupported = false;
        m_bInterstitialSupported = true;

        // Listen to all impression-related events
        ChartboostAndroidManager.didFailToCacheInterstitialEvent += didFailToLoadInterstitial;
        ChartboostAndroidManager.didCacheInterstitialEvent += didCacheInterstitial;
        ChartboostAndroidManager.didFinishInterstitialEvent += didFinishInterstitial;

        if (!IsChartboostInitialized && IDAdsManager.AdsEnabled)
        {
            IsChartboostInitialized = true;
            Log("INIT !!!");
            ChartboostAndroid.init(m_strChartboostAppId, m_strChartboostAppSignature, false);
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// While a show is pending the flag follows the pause state: pausing keeps it true, and
    /// resuming clears it, after which later pause changes are ignored until the next show.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
        if (m_bShowInterstitial)
        {
            Debug.Log("--> Chartboost PAUSE: " + bPause);
            m_bShowInterstitial = bPause;
        }
    }

    public override void Init(string location, bool bBanner)
    {
        if (InterstitialEnabled)
        {
            // Unlike the AdMob Init, this caches for any location and also runs for banner inits,
            // skipping only when the location already has a cached ad.
            if (!ChartboostAndroid.hasCachedInterstitial(location))
            {
                Log("CACHE INTERSTITIAL!");
                ChartboostAndroid.cacheInterstitial(location);
            }
        }
    }

    protected override void OnDestroy()
    {
        ChartboostAndroidManager.didFailToCacheInterstitialEvent -= didFailToLoadInterstitial;
        ChartboostAndroidManager.didCacheInterstitialEvent -= didCacheInterstitial;
        ChartboostAndroidManager.didFinishInterstitialEvent -= didFinishInterstitial;

        base.OnDestroy();
    }

    ////////////////////////////////////////////////////////////////////////////

    // INTERSTITIAL

    public override bool IsInterstitialReady(string location = "")
    {
        return (InterstitialEnabled) ? ChartboostAndroid.hasCachedInterstitial(location) : false;
    }

    public override void RequestInterstitial(string location = "")
    {
        if (!IsInterstitialReady(location))
        {
            if (InterstitialEnabled)
            {
                Log("Cheking for ad on server...");
                ChartboostAndroid.cacheInterstitial(location);
            }
        }
    }

    public override bool ShowInterstitial(string location = "")
    {
        // With interstitials disabled the ready check is false, so control falls to
        // RequestInterstitial, which then does nothing either.
        if (IsInterstitialReady(location))
        {
            if (InterstitialEnabled)
            {
                m_bShowInterstitial = true;
                ChartboostAndroid.showInterstitial(location);

                return true;
            }
        }
        else {
            RequestInterstitial(location);
        }

        return false;
    }

    void didCacheInterstitial(string msg)
    {
    }

    void didFailToLoadInterstitial(string msg, string error)
    {
    }

    void didShowInterstitial(string msg)
    {
        Log("Interstitial show: " + msg);
    }

    void didFailToLoadUrl(string msg)
    {
        Log("FailToLoadUrl: " + msg);
    }

    void didFailToCacheInterstitial(string msg)
    {
        Log("didFailToLoadInterstitial: " + msg);
    }

    /// <summary>
    /// Unlike the AdMob adapter there is no visibility guard, so every finish callback from the
    /// plugin raises the shared finish event.
    /// </summary>
    void didFinishInterstitial(string location, string reason)
    {
        Log("Chartboost finish interstitial: " + location + "  Reason: " + reason);
        LaunchEventInterstitialDidFinish();
    }
}
