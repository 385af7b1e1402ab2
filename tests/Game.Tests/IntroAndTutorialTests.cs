// Job J18: the first launch's intro and the tutorial's hints, through the host's scenes: the intro, the
// selector's tutorial steps, the upgrade shop's countdown with its hints, and the tutorial's step kept on disk.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class IntroAndTutorialTests
{
	// ---- helpers ----------------------------------------------------------------------------------

	// The selector up and at rest: started, its fade over, its navigation buttons shown by its animation.
	static DialogSelectStage AtRest(Func<bool> coUntil = null)
	{
		DialogSelectStage coSelect = null;
		Func<bool> bDone = () => (coSelect = UnityEngine.Object.FindObjectOfType<DialogSelectStage>()) != null && coSelect.Visible
			&& Time.timeSinceLevelLoad > 2f && coSelect._DialogInOut.IsActive && !FadeScreen.singleton.Visible && coSelect._NavigationButtons.Visible;
		coUntil = coUntil ?? (() => true);
		Assert.True(GameRun.Until(() => coUntil() && bDone()));
		GameRun.Frames(30);
		return coSelect;
	}

	// The selector's shop button pressed, until the shop is up.
	static DialogUpgradeShop ToShop(GameRun run, DialogSelectStage coSelect)
	{
		Buttons.Press(coSelect, coSelect._BtnUpgradeShop);
		DialogUpgradeShop coShop = (DialogUpgradeShop)TSingleton<DialogManager>.singleton.GetDialog("DialogUpgradeShop");
		Assert.True(GameRun.Until(() => coShop.Visible && !FadeScreen.singleton.Visible));
		return coShop;
	}

	static ShopSlot Slot(DialogUpgradeShop coShop, string strName)
	{
		return Array.Find(coShop._Slots, s => s._UpgradeName == strName);
	}

	// ---- J18 --------------------------------------------------------------------------------------

	[Fact]
	public void J18_FirstLaunchPlaysTheIntroThenTheTutorialsSelectorKeptAfterARestart()
	{
		using (GameRun run = new GameRun())
		{
			// The first launch: the intro not played; the scenes built, in order.
			SaveGame.IsIntroPlayed = false;
			List<string> vScenes = new List<string>();
			Action<string> coBuild = EngineLoop.SceneBuilder;
			EngineLoop.SceneBuilder = strScene =>
			{
				vScenes.Add(strScene);
				coBuild(strScene);
			};
			DialogSelectStage coSelect = AtRest(() => Application.loadedLevelName == "Stage_1_16_9");
			Assert.Equal(new[] { "Loader", "TitleScreen", "Stage_0_16_9", "Stage_1_16_9" }, vScenes);
			Assert.True(coSelect.Visible);
			Assert.True(SaveGame.IsIntroPlayed);
			Assert.Equal((int)TutorialMode.TutorialUpgShop, PlayerPrefsWrapper.GetInt("ShowTutorial", -1));
			// The tutorial's first step: the stage to play, no shop, no options.
			Assert.True(coSelect._BtnStartStage.Visible);
			Assert.False(coSelect._BtnUpgradeShop.Visible);
			Assert.False(coSelect._BtnOptions.Visible);
			Assert.Null(GameObject.Find("FxTutorialPressBtn(Clone)"));
		}

		// The next start goes to the selector, still in the tutorial's first step.
		using (GameRun run = new GameRun(false))
		{
			DialogSelectStage coSelect = AtRest();
			Assert.Equal("SelectStage", Application.loadedLevelName);
			Assert.Equal((int)TutorialMode.TutorialUpgShop, SaveGame.ShowTutorial);
			Assert.False(coSelect._BtnUpgradeShop.Visible);
		}
	}

	[Fact]
	public void J18_ShopCountdownShowsItsHintsAndItsSpeedUpEndsTheTutorialForGood()
	{
		using (GameRun run = new GameRun())
		{
			// The tutorial's shop step: the selector offers the shop alone.
			SaveGame.ShowTutorial = (int)TutorialMode.HangarWaiting;
			SaveGame.CurrentNumCollectedStars = 500;
			DialogSelectStage coSelect = AtRest();
			Assert.False(coSelect._BtnStartStage.Visible);
			Assert.True(coSelect._BtnUpgradeShop.Visible);
			// The press-here hint on the shop button, gone once it is pressed.
			GameObject goPressHint = GameObject.Find("FxTutorialPressBtn(Clone)");
			Assert.NotNull(goPressHint);
			Assert.Equal(coSelect._BtnUpgradeShop.transform.position, goPressHint.transform.position);
			DialogUpgradeShop coShop = ToShop(run, coSelect);
			Assert.False(goPressHint.activeSelf);
			TutorialDialogTimer coTimer = coShop._TutorialDialogTimer;
			Assert.False(coTimer.gameObject.activeSelf);

			// The shield bought: the countdown with its first hint, the speed-up hint after 2 s, the blinking
			// touch hint over its button 2 s later.
			Buttons.Press(coShop, Slot(coShop, "Shield")._BtnPlus);
			Assert.True(coTimer.gameObject.activeInHierarchy);
			GameRun.Frames(1);
			Assert.True(coTimer._Info1.activeSelf);
			Assert.False(coTimer._Info2.activeSelf);
			GameRun.Frames(70);
			Assert.True(coTimer._Info2.activeSelf);
			Assert.False(coTimer._BlinkBtnSpeedUp.activeSelf);
			GameRun.Frames(70);
			Assert.True(coTimer._BlinkBtnSpeedUp.activeInHierarchy);
			Material coHand = coTimer._BlinkBtnSpeedUp.GetComponent<Renderer>().material;
			HashSet<float> vFrames = new HashSet<float>();
			for (int i = 0; i < 40; i++)
			{
				GameRun.Frames(1);
				vFrames.Add(coHand.GetTextureOffset("_MainTex").x);
			}
			Assert.Equal(new HashSet<float> { 0f, 0.5f }, vFrames);

			// Its speed-up finishes the shield for free and ends the tutorial; the hints give way to "back".
			int nFinished = 0;
			Action coFinished = () => nFinished++;
			TutorialDialogTimer.EventCounterFinished += coFinished;
			try
			{
				// A finger's tap where the screen shows it (the hint reads the mouse, which a finger drives on a device).
				ShellJobsTests.Finger(coTimer._SpeedUpBtn.transform.position, coTimer._SpeedUpBtn.transform.position);
				Assert.Equal(1, SaveGame.UpgradeLevelShield);
				Assert.Equal((int)TutorialMode.Normal, PlayerPrefsWrapper.GetInt("ShowTutorial", -1));
				Assert.False(coTimer._Info2.activeSelf);
				Assert.False(coTimer._BlinkBtnSpeedUp.activeInHierarchy);
				Assert.True(coTimer._Info3.activeSelf);
				GameRun.Frames(20);
				Assert.Equal(1, nFinished);
			}
			finally
			{
				TutorialDialogTimer.EventCounterFinished -= coFinished;
			}
			Assert.Equal(500 - Slot(coShop, "Shield").GetUpgradePrice(0), SaveGame.CurrentNumCollectedStars);

			// Back in the selector: the whole of it.
			Buttons.Press(coShop, coShop.GetDialogComponent("BtnClose"));
			Assert.True(GameRun.Until(() => !coShop.Visible));
			coSelect = AtRest();
			Assert.True(coSelect._BtnStartStage.Visible);
			Assert.True(coSelect._BtnOptions.Visible);
		}

		// After a restart the tutorial stays over: a shield bought shows no countdown.
		using (GameRun run = new GameRun(false))
		{
			DialogSelectStage coSelect = AtRest();
			Assert.Equal((int)TutorialMode.Normal, SaveGame.ShowTutorial);
			Assert.True(coSelect._BtnUpgradeShop.Visible);
			DialogUpgradeShop coShop = ToShop(run, coSelect);
			Buttons.Press(coShop, Slot(coShop, "Shield")._BtnPlus);
			Assert.True(UpgradeManager.singleton.IsUpgradeCounterEnabled("Shield"));
			GameRun.Frames(5);
			Assert.False(coShop._TutorialDialogTimer.gameObject.activeSelf);
		}
	}

	// ---- rules ------------------------------------------------------------------------------------

	[Fact]
	public void J18_StageSummaryMovesTheTutorialToTheShopOnlyOnceTheStarsBuyAnUpgrade()
	{
		Stage coStage = StageJobsTests.PlayStage(1);
		Assert.Equal((int)TutorialMode.TutorialUpgShop, SaveGame.ShowTutorial);
		// The ship lost with too few stars for any upgrade: the tutorial stays at its first step.
		coStage.Lifes = 1;
		Player.singleton.TakeDamage(100000f, Player.singleton.Position);
		GameRun.Frames(5);
		DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
		Buttons.Press(coPanel, coPanel._BtnNext);
		TDialog coSummary = TSingleton<DialogManager>.singleton.GetDialog("DialogSummaryStage");
		for (int i = 0; i < 600 && !coSummary.Visible; i++)
			GameRun.Frames(1);
		Assert.True(coSummary.Visible);
		Assert.True(SaveGame.CurrentNumCollectedStars < 60);
		Assert.Equal((int)TutorialMode.TutorialUpgShop, SaveGame.ShowTutorial);

		// The next stage's end with the stars for the shield: the tutorial moves on to the shop, saved.
		SaveGame.CurrentNumCollectedStarsNotSafe += 100;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogSummaryStage");
		Assert.Equal((int)TutorialMode.HangarWaiting, SaveGame.ShowTutorial);
		Assert.Equal((int)TutorialMode.HangarWaiting, PlayerPrefsWrapper.GetInt("ShowTutorial", -1));
	}

	[Fact]
	public void J18_CountdownRunOutLeavesTheShieldToItsProductionAndTheShopLeftHidesIt()
	{
		using (GameRun run = new GameRun())
		{
			SaveGame.ShowTutorial = (int)TutorialMode.HangarWaiting;
			SaveGame.CurrentNumCollectedStars = 500;
			DialogSelectStage coSelect = AtRest();
			DialogUpgradeShop coShop = ToShop(run, coSelect);
			TutorialDialogTimer coTimer = coShop._TutorialDialogTimer;
			// Another item first: no countdown.
			Buttons.Press(coShop, Slot(coShop, "SingleShot")._BtnPlus);
			Assert.False(coTimer.gameObject.activeSelf);
			Buttons.Press(coShop, Slot(coShop, "Shield")._BtnPlus);
			Assert.True(coTimer.gameObject.activeSelf);

			// The 15 s run out untouched: "back" shows, the shield is still in production, the tutorial goes on.
			int nFinished = 0;
			Action coFinished = () => nFinished++;
			TutorialDialogTimer.EventCounterFinished += coFinished;
			try
			{
				EngineLoop.RunSeconds(16f);
				Assert.Equal(1, nFinished);
			}
			finally
			{
				TutorialDialogTimer.EventCounterFinished -= coFinished;
			}
			Assert.False(coTimer._Info2.activeSelf);
			Assert.True(coTimer._Info3.activeSelf);
			Assert.Equal("00:00", coTimer._TextMesh.text);
			Assert.True(UpgradeManager.singleton.IsUpgradeCounterEnabled("Shield"));
			Assert.Equal(0, SaveGame.UpgradeLevelShield);
			Assert.Equal((int)TutorialMode.HangarWaiting, SaveGame.ShowTutorial);

			// The shop left and opened again: the countdown is gone; the production's end ends the tutorial.
			Buttons.Press(coShop, coShop.GetDialogComponent("BtnClose"));
			Assert.True(GameRun.Until(() => !coShop.Visible));
			coSelect = AtRest();
			coShop = ToShop(run, coSelect);
			Assert.False(coTimer.gameObject.activeSelf);
			EngineLoop.RunSeconds(UpgradeManager.singleton.GetProductionTimeLeft("Shield") + 1f);
			Assert.Equal(1, SaveGame.UpgradeLevelShield);
			Assert.Equal((int)TutorialMode.Normal, PlayerPrefsWrapper.GetInt("ShowTutorial", -1));
		}
	}

	[Fact]
	public void J18_PadFaceButtonSpeedsTheCountdownUpAShoulderButtonDoesNot()
	{
		using (GameRun run = new GameRun())
		{
			SaveGame.ShowTutorial = (int)TutorialMode.HangarWaiting;
			SaveGame.CurrentNumCollectedStars = 500;
			DialogUpgradeShop coShop = ToShop(run, AtRest());
			TutorialDialogTimer coTimer = coShop._TutorialDialogTimer;
			Buttons.Press(coShop, Slot(coShop, "Shield")._BtnPlus);
			GameRun.Frames(70);
			Assert.True(coTimer._Info2.activeSelf);

			// L1 is no answer to the hint.
			Input.SetKey(KeyCode.Joystick1Button4, true);
			GameRun.Frames(1);
			Input.SetKey(KeyCode.Joystick1Button4, false);
			GameRun.Frames(1);
			Assert.Equal(0, SaveGame.UpgradeLevelShield);
			Assert.True(coTimer._Info2.activeSelf);

			// A is: the shield finished, the tutorial over.
			Input.SetKey(KeyCode.Joystick1Button2, true);
			GameRun.Frames(1);
			Input.SetKey(KeyCode.Joystick1Button2, false);
			GameRun.Frames(1);
			Assert.Equal(1, SaveGame.UpgradeLevelShield);
			Assert.Equal((int)TutorialMode.Normal, SaveGame.ShowTutorial);
			Assert.True(coTimer._Info3.activeSelf);
		}
	}
}
