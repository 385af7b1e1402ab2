// Issue 3: the Json replacement round-tripping what the game saves (the ads placements), and GoKit tweens
// completing through the game's own code.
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
			Assert.True(run.Until(() => PlayerPrefsWrapper.GetIntSecure("AdsVersion", 0) == 3));
			// This run keeps the scene's placements.
			Assert.DoesNotContain(IDAdsManager.singleton._AdsLocations, l => l._LocationName == "Hangar");
		}
		using (GameRun run = new GameRun(false))
		{
			run.Frames(2);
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
			run.Frames(200);
			Assert.Equal(0, PlayerPrefsWrapper.GetIntSecure("AdsVersion", 0));
			Assert.Equal(0, PlayerPrefsWrapper.GetIntSecure("AdsLocations", 0));
		}
	}

	// A bestiary card as a scene holds it: its renderers and texts are parts of its own.
	static BestiaryCard Card()
	{
		GameObject go = Kit.Root("BestiaryCard");
		BestiaryCard coCard = go.AddComponent<BestiaryCard>();
		Kit.Leaves(coCard, go);
		Kit.Wake();
		return coCard;
	}

	[Fact]
	public void BestiaryCardMoveFadesOutJumpsAndFadesIn()
	{
		TestGame.NewRun();
		Kit.Reset();
		BestiaryCard coCard = Card();
		coCard.MasterAlpha = 1f;
		Vector3 vTarget = new Vector3(3f, 0f, 1f);

		coCard.Move(vTarget);
		EngineLoop.RunSeconds(0.15f);
		// Fading out: still in place.
		Assert.InRange(coCard.MasterAlpha, 0.01f, 0.99f);
		Assert.Equal(Vector3.zero, coCard.transform.position);

		EngineLoop.RunSeconds(0.15f);
		// The fade-out's completion handler moved it.
		Assert.Equal(vTarget, coCard.transform.position);

		EngineLoop.RunSeconds(0.3f);
		Assert.Equal(1f, coCard.MasterAlpha, 3);

		// Already there: no tween starts.
		coCard.MasterAlpha = 0.5f;
		coCard.Move(vTarget);
		EngineLoop.RunSeconds(0.5f);
		Assert.Equal(0.5f, coCard.MasterAlpha, 3);
	}
}
