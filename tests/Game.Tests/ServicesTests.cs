// Issue 8: purchases through the store's events, and the timed gift on the server's clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	// The store reports a paid purchase (GooglePurchase) the way the billing plugin does.
	static void StorePaid(string strProduct, string strEvent = "purchaseSucceededEvent")
	{
		GooglePurchase coPurchase = new GooglePurchase();
		coPurchase.productId = strProduct;
		GameRun.Raise(typeof(GoogleIABManager), strEvent, coPurchase);
	}

	[Fact]
	public void StorePurchaseGrantsTheProductOnceAndSurvivesARestart()
	{
		// (a new run clears the static events: the test listens after it starts)
		List<bool> vRemoveAds = new List<bool>();
		List<int> vPacks = new List<int>();
		int nStars;
		{
			using (GameRun run = new GameRun())
			{
				BillingManager.EventRemoveAdsPurchased += b => vRemoveAds.Add(b);
				BillingManager.EventStarsPack1Purchased += (b, n) => vPacks.Add(n);
				run.Selector();
				Assert.True(IDInAppManager.singleton.IsShopReady());
				nStars = SaveGame.CurrentNumCollectedStars;

				StorePaid("removeads");
				StorePaid("removeads");	// told again (a restore): nothing new
				Assert.True(BillingManager.IAPRemoveAds);
				Assert.False(IDAdsManager.AdsEnabled);
				Assert.Equal(new[] { true, false }, vRemoveAds);

				// A pack is consumable: the purchase is consumed first, and the consume grants it.
				StorePaid("stars.pack1");
				run.Frames(2);
				Assert.Equal(nStars, SaveGame.CurrentNumCollectedStars);
				StorePaid("stars.pack1", "consumePurchaseSucceededEvent");
				Assert.Equal(nStars + 5000, SaveGame.CurrentNumCollectedStars);
				Assert.Equal(new[] { 5000 }, vPacks);
				Assert.False(BillingManager.IAPStarsMultiplier);
				Assert.False(BillingManager.IAPHangarUpgrade);
				nStars = SaveGame.CurrentNumCollectedStars;
				run.Frames(5);
			}
			using (GameRun run = new GameRun(false))
			{
				BillingManager.EventRemoveAdsPurchased += b => vRemoveAds.Add(b);
				BillingManager.EventStarsPack1Purchased += (b, n) => vPacks.Add(n);
				run.Selector();
				Assert.Equal(nStars, SaveGame.CurrentNumCollectedStars);
				Assert.True(BillingManager.IAPRemoveAds);
				Assert.False(IDAdsManager.AdsEnabled);
				Assert.Equal(new[] { true, false }, vRemoveAds);
				Assert.Equal(new[] { 5000 }, vPacks);
			}
		}
	}

	[Fact]
	public void WithNoPaymentAPurchaseThroughTheStoreGrantsNothing()
	{
		using (GameRun run = new GameRun())
		{
			List<int> vPacks = new List<int>();
			BillingManager.EventStarsPack1Purchased += (b, n) => vPacks.Add(n);
			int nFailed = 0;
			Action<string, int> coFailed = (e, n) => nFailed++;
			GoogleIABManager.purchaseFailedEvent += coFailed;
			try
			{
				int nStars = SaveGame.CurrentNumCollectedStars;
				TDialog coShop = ProgressMoneyJobsTests.OpenShop(run);
				foreach (string strButton in new[] { "BtnBuyAdsRemoval", "BtnBuy2X", "BtnBuyPlaneGenerator", "BtnBuyStars" })
				{
					Buttons.Press(coShop, strButton);
					run.Frames(30);
				}

				Assert.Equal(4, nFailed);
				Assert.Equal(new[] { 0 }, vPacks);	// the refused pack is answered with no stars (the shop then leaves)
				Assert.False(BillingManager.IAPRemoveAds || BillingManager.IAPStarsMultiplier || BillingManager.IAPHangarUpgrade);
				Assert.True(IDAdsManager.AdsEnabled);
				Assert.Equal(nStars, SaveGame.CurrentNumCollectedStars);
			}
			finally
			{
				GoogleIABManager.purchaseFailedEvent -= coFailed;
			}
		}
	}

	[Fact]
	public void GiftBecomesCollectableWhenItsTimeHasPassedAndGrantsItsStarsOnce()
	{
		Action<GameServer.Store> coConfig = d => d.SetFile(GameServer.Server.ConfigFilePath,
			"{\"_AndroidGiftsEnabled\":true,\"_TimeToGetGift\":60,\"_AndroidAskForReviewEnabled\":false,\"_NumUpgradesForSpecialOffer\":[],\"_NumStarsMultiplierSpecialOffer\":[]}");
		// A first run stores the ads placements (the gift's ad among them) for the next start.
		using (GameRun run = new GameRun(true, coConfig))
		{
			run.Selector();
			run.Frames(30);
		}
		using (GameRun run = new GameRun(false, coConfig))
		{
			run.Selector();
			GiftsManager coGifts = TSingleton<GiftsManager>.singleton;
			Assert.True(run.Until(() => coGifts.DownloadedServerTime));
			Assert.True(coGifts.Unlocked);
			Assert.False(coGifts.IsGiftAvailable);
			coGifts.ConsumeGift();	// too soon: nothing collected
			Assert.Equal(0, coGifts.GetStarsForAd());
			Assert.Equal(0, coGifts.NumConsumedGifts);

			run.Frames(61 * 30);
			Assert.True(coGifts.IsGiftAvailable);

			// The shop prepares the gift's ad; its collect button plays it, then adds the stars.
			int nStars = SaveGame.CurrentNumCollectedStars;
			TDialog coShop = ProgressMoneyJobsTests.OpenShop(run);
			Assert.True(coGifts.IsReadyToCollectGift);
			Buttons.Press(coShop, "BtnCollectGift");
			Assert.True(run.Until(() => SaveGame.CurrentNumCollectedStars != nStars, 600));
			run.Frames(60);

			Assert.Equal(nStars + 200, SaveGame.CurrentNumCollectedStars);
			Assert.Equal(1, coGifts.NumConsumedGifts);
			Assert.False(coGifts.IsGiftAvailable);
			Assert.Equal(0, coGifts.GetStarsForAd());
		}
	}

}
