// Jobs J03-J08: settings, music, the stage selector, the hangar, equipping the ship and the upgrade shop,
// run from the first scene with the host's scene builders.
using System;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

public class ShellJobsTests
{
	// ---- helpers ----------------------------------------------------------------------------------

	// A player who has played the intro and stage 1 is open; the game starts from its first scene and runs
	// until the stage selector shows. tune sees each scene right after it is built (before any Start).
	static DialogSelectStage ToSelector(int nStars, Action<string> tune = null, bool bNewData = true)
	{
		if (bNewData)
		{
			TestGame.NewRun();
			PlayerPrefsWrapper.SetIntSecure("PlayedIntro", 1);
			PlayerPrefsWrapper.SetInt("Stage1Status", 1);
			PlayerPrefsWrapper.SetIntSecure("PlayerXP", nStars);
			PlayerPrefsWrapper.SetInt("ShowTutorial", (int)TutorialMode.Normal);
		}
		TestGame.Restart(typeof(SaveGame), typeof(GameSettings));
		PluginSettings.Reset();
		Kit.Reset();
		EngineLoop.SceneBuilder = strScene =>
		{
			Scenes.Build(strScene);
			if (tune != null)
				tune(strScene);
		};
		Application.LoadLevel(Scenes.FIRST_SCENE);
		for (int i = 0; i < 3000 && Application.loadedLevelName != "SelectStage"; i++)
			Step();
		Assert.Equal("SelectStage", Application.loadedLevelName);
		EngineLoop.Run(60);
		DialogSelectStage coSelector = UnityEngine.Object.FindObjectOfType<DialogSelectStage>();
		Assert.True(coSelector.Visible);
		return coSelector;
	}

	static void Step()
	{
		EngineLoop.Step();
		Kit.Tick();
	}

	// A touch on the dialog's button of that name (the dialog hands its buttons' touches to ButtonPressed).
	static void Press(TDialog coDialog, string strButton)
	{
		TDialogComponent coButton = coDialog.GetDialogComponent(strButton);
		if (coButton == null)
		{
			GameObject go = new GameObject(strButton);
			go.transform.parent = coDialog.transform;
			coButton = go.AddComponent<TButton>();
		}
		Press(coDialog, coButton);
	}

	static void Press(TDialog coDialog, TDialogComponent coButton)
	{
		MethodInfo coMethod = coDialog.GetType().GetMethod("ButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic);
		coMethod.Invoke(coDialog, new object[] { coButton, 0, Camera.main });
	}

	static T Dialog<T>(string strName) where T : TDialog
	{
		return (T)TSingleton<DialogManager>.singleton.GetDialog(strName);
	}

	// A finger down and up on the button: the ray the dialog casts from the touch meets the button's collider.
	static void Touch(TDialog coDialog, TDialogComponent coButton)
	{
		MethodInfo coMethod = coDialog.GetType().GetMethod("ButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic);
		Action<TDialogComponent, int, Camera> coAction = (Action<TDialogComponent, int, Camera>)Delegate.CreateDelegate(typeof(Action<TDialogComponent, int, Camera>), coDialog, coMethod);
		Ray coRay = new Ray(coButton._Collider.transform.position - Vector3.forward * 10f, Vector3.forward);
		Assert.True(coButton.EvBtnDown(coRay, 0, Vector3.zero, Camera.main, coAction));
		coButton.EvBtnUp(coRay, 0, Vector3.zero, Camera.main, coAction);
	}

	static void RunUntil(Func<bool> bDone, int nFrames = 900)
	{
		for (int i = 0; i < nFrames && !bDone(); i++)
			Step();
		Assert.True(bDone());
	}

	// The selector's start button as the scene names it.
	static void NameStartButton(string strScene)
	{
		if (strScene == "SelectStage")
			UnityEngine.Object.FindObjectOfType<DialogSelectStage>()._BtnStartStage.name = "BtnGO";
	}

	// ---- J05 --------------------------------------------------------------------------------------

	[Fact]
	public void J05_ChooseAStageAndStartIt()
	{
		DialogSelectStage coSelector = ToSelector(100);
		Assert.True(coSelector._Stages[0].Unlocked);
		Assert.False(coSelector._Stages[1].Unlocked);

		// A locked stage can be looked at but not started.
		Press(coSelector, "btnstage_2");
		EngineLoop.Run(10);
		Assert.Equal(ButtonStartGame.EState.NOT_AVAILABLE, coSelector._BtnStartStage.State);

		Press(coSelector, "btnstage_1");
		EngineLoop.Run(10);
		Assert.Equal(ButtonStartGame.EState.ACTIVE, coSelector._BtnStartStage.State);
		Press(coSelector, "BtnGO");
		DialogNews coNews = Dialog<DialogNews>("DialogNews");
		RunUntil(() => coNews.Visible);
		Assert.Equal(1, GameSettings.SelectedStage);
	}
}
