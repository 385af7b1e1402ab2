// Issue 7: the dialogs written for the game, their buttons pressed through DialogManager's dialogs as the program does.
using System.Reflection;
using UnityEngine;
using Xunit;

public class DialogsTests
{
	[Fact]
	public void PauseResumesOrLeavesForTheMainMenu()
	{
		using (GameRun run = new GameRun())
		{
			run.Selector();
			DialogManager coDialogs = TSingleton<DialogManager>.singleton;
			int nResumed = 0, nMainMenu = 0, nQuit = 0;
			DialogQuitStage.EventBtnResumePressed += () => nResumed++;
			DialogQuitStage.EventBtnMainMenuPressed += () => nMainMenu++;
			DialogQuitStage.EventQuitStage += () => nQuit++;

			coDialogs.ShowDialog("DialogQuitGame");
			TDialog coPause = coDialogs.GetDialog("DialogQuitGame");
			Assert.True(run.Until(() => coPause.Visible, 120));
			Buttons.Press(coPause, "BtnResume");
			Assert.Equal(1, nResumed);
			Assert.True(run.Until(() => !coPause.Visible, 120));

			coDialogs.ShowDialog("DialogQuitGame");
			Assert.True(run.Until(() => coPause.Visible, 120));
			Time.timeScale = 0.1f;
			Buttons.Press(coPause, "BtnMainMenu");
			Assert.Equal(1, nMainMenu);
			Assert.True(run.Until(() => Application.loadedLevelName == "MainMenu", 300));
			Assert.Equal(1, nQuit);
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void SummaryCountsTheStageIntoTheSavedStarsAndTheHighScore()
	{
		int nStars;
		using (GameRun run = new GameRun())
		{
			run.Selector();
			nStars = SaveGame.CurrentNumCollectedStars;
			int nHiScore = -1, nAnimations = 0;
			DialogStageSummary.EventNewHiScore += n => nHiScore = n;
			DialogStageSummary.EventStartAnimation += () => nAnimations++;
			Stage.singleton.Points = 1234;
			Stage.singleton._Stats_StarsCollected = 30;
			SaveGame.CurrentNumCollectedStarsNotSafe += 30;	// the stars gathered during the stage

			GameRun.Raise(typeof(DialogGameOver), "EventEndShowing");
			TDialog coSummary = TSingleton<DialogManager>.singleton.GetDialog("DialogSummaryStage");
			Assert.True(run.Until(() => nAnimations == 1, 300));
			Assert.True(coSummary.Visible);
			Assert.Equal(1234, nHiScore);
			Assert.Equal(nStars + 30, PlayerPrefsWrapper.GetIntSecure("PlayerXP"));
		}
		using (GameRun run = new GameRun(false))
		{
			run.Selector();
			Assert.Equal(nStars + 30, SaveGame.CurrentNumCollectedStars);
		}
	}
}
