// Jobs J03-J08: settings, music, the stage selector, the hangar, equipping the ship and the upgrade shop,
// run from the first scene with the host's scene builders.
using System;
using UnityEngine;
using Xunit;

public class ShellJobsTests : IDisposable
{
	// ---- helpers ----------------------------------------------------------------------------------

	// The run of the game these tests start, with the game-server stand-in it reaches (ads placements, config).
	GameRun m_Run;

	public void Dispose()
	{
		m_Run.Dispose();
	}

	// A new player's data, a new server: the intro played, stage 1 open, those stars, past the tutorial.
	void NewPlayer(int nStars)
	{
		if (m_Run != null)
			m_Run.Dispose();
		m_Run = new GameRun();
		PlayerPrefsWrapper.SetIntSecure("PlayedIntro", 1);
		PlayerPrefsWrapper.SetInt("Stage1Status", 1);
		PlayerPrefsWrapper.SetIntSecure("PlayerXP", nStars);
		PlayerPrefsWrapper.SetInt("ShowTutorial", (int)TutorialMode.Normal);
	}

	// That player (bNewData false: the saved one) starts the game from its first scene, which runs until the
	// stage selector shows. tune sees each scene right after it is built (before any Start).
	DialogSelectStage ToSelector(int nStars, Action<string> tune = null, bool bNewData = true)
	{
		if (bNewData)
			NewPlayer(nStars);
		m_Run.Restart();
		if (tune != null)
		{
			Action<string> coBuild = EngineLoop.SceneBuilder;
			EngineLoop.SceneBuilder = strScene =>
			{
				coBuild(strScene);
				tune(strScene);
			};
		}
		Assert.True(GameRun.Until(() => Application.loadedLevelName == "SelectStage"));
		EngineLoop.Run(60);
		DialogSelectStage coSelector = UnityEngine.Object.FindObjectOfType<DialogSelectStage>();
		Assert.True(coSelector.Visible);
		return coSelector;
	}

	static T Dialog<T>(string strName) where T : TDialog
	{
		return (T)TSingleton<DialogManager>.singleton.GetDialog(strName);
	}

	// A finger on the screen over those points of the dialogs: down at the first, moved through the others, up
	// at the last; the game's input hands it to the dialogs.
	internal static void Finger(params Vector3[] vPoints)
	{
		for (int i = 0; i < vPoints.Length; i++)
		{
			Vector3 vScreen = GUICamera.singleton._GUICamera.WorldToScreenPoint(vPoints[i]);
			Input.SetTouches(new Touch(0, vScreen, i == 0 ? TouchPhase.Began : i == vPoints.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved));
			GameRun.Frames(1);
		}
		Input.SetTouches();
		GameRun.Frames(1);
	}

	// The player's tap on a button the dialog shows, where the screen shows it.
	internal static void Tap(TDialog coDialog, string strButton)
	{
		Tap(coDialog, coDialog.GetDialogComponent(strButton));
	}

	internal static void Tap(TDialog coDialog, TDialogComponent coButton)
	{
		Assert.True(coButton != null && Array.IndexOf(coDialog._Components, coButton) >= 0, coDialog.name + " does not hold that button");
		Assert.True(coDialog.Visible && coButton.Visible, coButton.name + " of " + coDialog.name + " is not shown");
		Assert.True(OnScreen(coButton.transform.position), coButton.name + " is off the screen");
		Finger(coButton.transform.position, coButton.transform.position);
	}

	// Whether the GUI camera shows that point on the screen.
	internal static bool OnScreen(Vector3 vPoint)
	{
		Vector3 vScreen = GUICamera.singleton._GUICamera.WorldToScreenPoint(vPoint);
		return vScreen.x >= 0 && vScreen.x <= Screen.width && vScreen.y >= 0 && vScreen.y <= Screen.height;
	}

	// A slider's knob dragged along its row to that value (a short first move takes the knob, then the rest).
	static void Drag(SliderHorizontal coSlider, float fValue)
	{
		Vector3 vKnob = coSlider.transform.position;
		Vector3 vTo = vKnob + Vector3.right * (fValue - coSlider.Value) * coSlider._MaxDeltaX;
		Finger(vKnob, Vector3.Lerp(vKnob, vTo, 0.02f), vTo, vTo);
	}

	// ---- J05 --------------------------------------------------------------------------------------

	[Fact]
	public void J05_ChooseAStageAndStartIt()
	{
		DialogSelectStage coSelector = ToSelector(100);
		Assert.True(coSelector._Stages[0].Unlocked);
		Assert.False(coSelector._Stages[1].Unlocked);
		// The map's intro is over (its buttons shown); then the player's taps.
		Assert.True(GameRun.Until(() => coSelector._NavigationButtons.Visible, 900));

		// A tap where no button is shown presses none of the hidden panels' buttons (here the quit panel's OK).
		int nQuit = 0;
		Action coQuit = () => nQuit++;
		DialogSelectStage.EventQuitGame += coQuit;
		Finger(coSelector.GetDialogComponent("BtnQuitGameOk").transform.position, coSelector.GetDialogComponent("BtnQuitGameOk").transform.position);
		DialogSelectStage.EventQuitGame -= coQuit;
		Assert.Equal(0, nQuit);

		// A locked stage can be looked at but not started.
		Tap(coSelector, "btnstage_2");
		EngineLoop.Run(10);
		Assert.Equal(ButtonStartGame.EState.NOT_AVAILABLE, coSelector._BtnStartStage.State);

		Tap(coSelector, "btnstage_1");
		EngineLoop.Run(10);
		Assert.Equal(ButtonStartGame.EState.ACTIVE, coSelector._BtnStartStage.State);
		Tap(coSelector, "BtnGO");
		DialogNews coNews = Dialog<DialogNews>("DialogNews");
		Assert.True(GameRun.Until(() => coNews.Visible, 900));
		Assert.Equal(1, GameSettings.SelectedStage);
	}

	// The details pop-up of a player who won every medal of stage 1 on easy: the missions of the page shown,
	// the stage's own score, the difficulty turned with the arrows and the dots, a locked stage's text.
	[Fact]
	public void J05_StageDetailsAndDifficulty()
	{
		DialogSelectStage coSelector = ToSelectorWith(() =>
		{
			Medals(1, 0, 1, 2, 3);
			PlayerPrefsWrapper.SetIntSecure(GameSettings.ShortStageNamePrefix + "2_HiS", 1234);
		});
		TDifficultyMover coMover = coSelector._PopUpStageDetails._DifficultyMover;
		Assert.True(GameRun.Until(() => coSelector._NavigationButtons.Visible, 900));
		Tap(coSelector, "btnstage_1");
		Assert.True(GameRun.Until(() => coMover.Visible && !string.IsNullOrEmpty(coMover._Pages[0]._MissionsDetails[0]._Description.text), 900));
		Tap(coSelector, "BtnDificulty_R");
		Assert.Equal(EGameDifficulty.Hard, GameSettings.SelectedDifficulty);
		Assert.False(string.IsNullOrEmpty(coMover._Pages[1]._MissionsDetails[0]._Description.text));
		Tap(coSelector, "Dot_1");
		Assert.Equal(EGameDifficulty.Easy, GameSettings.SelectedDifficulty);
		Tap(coSelector, "BtnDificulty_R");
		Tap(coSelector, "BtnDificulty_L");
		Assert.Equal(EGameDifficulty.Easy, GameSettings.SelectedDifficulty);

		// Stage 2 (open): its own score; stage 3 (locked): what it asks for.
		Tap(coSelector, "btnstage_2");
		Assert.True(GameRun.Until(() => coSelector._PopUpStageDetails._DetailsStageScore[0].text == "000 001 234", 900));
		Tap(coSelector, "btnstage_3");
		Assert.True(GameRun.Until(() => !string.IsNullOrEmpty(coSelector._BonusStageLockedText.text), 900));
		Assert.StartsWith("ID_M_090", coSelector._BonusStageLockedText.text);	// stage 2 to finish first
	}

	// ---- J03 --------------------------------------------------------------------------------------

	// From the selector to the main menu and its options.
	DialogOptions ToOptions(out TextMesh coText)
	{
		DialogSelectStage coSelector = ToSelector(100);
		Tap(coSelector, "BtnOptions");
		Assert.True(GameRun.Until(() => Application.loadedLevelName == "MainMenu", 900));
		DialogStartMenu coStart = UnityEngine.Object.FindObjectOfType<DialogStartMenu>();
		// The menu shows, no longer under the fade that left the selector.
		Assert.True(GameRun.Until(() => coStart.Visible && !FadeScreen.singleton.Visible, 900), "the main menu under the fade");
		coText = coStart.GetComponentInChildren<LocalizationTextMesh>().GetComponent<TextMesh>();
		Tap(coStart, "BtnOptions");
		DialogOptions coOptions = Dialog<DialogOptions>("DialogOptions");
		Assert.True(GameRun.Until(() => coOptions.Visible && !FadeScreen.singleton.Visible, 900), "the options");
		return coOptions;
	}

	// One press of a pad's or remote's key.
	static void Key(KeyCode eKey)
	{
		Input.SetKey(eKey, true);
		GameRun.Frames(1);
		Input.SetKey(eKey, false);
		GameRun.Frames(1);
	}

	// Leaves a dialog by its back button and waits for the options.
	static void BackToOptions(TDialog coDialog, DialogOptions coOptions)
	{
		Tap(coDialog, "BtnBack");
		Assert.True(GameRun.Until(() => coOptions.Visible && !coDialog.Visible && !FadeScreen.singleton.Visible, 900));
	}

	[Fact]
	public void J03_Settings()
	{
		TextMesh coText;
		DialogOptions coOptions = ToOptions(out coText);
		Assert.Equal("ID_M_014 (ENGLISH)", coText.text);

		// Volumes dragged on the sliders, the control type on its button.
		Drag((SliderHorizontal)coOptions._SliderSfx, 0.25f);
		Drag((SliderHorizontal)coOptions._SliderMusic, 0.5f);
		Assert.Equal(0.25f, GameSettings.SfxVolume, 3);
		Assert.Equal(0.5f, GameSettings.MusicVolume, 3);
		GameSettings.EControlType eControl = GameSettings.ControlType;
		Tap(coOptions, "BtnControlType");
		Assert.NotEqual(eControl, GameSettings.ControlType);

		// The language: the texts and their font switch; a second button before the fade ends is not taken.
		Tap(coOptions, "BtnLanguage");
		Tap(coOptions, "BtnHelp");
		DialogLanguage coLanguage = Dialog<DialogLanguage>("DialogLanguage");
		Assert.True(GameRun.Until(() => coLanguage.Visible && !FadeScreen.singleton.Visible, 900));
		Assert.False(Dialog<DialogHelp>("DialogHelp").Visible);
		// Each language's name is drawn, the one in use marked.
		Assert.All(coLanguage._Languages, l => Assert.True(l._Button.color.a > 0f, l._Language + " not drawn"));
		Assert.NotEqual(coLanguage._Languages[1]._Button.color, coLanguage._Languages[0]._Button.color);
		Tap(coLanguage, "BtnRUSSIAN");
		Assert.True(GameRun.Until(() => coOptions.Visible && !coLanguage.Visible && !FadeScreen.singleton.Visible, 900));
		Assert.Equal("ID_M_014 (RUSSIAN)", coText.text);
		Assert.Equal(LocalizationManager.singleton.GetFontData(LocalizationManager.ELanguageID.RUSSIAN)._Font, coText.font);

		// Help and credits stay shown once the fade is gone, each back to the options.
		Tap(coOptions, "BtnHelp");
		DialogHelp coHelp = Dialog<DialogHelp>("DialogHelp");
		Assert.True(GameRun.Until(() => coHelp.Visible && !FadeScreen.singleton.Visible, 900));
		BackToOptions(coHelp, coOptions);
		Tap(coOptions, "BtnCredits");
		DialogCredits coCredits = Dialog<DialogCredits>("DialogCredits");
		Assert.True(GameRun.Until(() => coCredits.Visible && !FadeScreen.singleton.Visible, 900));
		BackToOptions(coCredits, coOptions);
		// J34: the remote's up from Back reaches the music slider, its right raises the music.
		for (int i = 0; i < 5; i++)
		{
			Key(KeyCode.UpArrow);
		}
		Key(KeyCode.RightArrow);
		Assert.Equal(0.6f, GameSettings.MusicVolume, 3);

		// Back saves the settings: they hold after a restart.
		Tap(coOptions, "BtnBack");
		Assert.True(GameRun.Until(() => coText.gameObject.activeInHierarchy, 900));
		float fSfx = GameSettings.SfxVolume;
		TestGame.Restart();
		Assert.Equal(fSfx, GameSettings.SfxVolume);
		Assert.Equal(0.6f, GameSettings.MusicVolume, 3);
		Assert.NotEqual(eControl, GameSettings.ControlType);
		Assert.Equal((int)LocalizationManager.ELanguageID.RUSSIAN, PlayerPrefs.GetInt("SelectedLanguage", 0));
	}

	// ---- J06 --------------------------------------------------------------------------------------

	// A touch on the start button of stage 1 (takes a plane), until the equipment dialog shows.
	static void StartStage1(DialogSelectStage coSelector)
	{
		Buttons.Press(coSelector, "btnstage_1");
		Assert.True(GameRun.Until(() => coSelector._DialogInOut.IsActive && !FadeScreen.singleton.Visible, 900));
		EngineLoop.Run(10);
		Tap(coSelector, coSelector._BtnStartStage);
		GameRun.ToEquipment();
	}

	[Fact]
	public void J06_HangarPlanes()
	{
		DialogSelectStage coSelector = ToSelector(100);
		Hangar coHangar = Hangar.singleton;
		Assert.Equal(coHangar.MaxNumPlanesInHangar, coHangar.NumPlanesInHangar);
		StartStage1(coSelector);
		Assert.Equal(coHangar.MaxNumPlanesInHangar - 1, coHangar.NumPlanesInHangar);

		// Back at the selector the plane is being built, not back at once.
		coSelector = ToSelector(100, null, false);
		coHangar = Hangar.singleton;
		EngineLoop.Run(30);
		Assert.Equal(coHangar.MaxNumPlanesInHangar - 1, coHangar.NumPlanesInHangar);
		Assert.True(coHangar.GetTimeLeft() > 60f);

		// Speeding it up costs stars by the time left; with too few stars nothing happens.
		int nCost = coHangar.SpeedUpCost;
		Assert.True(nCost > 100);
		Buttons.Press(coSelector, "BtnSpeedUpHangar");
		Assert.Equal(100, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(coHangar.MaxNumPlanesInHangar - 1, coHangar.NumPlanesInHangar);
		SaveGame.CurrentNumCollectedStars = nCost + 5;
		Buttons.Press(coSelector, "BtnSpeedUpHangar");
		Assert.InRange(SaveGame.CurrentNumCollectedStars, 5, 6);
		Assert.Equal(coHangar.MaxNumPlanesInHangar, coHangar.NumPlanesInHangar);

		// A plane for a rewarded video, offered when the hangar is empty: the offer, then the video watched to
		// its end brings one plane.
		PlayerPrefsWrapper.SetIntSecure("HangarNumPlanes", 0);
		coSelector = ToSelector(100, null, false);
		coHangar = Hangar.singleton;
		Assert.Equal(0, coHangar.NumPlanesInHangar);
		Tap(coSelector, "BtnAdsForShip");
		Tap(coSelector, "BtnAdsShow");
		Assert.True(GameRun.Until(() => coHangar.NumPlanesInHangar == 1, 120));
		EngineLoop.Run(30);
		Assert.Equal(1, coHangar.NumPlanesInHangar);

		// A returning player whose shield is upgraded: the start (the hangar's production time counts the
		// upgrades) and the start button throw nothing, and the stage takes its plane.
		PlayerPrefsWrapper.SetIntSecure("UShield", 3);
		string strLog = OnlineJobsTests.LogOf(() => StartStage1(coSelector = ToSelector(100, null, false)));
		Assert.DoesNotContain("Exception", strLog);
		Assert.Equal(0, Hangar.singleton.NumPlanesInHangar);
		Assert.True(Hangar.singleton.TotalTimeProduction > Hangar.singleton._PlaneTimeProdution);
	}

	[Fact]
	public void Rule_HangarTimingAcrossARestart()
	{
		DialogSelectStage coSelector = ToSelector(100);
		StartStage1(coSelector);
		StartStage1(ToSelector(100, null, false));
		Hangar coHangar = Hangar.singleton;
		int nPlanes = coHangar.NumPlanesInHangar;
		Assert.Equal(coHangar.MaxNumPlanesInHangar - 2, nPlanes);

		// The game goes to the background for one plane's time and a little more (the clock of the
		// device moves on), then is quit; the next start counts the time away.
		coHangar.SendMessage("OnApplicationPause", true);
		float fOnePlane = coHangar.GetTimeLeft() + 10f;
		Util.SaveTime("HangarExitTime", Util.LoadTime("HangarExitTime").AddSeconds(-fOnePlane));
		coSelector = ToSelector(100, null, false);
		coHangar = Hangar.singleton;
		Assert.Equal(nPlanes + 1, coHangar.NumPlanesInHangar);
		Assert.InRange(coHangar.GetTimeLeft(), 1f, coHangar.TotalTimeProduction - 5f);
	}

	// ---- J07 --------------------------------------------------------------------------------------

	[Fact]
	public void J07_EquipTheShip()
	{
		// A player with the laser and the mega-bomb bought in the shop (the energy shield not), 35 stars.
		ToSelector(35);
		PlayerPrefsWrapper.SetIntSecure("ULaser", 0);
		PlayerPrefsWrapper.SetIntSecure("UMBomb", 0);
		DialogSelectStage coSelector = ToSelector(35, null, false);
		StartStage1(coSelector);
		DialogEquipShip coEquip = Dialog<DialogEquipShip>("DialogEquipShip");
		Assert.True(coEquip._LaserSlot._BtnPlus.Enabled);
		Assert.False(coEquip._EnergyShieldSlot._BtnPlus.Visible);
		Assert.True(coEquip._EnergyShieldSlot._IconLocked.activeSelf);

		// A mega-bomb for 20 stars, then one laser charge for 10, each by a tap on its own button; the next laser
		// costs 15: shown as too dear, and a tap takes nothing.
		Tap(coEquip, "plus_mega_bomb");
		Assert.Equal(15, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(1, SaveGame.CollectedNumMegaBomb);
		Assert.Equal(0, SaveGame.CollectedNumLaser);
		Tap(coEquip, "plus_laser");
		Assert.Equal(5, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(1, SaveGame.CollectedNumLaser);
		Assert.False(coEquip._LaserSlot._BtnPlus.Enabled);
		Assert.True(coEquip._LaserSlot._PriceDisabledRoot.activeSelf);
		Assert.Equal("15\u00b1", coEquip._LaserSlot._PriceDisabledRoot.GetComponentInChildren<TextMesh>().text);
		Tap(coEquip, "plus_laser");
		Assert.Equal(5, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(1, SaveGame.CollectedNumLaser);

		// Start: the dialog goes and the stage begins with the charges.
		bool bStarted = false;
		Action coStarted = () => bStarted = true;
		DialogEquipShip.EventStartStagePressed += coStarted;
		Tap(coEquip, "BtnClose");
		DialogEquipShip.EventStartStagePressed -= coStarted;
		Assert.True(bStarted);
		Assert.True(GameRun.Until(() => !coEquip.Visible, 900));
		Assert.Equal(1, SaveGame.CollectedNumLaser);
		Assert.Equal(1, SaveGame.CollectedNumMegaBomb);
	}

	// ---- J08 --------------------------------------------------------------------------------------

	DialogUpgradeShop ToShop(int nStars)
	{
		DialogSelectStage coSelector = ToSelector(nStars);
		Assert.True(GameRun.Until(() => coSelector._DialogInOut.IsActive && !FadeScreen.singleton.Visible, 900));
		Tap(coSelector, "BtnSHOP");
		DialogUpgradeShop coShop = Dialog<DialogUpgradeShop>("DialogUpgradeShop");
		Assert.True(GameRun.Until(() => coShop.Visible && !FadeScreen.singleton.Visible, 900));
		return coShop;
	}

	static ShopSlot Slot(DialogUpgradeShop coShop, string strName)
	{
		return Array.Find(coShop._Slots, s => s._UpgradeName == strName);
	}

	[Fact]
	public void J08_UpgradeShop()
	{
		// The shop's buttons find their words in the text table.
		DialogUpgradeShop coShop = null;
		Assert.DoesNotContain("No Localized String ID", OnlineJobsTests.LogOf(() => coShop = ToShop(1000)));
		ShopSlot coLaser = Slot(coShop, "Laser");
		UpgradeManager coUpgrades = UpgradeManager.singleton;
		Assert.Equal(-1, SaveGame.UpgradeLevelLaserEnergy);

		// A tap on the laser's plus buys it (100 stars) and starts its production (60 s); a second tap meanwhile does nothing.
		Tap(coShop, coLaser._BtnPlus);
		Assert.Equal(900, SaveGame.CurrentNumCollectedStars);
		Assert.True(coUpgrades.IsUpgradeCounterEnabled("Laser"));
		Tap(coShop, coLaser._BtnPlus);
		Assert.Equal(900, SaveGame.CurrentNumCollectedStars);
		EngineLoop.RunSeconds(30f);
		Assert.Equal(-1, SaveGame.UpgradeLevelLaserEnergy);
		EngineLoop.RunSeconds(31f);
		Assert.False(coUpgrades.IsUpgradeCounterEnabled("Laser"));
		Assert.Equal(0, SaveGame.UpgradeLevelLaserEnergy);

		// The next level, finished now: the rest of the production paid in stars.
		int nPrice = coLaser.GetUpgradePrice(0);
		Tap(coShop, coLaser._BtnPlus);
		Assert.Equal(900 - nPrice, SaveGame.CurrentNumCollectedStars);
		int nNow = coUpgrades.GetCostUpgradeNow("Laser");
		Assert.True(nNow > 0);
		Tap(coShop, coLaser._BtnPlusNow);
		Assert.Equal(900 - nPrice - nNow, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(1, SaveGame.UpgradeLevelLaserEnergy);
		Assert.False(coUpgrades.IsUpgradeCounterEnabled("Laser"));

		// A sale (a quest's reward): every upgrade at half price.
		int nFull = coLaser.GetUpgradePrice(1);
		Promocje.singleton.DiscountAll = true;
		Assert.Equal(nFull / 2, coLaser.GetUpgradePrice(1));
		int nStars = SaveGame.CurrentNumCollectedStars;
		Tap(coShop, coLaser._BtnPlus);
		Assert.Equal(nStars - nFull / 2, SaveGame.CurrentNumCollectedStars);
	}

	// ---- rules ------------------------------------------------------------------------------------

	// A saved player (the intro played, 100 stars) with more saved state, started anew.
	DialogSelectStage ToSelectorWith(Action coSaved)
	{
		NewPlayer(100);
		coSaved();
		return ToSelector(100, null, false);
	}

	static void Medals(int nStage, params int[] vMissions)
	{
		foreach (int nMission in vMissions)
			PlayerPrefsWrapper.SetInt(MissionsManager.GetNameForMission(nStage, nMission, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), 1);
	}

	[Fact]
	public void Rule_StageUnlocking()
	{
		// Stage 1 flown but not completed (only the stars medal): stage 2 stays locked.
		DialogSelectStage coSelector = ToSelectorWith(() => Medals(1, 0));
		Assert.True(coSelector._Stages[0].Unlocked);
		Assert.False(coSelector._Stages[0].Completed);
		Assert.False(coSelector._Stages[1].Unlocked);

		// Stage 1 completed with one medal: stage 2 asks for two.
		coSelector = ToSelectorWith(() => Medals(1, 1));
		Assert.True(coSelector._Stages[0].Completed);
		Assert.False(coSelector._Stages[1].Unlocked);

		// Two medals: stage 2 opens, and only stage 2.
		coSelector = ToSelectorWith(() => Medals(1, 1, 2));
		Assert.True(coSelector._Stages[1].Unlocked);
		Assert.False(coSelector._Stages[2].Unlocked);

		// Stage 6 opens by the community poll: stage 5 completed and its medals won, the votes counted.
		Action coToStage5 = () =>
		{
			for (int i = 1; i <= 5; i++)
			{
				PlayerPrefsWrapper.SetInt("Stage" + i + "Status", 2);
				Medals(i, 0, 1);
			}
		};
		coSelector = ToSelectorWith(() => { coToStage5(); PlayerPrefsWrapper.SetString("poll_level6", "499"); });
		Assert.True(coSelector._Stages[4].Unlocked);
		Assert.False(coSelector._Stages[5].Unlocked);
		Assert.True(coSelector._Stages[5]._ProgressRoot.activeSelf);
		Assert.Equal("99%", coSelector._Stages[5]._ProgressPercent.text);
		// The player looks at stage 6: the poll shows; a vote yes is counted once.
		Assert.True(GameRun.Until(() => coSelector._PopUpStageDetails._DifficultyMover.Visible && coSelector._NavigationButtons.Visible, 900));
		Tap(coSelector, "btnstage_6");
		Assert.True(GameRun.Until(() => coSelector._PopUpStageDetails._FadePoll.Visible, 900));
		// Looking at the poll casts no vote; only the button does.
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("poll_level6_voted", 0));
		Tap(coSelector, "BtnPollVoteYES");
		Tap(coSelector, "BtnPollVoteYES");
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("poll_level6_voted", 0));
		Assert.Equal("500", PlayerPrefsWrapper.GetString("poll_level6", ""));
		// That vote reached the target: the poll's texts are set, the stage opens, and a touch on it selects it.
		Assert.Equal("ID_POLLSECTOR (ENGLISH) 6", coSelector.m_PollSectorText.text);
		Assert.True(coSelector._Stages[5].Unlocked);
		Tap(coSelector, "btnstage_6");
		Assert.Equal(ButtonStartGame.EState.ACTIVE, coSelector._BtnStartStage.State);
		coSelector = ToSelectorWith(() => { coToStage5(); PlayerPrefsWrapper.SetString("poll_level6", "500"); });
		Assert.True(coSelector._Stages[5].Unlocked);
	}

	[Fact]
	public void Rule_UpgradePricesAndProductionTimes()
	{
		DialogUpgradeShop coShop = ToShop(1000);
		ShopSlot coLaser = Slot(coShop, "Laser");
		UpgradeManager coUpgrades = UpgradeManager.singleton;

		// Prices: the item itself, then levels between the band prices (50, 150, 400, 1000, 2500), capped.
		Assert.Equal(100, coLaser.GetUpgradePrice(-1));
		Assert.Equal(60, coLaser.GetUpgradePrice(0));
		Assert.Equal(150, coLaser.GetUpgradePrice(9));
		Assert.Equal(175, coLaser.GetUpgradePrice(10));
		Assert.Equal(2500, coLaser.GetUpgradePrice(100));

		// Times: the item 60 s; level 1 between the band times (60, 600, ...); finishing now costs the
		// hangar's stars a minute of what is left.
		Buttons.Press(coShop, coLaser._BtnPlus);
		Assert.Equal(60f, coUpgrades.GetProductionTimeLeft("Laser"));
		Assert.Equal(10, coUpgrades.GetCostUpgradeNow("Laser"));
		Buttons.Press(coShop, coLaser._BtnPlusNow);
		Assert.Equal(890, SaveGame.CurrentNumCollectedStars);
		Buttons.Press(coShop, coLaser._BtnPlus);
		Assert.Equal(830, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(114f, coUpgrades.GetProductionTimeLeft("Laser"));
		Assert.Equal(19, coUpgrades.GetCostUpgradeNow("Laser"));
	}

	[Fact]
	public void Rule_TooFewStarsRefusedNothingSpent()
	{
		DialogUpgradeShop coShop = ToShop(105);
		ShopSlot coLaser = Slot(coShop, "Laser");
		ShopSlot coShield = Slot(coShop, "EnergyShield");
		int nRefused = 0;
		Action coRefused = () => nRefused++;
		DialogUpgradeShop.EventNotEnaughtStars += coRefused;
		try
		{
			// The laser for 100 of 105 stars; the energy shield (100) then refused.
			Buttons.Press(coShop, coLaser._BtnPlus);
			Assert.Equal(5, SaveGame.CurrentNumCollectedStars);
			Buttons.Press(coShop, coShield._BtnPlus);
			Assert.Equal(1, nRefused);
			Assert.Equal(5, SaveGame.CurrentNumCollectedStars);
			Assert.False(UpgradeManager.singleton.IsUpgradeCounterEnabled("EnergyShield"));
			Assert.Equal(-1, SaveGame.UpgradeLevelEnergyShield);

			// Finishing the laser now costs 10: refused, the production goes on.
			Buttons.Press(coShop, coLaser._BtnPlusNow);
			Assert.Equal(2, nRefused);
			Assert.Equal(5, SaveGame.CurrentNumCollectedStars);
			Assert.True(UpgradeManager.singleton.IsUpgradeCounterEnabled("Laser"));
			Assert.Equal(-1, SaveGame.UpgradeLevelLaserEnergy);
		}
		finally
		{
			DialogUpgradeShop.EventNotEnaughtStars -= coRefused;
		}
	}

	// ---- J04 --------------------------------------------------------------------------------------

	// The song a music manager's players play now (null: silence).
	static string Playing(Component coMusic)
	{
		foreach (AudioSource coSource in coMusic.GetComponentsInChildren<AudioSource>(true))
		{
			if (coSource.isPlaying && coSource.clip != null && coSource.volume > 0f)
				return coSource.clip.name;
		}
		return null;
	}

	[Fact]
	public void J04_MusicFollowsTheGame()
	{
		// The menu song at the selector; the stage's music silent.
		DialogSelectStage coSelector = ToSelector(100);
		MainMenuMusicManager coMenu = MainMenuMusicManager.singleton;
		MusicManager coStage = MusicManager.singleton;
		Assert.Equal("MenuSong", Playing(coMenu));
		Assert.Null(Playing(coStage));

		// The stage starts in its own scene: its song plays, the menu song goes.
		StartStage1(coSelector);
		coStage = MusicManager.singleton;
		Buttons.Press(Dialog<DialogEquipShip>("DialogEquipShip"), "BtnClose");
		Assert.True(GameRun.Until(() => Playing(coStage) == "StageSong" && Playing(coMenu) == null, 900));

		// The music volume setting reaches the players at once.
		GameSettings.MusicVolume = 0.3f;
		EngineLoop.Run(60);
		foreach (AudioSource coSource in coStage.GetComponentsInChildren<AudioSource>(true))
			Assert.True(coSource.volume <= 0.3f + 0.001f);

		// The boss's song: StageJobsTests.J12_BossFightsInPhasesWithItsSongAndTheStageEndsOnceItIsDown, with the stage's boss.

		// The game loses the focus (paused by the system): all sound pauses, and goes on with the focus.
		coStage.SendMessage("OnApplicationFocus", false);
		Assert.True(AudioListener.pause);
		coStage.SendMessage("OnApplicationFocus", true);
		Assert.False(AudioListener.pause);

		// Game over: the stage's music stops, the game-over sound plays at the sound volume.
		GameSettings.SfxVolume = 0.5f;
		GameRun.Raise(typeof(Stage), "EventGameOver");
		EngineLoop.Run(5);
		Assert.Null(Playing(coStage));
		AudioSource coSound = Array.Find(SfxManager.singleton.GetComponentsInChildren<AudioSource>(), a => a.isPlaying && a.clip.name == "SfxGameOver");
		Assert.NotNull(coSound);
		Assert.Equal(0.5f, coSound.volume);
	}
}
