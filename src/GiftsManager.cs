using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The timed free gift of the shop: after the time the remote config gives
/// (SimpleConfigManager's TimeToGetGift, in seconds) the player may collect stars for watching an
/// ad. The time is measured against the server's clock (HerokuStatistics.getServerNow,
/// destination "get_nowUTC"), so changing the device's clock does not bring the gift sooner. The
/// start of the wait and the number of collected gifts are kept in secure prefs.
/// </summary>
public class GiftsManager : TSingleton<GiftsManager>
{
	public static event Action	EventGiftAvailable;
	public static event Action	EventGiftConsumed;
	public static event Action	EventGiftReadyToCollect;
	public static event Action	EventDowloadedTimeFromSerwer;

	private const string	PREF_WAIT_START			= "Gift_WaitStart";
	private const string	PREF_NUM_CONSUMED		= "Gift_NumConsumed";
	private const int		NUM_STARS_FOR_AD		= 200;
	private const float		RETRY_TIME				= 30.0f;
	private const string	AD_LOCATION				= "AdsForPrize";

	private bool			m_bDownloadedServerTime	= false;
	private bool			m_bDownloading			= false;
	private float			m_fLastRequestTime		= -RETRY_TIME;

	// Unix seconds of the server when its time came, and the realtime then
	private double			m_dServerTimeAtDownload;
	private float			m_fRealtimeAtDownload;

	// Start of the current wait (unix seconds of the server), NaN before the first server time;
	// kept in the secure prefs
	private double			m_dWaitStart			= double.NaN;

	// Stars of the collected gift not yet handed out
	private int				m_nStarsToHandOut		= 0;

	// States last told, so each change is told once
	private bool			m_bToldAvailable		= false;
	private bool			m_bToldReady			= false;

	//--------------------------------------------------
	// State
	public bool DownloadedServerTime
	{
		get { return m_bDownloadedServerTime; }
	}

	// Gifts are switched on by the remote config
	public bool Unlocked
	{
		get { return Config != null && Config.GiftsEnabled && TimeToGetGift > 0.0f; }
	}

	// The wait is over
	public bool IsGiftAvailable
	{
		get { return m_bDownloadedServerTime && TimeToGetGift > 0.0f && SecondsLeft <= 0.0; }
	}

	// The gift can be collected now: available, switched on, and an ad to watch (or ads removed)
	public bool IsReadyToCollectGift
	{
		get { return Unlocked && IsGiftAvailable && (BillingManager.IAPRemoveAds || IDAdsManager.IsAdvertAvailable(AD_LOCATION)); }
	}

	public int NumConsumedGifts
	{
		get { return PlayerPrefsWrapper.GetIntSecure(PREF_NUM_CONSUMED, 0); }
	}

	// Collects the gift: its stars wait for GetStarsForAd and the wait starts again from now
	public void ConsumeGift()
	{
		if (!IsGiftAvailable)
		{
			Log("ConsumeGift -> no gift available");
			return;
		}

		m_nStarsToHandOut = NUM_STARS_FOR_AD;
		SetWaitStart(ServerNow);
		PlayerPrefsWrapper.SetIntSecure(PREF_NUM_CONSUMED, NumConsumedGifts + 1);

		m_bToldAvailable = false;
		m_bToldReady = false;

		if (EventGiftConsumed != null)
			EventGiftConsumed();
	}

	// Hands out the stars of the gift just collected, once; 0 when no gift was collected
	public int GetStarsForAd()
	{
		int nStars = m_nStarsToHandOut;
		m_nStarsToHandOut = 0;
		return nStars;
	}

	// Time to the gift as h:mm:ss ("0:00:00" once available, "--:--:--" before the server's time)
	public string GetFormatedTimeLeft()
	{
		if (!m_bDownloadedServerTime)
			return "--:--:--";

		TimeSpan sTime = TimeSpan.FromSeconds(Math.Ceiling(Math.Max(0.0, SecondsLeft)));
		return string.Format("{0}:{1:D2}:{2:D2}", (int)sTime.TotalHours, sTime.Minutes, sTime.Seconds);
	}

	//--------------------------------------------------
	// Unity
	protected override void Awake()
	{
		base.Awake();

		if (this == singleton)
		{
			m_dWaitStart = LoadWaitStart();
		}
	}

	protected override void SingletonStart()
	{
		base.SingletonStart();

		DownloadServerTime();
	}

	private void OnApplicationPause(bool bPause)
	{
		// The clock of a paused game is not trusted: ask the server again
		if (!bPause && this == singleton)
		{
			m_fLastRequestTime = -RETRY_TIME;
			DownloadServerTime();
		}
	}

	private void Update()
	{
		if (this != singleton)
			return;

		if (!m_bDownloadedServerTime)
		{
			if (Time.realtimeSinceStartup - m_fLastRequestTime >= RETRY_TIME)
				DownloadServerTime();
			return;
		}

		bool bAvailable = IsGiftAvailable;
		if (bAvailable && !m_bToldAvailable)
		{
			m_bToldAvailable = true;
			if (EventGiftAvailable != null)
				EventGiftAvailable();
		}

		bool bReady = IsReadyToCollectGift;
		if (bReady != m_bToldReady)
		{
			m_bToldReady = bReady;
			if (bReady && EventGiftReadyToCollect != null)
				EventGiftReadyToCollect();
		}
	}

	//--------------------------------------------------
	// Server time
	private void DownloadServerTime()
	{
		if (m_bDownloading || !SystemManager.IsInternetConnection)
			return;

		m_bDownloading = true;
		m_fLastRequestTime = Time.realtimeSinceStartup;
		HerokuStatistics.getServerNow(EvServerTimeDownloaded);
	}

	private void EvServerTimeDownloaded(bool bSuccess, DateTime dtServerNow)
	{
		m_bDownloading = false;

		if (this == null || !bSuccess)
		{
			Log("Server time not downloaded");
			return;
		}

		if (dtServerNow.Kind == DateTimeKind.Local)
			dtServerNow = dtServerNow.ToUniversalTime();
		else if (dtServerNow.Kind == DateTimeKind.Unspecified)
			dtServerNow = DateTime.SpecifyKind(dtServerNow, DateTimeKind.Utc);

		m_dServerTimeAtDownload = (dtServerNow - DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc)).TotalSeconds;
		m_fRealtimeAtDownload = Time.realtimeSinceStartup;
		m_bDownloadedServerTime = true;

		// The first wait starts at the first server time seen; a start in the future is not
		// believed
		if (double.IsNaN(m_dWaitStart) || m_dWaitStart > m_dServerTimeAtDownload)
			SetWaitStart(m_dServerTimeAtDownload);

		if (EventDowloadedTimeFromSerwer != null)
			EventDowloadedTimeFromSerwer();
	}

	//--------------------------------------------------
	// Time
	private static SimpleConfigManager.ConfigContainer Config
	{
		get { return SimpleConfigManager.IsSingletonCreated ? SimpleConfigManager.Container : null; }
	}

	private float TimeToGetGift
	{
		get { return Config != null ? Config.TimeToGetGift : 0.0f; }
	}

	private double ServerNow
	{
		get { return m_dServerTimeAtDownload + (Time.realtimeSinceStartup - m_fRealtimeAtDownload); }
	}

	private double SecondsLeft
	{
		get
		{
			double dNow = ServerNow;
			double dWaitStart = double.IsNaN(m_dWaitStart) ? dNow : m_dWaitStart;
			return dWaitStart + TimeToGetGift - dNow;
		}
	}

	private static double LoadWaitStart()
	{
		double dWaitStart;
		string strValue = PlayerPrefsWrapper.GetStringSecure(PREF_WAIT_START, string.Empty);
		if (double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dWaitStart))
			return dWaitStart;
		return double.NaN;
	}

	private void SetWaitStart(double dWaitStart)
	{
		m_dWaitStart = dWaitStart;
		PlayerPrefsWrapper.SetStringSecure(PREF_WAIT_START, dWaitStart.ToString("R", CultureInfo.InvariantCulture));
	}

	[System.Diagnostics.Conditional("DEBUG_GIFTS_MANAGER")]
	private void Log(string strLog)
	{
		Debug.Log(GetType().Name + " -> " + strLog);
	}
}
