/*
 * Defines the base ad-network adapter component that concrete adapters derive from. Its virtual
 * members are inert defaults: ready and show calls return false, request and init calls do
 * nothing, and ShowBanner and HideBanner only track visibility. Derived adapters report outcomes
 * through the protected Launch helpers, which raise static events shared by every adapter
 * instance, so each handler receives the raising adapter to tell sources apart. The interstitial
 * switch is also static, so setting it anywhere affects all adapters.
 */
using UnityEngine;
using System;
using Conditional = System.Diagnostics.ConditionalAttribute;

public class IDAdsAdapter : MonoBehaviour
{
    public static event Action<IDAdsAdapter> EventInterstitialDidFinish;
    public static event Action<IDAdsAdapter> EventInterstitialDidInit;
    public static event Action<IDAdsAdapter, bool> EventVideoDidFinish;
    public static event Action<IDAdsAdapter> EventVideoDidLoad;

    protected bool m_bBannersSupported;
    protected bool m_bIsInitialized;
    protected bool m_bInterstitialSupported;
    /// <summary>
    /// Shared by all adapters and off by default, so the interstitial paths in derived classes stay
    /// inactive until InterstitialEnabled is set.
    /// </summary>
    protected static bool m_bInterstitialEnabled = false;

    private bool m_bIsVisible = false;

    public bool IsVisible
    {
        get { return m_bIsVisible; }
    }

    public virtual string AdapterName
    {
        get { return "Unknown"; }
    }

    public static bool InterstitialEnabled
    {
        get { return m_bInterstitialEnabled; }

        set { m_bInterstitialEnabled = value; }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    public virtual void Init(string location, bool bBanner)
    {
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual bool IsInterstitialReady(string location = "")
    {
        return false;
    }

    public virtual void RequestInterstitial(string location = "")
    {
    }

    public virtual bool ShowInterstitial(string location = "")
    {
        return false;
    }

    public virtual void RequestBanner(string location = "")
    {
    }

    public virtual void RefreshBanner(string location = "")
    {
    }

    public virtual void ShowBanner(string location = "")
    {
        m_bIsVisible = true;
    }

    public virtual void HideBanner(string location = "")
    {
        m_bIsVisible = false;
    }

    public virtual void DestroyBanner()
    {
    }

    protected void LaunchEventVideoDidFinish(bool bSuccess)
    {
        // Skipping the invoke when no handler is attached avoids a NullReferenceException.
        if (EventVideoDidFinish != null) EventVideoDidFinish(this, bSuccess);
    }

    protected void LaunchEventVideoDidLoad()
    {
        if (EventVideoDidLoad != null) EventVideoDidLoad(this);
    }

    protected void LaunchEventInterstitialDidFinish()
    {
        if (EventInterstitialDidFinish != null) EventInterstitialDidFinish(this);
    }

    protected void LaunchEventInterstitialDidInit()
    {
        if (EventInterstitialDidInit != null) EventInterstitialDidInit(this);
    }

    /// <summary>
    /// Calls to Log and their argument expressions are dropped from builds unless the ENABLE_LOGS
    /// symbol is defined.
    /// </summary>
    [Conditional("ENABLE_LOGS")]
    protected void Log(string msg)
    {
        Debug.Log("ID ADS<" + GetType() + ">: " + msg);
    }
}
