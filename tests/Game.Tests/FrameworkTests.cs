using UnityEngine;
using Xunit;

public class FrameworkTests
{
	[Fact]
	public void KeptSingletonSurvivesASceneLoadAndADuplicateDoesNotReplaceIt()
	{
		TestGame.NewRun();
		LevelLoadingScreen kept = new GameObject("LevelLoadingScreen").AddComponent<LevelLoadingScreen>();
		GameObject other = new GameObject("SceneObject");

		Application.LoadLevel("TitleScreen");
		EngineLoop.Step();

		Assert.True(other == null);
		Assert.Same(kept, LevelLoadingScreen.singleton);

		// The scene that holds the manager is loaded again: its copy wakes and goes.
		LevelLoadingScreen copy = new GameObject("LevelLoadingScreen").AddComponent<LevelLoadingScreen>();
		EngineLoop.Step();

		Assert.Same(kept, LevelLoadingScreen.singleton);
		Assert.True(copy == null);
		Assert.True(kept != null);
	}
}
