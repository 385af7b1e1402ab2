// The timed gift on the server's clock.
using System;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	[Fact]
	public void GiftBecomesCollectableWhenItsTimeHasPassedAndGrantsItsStarsOnce()
	{
		Action<GameServer.Store> coConfig = d => d.SetFile(GameServer.Server.ConfigFilePath,
			"{\"_AndroidGiftsEnabled\":true,\"_TimeToGetGift\":60,\"_AndroidAskForReviewEnabled\":false,\"_NumUpgradesForSpecialOffer\":[],\"_NumStarsMultiplierSpecialOffer\":[]}");
		// A first run stores the ads placements (the gift's ad among them) for the next start.
		using (GameRun run = new GameRun(true, coConfig))
		{
			run.Selector();
			GameRun.Frames(30);
		}
		using (GameRun run = new Play(false, coConfig))
		{
			run.Selector();
			GiftsManager coGifts = TSingleton<GiftsManager>.singleton;
			Assert.True(GameRun.Until(() => coGifts.DownloadedServerTime));
			Assert.True(coGifts.Unlocked);
			Assert.False(coGifts.IsGiftAvailable);
			coGifts.ConsumeGift();	// too soon: nothing collected
			Assert.Equal(0, coGifts.GetStarsForAd());
			Assert.Equal(0, coGifts.NumConsumedGifts);

			GameRun.Frames(61 * 30);
			Assert.True(coGifts.IsGiftAvailable);

			// The shop prepares the gift's ad; its collect button plays it, then adds the stars.
			int nStars = SaveGame.CurrentNumCollectedStars;
			TDialog coShop = ProgressMoneyJobsTests.OpenShop(run);
			Assert.True(coGifts.IsReadyToCollectGift);
			Buttons.Press(coShop, "BtnCollectGift");
			Assert.True(GameRun.Until(() => SaveGame.CurrentNumCollectedStars != nStars, 600));
			GameRun.Frames(60);

			Assert.Equal(nStars + 200, SaveGame.CurrentNumCollectedStars);
			Assert.Equal(1, coGifts.NumConsumedGifts);
			Assert.False(coGifts.IsGiftAvailable);
			Assert.Equal(0, coGifts.GetStarsForAd());
		}
	}

}
