using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void J01_FirstStartPlaysTheIntroThenShowsTheSelector()
	{
		string dir = TestGame.NewRun();

		List<string> scenes = Host.Program.Run(Host.Program.DEFAULT_FRAMES, dir);

		Assert.Equal(new[] { "Loader", "TitleScreen", "Stage_0_16_9", "Stage_1_16_9" }, scenes);
		Assert.Contains("BillingManager", Host.Program.Services);
		Assert.Contains("IDCloudManagerAndroid", Host.Program.Services);
		Assert.True(Host.Program.SelectorVisible);
		Assert.Equal(0, Host.Program.Exceptions);
		Assert.True(SaveGame.IsIntroPlayed);
	}
}
