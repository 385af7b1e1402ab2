using UnityEngine;
using Xunit;

// A touch on the screen goes through GameInput and DialogManager to the top dialog's button.
public class DialogTouchTests
{
	// A finger (the mouse) down and up at a point of the screen.
	static void Tap(GameRun run, Vector3 vScreen)
	{
		Input.SetMouse(vScreen, true);
		GameRun.Frames(1);
		Input.SetMouse(vScreen, false);
		GameRun.Frames(1);
	}

	[Fact]
	public void TouchReachesTheTopDialogsButton()
	{
		TestGame.NewRun();
		PlayerPrefsWrapper.SetIntSecure("PlayedIntro", 1);	// played before: the run's start keeps the tutorial over
		PlayerPrefsWrapper.SetInt("ShowTutorial", (int)TutorialMode.Normal);
		using (GameRun run = new GameRun(false))
		{
			int nMainMenu = 0;
			DialogSelectStage.EventBtnMainMenuPressed += () => nMainMenu++;
			DialogSelectStage coSelector = run.Selector();
			Assert.True(GameRun.Until(() => !FadeScreen.singleton.Visible && coSelector.IsActive));
			// The selector scene's ship woke and locked input (Player.Awake); its fly-in opens it again.
			GameInput.IsActive = true;
			// The scene's layout: the options button apart from the others, in front of the GUI camera.
			Vector3 vButton = new Vector3(1000f, 600f, 10f);
			coSelector.GetDialogComponent("BtnOptions")._Collider.transform.position = GUICamera.singleton._GUICamera.ScreenToWorldPoint(vButton);

			// A touch beside it reaches no button.
			Tap(run, new Vector3(1000f, 300f, 0f));
			Assert.Equal(0, nMainMenu);

			Tap(run, vButton);
			Assert.Equal(1, nMainMenu);
			Assert.False(coSelector.enabled);
		}
	}
}
