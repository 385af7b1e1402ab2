// The jobs of a stage (J09-J19, J34): a stage scene built by the host's builders, started the way the
// selector starts it, then played through the game's own classes; the test plays the physics part.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StageJobsTests
{
	// The second start of the game (intro played) up to the stage selector, then the stage's start; the ship
	// has flown in.
	static Stage PlayStage(int nStage)
	{
		TestGame.NewRun();
		TestGame.Restart(typeof(SaveGame), typeof(GameSettings), typeof(GameInput));
		PluginSettings.Reset();
		Host.Kit.Reset();
		SaveGame.IsIntroPlayed = true;
		EngineLoop.SceneBuilder = Host.Scenes.Build;
		Application.LoadLevel(Host.Scenes.FIRST_SCENE);
		DialogSelectStage coSelect = null;
		for (int i = 0; i < 2000 && !(coSelect != null && coSelect.Visible); i++)
		{
			Frame();
			coSelect = UnityEngine.Object.FindObjectOfType<DialogSelectStage>();
		}
		Frames(60);
		coSelect._BtnStartStage.name = "BtnGO";	// the scene file's name of the start button
		Press(coSelect, coSelect._BtnStartStage);
		// The news, then the ship's equipment; its close button starts the stage.
		TDialog coEquip = TSingleton<DialogManager>.singleton.GetDialog("DialogEquipShip");
		for (int i = 0; i < 600 && !coEquip.Visible; i++)
		{
			Frame();
		}
		Frames(30);
		Press(coEquip, CloseButton(coEquip));
		Frames(75);
		return Stage.singleton;
	}

	// The equipment dialog's close button, as its scene holds it.
	static TDialogComponent CloseButton(TDialog coDialog)
	{
		TDialogComponent coButton = coDialog.GetDialogComponent("BtnClose");
		if (coButton == null)
		{
			TButton coClose = Host.Kit.Part<TButton>(coDialog.gameObject, "BtnClose");
			coClose._GameObjectOnTouchUp = Host.Kit.Child(coClose.gameObject, "OnTouchUp");
			coDialog.AddComponents(coClose);
			coButton = coClose;
		}
		return coButton;
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Frame();
		}
	}

	static void Frame()
	{
		EngineLoop.Step();
		Host.Kit.Tick();
	}

	// A touch that ends on the dialog's button (TDialog hands it to ButtonPressed).
	static void Press(TDialog coDialog, TDialogComponent coButton)
	{
		typeof(TDialog).GetMethod("ButtonPressed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.Invoke(coDialog, new object[] { coButton, 0, null });
	}

	[Fact]
	public void J09_ShipFollowsTouchDragAndStickWhileTheCameraScrolls()
	{
		PlayStage(1);
		Player coShip = Player.singleton;
		Assert.True(coShip.IsFlying);
		float fCameraZ = GameCamera.singleton.Position.z;
		Vector3 vStart = coShip.transform.localPosition;

		// Touch control: the ship goes where the finger is (right of the screen's middle).
		Input.SetTouches(new Touch(1, new Vector2(Screen.width * 0.8f, Screen.height * 0.5f), TouchPhase.Began));
		Frames(30);
		Input.SetTouches(new Touch(1, new Vector2(Screen.width * 0.8f, Screen.height * 0.5f), TouchPhase.Ended));
		Frames(2);
		float fRight = coShip.transform.localPosition.x;
		Assert.True(fRight > vStart.x + 1f, "touch steers right: " + vStart.x + " -> " + fRight);
		Assert.True(GameCamera.singleton.Position.z > fCameraZ + 0.1f, "the camera scrolls forward");

		// Relative control: a drag to the left moves the ship left from where it is, not to the finger.
		GameSettings.ControlType = GameSettings.EControlType.RELATIVE_TOUCH;
		Input.SetTouches(new Touch(2, new Vector2(Screen.width * 0.5f, Screen.height * 0.3f), TouchPhase.Began));
		Frame();
		Input.SetTouches(new Touch(2, new Vector2(Screen.width * 0.4f, Screen.height * 0.3f), TouchPhase.Moved));
		Frames(30);
		Input.SetTouches(new Touch(2, new Vector2(Screen.width * 0.4f, Screen.height * 0.3f), TouchPhase.Ended));
		Frames(2);
		float fRelative = coShip.transform.localPosition.x;
		Assert.True(fRelative < fRight && fRelative > 0f, "relative drag left: " + fRight + " -> " + fRelative);

		// Joystick control: the pad's stick moves the ship.
		GameSettings.ControlType = GameSettings.EControlType.JOYSTICK;
		Input.SetKey(KeyCode.Joystick1Button2, true);
		Frame();
		Input.SetKey(KeyCode.Joystick1Button2, false);
		Input.SetAxis("Horizontal", -1f);
		Frames(20);
		Input.SetAxis("Horizontal", 0f);
		Assert.True(coShip.transform.localPosition.x < fRelative - 0.5f, "stick left: " + fRelative + " -> " + coShip.transform.localPosition.x);
	}
}
