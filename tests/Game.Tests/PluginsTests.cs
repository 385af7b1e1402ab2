// The Json replacement round-tripping what the game saves (the ads placements).
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class PluginsTests
{
	// The server's placements file: one placement with a float, a bool, two known networks and one
	// the game does not know (dropped, the next kept contiguous).
	const string ADS_CONFIG = "{\"Locations\":[{\"Name\":\"Hangar\",\"RefreshTime\":2.5,\"Banner\":true,\"ManualInit\":false," +
		"\"RandomAdapter\":false,\"AdsLimit\":7,\"HoursToRestoreAds\":12,\"Adapters\":[" +
		"{\"Name\":\"Chartboost\",\"Id\":\"cb-1\",\"Prio\":2}," +
		"{\"Name\":\"NoSuchNetwork\",\"Id\":\"x\",\"Prio\":9}," +
		"{\"Name\":\"AdMob\",\"Id\":\"ca-app-7\",\"Prio\":0.5}]}],\"AdsVersion\":3}";

	[Fact]
	public void AdsPlacementsDownloadedAreReadBackByTheNextStart()
	{
		using (GameRun run = new GameRun(true, d => d.SetFile(GameServer.Server.AdsConfigFilePath, ADS_CONFIG)))
		{
			Assert.True(GameRun.Until(() => PlayerPrefsWrapper.GetIntSecure("AdsVersion", 0) == 3));
			// This run keeps the scene's placements.
			Assert.DoesNotContain(IDAdsManager.singleton._AdsLocations, l => l._LocationName == "Hangar");
		}
		using (GameRun run = new GameRun(false))
		{
			GameRun.Frames(2);
			IDAdsManager.AdsLocation coLoc = Assert.Single(IDAdsManager.singleton._AdsLocations);
			Assert.Equal("Hangar", coLoc._LocationName);
			Assert.Equal(2.5f, coLoc._RefreshTime);
			Assert.True(coLoc._Banner);
			Assert.False(coLoc._RandomAdapter);
			Assert.Equal(7, coLoc._AdsLimit);
			Assert.Equal(12, coLoc._HoursToRestoreAds);
			Assert.Equal(new[] { "Chartboost:cb-1", "AdMob:ca-app-7" }, coLoc._Adapters.Select(n => n._Adapter + ":" + n._AdID));
			// Queue order: the higher priority first.
			Assert.Equal(new[] { 2f, 0.5f }, coLoc._Adapters.Select(n => n._Priority));
		}
	}

	[Fact]
	public void AdsPlacementsFileThatDoesNotParseLeavesTheStoredOnes()
	{
		using (GameRun run = new GameRun(true, d => d.SetFile(GameServer.Server.AdsConfigFilePath, "{\"Locations\":[{\"Name\":")))
		{
			GameRun.Frames(200);
			Assert.Equal(0, PlayerPrefsWrapper.GetIntSecure("AdsVersion", 0));
			Assert.Equal(0, PlayerPrefsWrapper.GetIntSecure("AdsLocations", 0));
		}
	}
}
