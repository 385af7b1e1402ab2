using UnityEngine;

/// <summary>
/// The game's own play statistics: counters of sessions, stages, stars, intro and shop visits,
/// and what the player does after losing all ships. Each counter is kept in prefs ("Stat_...")
/// across runs.
/// </summary>
public static class GameStatistics
{
	// What the player did to get a ship back after losing all of them
	public enum eShipLostAction
	{
		Stars,
		Ad,
		Wait
	}

	private const string	PREF_PREFIX				= "Stat_";
	private const string	PREF_SHIPS_LOST_PENDING	= "Stat_ShipsLostPending";

	//--------------------------------------------------
	// Counters
	public static int GameSessions
	{
		get { return GetCounter("GameSessions"); }
		set { SetCounter("GameSessions", value); }
	}

	// Only sessions started once the tutorial is over count
	public static int GameSessionsAfterTutorial
	{
		get { return GetCounter("GameSessionsAfterTutorial"); }
		set
		{
			if (SaveGame.ShowTutorial == (int)TutorialMode.Normal)
				SetCounter("GameSessionsAfterTutorial", value);
		}
	}

	public static int StagesCompleted
	{
		get { return GetCounter("StagesCompleted"); }
		set { SetCounter("StagesCompleted", value); }
	}

	public static int StagesFailed
	{
		get { return GetCounter("StagesFailed"); }
		set { SetCounter("StagesFailed", value); }
	}

	public static int StarsTotalCollected
	{
		get { return GetCounter("StarsTotalCollected"); }
		set { SetCounter("StarsTotalCollected", value); }
	}

	//--------------------------------------------------
	// Events of the game
	public static void IntroLaunched()
	{
		Increment("IntroLaunched");
	}

	public static void IntroFinished()
	{
		Increment("IntroFinished");
	}

	public static void ShopVisited()
	{
		Increment("ShopVisited");
	}

	// Told at each stage start whether the hangar was empty. An empty hangar opens an episode that
	// the next ActionAfterShipsLost closes; a start with ships closes it unanswered.
	public static void AllShipsLost(bool bAllLost)
	{
		bool bPending = PlayerPrefsWrapper.GetInt(PREF_SHIPS_LOST_PENDING, 0) != 0;
		if (bAllLost && !bPending)
		{
			Increment("AllShipsLost");
		}
		if (bAllLost != bPending)
		{
			PlayerPrefsWrapper.SetInt(PREF_SHIPS_LOST_PENDING, bAllLost ? 1 : 0);
		}
	}

	// Counts the first way a ship came back after all were lost
	public static void ActionAfterShipsLost(eShipLostAction eAction)
	{
		if (PlayerPrefsWrapper.GetInt(PREF_SHIPS_LOST_PENDING, 0) != 0)
		{
			PlayerPrefsWrapper.SetInt(PREF_SHIPS_LOST_PENDING, 0);
			Increment("ShipsLost" + eAction);
		}
	}

	//--------------------------------------------------
	// Storage
	private static int GetCounter(string strName)
	{
		return PlayerPrefsWrapper.GetInt(PREF_PREFIX + strName, 0);
	}

	private static void SetCounter(string strName, int nValue)
	{
		PlayerPrefsWrapper.SetInt(PREF_PREFIX + strName, nValue);
		Log(strName + " = " + nValue);
	}

	private static void Increment(string strName)
	{
		SetCounter(strName, GetCounter(strName) + 1);
	}

	[System.Diagnostics.Conditional("DEBUG_GAME_STATISTICS")]
	private static void Log(string strLog)
	{
		Debug.Log("GameStatistics -> " + strLog);
	}
}
