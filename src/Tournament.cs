using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using Prime31;

/// <summary>
/// The current tournament, as the game's server gives it (NetTransporter destination
/// "get_tournament", asked when the online config enables tournaments): its leaderboard, its level
/// and its times. Before its start and after its end the tournament is not active; the times
/// count on from the server's clock. Once the tournament and the wait for the next one are over,
/// the data is asked again.
/// </summary>
public class Tournament : TSingleton<Tournament>
{
	// Levels with their own rules (DialogEquipShip): numbers of "Stage_Tournament<n>"
	public enum TournamentStages
	{
		Level4		= 4,
		LevelBoss	= 10
	}

	private enum EPhase
	{
		None,
		Waiting,
		Active,
		Ended
	}

	public static event Action	EventServerDataCompleted;
	public static event Action	EventTournamentStatusChanged;

	private const string	DESTINATION				= "get_tournament";
	private const float		RETRY_TIME				= 60.0f;
	private const int		DEFAULT_LEVEL_ID		= 1;

	private bool			m_bReady				= false;
	private bool			m_bDownloading			= false;
	private float			m_fLastDownloadTime		= -RETRY_TIME;

	private string			m_strLeaderboardID		= string.Empty;
	private int				m_nLevelID				= DEFAULT_LEVEL_ID;
	private float			m_fRequiredVersion		= 0.0f;

	// Unix seconds of the server
	private double			m_dStart;
	private double			m_dEnd;
	private double			m_dNext;
	private double			m_dServerTimeAtDownload;
	private float			m_fRealtimeAtDownload;

	private EPhase			m_ePhase				= EPhase.None;

	//--------------------------------------------------
	// State
	public bool IsReady
	{
		get { return m_bReady; }
	}

	public bool IsDownloading
	{
		get { return m_bDownloading; }
	}

	// The tournament needs a newer game than this one
	public bool IsUpdateNeeded
	{
		get
		{
			if (!m_bReady || !SystemVersion.IsSingletonCreated)
				return false;
			return m_fRequiredVersion > SystemVersion.singleton._SystemVersion;
		}
	}

	internal bool IsActive
	{
		get { return m_bReady && GetPhase() == EPhase.Active; }
	}

	public string LeaderboardID()
	{
		return m_strLeaderboardID;
	}

	public int LevelID()
	{
		return m_nLevelID;
	}

	// Time left in the current phase: to the end while active, else to the next start
	public TimeSpan getTimeSpan()
	{
		if (!m_bReady)
			return TimeSpan.Zero;

		double dNow = ServerNow;
		switch (GetPhase())
		{
			case EPhase.Waiting:	return Seconds(m_dStart - dNow);
			case EPhase.Active:		return Seconds(m_dEnd - dNow);
			default:				return Seconds(m_dNext - dNow);
		}
	}

	// Length of the current phase
	public TimeSpan getTotalTimeSpan()
	{
		if (!m_bReady)
			return TimeSpan.Zero;

		switch (GetPhase())
		{
			case EPhase.Waiting:	return Seconds(m_dStart - Math.Min(m_dServerTimeAtDownload, m_dStart));
			case EPhase.Active:		return Seconds(m_dEnd - m_dStart);
			default:				return Seconds(m_dNext - m_dEnd);
		}
	}

	//--------------------------------------------------
	// Unity
	protected override void Awake()
	{
		base.Awake();

		if (this == singleton)
		{
			NetConfig.EventRefreshedConfig += EvRefreshedConfig;
		}
	}

	protected override void OnDestroy()
	{
		if (this == singleton)
		{
			NetConfig.EventRefreshedConfig -= EvRefreshedConfig;
		}

		base.OnDestroy();
	}

	protected override void SingletonStart()
	{
		base.SingletonStart();

		Download();
	}

	private void OnApplicationPause(bool bPause)
	{
		if (!bPause && this == singleton)
		{
			Download();
		}
	}

	private void Update()
	{
		if (!m_bReady)
			return;

		EPhase ePhase = GetPhase();
		if (ePhase != m_ePhase)
		{
			m_ePhase = ePhase;
			if (EventTournamentStatusChanged != null)
				EventTournamentStatusChanged();
		}

		// The next tournament is due: ask for it, not more often than the retry time
		if (ePhase == EPhase.Ended && ServerNow >= m_dNext && Time.realtimeSinceStartup - m_fLastDownloadTime >= RETRY_TIME)
		{
			Download();
		}
	}

	//--------------------------------------------------
	// Server
	private void Download()
	{
		if (m_bDownloading || !NetConfig.Tournaments || !SystemManager.IsInternetConnection)
			return;

		m_bDownloading = true;
		m_fLastDownloadTime = Time.realtimeSinceStartup;

		Hashtable ht = new Hashtable();
		ht.Add("Platform", "Android");
		NetTransporter.SendData(DESTINATION, Json.encode(ht), EvDownloadCompleted);
	}

	private void EvRefreshedConfig()
	{
		if (NetConfig.Tournaments && !m_bReady)
		{
			Download();
		}
	}

	// Reply: {"id": leaderboard, "level": n, "start", "end", "next", "now": unix seconds,
	// "version": game version the tournament needs}
	private void EvDownloadCompleted(bool bSuccess, string strData)
	{
		m_bDownloading = false;

		if (this == null)
			return;

		if (bSuccess && Parse(strData))
		{
			Log("Tournament " + m_strLeaderboardID + " level " + m_nLevelID);
		}
		else
		{
			Log("Download failed: " + strData);
		}

		m_ePhase = m_bReady ? GetPhase() : EPhase.None;

		if (EventServerDataCompleted != null)
			EventServerDataCompleted();
		if (EventTournamentStatusChanged != null)
			EventTournamentStatusChanged();
	}

	private bool Parse(string strData)
	{
		JsonObject kJson = Json.decode(strData) as JsonObject;
		if (kJson == null || !kJson.ContainsKey("id") || !kJson.ContainsKey("level") || !kJson.ContainsKey("start") || !kJson.ContainsKey("end") || !kJson.ContainsKey("now"))
			return false;

		try
		{
			string strID = Convert.ToString(kJson["id"], CultureInfo.InvariantCulture);
			int nLevel = Convert.ToInt32(kJson["level"], CultureInfo.InvariantCulture);
			double dStart = Convert.ToDouble(kJson["start"], CultureInfo.InvariantCulture);
			double dEnd = Convert.ToDouble(kJson["end"], CultureInfo.InvariantCulture);
			double dNow = Convert.ToDouble(kJson["now"], CultureInfo.InvariantCulture);
			double dNext = kJson.ContainsKey("next") ? Convert.ToDouble(kJson["next"], CultureInfo.InvariantCulture) : dEnd;
			float fVersion = kJson.ContainsKey("version") ? Convert.ToSingle(kJson["version"], CultureInfo.InvariantCulture) : 0.0f;

			if (string.IsNullOrEmpty(strID) || dEnd <= dStart)
				return false;

			m_strLeaderboardID = strID;
			m_nLevelID = nLevel;
			m_dStart = dStart;
			m_dEnd = dEnd;
			m_dNext = Math.Max(dNext, dEnd);
			m_fRequiredVersion = fVersion;
			m_dServerTimeAtDownload = dNow;
			m_fRealtimeAtDownload = Time.realtimeSinceStartup;
			m_bReady = true;
			return true;
		}
		catch (Exception e)
		{
			Debug.LogWarning("Tournament -> bad data: " + e.Message);
			return false;
		}
	}

	//--------------------------------------------------
	// Time
	private double ServerNow
	{
		get { return m_dServerTimeAtDownload + (Time.realtimeSinceStartup - m_fRealtimeAtDownload); }
	}

	private EPhase GetPhase()
	{
		double dNow = ServerNow;
		if (dNow < m_dStart)
			return EPhase.Waiting;
		if (dNow < m_dEnd)
			return EPhase.Active;
		return EPhase.Ended;
	}

	private static TimeSpan Seconds(double dSeconds)
	{
		return TimeSpan.FromSeconds(Math.Max(0.0, dSeconds));
	}

	[System.Diagnostics.Conditional("DEBUG_TOURNAMENT")]
	private void Log(string strLog)
	{
		Debug.Log(GetType().Name + " -> " + strLog);
	}
}
