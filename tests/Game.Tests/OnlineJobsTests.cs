// Online and social jobs (J25-J33) and the game server's own test: the game starts from its first
// scene as the host builds it, against the game-server stand-in on loopback and the plugin stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class OnlineJobsTests : IDisposable
{
	GameRun m_Run;

	public void Dispose()
	{
		m_Run.Dispose();
	}

	static IDServiceGameCenter Service
	{
		get { return TSingleton<IDServiceGameCenter>.singleton; }
	}

	// Started and played on to the stage selector, the server holding that data.
	void StartToSelector(Action<GameServer.Store> coServerData = null)
	{
		m_Run = new Play(true, coServerData);
		ToSelector();
	}

	// The stage selector is up, after the frames its start takes.
	void ToSelector()
	{
		m_Run.Selector();
		GameRun.Frames(30);
	}

	// The game quits and starts again on the same data, against the same server, on to the selector.
	void Restart()
	{
		m_Run.Restart();
		ToSelector();
	}

	// A dialog of the scene by its class.
	static T Dialog<T>() where T : TDialog
	{
		T co = UnityEngine.Object.FindObjectOfType<T>();
		Assert.NotNull(co);
		return co;
	}

	// The dialog of that class once it is shown (null before).
	static T Shown<T>() where T : TDialog
	{
		T co = UnityEngine.Object.FindObjectOfType<T>();
		return co != null && co.Visible ? co : null;
	}

	// ---------------------------------------------------------------- the game's server

	[Fact]
	public void Server_ConfigScoresAndCounters_LandInTheGame()
	{
		m_Run = new Play();
		Assert.True(GameRun.Until(() => NetConfig.IDLeaderboards && NetConfig.Counters && NetConfig.Statistics, 600), "config flags from get_config_android");
		Assert.Equal("US", NetConfig.region);

		Assert.True(GameRun.Until(() => TSingleton<IDServiceGameCenter>.IsSingletonCreated && Service.IsLoggedIn, 900), "logged in");
		string strMe = Service.PlayerId;
		List<IDServiceFriendData> vRead = null;
		IDServiceGameCenter.EventRetrievePlayersScoreSuccess += (strLid, vScores) => { if (strLid == "Board_S1") vRead = vScores; };
		Service.ReportScore("Board_S1", 250);
		Assert.True(GameRun.Until(() => m_Run.Server.Data.GetScore("Board_S1", strMe) == 250, 600), "score stored");
		Service.RetrievePlayersScore("Board_S1", new string[] { strMe });
		Assert.True(GameRun.Until(() => vRead != null, 600), "friends' board read back");
		Assert.Single(vRead);
		Assert.Equal(strMe, vRead[0].Id);
		Assert.Equal(250, vRead[0].Value);
		Assert.Equal(1, vRead[0].Rank);

		HerokuStatistics.CounterInc("counter:poll_level6");
		HerokuStatistics.CounterInc("counter:poll_level6");
		Assert.True(GameRun.Until(() => m_Run.Server.Data.GetCounter("counter:poll_level6") == 2, 600), "counter incremented");
		HerokuStatistics.singleton.CountersGet();
		Assert.True(GameRun.Until(() => PlayerPrefsWrapper.GetString("poll_level6", "") == "2", 600), "counter read back into prefs");
	}

	// ---------------------------------------------------------------- J25 platform game service

	// The rows a social dialog shows: each friend's id and score text.
	static List<GUIFriend> Rows(TDialog coDialog)
	{
		List<GUIFriend> vRows = new List<GUIFriend>();
		foreach (GUIFriend co in UnityEngine.Object.FindObjectsOfType<GUIFriend>())
		{
			if (co.gameObject.activeInHierarchy && !string.IsNullOrEmpty(co.FriendID))
			{
				vRows.Add(co);
			}
		}
		return vRows;
	}

	[Fact]
	public void J25_SignInOutAndTheFriendsBoard()
	{
		StartToSelector();
		IDGameCenterWrapper coPlatform = TSingleton<IDGameCenterWrapper>.singleton;
		Assert.True(coPlatform.PlatformIsLoggedIn);
		string strMe = Service.PlayerId;
		Assert.Equal(PluginSettings.LocalPlayerName.ToUpper(), Service.PlayerAlias.ToUpper());

		// A stage's high score (as a stage end keeps it); the summary reports the sum to both boards.
		PlayerPrefsWrapper.SetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + "1_HiS", 4321);
		coPlatform.ReportScore(GlobalGameData.GlobalHiScore, "GlobalHS", true);
		Service.ReportScore(IDServiceGameCenter.LID_GLOBAL_HS, GlobalGameData.GlobalHiScore);
		Assert.True(GameRun.Until(() => m_Run.Server.Data.GetScore(IDServiceGameCenter.LID_GLOBAL_HS, strMe) == 4321, 600), "game board");

		// The selector's social button opens the friends' board: the player's row with the score.
		Buttons.Press(Dialog<DialogSelectStage>(), "BtnGameCenter");
		DialogMobileGameCenter coBoard = null;
		Assert.True(GameRun.Until(() => (coBoard = Shown<DialogMobileGameCenter>()) != null && Rows(coBoard).Count > 0, 600), "board shown");
		GUIFriend coRow = Rows(coBoard)[0];
		Assert.Equal(strMe, coRow.FriendID);
		Assert.Equal("000 004 321", coRow._FriendScore.text);

		// Sign out from the board's switch, tapped where the screen shows it: the platform and the game's account are out.
		Tap(coBoard, coBoard._AndroidSwitcherGPlus);
		Assert.True(GameRun.Until(() => !Service.IsLoggedIn, 60), "logged out");
		Assert.False(coPlatform.PlatformIsLoggedIn);
		// The board stays, alone: the tournament board, never opened, stays hidden.
		GameRun.Frames(60);
		Assert.True(coBoard.Visible);
		Assert.Null(Shown<DialogMobileTournamentGC>());

		// Sign in again: the server knows the platform id, so the same account comes back.
		Tap(coBoard, "BtnLogInG+");
		Assert.True(GameRun.Until(() => Service.IsLoggedIn, 300), "logged in again");
		Assert.Equal(strMe, Service.PlayerId);
	}

	// Another platform account signs in on the device while the platform's board holds a score: its first
	// import of platform friends (whose scores Android cannot read) ends and the log-in completes.
	[Fact]
	public void J25_AnotherAccountSignsIn_LogInCompletes()
	{
		StartToSelector();
		IDGameCenterWrapper coPlatform = TSingleton<IDGameCenterWrapper>.singleton;
		coPlatform.ReportScore(1234, "GlobalHS", true);
		GameRun.Frames(30);
		string strFirst = Service.PlayerId;

		Buttons.Press(Dialog<DialogSelectStage>(), "BtnGameCenter");
		DialogMobileGameCenter coBoard = null;
		Assert.True(GameRun.Until(() => (coBoard = Shown<DialogMobileGameCenter>()) != null && Rows(coBoard).Count > 0, 600), "board shown");
		Tap(coBoard, coBoard._AndroidSwitcherGPlus);
		Assert.True(GameRun.Until(() => !Service.IsLoggedIn, 60), "logged out");

		PluginSettings.LocalPlayerId = "1000002";
		PluginSettings.LocalPlayerName = "Other";
		bool bLogInSuccess = false;
		Action coLogIn = () => bLogInSuccess = true;
		IDServiceGameCenter.EventLogInSuccess += coLogIn;
		try
		{
			Tap(coBoard, "BtnLogInG+");
			Assert.True(GameRun.Until(() => Service.IsLoggedIn && Service.PlayerId != strFirst, 300), "other account");
			Assert.True(GameRun.Until(() => bLogInSuccess, 300), "log-in completed");
		}
		finally
		{
			IDServiceGameCenter.EventLogInSuccess -= coLogIn;
		}
	}

	// A failed or cancelled sign-in leaves the game without its account; the social button then leads to the
	// log-in dialog, whose button signs in and goes on to the board.
	[Theory]
	[InlineData(PluginSignInResult.Fail)]
	[InlineData(PluginSignInResult.Cancel)]
	public void J25_SignInFailedOrCancelled_LogInDialogSignsInLater(PluginSignInResult eResult)
	{
		m_Run = new Play();
		PluginSettings.SignInResult = eResult;
		ToSelector();
		GameRun.Frames(30);
		Assert.False(TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn);
		Assert.False(Service.IsLoggedIn);
		Assert.DoesNotContain("POST /create_idid", m_Run.Server.Requests);

		Buttons.Press(Dialog<DialogSelectStage>(), "BtnGameCenter");
		DialogMobileRetrieveIDId coLogIn = null;
		Assert.True(GameRun.Until(() => (coLogIn = Shown<DialogMobileRetrieveIDId>()) != null && coLogIn._FadeStateNotLoggedInToGC.Visible, 600), "log-in dialog");

		PluginSettings.SignInResult = PluginSignInResult.Succeed;
		Tap(coLogIn, "BtnLogInToGC");
		Assert.True(GameRun.Until(() => Service.IsLoggedIn && Shown<DialogMobileGameCenter>() != null, 600), "signed in, board shown");
	}

	// With the server down the platform signs in but the game's own log-in ends failed, not hanging.
	[Fact]
	public void J25_ServerDown_AccountLogInEndsFailed()
	{
		m_Run = new Play();
		m_Run.Server.Stop();
		ToSelector();
		Assert.True(TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn);
		Assert.False(Service.IsLoggedIn);
		Assert.False(Service.IsLoggingIn);
	}

	// ---------------------------------------------------------------- J26 Facebook

	// Another player with an account on the server (as their own game made it), optionally linked to
	// a Facebook id, with a best score on the game's global board. Returns the idid.
	string OtherPlayer(string strPlatformId, string strAlias, int nAvatar, string strFacebookId, int nScore)
	{
		string strReply = m_Run.Server.Data.CreateIdid(Json.encode(new Hashtable { { "user_guid", strPlatformId }, { "user_data", new IDServiceFriendData(string.Empty, strAlias, nAvatar).Pack() } }));
		string strId = Json.decode<JsonObject>(strReply)["idid"].ToString();
		if (strFacebookId != null)
		{
			m_Run.Server.Data.RegisterFb(Json.encode(new Hashtable { { "user_fb", strFacebookId }, { "user_idid", strId } }));
		}
		if (nScore > 0)
		{
			m_Run.Server.Data.SetHighscore(Json.encode(new Hashtable { { "score", nScore }, { "uid", strId }, { "lid", IDServiceGameCenter.LID_GLOBAL_HS } }));
		}
		return strId;
	}

	// The suggested friends the add-friend dialog lists.
	static List<SuggestedFriendScrollSlot> Suggested()
	{
		List<SuggestedFriendScrollSlot> vSlots = new List<SuggestedFriendScrollSlot>();
		foreach (SuggestedFriendScrollSlot co in UnityEngine.Object.FindObjectsOfType<SuggestedFriendScrollSlot>())
		{
			if (co.gameObject.activeInHierarchy)
			{
				vSlots.Add(co);
			}
		}
		return vSlots;
	}

	// From the board to the add-friend dialog, the friends' search done.
	static DialogMobileAddFriend OpenAddFriend()
	{
		DialogMobileGameCenter coBoard = null;
		Buttons.Press(Dialog<DialogSelectStage>(), "BtnGameCenter");
		Assert.True(GameRun.Until(() => (coBoard = Shown<DialogMobileGameCenter>()) != null, 600), "board");
		Tap(coBoard, "BtnInvite");
		DialogMobileAddFriend coAdd = null;
		Assert.True(GameRun.Until(() => (coAdd = Shown<DialogMobileAddFriend>()) != null && !Service.IsFindingFriends, 600), "add-friend dialog");
		GameRun.Frames(5);
		return coAdd;
	}

	[Fact]
	public void J26_FacebookLogIn_FriendsWithAliasesAvatarsAndScores()
	{
		StartToSelector();
		PluginSettings.FacebookFriends["2000002"] = "Bob Smith";
		PluginSettings.FacebookFriends["2000003"] = "Carol Jones";
		string strBob = OtherPlayer("g-bob", "Bob", 3, "2000002", 700);
		OtherPlayer("g-carol", "Carol", 2, null, 0);

		DialogMobileAddFriend coAdd = OpenAddFriend();
		Assert.Empty(Suggested());

		// The dialog's Facebook button, the finger lifted after the input pause (0.25 s) that its press starts, as a
		// player's is: the session opens, the account is linked, the friends who play show.
		Assert.True(GameRun.Until(() => !FadeScreen.singleton.Visible, 300), "fade");
		ShellJobsTests.Finger(Enumerable.Repeat(coAdd._BtnLogInToFB.transform.position, 12).ToArray());
		Assert.True(GameRun.Until(() => TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn, 600), "Facebook session");
		Assert.True(GameRun.Until(() => m_Run.Server.Data.GetHashtableValue("idcenter:fb2idid", PluginSettings.LocalPlayerId) == Service.PlayerId, 600), "account linked");
		Assert.True(GameRun.Until(() => Suggested().Count == 1, 600), "friend suggested");
		SuggestedFriendScrollSlot coSlot = Suggested()[0];
		Assert.Equal("BOB SMITH", coSlot._NotAddedFacebookAlias.text);
		Assert.Equal("BOB", coSlot._NotAddedFacebookPlatformAlias.text);
		Assert.Equal(2, TSingleton<IDFacebookWrapper>.singleton.NumFriends);

		// Add him and go back: the board lists him with his score and avatar.
		Tap(coAdd, coSlot._BtnAdd);
		Tap(coAdd, "BtnBack");
		Assert.True(Service.ContainAppFriend(strBob));
		DialogMobileGameCenter coBoard = null;
		Assert.True(GameRun.Until(() => (coBoard = Shown<DialogMobileGameCenter>()) != null && Rows(coBoard).Count == 2, 600), "board with the friend");
		GUIFriend coRow = Rows(coBoard).Find(co => co.FriendID == strBob);
		Assert.Equal("000 000 700", coRow._FriendScore.text);
		Assert.Equal("BOB", coRow._FriendName.text);
		Assert.StartsWith("IDService_Avatar_03", coRow.GetAvatar().name);
	}

	// A cancelled Facebook log-in (tapped twice: the second tap waits for the first) links nothing and
	// offers the button again.
	[Fact]
	public void J26_FacebookCancelled_NothingLinkedButtonBack()
	{
		StartToSelector();
		DialogMobileAddFriend coAdd = OpenAddFriend();
		PluginSettings.SignInResult = PluginSignInResult.Cancel;
		Tap(coAdd, "Btn_Facebook");
		Tap(coAdd, "Btn_Facebook");
		Assert.True(GameRun.Until(() => coAdd._BtnLogInToFB.Visible, 60), "button offered again");
		GameRun.Frames(30);
		Assert.False(TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn);
		Assert.DoesNotContain("POST /registerfb_idid", m_Run.Server.Requests);
		Assert.Empty(Suggested());
	}

	// ---------------------------------------------------------------- J27 the game's own account and friends

	// The player types a friend code on the add-friend dialog's keyboard.
	static void TypeFriendCode(DialogMobileAddFriend coAdd, string strCode)
	{
		Tap(coAdd, "BtnAlias");
		TouchScreenKeyboard.last.text = strCode;
		GameRun.Frames(2);
		TouchScreenKeyboard.last.done = true;
		GameRun.Frames(2);
	}

	[Fact]
	public void J27_FriendCodeAddKeptAndRemoved()
	{
		StartToSelector();
		string strCarol = OtherPlayer("g-carol", "Carol", 2, null, 800);
		// Eryk, a friend already, and the player score above her.
		Service.AddAppFriend(OtherPlayer("g-eryk", "Eryk", 1, null, 900), "Eryk", 1);
		m_Run.Server.Data.SetHighscore(Json.encode(new Hashtable { { "score", 850 }, { "uid", Service.PlayerId }, { "lid", IDServiceGameCenter.LID_GLOBAL_HS } }));
		DialogMobileAddFriend coAdd = OpenAddFriend();

		// Carol's code (checksum digit and zeros before her id) finds her; the add button adds her.
		TypeFriendCode(coAdd, Service.GetIDWithChecksum(strCarol));
		Assert.True(GameRun.Until(() => coAdd._TxtFriendNameSuccess.text == "Carol", 600), "code found");
		Tap(coAdd, "BtnAdd");
		Assert.True(Service.ContainAppFriend(strCarol));

		// The friends list is kept: after a restart she is there with her id, alias and avatar.
		Restart();
		Assert.True(GameRun.Until(() => Service.IsLoggedIn, 300));
		IDServiceFriendData coCarol = Service.GetAppFriend(strCarol);
		Assert.NotNull(coCarol);
		Assert.Equal(strCarol, coCarol.Id);
		Assert.Equal("Carol", coCarol.Alias);
		Assert.Equal(2, coCarol.AvatarId);

		// On the board her row, the last of three (Eryk's, the player's, hers), swiped to the left, shows its delete
		// button; touched, it removes her, and she is gone after another restart too.
		Buttons.Press(Dialog<DialogSelectStage>(), "BtnGameCenter");
		GUIFriend coRow = null;
		Assert.True(GameRun.Until(() => Shown<DialogMobileGameCenter>() != null && !FadeScreen.singleton.Visible && Rows(Dialog<DialogMobileGameCenter>()).Count == 3
			&& (coRow = Rows(Dialog<DialogMobileGameCenter>()).Find(co => co.FriendID == strCarol)) != null, 600), "her row");
		Assert.True(Rows(Dialog<DialogMobileGameCenter>()).TrueForAll(co => co.transform.position.y >= coRow.transform.position.y), "her row last");
		Vector3 vRow = coRow._Collider.transform.position;
		Vector3[] vSwipe = new Vector3[9];
		for (int i = 0; i < vSwipe.Length; i++)
		{
			vSwipe[i] = vRow + Vector3.right * (2f - 0.5f * i);
		}
		ShellJobsTests.Finger(vSwipe);
		GameRun.Frames(30);
		ShellJobsTests.Finger(vRow, vRow);
		Assert.False(Service.ContainAppFriend(strCarol));
		Restart();
		Assert.True(GameRun.Until(() => Service.IsLoggedIn, 300));
		Assert.False(Service.ContainAppFriend(strCarol));
	}

	// A mistyped code (bad checksum) is refused before the server is asked; an unknown one is not found.
	[Fact]
	public void J27_WrongOrUnknownCode_NotAdded()
	{
		StartToSelector();
		string strCarol = OtherPlayer("g-carol", "Carol", 2, null, 800);
		DialogMobileAddFriend coAdd = OpenAddFriend();
		string strCode = Service.GetIDWithChecksum(strCarol);
		string strWrong = ((strCode[0] - '0' + 1) % 10).ToString() + strCode.Substring(1);
		TypeFriendCode(coAdd, strWrong);
		GameRun.Frames(30);
		Assert.True(coAdd._TxtFriendNotFound.activeSelf);
		Assert.DoesNotContain("POST /find_user_by_idid", m_Run.Server.Requests);

		TypeFriendCode(coAdd, Service.GetIDWithChecksum("77"));
		Assert.True(GameRun.Until(() => m_Run.Server.Requests.Contains("POST /find_user_by_idid"), 600));
		GameRun.Frames(30);
		Tap(coAdd, "BtnAdd");
		Assert.False(Service.ContainAppFriend("77"));
		Assert.Single(Service.GetAppFriends());
	}

	// A friend's stars collected (from the stats each stage run sends) grow; 1% of the growth since the
	// last log-in is the player's to harvest.
	[Fact]
	public void J27_FriendsStarsGrow_HarvestFound()
	{
		StartToSelector();
		string strCarol = OtherPlayer("g-carol", "Carol", 2, null, 800);
		m_Run.Server.Data.SendStats(Json.encode(new Hashtable { { "uid", strCarol }, { "stats", "{\"SC\":\"1000\"}" } }));
		Service.AddAppFriend(strCarol, "Carol", 2);

		Restart();
		Assert.True(GameRun.Until(() => PlayerPrefsWrapper.GetInt("SaveStarsCollected_" + strCarol, -1) == 1000, 300), "friend's stars read");
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("harvest_" + strCarol, 0));

		m_Run.Server.Data.SendStats(Json.encode(new Hashtable { { "uid", strCarol }, { "stats", "{\"SC\":\"500\"}" } }));
		Restart();
		Assert.True(GameRun.Until(() => PlayerPrefsWrapper.GetInt("harvest_" + strCarol, 0) == 5, 300), "1% of 500 to harvest");
	}

	// After a stage the friends to beat are listed by score; a real friend's stars to harvest show on the
	// row and its button moves them to the player.
	[Fact]
	public void J27_FriendsToBeatAfterAStage_HarvestTaken()
	{
		StartToSelector();
		string strCarol = OtherPlayer("g-carol", "Carol", 2, null, 800);
		Service.AddAppFriend(strCarol, "Carol", 2);
		// Carol adds the player too (her game leaves it in the server's cache): a real friend.
		m_Run.Server.Data.PushToCache(Json.encode(new Hashtable { { "fields", Json.encode(new List<string> { Service.PlayerId + ":FRIEND" }) }, { "values", Json.encode(new List<string> { "Friend." + strCarol }) }, { "expire", 8640000 } }));
		PlayerPrefsWrapper.SetInt("harvest_" + strCarol, 5);
		PlayerPrefsWrapper.SetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + "1_HiS", 500);
		// A player past the upgrade shop's tutorial (no harvesting before it), at a later start.
		SaveGame.ShowTutorial = (int)TutorialMode.Normal;
		Restart();
		Assert.True(GameRun.Until(() => Service.IsLoggedIn && Service.GetAppFriend(strCarol).IsRealFriend, 300), "a real friend");
		int nStars = SaveGame.CurrentNumCollectedStars;

		// A stage: started from the selector, the ship lost, its summary; the summary's next dialog.
		Buttons.Press(Dialog<DialogSelectStage>(), "BtnGO");
		TDialog coEquip = GameRun.ToEquipment();
		GameRun.Frames(30);
		Buttons.Press(coEquip, "BtnClose");
		Assert.True(GameRun.Until(() => Player.singleton != null && Player.singleton.IsFlying, 600), "flying");
		GameRun.Frames(30);
		Stage.singleton.Lifes = 1;
		Player.singleton.TakeDamage(100000f, Player.singleton.Position);
		DialogGamePanel coPanel = Dialog<DialogGamePanel>();
		Assert.True(GameRun.Until(() => coPanel._BtnNext.gameObject.activeInHierarchy, 600), "stage over");
		Buttons.Press(coPanel, "BtnCollect");
		DialogStageSummary coSummary = null;
		Assert.True(GameRun.Until(() => (coSummary = Shown<DialogStageSummary>()) != null, 600), "summary");
		GameRun.Frames(300);
		Buttons.Press(coSummary, "BtnNext");
		DialogMobileStageFriendsToBeat coToBeat = null;
		Assert.True(GameRun.Until(() => (coToBeat = Shown<DialogMobileStageFriendsToBeat>()) != null, 600), "friends to beat");
		Assert.True(GameRun.Until(() => Rows(coToBeat).Count == 2, 600), "friends listed: " + Rows(coToBeat).Count);
		List<GUIFriend> vRows = Rows(coToBeat);
		vRows.Sort((a, b) => a._FriendIndex.text.CompareTo(b._FriendIndex.text));
		Assert.Equal(strCarol, vRows[0].FriendID);
		Assert.Equal(Service.PlayerId, vRows[1].FriendID);
		GUIFriend coCarol = vRows[0];
		Assert.True(GameRun.Until(() => coCarol.HasStarsToHarvest, 300), "stars to harvest shown");

		// The row's harvest button, among the dialog's buttons by the row's number.
		Assert.True(GameRun.Until(() => coToBeat.GetDialogComponent("0") == coCarol._HarvestButton, 300), "harvest button");
		Tap(coToBeat, "0");
		Assert.Equal(nStars + 5, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("harvest_" + strCarol, -1));
		Tap(coToBeat, "0");
		Assert.Equal(nStars + 5, SaveGame.CurrentNumCollectedStars);
	}

	// ---------------------------------------------------------------- J28 tournaments

	static Tournament Cup
	{
		get { return TSingleton<Tournament>.singleton; }
	}

	[Fact]
	public void J28_TournamentOpensRunsAndRanks()
	{
		StartToSelector(coData => coData.TournamentBoard = "Cup_T1");
		Assert.True(Cup.IsReady);
		Assert.Equal("Cup_T1", Cup.LeaderboardID());
		TimeSpan tLeft = Cup.getTimeSpan();
		Assert.InRange(tLeft.TotalSeconds, 3500, 3600);
		GameRun.Frames(60);
		Assert.True(Cup.getTimeSpan() < tLeft, "the timer counts down");

		// The stage opens once the player has a friend.
		TournamentStageData coStage = Dialog<DialogSelectStage>()._TournamentStages[0];
		Assert.False(coStage.Unlocked);
		Service.AddAppFriend(OtherPlayer("g-carol", "Carol", 2, null, 0), "Carol", 2);
		coStage.CheckUnlocked();
		Assert.True(coStage.Unlocked);
		Assert.True(coStage.IsTournamentActive);

		// A tournament score goes to the global and the regional board.
		Service.ReportTournamentScore(900, 0);
		Assert.True(GameRun.Until(() => m_Run.Server.Data.GetScore("Cup_T1:GLOB", Service.PlayerId) == 900 && m_Run.Server.Data.GetScore("Cup_T1:US", Service.PlayerId) == 900, 600));
	}

	// The tournaments button of the selector shows the boards: friends and the world, best first.
	[Fact]
	public void J28_TournamentRanking()
	{
		StartToSelector(coData => coData.TournamentBoard = "Cup_T1");
		string strCarol = OtherPlayer("g-carol", "Carol", 2, null, 0);
		Service.AddAppFriend(strCarol, "Carol", 2);
		m_Run.Server.Data.SetHighscore(Json.encode(new Hashtable { { "score", 1200 }, { "uid", strCarol }, { "lid", "Cup_T1:GLOB" } }));
		Service.ReportTournamentScore(900, 0);
		Assert.True(GameRun.Until(() => m_Run.Server.Data.GetScore("Cup_T1:GLOB", Service.PlayerId) == 900, 600));

		// The tournament's stage picked on the map: its board's button shows in the friends' board's place.
		Buttons.Press(Dialog<DialogSelectStage>(), "btnstage_tournament");
		Buttons.Press(Dialog<DialogSelectStage>(), "BtnGCTournaments");
		DialogMobileTournamentGC coBoards = null;
		List<IDGameCenterWrapper.GCFriend> vFriends = null;
		System.Reflection.FieldInfo fFriends = typeof(DialogMobileTournamentGC).GetField("m_vFriendsLeaderboardsList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		Assert.True(GameRun.Until(() => (coBoards = Shown<DialogMobileTournamentGC>()) != null && (vFriends = (List<IDGameCenterWrapper.GCFriend>)fFriends.GetValue(coBoards)).Count == 2, 300), "friends' ranking");
		Assert.Equal(strCarol, vFriends[0]._Id);
		Assert.Equal(1200, vFriends[0]._Value);
		Assert.Equal(Service.PlayerId, vFriends[1]._Id);
		Assert.Equal(2, vFriends[1]._Rank);
		List<IDGameCenterWrapper.GCFriend> vWorld = (List<IDGameCenterWrapper.GCFriend>)typeof(DialogMobileTournamentGC).GetField("m_vWorldLeaderboardsList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(coBoards);
		Assert.Equal(2, vWorld.Count);
		Assert.Equal("Carol", vWorld[0]._Alias);

		// The pages list their rows: the world's and the friends' two each, the region's the player alone.
		Assert.True(GameRun.Until(() => Rows(coBoards).Count == 5, 60), "rows listed: " + Rows(coBoards).Count);
		Assert.Equal(2, Rows(coBoards).FindAll(co => co.FriendID == strCarol && co._FriendScore.text == "000 001 200").Count);
		// The boards stay up on their first showing.
		GameRun.Frames(60);
		Assert.True(coBoards.Visible);

		// The second page's dot brings the region's page to the screen: its row (the player's) shows, the world's and the
		// friends' pages (with Carol's rows) are off the screen.
		Tap(coBoards, "Dot_2");
		GameRun.Frames(60);
		List<GUIFriend> vShown = Rows(coBoards).FindAll(co => ShellJobsTests.OnScreen(co.transform.position));
		Assert.Single(vShown);
		Assert.Equal(Service.PlayerId, vShown[0].FriendID);
	}

	// Before its start and after its end a tournament is not active.
	[Theory]
	[InlineData(600, 3600, false)]
	[InlineData(-7200, -60, false)]
	[InlineData(-60, 3600, true)]
	public void J28_TournamentPhases(int nStart, int nEnd, bool bActive)
	{
		m_Run = new Play(true, coData =>
		{
			coData.TournamentBoard = "Cup_T1";
			coData.TournamentStart = nStart;
			coData.TournamentEnd = nEnd;
			coData.TournamentNext = nEnd + 600;
		});
		Assert.True(GameRun.Until(() => Cup != null && Cup.IsReady, 300));
		ToSelector();
		Assert.Equal(bActive, Dialog<DialogSelectStage>()._TournamentStages[0].IsTournamentActive);
	}


	// ---------------------------------------------------------------- J29 avatars

	// From the board to the avatar dialog.
	internal static DialogMobileSelectAvatar OpenAvatars(out DialogMobileGameCenter coBoard)
	{
		DialogMobileGameCenter co = null;
		Buttons.Press(Dialog<DialogSelectStage>(), "BtnGameCenter");
		Assert.True(GameRun.Until(() => (co = Shown<DialogMobileGameCenter>()) != null, 600), "board");
		coBoard = co;
		Buttons.Press(co, "BtnSelectAvatar");
		DialogMobileSelectAvatar coAvatars = null;
		Assert.True(GameRun.Until(() => (coAvatars = Shown<DialogMobileSelectAvatar>()) != null, 600), "avatar dialog");
		return coAvatars;
	}

	// The player taps a dialog's button where the GUI camera shows it on the screen, once the fade is gone.
	static void Tap(TDialog coDialog, string strButton)
	{
		Tap(coDialog, coDialog.GetDialogComponent(strButton));
	}

	static void Tap(TDialog coDialog, TDialogComponent coButton)
	{
		Assert.True(GameRun.Until(() => !FadeScreen.singleton.Visible, 300), "fade");
		ShellJobsTests.Tap(coDialog, coButton);
	}

	// The player taps an avatar, where the GUI camera shows it.
	internal static void Tap(ButtonMobileSelectAvatar coAvatar)
	{
		Assert.True(GameRun.Until(() => !FadeScreen.singleton.Visible, 300), "fade");
		ShellJobsTests.Finger(coAvatar._Collider.transform.position, coAvatar._Collider.transform.position);
	}

	[Fact]
	public void J29_ChooseAvatar_SentAndShown()
	{
		StartToSelector();
		// The player's own row on the board, tapped on its left part, opens the avatars.
		Buttons.Press(Dialog<DialogSelectStage>(), "BtnGameCenter");
		DialogMobileGameCenter coBoard = null;
		Assert.True(GameRun.Until(() => (coBoard = Shown<DialogMobileGameCenter>()) != null && !FadeScreen.singleton.Visible && Rows(coBoard).Count > 0, 600), "board");
		Vector3 vRow = Rows(coBoard)[0]._Collider.transform.position + Vector3.left * 3f;
		ShellJobsTests.Finger(vRow, vRow);
		DialogMobileSelectAvatar coAvatars = null;
		Assert.True(GameRun.Until(() => (coAvatars = Shown<DialogMobileSelectAvatar>()) != null, 600), "avatar dialog");
		Tap(coAvatars._Avatars[3]);
		Buttons.Press(coAvatars, "BtnSelect");
		Assert.True(GameRun.Until(() => Shown<DialogMobileGameCenter>() != null && Rows(coBoard).Count > 0, 600), "back on the board");
		Assert.Equal(3, Service.PlayerAvatarId);
		Assert.Contains("\"av\":\"3\"", m_Run.Server.Data.GetHashtableValue("idcenter:idid2userdata", Service.PlayerId));
		Assert.StartsWith("IDService_Avatar_03", Rows(coBoard)[0].GetAvatar().name);
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("UpdateAvatar", 0));
	}

	// Cancel keeps the avatar the player had; nothing is sent.
	[Fact]
	public void J29_Cancel_KeepsTheOldAvatar()
	{
		StartToSelector();
		int nOld = Service.PlayerAvatarId;
		DialogMobileGameCenter coBoard;
		DialogMobileSelectAvatar coAvatars = OpenAvatars(out coBoard);
		Tap(coAvatars._Avatars[(nOld + 1) % 4]);
		Tap(coAvatars, "BtnCancel");
		Assert.True(GameRun.Until(() => Shown<DialogMobileGameCenter>() != null, 600), "back on the board");
		Assert.Equal(nOld, Service.PlayerAvatarId);
		Assert.DoesNotContain("POST /idid_edituserdata", m_Run.Server.Requests);
	}

	// ---------------------------------------------------------------- J30 cloud save

	// The player's cloud data as the game's server keeps it (a file named after the platform player); empty if none.
	string CloudData()
	{
		string strReply = m_Run.Server.Data.GetCloudFile(Json.encode(new Hashtable { { "filename", TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier } }));
		return strReply.StartsWith("{") ? Json.decode<JsonObject>(strReply)["file"].ToString() : string.Empty;
	}

	[Fact]
	public void J30_ProgressSentAndTheBetterValuesMerged()
	{
		StartToSelector();
		Assert.True(IDCloudWrapper.CloudEnabled, "cloud on with the platform sign-in");

		// Stage 2 completed here: the selector's next showing sends it.
		PlayerPrefs.SetInt("Stage2Status", 3);
		Restart();
		Assert.True(GameRun.Until(() => CloudData().Contains("Stage2Status"), 600), "sent");
		Assert.Equal("3", Json.decode<Dictionary<string, object>>(CloudData())["Stage2Status"]);

		// Another device of the player's sends its own: stage 3 completed there, stage 2 only unlocked.
		HerokuStatistics.sendCloudFile(TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier, "{\"Stage2Status\":\"1\",\"Stage3Status\":\"3\"}", null);
		Assert.True(GameRun.Until(() => CloudData().Contains("Stage3Status"), 600));
		// Loaded and merged: the better value of each stays.
		IDCloudWrapper.Load();
		Assert.True(GameRun.Until(() => IDCloudWrapper.HasDataFromCloud, 600), "loaded");
		TSingleton<IDCloudManager>.singleton.ConsumeCloudData();
		Assert.Equal(3, PlayerPrefs.GetInt("Stage2Status", 0));
		Assert.Equal(3, PlayerPrefs.GetInt("Stage3Status", 0));
		Assert.False(IDCloudWrapper.HasDataFromCloud);
	}

	// Without the platform sign-in the cloud stays off: nothing is sent.
	[Fact]
	public void J30_SignedOut_NothingSent()
	{
		m_Run = new Play();
		PluginSettings.SignInResult = PluginSignInResult.Fail;
		ToSelector();
		Assert.False(IDCloudWrapper.CloudEnabled);
		PlayerPrefs.SetInt("Stage2Status", 3);
		TSingleton<IDCloudManager>.singleton.SendDataToCloud();
		GameRun.Frames(60);
		Assert.DoesNotContain("POST /send_cloud_file", m_Run.Server.Requests);
	}

	// ---------------------------------------------------------------- J31 online config, news and version

	const string CONFIG = "{\"_AndroidGiftsEnabled\":true,\"_TimeToGetGift\":5,\"_AndroidAskForReviewEnabled\":true,\"_NumUpgradesForSpecialOffer\":[3],\"_NumStarsMultiplierSpecialOffer\":[2]}";

	[Fact]
	public void J31_ConfigNewsAndVersionNotice()
	{
		StartToSelector(coData =>
		{
			coData.SetFile(GameServer.Server.ConfigFilePath, CONFIG);
			coData.VersionGame = "2.5";
			coData.VersionNews = "1.1";
			coData.NewsData = "Big update";
		});

		Assert.True(SimpleConfigManager.Container.GiftsEnabled);
		Assert.Equal(5f, SimpleConfigManager.Container.TimeToGetGift);
		Assert.True(SimpleConfigManager.Container.AskForReviewEnabled);
		Assert.True(NetConfig.News && NetConfig.Tournaments);
		SystemVersion coVersion = TSingleton<SystemVersion>.singleton;
		Assert.True(coVersion.IsNewVersionInAppStore);
		Assert.True(coVersion.ShowDialogNewGameVersion);
		Assert.Equal("Big update", coVersion.DownloadedNewsVersionData);
	}

	// A config the code refuses (no gift time) is not kept; a good one is kept and used at the next start
	// with the server down; without the server there is no version notice.
	[Fact]
	public void J31_ConfigKeptForAnOfflineStart_BadConfigIgnored()
	{
		StartToSelector(coData => coData.SetFile(GameServer.Server.ConfigFilePath, CONFIG.Replace("\"_TimeToGetGift\":5", "\"_TimeToGetGift\":0")));
		Assert.False(PlayerPrefsWrapper.HasKeySecure("Cfg_Container"));

		m_Run.Server.Data.SetFile(GameServer.Server.ConfigFilePath, CONFIG);
		Restart();
		Assert.True(GameRun.Until(() => PlayerPrefsWrapper.HasKeySecure("Cfg_Container"), 100));

		m_Run.Server.Stop();
		Restart();
		Assert.Equal(5f, SimpleConfigManager.Container.TimeToGetGift);
		Assert.False(TSingleton<SystemVersion>.singleton.IsNewVersionInAppStore);
	}

	// The server is down when the game starts; once it is back, the game's resume asks again and the
	// features the config turns on are on.
	[Fact]
	public void J31_ConfigFailedAtStart_LoadedOnResume()
	{
		m_Run = new Play();
		m_Run.Server.Stop();
		ToSelector();
		Assert.False(NetConfig.Tournaments);

		m_Run.Server.Start();
		foreach (string strHost in Host.Program.SERVER_HOSTS)
			EngineLoop.AddressMap[strHost] = m_Run.Server.BaseAddress;
		TSingleton<NetConfig>.singleton.SendMessage("OnApplicationPause", false);
		Assert.True(GameRun.Until(() => NetConfig.Tournaments && NetConfig.IDLeaderboards, 600), "config after the resume");
	}

	// The map's GO: the news screen on the way to the stage.
	static DialogNews NewsOnTheWay()
	{
		Buttons.Press(Dialog<DialogSelectStage>(), "BtnGO");
		DialogNews coNews = null;
		Assert.True(GameRun.Until(() => (coNews = Shown<DialogNews>()) != null, 600), "news");
		return coNews;
	}

	// On the way to a stage the news screen shows the player against a friend (the stats both sent), and a
	// friend's news once her game told of a stage she completed.
	[Fact]
	public void J31_StatisticAndFriendsNewsOnTheWayToAStage()
	{
		StartToSelector();
		string strCarol = OtherPlayer("g-carol", "Carol", 2, null, 0);
		Service.AddAppFriend(strCarol, "Carol", 2);
		m_Run.Server.Data.SendStats(Json.encode(new Hashtable { { "uid", strCarol }, { "stats", "{\"PL_S1\":\"5\"}" } }));
		m_Run.Server.Data.SendStats(Json.encode(new Hashtable { { "uid", Service.PlayerId }, { "stats", "{\"PL_S1\":\"3\"}" } }));
		Restart();
		DialogNews coNews = NewsOnTheWay();
		Assert.Equal("ID_STATS_DEATHS_STAGE (ENGLISH) 1", coNews._TextTitle.text);
		Assert.Equal(new[] { Service.PlayerAlias, "3", "Carol", "5" }, new[] { coNews._TextAliasLeft.text, coNews._TextValueLeft.text, coNews._TextAliasRight.text, coNews._TextValueRight.text });

		m_Run.Server.Data.PushToCache(Json.encode(new Hashtable { { "fields", Json.encode(new List<string> { Service.PlayerId + ":NEWS" }) },
			{ "values", Json.encode(new List<string> { "{\"uid\":\"" + strCarol + "\",\"typ\":0,\"s\":3,\"d\":0,\"n\":1234}" }) }, { "expire", 8640000 } }));
		Restart();
		Assert.DoesNotContain("No Localized String ID", LogOf(() => coNews = NewsOnTheWay()));
		Assert.Equal("ID_NEWS_STAGE_COMPLETED (ENGLISH) 03", coNews._TextTitle.text);
		Assert.Equal(new[] { "Carol", "1234" }, new[] { coNews._TextAliasLeft.text, coNews._TextValueLeft.text });
	}

	// ---------------------------------------------------------------- J32 native helpers

	// What the game's log says while the action runs (the plugin stand-ins log their native calls).
	internal static string LogOf(Action coAction)
	{
		System.IO.TextWriter coOut = Console.Out;
		System.IO.StringWriter coLog = new System.IO.StringWriter();
		Console.SetOut(coLog);
		try
		{
			coAction();
		}
		finally
		{
			Console.SetOut(coOut);
		}
		return coLog.ToString();
	}

	[Fact]
	public void J32_PushSignUpShareAndAlert()
	{
		StartToSelector();
		DialogMobileGameCenter coBoard;
		DialogMobileSelectAvatar coAvatars = OpenAvatars(out coBoard);

		// Share the friend code from the avatar dialog: the native share sheet opens with the invite's words and the code.
		string strLog = LogOf(() => { Buttons.Press(coAvatars, "BtnShare_Android"); GameRun.Frames(2); });
		Assert.Contains("EtceteraAndroid: share \"ID_FRIEND_INVITE_TITLE (ENGLISH)\": ID_FRIEND_INVITE_BODY (ENGLISH) " + Service.PlayerIdWithChecksum, strLog);
		Buttons.Press(coAvatars, "BtnCancel");
		Assert.True(GameRun.Until(() => Shown<DialogMobileGameCenter>() != null, 600));

		// Push sign-up from the board: the info pop-up, "yes", then the registration.
		Buttons.Press(coBoard, "BtnActivatePush");
		Assert.True(coBoard._PushInfoPopup.Visible);
		strLog = LogOf(() => { Buttons.Press(coBoard, "BtnNotificationYes"); GameRun.Frames(120); });
		Assert.Contains("PushNotifications: registered", strLog);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("PushAllowed", 0));
		Assert.False(coBoard._PushInfoPopup.Visible);

		// Signed out after a cancel in this game: the log-in switch shows an alert, answered on the next frame.
		Buttons.Press(coBoard, "BtnLogOutG+");
		TSingleton<IDGameCenterWrapper>.singleton.PlatformCurrentGameWasCancelPressed = true;
		strLog = LogOf(() => { Buttons.Press(coBoard, "BtnLogInG+"); GameRun.Frames(5); });
		Assert.Contains("EtceteraAndroid: alert", strLog);
		Assert.False(TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn);
	}

	// "No" on the push pop-up registers nothing; a permission the game asks for comes back granted, one
	// it does not handle is refused.
	[Fact]
	public void J32_PushDeclined_PermissionAsked()
	{
		StartToSelector();
		Buttons.Press(Dialog<DialogSelectStage>(), "BtnGameCenter");
		DialogMobileGameCenter coBoard = null;
		Assert.True(GameRun.Until(() => (coBoard = Shown<DialogMobileGameCenter>()) != null, 600));
		Buttons.Press(coBoard, "BtnActivatePush");
		string strLog = LogOf(() => { Buttons.Press(coBoard, "BtnNotificationNo"); GameRun.Frames(120); });
		Assert.DoesNotContain("PushNotifications: registered", strLog);
		Assert.False(coBoard._PushInfoPopup.Visible);
		Assert.False(PlayerPrefsWrapper.HasKey("PushAllowed"));

		List<string> vChanged = new List<string>();
		Action<string, bool> coChanged = (strPermission, bGranted) => vChanged.Add(strPermission + "=" + bGranted);
		IDPermissionsManager.EventPermissionChanged += coChanged;
		try
		{
			IDPermissionsManager.RequestPermission(IDPermissionsManager.PERM_WRITE_EXTERNAL_STORAGE, "Photos", "To save screenshots");
			IDPermissionsManager.RequestPermission("android.permission.CAMERA", "Camera", "Not used");
			GameRun.Frames(3);
		}
		finally
		{
			IDPermissionsManager.EventPermissionChanged -= coChanged;
		}
		Assert.Equal(new[] { IDPermissionsManager.PERM_WRITE_EXTERNAL_STORAGE + "=True" }, vChanged);
		Assert.True(IDPermissionsManager.CheckSelfPermission(IDPermissionsManager.PERM_WRITE_EXTERNAL_STORAGE));
		Assert.False(IDPermissionsManager.CheckSelfPermission("android.permission.CAMERA"));
	}

	// ---------------------------------------------------------------- J33 support tool

	// The support tool's control at that path, as the host's scene of the tool holds it.
	internal static T Control<T>(DialogRefund coTool, string strPath) where T : Component
	{
		Transform t = coTool.transform.Find(strPath);
		T co = t != null ? t.GetComponent<T>() : null;
		Assert.True(co != null, "the tool's " + strPath);
		return co;
	}

	// The player's id as the game's credits show it (the one support is given).
	internal static string RefundId()
	{
		return (string)typeof(IDRefundator).GetProperty("PlayerUID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
	}

	[Fact]
	public void J33_SupportSendsProgress_GameAppliesItOnce()
	{
		// The support tool's build, on its own device: shield level 3, stage 2 unlocked, 5000 stars, sent for the player.
		m_Run = new GameRun(true, null, Host.Scenes.SUPPORT_TOOL_SCENE);
		DialogRefund coTool = null;
		Assert.True(GameRun.Until(() => (coTool = UnityEngine.Object.FindObjectOfType<DialogRefund>()) != null, 10), "the tool's scene");
		UnityEngine.UI.Slider coShield = Control<UnityEngine.UI.Slider>(coTool, "PanelSettings/Upgrades/UpgradeShield");
		coShield.value = 3;
		coShield.onValueChanged.Invoke(coShield.value);
		Control<UnityEngine.UI.Button>(coTool, "PanelSettings/Stage2Status/BtnRoots/StageStatus").onClick.Invoke();
		Control<UnityEngine.UI.Button>(coTool, "PanelSettings/Stars/BtnPlus5000Stars").onClick.Invoke();
		UnityEngine.UI.InputField coPlayerId = Control<UnityEngine.UI.InputField>(coTool, "PanelSettings/Heroku/InputField");
		coPlayerId.text = RefundId();
		coPlayerId.onEndEdit.Invoke(coPlayerId.text);
		Control<UnityEngine.UI.Button>(coTool, "PanelSettings/Heroku/BtnSend").onClick.Invoke();
		Assert.True(GameRun.Until(() => Control<UnityEngine.UI.Text>(coTool, "PanelSettings/Heroku/Status").text == "Status: Success.", 100), "sent");

		// The player's game starts: the refund is fetched and applied.
		m_Run.Restart(true);
		ToSelector();
		Assert.Equal(3, SaveGame.UpgradeLevelShield);
		Assert.Equal((int)StageData.EStageStatus.UNLOCKED, PlayerPrefs.GetInt("Stage2Status", 0));
		int nStars = SaveGame.CurrentNumCollectedStars;
		Assert.True(nStars >= 5000, "stars given: " + nStars);

		// Once: a resume asks again, and nothing more is given.
		EngineLoop.Step();
		foreach (IDRefundator co in UnityEngine.Object.FindObjectsOfType<IDRefundator>())
		{
			co.SendMessage("OnApplicationPause", false);
		}
		GameRun.Frames(60);
		Assert.Equal(nStars, SaveGame.CurrentNumCollectedStars);
	}
}
