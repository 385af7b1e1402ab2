// Online jobs: J29 an avatar bought with stars, J31 the new version notice, J32 the
// review prompt; through the scenes the host builds (GameRun), as a player past the tutorial.
using System;
using System.Globalization;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

public class AvatarPurchaseVersionNoticeAndReviewTests
{
	// The server tells of a game version newer than the player's (SystemVersion._SystemVersion 1.1).
	static void NewVersionOnServer(Store coData)
	{
		coData.VersionGame = "2.5";
		coData.VersionNews = "1.1";
		coData.NewsData = "Big update";
	}

	// The version notice of the scene, once it is shown (null before).
	static DialogNewVersion Notice()
	{
		DialogNewVersion co = UnityEngine.Object.FindObjectOfType<DialogNewVersion>();
		return co != null && co.Visible ? co : null;
	}

	// ---------------------------------------------------------------- J29 avatar bought with stars

	// The avatar dialog's fifth avatar costs 500 stars (the host's scene). Too few stars: the confirm panel
	// shows the price as not available and its Yes can't be pressed. Enough: Yes takes the price, the avatar
	// is selected and stays bought after a restart.
	[Fact]
	public void J29_BuyAnAvatarWithStars()
	{
		using (Play run = new Play(true))
		{
			run.Selector();
			SaveGame.CurrentNumCollectedStars = 499;
			DialogMobileGameCenter coBoard;
			DialogMobileSelectAvatar coAvatars = OnlineJobsTests.OpenAvatars(out coBoard);
			ButtonMobileSelectAvatar coLocked = coAvatars._Avatars[4];
			PanelPurchaseAvatarConfirm coPanel = coAvatars._PanelConfirm;

			OnlineJobsTests.Tap(coLocked);
			Assert.True(GameRun.Until(() => coPanel.gameObject.activeSelf, 300), "confirm panel");
			Assert.True(coPanel._RootNotAvailable.activeSelf);
			Assert.False(coPanel._RootAvailable.activeSelf);
			Assert.Equal("500", coPanel._PriceNotAvailable.text);
			Assert.False(coPanel._BtnYes.Enabled);
			coAvatars.EvGamePadGUIButtonSelected(coPanel._BtnYes);
			Assert.Equal(499, SaveGame.CurrentNumCollectedStars);
			Assert.False(coLocked.IsUnlocked);
			coAvatars.EvGamePadGUIButtonSelected(coPanel._BtnNo);
			Assert.True(GameRun.Until(() => !coPanel.gameObject.activeSelf, 300), "panel closed");

			SaveGame.CurrentNumCollectedStars = 800;
			OnlineJobsTests.Tap(coLocked);
			Assert.True(GameRun.Until(() => coPanel.gameObject.activeSelf, 300), "confirm panel");
			Assert.True(coPanel._RootAvailable.activeSelf);
			Assert.Equal("500", coPanel._PriceAvailable.text);
			Assert.Equal("800", coPanel._CurrentNumStars.text);
			Assert.True(coPanel._BtnYes.Enabled);
			Assert.True(GameRun.Until(() => !FadeScreen.singleton.Visible, 300), "fade");
			ShellJobsTests.Tap(coAvatars, coPanel._BtnYes);
			Assert.Equal(300, SaveGame.CurrentNumCollectedStars);
			Assert.True(coLocked.IsUnlocked);
			Assert.True(coLocked.IsSelected);
			coAvatars.EvGamePadGUIButtonSelected(coAvatars._BtnSelect);
			Assert.True(GameRun.Until(() => TSingleton<IDServiceGameCenter>.singleton.PlayerAvatarId == 4, 600), "avatar 4 taken");
		}
		using (Play run = new Play(false))
		{
			run.Selector();
			Assert.Equal(300, SaveGame.CurrentNumCollectedStars);
			DialogMobileGameCenter coBoard;
			DialogMobileSelectAvatar coAvatars = OnlineJobsTests.OpenAvatars(out coBoard);
			Assert.True(coAvatars._Avatars[4].IsUnlocked);
		}
	}

	// ---------------------------------------------------------------- J31 version notice

	// A newer version on the server: the selector shows the notice with the server's text; closed, it does
	// not come again at the next start for the same version.
	[Fact]
	public void J31_NewVersionNotice_ShownOnce()
	{
		using (Play run = new Play(true, NewVersionOnServer))
		{
			run.Selector();
			DialogNewVersion coNotice = null;
			Assert.True(GameRun.Until(() => (coNotice = Notice()) != null, 300), "notice shown");
			Assert.Equal("Big update", coNotice._TextNews.text);
			Buttons.Press(coNotice, "BtnOk");
			GameRun.Frames(30);
			Assert.Null(Notice());
		}
		using (Play run = new Play(false, NewVersionOnServer))
		{
			run.Selector();
			GameRun.Frames(120);
			Assert.True(TSingleton<SystemVersion>.singleton.IsNewVersionInAppStore);
			Assert.Null(Notice());
		}
	}

	// A device whose language writes decimals with a comma (German) reads the server's "1.1" as the player's
	// own version 1.1: no newer version, no notice.
	[Fact]
	public void J31_SameVersionOnACommaDevice_NoNotice()
	{
		CultureInfo coCulture = CultureInfo.CurrentCulture;
		try
		{
			using (Play run = new Play(true, coData => { coData.VersionGame = "1.1"; coData.VersionNews = "1.1"; coData.NewsData = "News"; }))
			{
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				run.Selector();
				GameRun.Frames(120);
				Assert.Null(Notice());
				Assert.False(TSingleton<SystemVersion>.singleton.IsNewVersionInAppStore);
				Assert.Equal(1.1f, TSingleton<SystemVersion>.singleton.DownloadedGameVersion);
			}
		}
		finally
		{
			CultureInfo.CurrentCulture = coCulture;
		}
	}

	// ---------------------------------------------------------------- J32 review prompt

	// A mission completed on a later stage asks for a review (AskForReviewActivated 2): the selector's intro,
	// showing the medal just won, hands the prompt to the native plugin once; after that it is only kept
	// asked (1), with no new prompt.
	[Fact]
	public void J32_ReviewPromptOnce()
	{
		using (Play run = new Play(true))
		{
			// Stage 1's first mission just completed (2: its medal not yet shown) in a run that asked for a review.
			PlayerPrefsWrapper.SetInt(MissionsManager.GetNameForMission(1, 0, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), 2);
			DialogSelectStage.AskForReviewActivated = 2;
			DialogSelectStage coSelect = null;
			string strLog = OnlineJobsTests.LogOf(() => { coSelect = run.Selector(); GameRun.Frames(300); });
			Assert.Contains("EtceteraAndroid: review prompt", strLog);
			Assert.Equal(1, DialogSelectStage.AskForReviewActivated);

			strLog = OnlineJobsTests.LogOf(() => { coSelect.AskForReview(); GameRun.Frames(60); });
			Assert.DoesNotContain("review prompt", strLog);
		}
	}
}
