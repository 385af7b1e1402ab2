// Online and social jobs (J25-J33) and the game server's own test (issue 9): the game starts from its first
// scene as the host builds it, against the game-server stand-in on loopback and the plugin stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Prime31;
using UnityEngine;
using Xunit;

public class OnlineJobsTests : IDisposable
{
	// The game's server hosts (src: NetTransporter, NetConfig, SimpleConfigManager).
	static readonly string[] SERVER_HOSTS = { "game-server.example", "game-reload-server.example", "server.example" };

	GameServer.Server m_Server;

	// A fresh game on an empty data folder, its server up (or not), the first scene loaded.
	void Start(bool bServer = true)
	{
		TestGame.NewRun();
		PluginSettings.Reset();
		Host.Kit.Reset();
		PluginSettings.LocalPlayerName = "Pilot";
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		NetConfig.GlobalPush = NetConfig.Wrecks = NetConfig.News = NetConfig.Statistics = false;
		NetConfig.Scores = NetConfig.Counters = NetConfig.Tournaments = NetConfig.IDLeaderboards = false;
		EngineLoop.AddressMap.Clear();
		if (bServer)
		{
			m_Server = new GameServer.Server();
			m_Server.Start();
			foreach (string strHost in SERVER_HOSTS)
			{
				EngineLoop.AddressMap[strHost] = m_Server.BaseAddress;
			}
		}
		EngineLoop.SceneBuilder = Host.Scenes.Build;
		Application.LoadLevel(Host.Scenes.FIRST_SCENE);
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		EngineLoop.SceneBuilder = null;
		EngineLoop.AddressMap.Clear();
		if (m_Server != null)
		{
			m_Server.Stop();
		}
	}

	// Frames until bDone says so (false if it never does within nMax frames).
	static bool Until(Func<bool> bDone, int nMax = 600)
	{
		for (int i = 0; i < nMax; i++)
		{
			if (bDone())
			{
				return true;
			}
			EngineLoop.Step();
			Host.Kit.Tick();
		}
		return bDone();
	}

	static void Frames(int n)
	{
		Until(() => false, n);
	}

	static IDServiceGameCenter Service
	{
		get { return TSingleton<IDServiceGameCenter>.singleton; }
	}

	// Started, and the game's own account logged in through the platform sign-in.
	void StartLoggedIn()
	{
		Start();
		Assert.True(Until(() => TSingleton<IDServiceGameCenter>.IsSingletonCreated && Service.IsLoggedIn, 900), "logged in");
	}

	// ---------------------------------------------------------------- issue 9: the game's server

	[Fact]
	public void Server_ConfigScoresAndCounters_LandInTheGame()
	{
		Start();
		Assert.True(Until(() => NetConfig.IDLeaderboards && NetConfig.Counters && NetConfig.Statistics), "config flags from get_config_android");
		Assert.Equal("US", NetConfig.region);

		Assert.True(Until(() => TSingleton<IDServiceGameCenter>.IsSingletonCreated && Service.IsLoggedIn, 900), "logged in");
		string strMe = Service.PlayerId;
		List<IDServiceFriendData> vRead = null;
		IDServiceGameCenter.EventRetrievePlayersScoreSuccess += (strLid, vScores) => { if (strLid == "Board_S1") vRead = vScores; };
		Service.ReportScore("Board_S1", 250);
		Assert.True(Until(() => m_Server.Data.GetScore("Board_S1", strMe) == 250), "score stored");
		Service.RetrievePlayersScore("Board_S1", new string[] { strMe });
		Assert.True(Until(() => vRead != null), "friends' board read back");
		Assert.Single(vRead);
		Assert.Equal(strMe, vRead[0].Id);
		Assert.Equal(250, vRead[0].Value);
		Assert.Equal(1, vRead[0].Rank);

		HerokuStatistics.CounterInc("counter:poll_level6");
		HerokuStatistics.CounterInc("counter:poll_level6");
		Assert.True(Until(() => m_Server.Data.GetCounter("counter:poll_level6") == 2), "counter incremented");
		HerokuStatistics.singleton.CountersGet();
		Assert.True(Until(() => PlayerPrefsWrapper.GetString("poll_level6", "") == "2"), "counter read back into prefs");
	}
}
