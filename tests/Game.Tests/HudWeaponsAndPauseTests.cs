// The jobs of a stage: the special weapons from the HUD in slow motion (J11: laser, energy shield,
// the ship panel's laser bar) and pause, quit, restart and screenshot (J16). A stage started as the player starts
// it (StageJobsTests.PlayStage); the test's finger lifts to bring the slow motion and holds the buttons.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class HudWeaponsAndPauseTests
{
	// A stage with the laser and the energy shield bought, and the charges the player takes along.
	static DialogGamePanel PlayWithCharges(int nLasers, int nShields)
	{
		StageJobsTests.PlayStage(1, () =>
		{
			SaveGame.UpgradeLevelLaserEnergy = 0;
			SaveGame.UpgradeLevelEnergyShield = 0;
		}, null, () =>
		{
			SaveGame.CollectedNumLaser = nLasers;
			SaveGame.CollectedNumEnergyShield = nShields;
		});
		return UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
	}

	static readonly Vector2 FINGER = new Vector2(0.5f, 0.3f);

	static void Touch(TouchPhase ePhase)
	{
		Input.SetTouches(new Touch(0, new Vector2(Screen.width * FINGER.x, Screen.height * FINGER.y), ePhase));
	}

	// The finger steers and lifts: the game slows down and shows the power-up buttons beside the ship.
	internal static void LiftFinger()
	{
		Touch(TouchPhase.Began);
		GameRun.Frames(3);
		Touch(TouchPhase.Ended);
		GameRun.Frames(1);
		Input.SetTouches();
		GameRun.Frames(20);
	}

	// The finger goes down on the panel's button, where the GUI camera shows it, and stays there.
	internal static void Hold(TButton coButton)
	{
		Vector2 vButton = TSingleton<GUICamera>.singleton._GUICamera.WorldToScreenPoint(coButton.transform.position);
		Input.SetTouches(new Touch(0, vButton, TouchPhase.Began));
		GameRun.Frames(1);
		Input.SetTouches(new Touch(0, vButton, TouchPhase.Stationary));
	}

	internal static void Release()
	{
		Touch(TouchPhase.Ended);
		GameRun.Frames(1);
		Input.SetTouches();
	}

	static Weapon_Laser Laser()
	{
		return (Weapon_Laser)Player.singleton.GetWeaponOfType(eWeaponType.Laser);
	}

	[Fact]
	public void J11_LaserFromTheHudEndsTheSlowMotionAndBurnsOneCharge()
	{
		DialogGamePanel coPanel = PlayWithCharges(2, 0);
		DialogGamePanel.PowerUpBtnsSet coSet = coPanel._PowerUpBtnsSet[0];
		LiftFinger();
		Assert.Equal(0.1f, Time.timeScale, 3);
		Assert.True(coSet._BtnLaser.Visible);
		Assert.False(coSet._BtnMegaBomb.Visible, "no mega-bomb charge, no button");

		// A tap: the laser burns one charge and the game speeds up again.
		Buttons.Press(coPanel, coSet._BtnLaser);
		Assert.Equal(1, SaveGame.CollectedNumLaser);
		Assert.True(Laser().IsFiring);
		GameRun.Frames(20);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(coPanel._FadePause.Visible);

		// A second press while the charge still burns takes no other charge.
		Buttons.Press(coPanel, coSet._BtnLaser);
		Assert.Equal(1, SaveGame.CollectedNumLaser);
		GameRun.Frames(30);
		Assert.False(Laser().IsFiring);
		Assert.Equal(1, SaveGame.CollectedNumLaser);

		// No finger down: the slow motion comes back once its pause after the laser is over.
		EngineLoop.RunSeconds(coPanel._DisableSlowMotionAfterLaserPressed);
		Assert.Equal(0.1f, Time.timeScale, 3);

		// A finger put down off the shown buttons ends the slow motion; the ship follows it.
		Assert.Contains(coPanel._PowerUpBtnsSet, s => s._BtnLaser.Visible);
		float fX = Player.singleton.transform.localPosition.x;
		Input.SetTouches(new Touch(1, new Vector2(Screen.width * 0.8f, Screen.height * 0.5f), TouchPhase.Began));
		GameRun.Frames(20);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Player.singleton.transform.localPosition.x > fX + 1f, "follows: " + fX + " -> " + Player.singleton.transform.localPosition.x);
	}

	[Fact]
	public void J11_LaserHeldBurnsTheNextChargeAndNoneWithoutACharge()
	{
		DialogGamePanel coPanel = PlayWithCharges(2, 0);
		DialogGamePanel.PowerUpBtnsSet coSet = coPanel._PowerUpBtnsSet[0];
		LiftFinger();
		Hold(coSet._BtnLaser);
		GameRun.Frames(45);
		Assert.Equal(0, SaveGame.CollectedNumLaser);
		Assert.True(Laser().IsFiring);
		Release();
		GameRun.Frames(30);
		Assert.False(Laser().IsFiring);
		Assert.False(coSet._BtnLaser.Visible, "the last charge spent hides the button");

		// A finger where the hidden button was fires nothing.
		Hold(coSet._BtnLaser);
		GameRun.Frames(2);
		Assert.False(Laser().IsFiring);
		Assert.Equal(0, SaveGame.CollectedNumLaser);
	}

	[Fact]
	public void J11_EnergyShieldFromTheHudCoversTheShipForItsCharges()
	{
		DialogGamePanel coPanel = PlayWithCharges(0, 2);
		DialogGamePanel.PowerUpBtnsSet coSet = coPanel._PowerUpBtnsSet[0];
		ShipEquipment_EnergyShield coShield = UnityEngine.Object.FindObjectOfType<ShipEquipment_EnergyShield>();
		float fRadius = Player.singleton._ShipCollider.radius;
		LiftFinger();
		Assert.True(coSet._BtnEnergyShield.Visible);
		Assert.False(coSet._BtnLaser.Visible, "no laser charge, no button");

		// Held: a charge covers the ship in a wider sphere; the slow motion ends.
		Hold(coSet._BtnEnergyShield);
		Assert.Equal(1, SaveGame.CollectedNumEnergyShield);
		Assert.True(coShield.IsActive);
		Assert.Equal(coShield.SphereRadius, Player.singleton._ShipCollider.radius);
		Assert.True(Player.singleton._ShipCollider.radius > fRadius);
		GameRun.Frames(20);
		Assert.Equal(1f, Time.timeScale);

		// Held past the charge's time, the next charge goes on; released, the shield ends with its charge.
		EngineLoop.RunSeconds(coShield.MaxActiveTimeSlot);
		Assert.Equal(0, SaveGame.CollectedNumEnergyShield);
		Release();
		EngineLoop.RunSeconds(coShield.MaxActiveTimeSlot + 0.5f);
		Assert.False(coShield.IsActive);
		Assert.Equal(fRadius, Player.singleton._ShipCollider.radius);

		// No charge left: the button hides; a finger where it was gives no shield.
		Assert.False(coSet._BtnEnergyShield.Visible);
		Hold(coSet._BtnEnergyShield);
		Release();
		Assert.False(coShield.IsActive);
		Assert.Equal(fRadius, Player.singleton._ShipCollider.radius);
	}

	[Fact]
	public void J11_ShipPanelsLaserBarFollowsTheLaser()
	{
		DialogGamePanel coPanel = PlayWithCharges(2, 0);
		ShipPanel coShipPanel = UnityEngine.Object.FindObjectOfType<ShipPanel>();
		float fBar = coShipPanel._LaserEnergyBar._QuadSize.x;
		LiftFinger();
		Assert.False(coShipPanel.Visible);

		// The laser pressed shows the panel; stopped, the bar shows the energy left (one charge of the laser's most).
		Buttons.Press(coPanel, coPanel._PowerUpBtnsSet[0]._BtnLaser);
		Assert.True(coShipPanel.Visible);
		GameRun.Frames(50);
		Assert.False(Laser().IsFiring);
		Assert.Equal(fBar / Laser()._MaxEnergy, coShipPanel._LaserEnergyBar._QuadSize.x, 3);
		Assert.True(coShipPanel._LaserData.activeSelf);
	}

	// The pause button (its name in the scene) tapped; the pause dialog once time stands still.
	static TDialog Pause(DialogGamePanel coPanel)
	{
		ShellJobsTests.Tap(coPanel, coPanel._BtnPause);
		GameRun.Frames(30);
		return TSingleton<DialogManager>.singleton.GetDialog("DialogQuitGame");
	}

	[Fact]
	public void J16_PauseStopsTimeUnderTheQuitDialogResumeGoesOnQuitLeaves()
	{
		StageJobsTests.PlayStage(1);
		DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
		int nPaused = 0;
		int nQuit = 0;
		Action coPaused = () => nPaused++;
		Action coQuit = () => nQuit++;
		DialogGamePanel.EventBtnPausePressed += coPaused;
		DialogQuitStage.EventQuitStage += coQuit;
		try
		{
			LiftFinger();
			TDialog coDialog = Pause(coPanel);
			Assert.Equal(1, nPaused);
			Assert.True(coDialog.Visible);
			// Its title names the stage played.
			Assert.Equal("ID_STAGE (ENGLISH) 01", ((DialogQuitStage)coDialog)._TextStageName.text);
			Assert.Equal(0f, Time.timeScale);
			float fCameraZ = GameCamera.singleton.Position.z;
			GameRun.Frames(10);
			Assert.Equal(fCameraZ, GameCamera.singleton.Position.z);

			// Resume: the dialog goes, the slow motion is back; a touch brings the normal speed.
			ShellJobsTests.Tap(coDialog, "BtnResume");
			GameRun.Frames(20);
			Assert.False(coDialog.Visible);
			Assert.Equal(0.1f, Time.timeScale, 3);
			Touch(TouchPhase.Began);
			GameRun.Frames(20);
			Assert.Equal(1f, Time.timeScale);
			Touch(TouchPhase.Ended);
			GameRun.Frames(1);
			Input.SetTouches();

			// Quit: the stage's scene goes (its bullets in flight with it) and the stage selector shows again.
			coDialog = Pause(coPanel);
			ShellJobsTests.Tap(coDialog, "BtnQuit");
			GameRun.Frames(120);
			Assert.Equal(1, nQuit);
			Assert.Equal(1f, Time.timeScale);
			Assert.NotSame(coPanel, UnityEngine.Object.FindObjectOfType<DialogGamePanel>());
			Assert.True(UnityEngine.Object.FindObjectOfType<DialogSelectStage>().Visible);
		}
		finally
		{
			DialogGamePanel.EventBtnPausePressed -= coPaused;
			DialogQuitStage.EventQuitStage -= coQuit;
		}
	}

	[Fact]
	public void J16_RestartLoadsTheStageAgainAndMainMenuLeavesIt()
	{
		StageJobsTests.PlayStage(1);
		Stage coStage = Stage.singleton;
		int nMainMenu = 0;
		Action coMainMenu = () => nMainMenu++;
		DialogQuitStage.EventBtnMainMenuPressed += coMainMenu;
		try
		{
			// Restart, and main menu pressed while the screen fades out: the first press stands.
			TDialog coDialog = Pause(UnityEngine.Object.FindObjectOfType<DialogGamePanel>());
			ShellJobsTests.Tap(coDialog, "BtnRestart");
			ShellJobsTests.Tap(coDialog, "BtnMainMenu");
			GameRun.Frames(120);
			Assert.Equal(0, nMainMenu);
			Assert.Equal(GameSettings.SelectedStageFileName, Application.loadedLevelName);
			Assert.NotSame(coStage, Stage.singleton);
			Assert.Equal(0, Stage.singleton.Points);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(UnityEngine.Object.FindObjectOfType<DialogSelectStage>().Visible);
			Assert.Equal(1, GameSettings.SelectedStage);

			// Main menu from a stage (a new run: its events start empty).
			StageJobsTests.PlayStage(1);
			DialogQuitStage.EventBtnMainMenuPressed += coMainMenu;
			coDialog = Pause(UnityEngine.Object.FindObjectOfType<DialogGamePanel>());
			ShellJobsTests.Tap(coDialog, "BtnMainMenu");
			GameRun.Frames(60);
			Assert.Equal(1, nMainMenu);
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.Equal(1f, Time.timeScale);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<DialogStartMenu>());
		}
		finally
		{
			DialogQuitStage.EventBtnMainMenuPressed -= coMainMenu;
		}
	}

	[Fact]
	public void J16_ScreenshotStopsTimeSavesThePictureAndGoesOn()
	{
		StageJobsTests.PlayStage(1);
		DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
		LiftFinger();
		string strFirst = Path.Combine(Application.persistentDataPath, "SF_00001.jpg");
		string strSecond = Path.Combine(Application.persistentDataPath, "SF_00002.jpg");

		// Time stands still under the flash while the picture is saved; then the slow motion goes on.
		ShellJobsTests.Tap(coPanel, coPanel._BtnScreenshot);
		GameRun.Frames(3);
		Assert.True(coPanel._PhotoFlash.Visible);
		Assert.Equal(0f, Time.timeScale);
		GameRun.Frames(30);
		Assert.False(coPanel._PhotoFlash.Visible);
		Assert.True(File.Exists(strFirst));
		Assert.True(new FileInfo(strFirst).Length > 0);
		Assert.Equal(0.1f, Time.timeScale, 3);

		// The next picture takes the next number and the one before is removed.
		ShellJobsTests.Tap(coPanel, coPanel._BtnScreenshot);
		GameRun.Frames(33);
		Assert.True(File.Exists(strSecond));
		Assert.False(File.Exists(strFirst));
		Assert.Equal(2, PlayerPrefs.GetInt("ScreenShotIdx", 0));
		Assert.Equal(0.1f, Time.timeScale, 3);
	}
}
