// Job J34: a gamepad and a TV remote in the menus and in play, through GameInput's key map, the dialog
// manager's focus and the dialogs' pad methods, in the scenes the host builds.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GamePadTests
{
	// One press of a key (down for a frame, then up).
	static void Key(GameRun run, KeyCode eKey)
	{
		Input.SetKey(eKey, true);
		GameRun.Frames(1);
		Input.SetKey(eKey, false);
		GameRun.Frames(1);
	}

	static void Key(KeyCode eKey)
	{
		Input.SetKey(eKey, true);
		GameRun.Frames(1);
		Input.SetKey(eKey, false);
		GameRun.Frames(1);
	}

	// The pad's buttons in its key map.
	const KeyCode PAD_A = KeyCode.Joystick1Button2;
	const KeyCode PAD_B = KeyCode.Joystick1Button1;
	const KeyCode PAD_Y = KeyCode.Joystick1Button0;
	const KeyCode PAD_L1 = KeyCode.Joystick1Button4;
	const KeyCode PAD_R1 = KeyCode.Joystick1Button5;
	const KeyCode PAD_START = KeyCode.Joystick1Button9;

	// The component a dialog's pad focus is on.
	static TDialogComponent Focus(TDialog coDialog)
	{
		return (TDialogComponent)typeof(TDialog).GetField("m_COSelectedDialogComponent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(coDialog);
	}

	static TDialog Dialog(string strName)
	{
		return TSingleton<DialogManager>.singleton.GetDialog(strName);
	}

	// A player past the tutorial with a laser to equip and stars to pay for a charge.
	static DialogSelectStage Selector(GameRun run)
	{
		SaveGame.ShowTutorial = (int)TutorialMode.Normal;
		SaveGame.UpgradeLevelLaserEnergy = 0;
		SaveGame.CurrentNumCollectedStars = 15;
		DialogSelectStage coSelect = run.Selector();
		// The map's intro has played (the navigation buttons are the last of it).
		Assert.True(GameRun.Until(() => !FadeScreen.singleton.Visible && coSelect._NavigationButtons.Visible));
		GameRun.Frames(5);
		return coSelect;
	}

	// J34: from the map into the stage with the pad and the remote alone: A on the start button the map
	// focuses, Y buys a laser charge in the equipment dialog (not a second one it can't pay), the remote's
	// centre starts the stage.
	[Fact]
	public void J34_PadAndRemoteTakeThePlayerFromTheMapIntoTheStage()
	{
		using (GameRun run = new GameRun())
		{
			DialogSelectStage coSelect = Selector(run);
			Assert.Same(coSelect._BtnStartStage, Focus(coSelect));
			// A full hangar at the start of the session.
			int nPlanes = Hangar.singleton.NumPlanesInHangar;
			Assert.Equal(Hangar.singleton.MaxNumPlanesInHangar, nPlanes);
			Key(run, PAD_A);
			Assert.Equal(1, GameSettings.SelectedStage);
			// The stage started with the pad takes its plane as a touch does; it is being built, not back.
			Assert.Equal(nPlanes - 1, Hangar.singleton.NumPlanesInHangar);

			// The news, then the stage's own scene: A on its news' Next, which has the focus.
			DialogNews coNews = null;
			Assert.True(GameRun.Until(() => (coNews = UnityEngine.Object.FindObjectOfType<DialogNews>()) != null && coNews.Visible && Focus(coNews) != null, 900));
			Assert.Equal("BtnNext", Focus(coNews).name);
			Key(run, PAD_A);
			TDialog coEquip = Dialog("DialogEquipShip");
			Assert.True(GameRun.Until(() => coEquip.Visible && !FadeScreen.singleton.Visible, 600));
			GameRun.Frames(30);
			Assert.Equal("BtnClose", Focus(coEquip).name);
			Key(run, PAD_Y);
			Assert.Equal(1, SaveGame.CollectedNumLaser);
			Assert.Equal(5, SaveGame.CurrentNumCollectedStars);
			// The next charge costs 15: Y again takes nothing.
			Key(run, PAD_Y);
			Assert.Equal(1, SaveGame.CollectedNumLaser);
			Assert.Equal(5, SaveGame.CurrentNumCollectedStars);

			Key(run, KeyCode.Return);
			Assert.True(GameRun.Until(() => Player.singleton.IsFlying, 300));
			Assert.True(Stage.singleton.isStarted());
			Assert.False(coEquip.Visible);
		}
	}

	// In play the pad's buttons go to the game panel: A holds the fire (an active pad stops the automatic
	// fire), B throws the mega-bomb, L1 speeds the scrolling while held, Start pauses. In the pause menu the
	// remote's arrows move the focus and stop at the ends; A resumes, and the next A goes to the panel again.
	[Fact]
	public void J34_PadFiresThrowsScrollsAndPausesInPlay()
	{
		StageJobsTests.PlayStage(1, () => SaveGame.UpgradeLevelMegaBomb = 0, null, () => SaveGame.CollectedNumMegaBomb = 1);
		Weapon coGun = Player.singleton.GetWeaponOfType(eWeaponType.SingleShot);
		Assert.True(coGun.enabled);

		Input.SetKey(PAD_A, true);
		GameRun.Frames(2);
		Assert.True(GameInput.GamePadActive);
		Assert.True(coGun.enabled);
		Input.SetKey(PAD_A, false);
		GameRun.Frames(1);
		Assert.False(coGun.enabled);

		Key(PAD_B);
		Assert.Equal(0, SaveGame.CollectedNumMegaBomb);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(BulletWave)));

		Input.SetKey(PAD_L1, true);
		GameRun.Frames(1);
		Assert.Equal(0.75f, GameCamera.singleton.ScrollSpeedUp);
		Input.SetKey(PAD_L1, false);
		GameRun.Frames(1);
		Assert.Equal(0f, GameCamera.singleton.ScrollSpeedUp);

		// Pause: the menu's focus starts on resume.
		Key(PAD_START);
		TDialog coPause = Dialog("DialogQuitGame");
		Assert.True(coPause.Visible);
		GameRun.Frames(30);
		Assert.Equal("BtnResume", Focus(coPause).name);
		Key(KeyCode.DownArrow);
		Assert.Equal("BtnRestart", Focus(coPause).name);
		Key(KeyCode.UpArrow);
		Key(KeyCode.UpArrow);
		Assert.Equal("BtnResume", Focus(coPause).name);

		int nResumed = 0;
		Action coResumed = () => nResumed++;
		DialogQuitStage.EventBtnResumePressed += coResumed;
		try
		{
			Key(PAD_A);
			GameRun.Frames(60);
			Assert.Equal(1, nResumed);
			Assert.False(coPause.Visible);
			Input.SetKey(PAD_A, true);
			GameRun.Frames(2);
			Assert.Equal(1, nResumed);
			Assert.True(coGun.enabled);
			Input.SetKey(PAD_A, false);
			GameRun.Frames(1);
		}
		finally
		{
			DialogQuitStage.EventBtnResumePressed -= coResumed;
		}
	}

	// J34: in play a pad button makes the stick the ship's control (not saved), the stick steers the ship; a
	// touch gives back the saved control and the ship follows the finger again.
	[Fact]
	public void J34_PadStickSteersTheShipUntilATouch()
	{
		StageJobsTests.PlayStage(1);
		// Started with GO: the scene's co-op ship is left out.
		Assert.True(Player.secondPlayer == null && UnityEngine.Object.FindObjectOfType<PlayerCoop>() == null);
		Transform coShip = Player.singleton.transform;
		Key(PAD_A);
		Assert.Equal(GameSettings.EControlType.JOYSTICK, GameSettings.ControlType);
		float fX = coShip.localPosition.x;
		Input.SetAxis("Horizontal", -1f);
		GameRun.Frames(20);
		Input.SetAxis("Horizontal", 0f);
		Assert.True(coShip.localPosition.x < fX - 0.5f, "stick left: " + fX + " -> " + coShip.localPosition.x);

		fX = coShip.localPosition.x;
		Input.SetTouches(new Touch(1, new Vector2(Screen.width * 0.8f, Screen.height * 0.5f), TouchPhase.Began));
		GameRun.Frames(30);
		Input.SetTouches(new Touch(1, new Vector2(Screen.width * 0.8f, Screen.height * 0.5f), TouchPhase.Ended));
		GameRun.Frames(2);
		Assert.Equal(GameSettings.EControlType.TOUCH, GameSettings.ControlType);
		Assert.True(coShip.localPosition.x > fX + 1f, "finger right: " + fX + " -> " + coShip.localPosition.x);
	}

	// J34 co-op: a stage started with the co-op start has the scene's second ship flying beside the first; pad 2's
	// A fires its guns alone and pad 2's stick steers it alone.
	[Fact]
	public void J34_CoopStartFliesASecondShipOnPad2()
	{
		using (GameRun run = new GameRun())
		{
			DialogSelectStage coSelect = Selector(run);
			Buttons.Press(coSelect, "BtnCoopGO");
			TDialog coEquip = GameRun.ToEquipment();
			GameRun.Frames(30);
			Buttons.Press(coEquip, "BtnClose");
			Player coSecond = Player.secondPlayer;
			Assert.True(coSecond is PlayerCoop);
			Assert.True(GameRun.Until(() => Player.singleton.IsFlying && coSecond.IsFlying, 300), "both ships fly");

			Weapon coGun = coSecond.GetWeaponOfType(eWeaponType.SingleShot);
			Weapon coFirstGun = Player.singleton.GetWeaponOfType(eWeaponType.SingleShot);
			Input.SetKey(KeyCode.Joystick2Button2, true);
			GameRun.Frames(2);
			Assert.True(coGun.enabled);
			Assert.False(coFirstGun.enabled);
			Input.SetKey(KeyCode.Joystick2Button2, false);
			GameRun.Frames(1);
			Assert.False(coGun.enabled);

			float fX = coSecond.transform.localPosition.x, fFirstX = Player.singleton.transform.localPosition.x;
			Input.SetAxis("Horizontal2", -1f);
			GameRun.Frames(20);
			Input.SetAxis("Horizontal2", 0f);
			Assert.True(coSecond.transform.localPosition.x < fX - 0.5f, "pad 2 stick left: " + fX + " -> " + coSecond.transform.localPosition.x);
			Assert.Equal(fFirstX, Player.singleton.transform.localPosition.x, 2);
		}
	}

	// On the map a touched stage hands the focus to the stage switcher: R1 and L1, and the remote's arrows,
	// step over the stages and stop at the first.
	[Fact]
	public void Rule_PadStepsOverTheMapsStagesAndStopsAtTheEnd()
	{
		using (GameRun run = new GameRun())
		{
			PlayerPrefs.SetInt("Stage2Status", 1);
			PlayerPrefs.SetInt("Stage3Status", 1);
			DialogSelectStage coSelect = Selector(run);
			Buttons.Press(coSelect, coSelect.GetDialogComponent("btnstage_1"));
			Assert.Same(coSelect._GamePadStageSwitcher, Focus(coSelect));

			Key(run, PAD_R1);
			Assert.Equal(2, GameSettings.SelectedStage);
			Key(run, KeyCode.RightArrow);
			Assert.Equal(3, GameSettings.SelectedStage);
			Key(run, PAD_L1);
			Key(run, KeyCode.LeftArrow);
			Assert.Equal(1, GameSettings.SelectedStage);
			Key(run, PAD_L1);
			Assert.Equal(1, GameSettings.SelectedStage);
		}
	}

	// A dialog's pad controller whose start button is a plain button (no ButtonStartGame): the
	// first A selects it, the second presses it.
	[Fact]
	public void J34_PadControllerPressesAPlainStartButton()
	{
		using (GameRun run = new GameRun())
		{
			Selector(run);
			GameObject go = new GameObject("DialogPadMenu");
			go.SetActive(false);
			go.transform.parent = TSingleton<DialogManager>.singleton.transform;
			TDialog coDialog = go.AddComponent<TDialog>();
			TButton coStart = Host.Kit.Part<TButton>(go, "BtnStart");
			Host.Kit.Parts(coStart, coStart.gameObject, 1, 0);
			coDialog._Components = new TDialogComponent[] { coStart };
			GamePadGUIController coPad = go.AddComponent<GamePadGUIController>();
			GamePadGUIController.DialogComponentsGroup coGroup = new GamePadGUIController.DialogComponentsGroup();
			coGroup._Components = new TDialogComponent[] { coStart };
			coPad._ComponentGroups = new GamePadGUIController.DialogComponentsGroup[] { coGroup };
			coPad._BtnStart = coStart;
			int nPressed = 0;
			coStart.EventTouchDown += bPerformed => nPressed += bPerformed ? 1 : 0;
			TSingleton<DialogManager>.singleton.ShowDialog("DialogPadMenu");
			GameRun.Frames(2);

			Key(run, PAD_A);
			Assert.Equal(0, nPressed);
			Key(run, PAD_A);
			Assert.Equal(1, nPressed);
		}
	}
}
