/*
 * Adapts Unity Ads, treating its video ads as interstitials and ignoring banners. Init starts the
 * SDK once and launches a coroutine that polls every two seconds until an ad is ready, then raises
 * the load and init events. ShowInterstitial mutes the audio listener and passes a result
 * callback. Each outcome restores the volume and, only while a show is marked as playing, raises
 * the video-finish event (true only for a completed view) followed by the interstitial-finish
 * event. Readiness and showing depend on the manager's AdsEnabled setting rather than
 * InterstitialEnabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class IDAdsAdapter_UnityAds : IDAdsAdapter
{
    bool m_bIsPlaying = false;

    public override string AdapterName
    {
        get { return "UnityAds"; }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void Init(string location, bool bBanner)
    {
        if (IDAdsManager.AdsEnabled)
        {
            if (!bBanner && !m_bIsInitialized)
            {
                bool bTestMode = false;

                m_bIsInitialized = true;
                Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", bTestMode);

                StartCoroutine(CheckIfCached());
            }
        }
    }

    ////////////////////////////////////////////////////////////////////////////

    public override bool IsInterstitialReady(string location = "")
    {
        return (IDAdsManager.AdsEnabled) ? Advertisement.IsReady() : false;
    }

    public override bool ShowInterstitial(string location = "")
    {
        // With ads turned off the call reports success at once, and EvOnAdFinished then only
        // resets the volume, raising no events unless a show is still marked as playing.
        if (IDAdsManager.AdsEnabled == false)
        {
            EvOnAdFinished();
            return true;
        }

        if (IsInterstitialReady(location))
        {
            m_bIsPlaying = true;
            AudioListener.volume = 0.0f;

            // Define the ShowOptions for the advertisement
            ShowOptions options = new ShowOptions();
            options.resultCallback = ((result) => {
                switch (result)
                {
                    case ShowResult.Skipped: EvOnAdSkipped(); break;
                    case ShowResult.Failed: EvOnAdFailed(); break;
                    case ShowResult.Finished: EvOnAdFinished(); break;
                }
            });

            // Show ad in the default zone.
            Advertisement.Show(null, options);

            return true;
        }
        else
        {
            // RequestInterstitial is not overridden here, so this call does nothing and the result
            // is false.
            RequestInterstitial(location);
        }

        return false;
    }

    IEnumerator CheckIfCached()
    {
        // Polls at two-second intervals, with no attempt limit, until the SDK reports an ad ready.
        while (Advertisement.IsReady() == false)
        {
            yield return new WaitForSeconds(2f);
        }
        EvHasCachedAd();
    }

    void EvOnAdFailed()
    {
        AudioListener.volume = 1f;

        if (m_bIsPlaying == true)
        {
            m_bIsPlaying = false;
            LaunchEventVideoDidFinish(false);
            LaunchEventInterstitialDidFinish();
        }
    }

    void EvOnAdSkipped()
    {
        AudioListener.volume = 1f;

        if (m_bIsPlaying == true)
        {
            m_bIsPlaying = false;
            LaunchEventVideoDidFinish(false);
            LaunchEventInterstitialDidFinish();
        }
    }

    void EvOnAdFinished()
    {
        AudioListener.volume = 1f;

        if (m_bIsPlaying == true)
        {
            m_bIsPlaying = false;
            LaunchEventVideoDidFinish(true);
            LaunchEventInterstitialDidFinish();
        }
    }

    void EvHasCachedAd()
    {
        if (IsInterstitialReady())
        {
            LaunchEventVideoDidLoad();
            LaunchEventInterstitialDidInit();
        }
    }
}
