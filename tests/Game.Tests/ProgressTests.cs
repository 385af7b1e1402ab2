/*
 * Sets stars, two upgrade levels, laser charges and a stage status, restarts the game, then checks
 * each is read back and that the saved prefs file shows neither the plain star key nor its plain
 * value.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ProgressTests
{
	[Fact]
	public void J02_ProgressSurvivesARestart()
	{
		string dir = TestGame.NewRun();
		SaveGame.CurrentNumCollectedStars = 120;
		SaveGame.UpgradeLevelShield = 2;
		SaveGame.UpgradeLevelShield = 1;	// an upgrade never goes down
		SaveGame.CollectedNumLaser = 3;
		PlayerPrefsWrapper.SetInt("Stage2Status", (int)StageData.EStageStatus.COMPLETED);

		TestGame.Restart();

		Assert.Equal(120, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(2, SaveGame.UpgradeLevelShield);
		Assert.Equal(3, SaveGame.CollectedNumLaser);
		Assert.Equal((int)StageData.EStageStatus.COMPLETED, PlayerPrefsWrapper.GetInt("Stage2Status"));
		string saved = File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt"));
		Assert.DoesNotContain("PlayerXP", saved);
		// The star count's key is stored only in its encrypted form.
		Assert.Contains(PlayerPrefsWrapper.Encrypt("PlayerXP"), saved);
		// 120 as a plain tab-and-newline field would mean the star value was written unencrypted.
		Assert.DoesNotContain("\t120\n", saved);
	}
}
