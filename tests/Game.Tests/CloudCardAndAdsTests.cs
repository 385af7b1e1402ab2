// Jobs J20 (a card from the cloud) and J24 (ads), through the scenes the host builds.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CloudCardAndAdsTests
{
	// J20: a card the support tool sends for the player comes to the player's game at its start and gives its
	// permanent effect: a card of hangar space makes room for one more plane, and stays after a restart.
	[Fact]
	public void J20_CardFromTheCloudGivesItsPermanentHangarSpace()
	{
		using (GameRun run = new GameRun(true, null, Host.Scenes.SUPPORT_TOOL_SCENE))
		{
			// The support tool's build: one card of the first kind (hangar space), sent for the player's id.
			DialogRefund coTool = null;
			Assert.True(GameRun.Until(() => (coTool = UnityEngine.Object.FindObjectOfType<DialogRefund>()) != null, 10), "the tool's scene");
			OnlineJobsTests.Control<UnityEngine.UI.Button>(coTool, "PanelSettings/Cards/BtnPlusCard").onClick.Invoke();
			UnityEngine.UI.InputField coPlayerId = OnlineJobsTests.Control<UnityEngine.UI.InputField>(coTool, "PanelSettings/Heroku/InputField");
			coPlayerId.text = OnlineJobsTests.RefundId();
			coPlayerId.onEndEdit.Invoke(coPlayerId.text);
			OnlineJobsTests.Control<UnityEngine.UI.Button>(coTool, "PanelSettings/Heroku/BtnSend").onClick.Invoke();
			Assert.True(GameRun.Until(() => OnlineJobsTests.Control<UnityEngine.UI.Text>(coTool, "PanelSettings/Heroku/Status").text == "Status: Success.", 100), "sent");

			// The player's game starts: the card is counted, with its hangar space, and kept at the next start.
			run.Restart(true);
			run.Selector();
			Assert.Equal(1, CardsManager.singleton.GetNumCollectedCards("CCard1"));
			Assert.True(CardsManager.singleton.HasCollectedAnyCard);
			Assert.Equal(Hangar.singleton._MaxNUmPlanesInhangar + 1, Hangar.singleton.MaxNumPlanesInHangar);
			run.Restart();
			run.Selector();
			Assert.Equal(Hangar.singleton._MaxNUmPlanesInhangar + 1, Hangar.singleton.MaxNumPlanesInHangar);
		}
	}

	// The server's placements: a rewarded video for a plane (Unity Ads) and an interstitial at the
	// friends-to-beat screen (Chartboost), shown once within 12 hours.
	const string ADS_CONFIG = "{\"Locations\":[" +
		"{\"Name\":\"AdsForShip\",\"RefreshTime\":0,\"Banner\":false,\"ManualInit\":false,\"RandomAdapter\":false,\"AdsLimit\":0,\"HoursToRestoreAds\":0," +
		"\"Adapters\":[{\"Name\":\"UnityAds\",\"Id\":\"video\",\"Prio\":1}]}," +
		"{\"Name\":\"StageSelector\",\"RefreshTime\":0,\"Banner\":false,\"ManualInit\":false,\"RandomAdapter\":false,\"AdsLimit\":1,\"HoursToRestoreAds\":12," +
		"\"Adapters\":[{\"Name\":\"Chartboost\",\"Id\":\"cb\",\"Prio\":1}]}],\"AdsVersion\":3}";

	// J24: placements downloaded on the first start are used from the second; the interstitial waits
	// for a finished stage and stops at its limit; a rewarded video gives a plane once; remove-ads
	// stops the interstitials; the video-for-a-plane offer shows only to a hangar out of planes.
	[Fact]
	public void J24_RewardedVideoGivesAPlaneOnce_InterstitialWithinItsLimit_RemoveAdsStopsThem()
	{
		using (GameRun run = new GameRun(true, d => d.SetFile(GameServer.Server.AdsConfigFilePath, ADS_CONFIG)))
		{
			Assert.True(GameRun.Until(() => PlayerPrefsWrapper.GetIntSecure("AdsVersion", 0) == 3));
		}
		using (GameRun run = new GameRun(false))
		{
			DialogSelectStage coSelect = run.Selector();
			GameRun.Frames(5);
			// A full hangar: no video-for-a-plane offer.
			TDialogComponent coOfferNA = coSelect.GetDialogComponent("BtnAdsForShipNA");
			Assert.False(coSelect._BtnShowAds.Visible || coOfferNA.gameObject.activeInHierarchy);

			// No stage finished yet: no interstitial.
			Assert.False(IDAdsManager.IsAdvertAvailable("StageSelector"));
			// A finished stage switches them on (as Stage does at its end).
			IDAdsManager.AdsEnabled = true;
			Assert.True(IDAdsManager.IsAdvertAvailable("StageSelector"));
			// Not in the placement's first 30 seconds.
			IDAdsManager.ShowAd("StageSelector");
			GameRun.Frames(5);
			Assert.False(IDAdsManager.IsLimitReached("StageSelector"));
			Assert.True(GameRun.Until(() => Time.realtimeSinceStartup > 31f, 5000));
			IDAdsManager.ShowAd("StageSelector");
			GameRun.Frames(5);
			Assert.True(IDAdsManager.IsLimitReached("StageSelector"));
			Assert.False(IDAdsManager.IsAdvertAvailable("StageSelector"));

			// Out of planes (back the next time): the player watches a video for one.
			PlayerPrefsWrapper.SetIntSecure("HangarNumPlanes", 0);
			run.Restart();
			coSelect = run.Selector();
			GameRun.Frames(5);
			Buttons.Press(coSelect, "BtnAdsForShip");
			Buttons.Press(coSelect, "BtnAdsShow");
			GameRun.Frames(120);
			Assert.Equal(1, Hangar.singleton.NumPlanesInHangar);
			GameRun.Frames(60);
			Assert.Equal(1, Hangar.singleton.NumPlanesInHangar);
			Buttons.Press(coSelect, "BtnAdsThanks");

			// No video to be had: the offer tells so and gives nothing.
			Hangar.singleton.NumPlanesInHangar = 0;
			PluginSettings.AdsAvailable = false;
			GameRun.Frames(5);
			Buttons.Press(coSelect, "BtnAdsForShipNA");
			Assert.True(coSelect._FullScreenAdsNA.activeSelf);
			Buttons.Press(coSelect, coSelect._FullScreenAdsNA.GetComponentInChildren<TDialogComponent>());
			GameRun.Frames(120);
			Assert.Equal(0, Hangar.singleton.NumPlanesInHangar);

			// Remove-ads paid (only a test makes the store pay): interstitials stay off even after
			// another finished stage, and the plane comes without a video.
			GameRun.Raise(typeof(GoogleIABManager), "purchaseSucceededEvent", Purchase("removeads"));
			IDAdsManager.AdsEnabled = true;
			Assert.False(IDAdsManager.AdsEnabled);
			Assert.False(IDAdsAdapter.InterstitialEnabled);
			Buttons.Press(coSelect, "BtnAdsForShip");
			GameRun.Frames(5);
			Assert.Equal(1, Hangar.singleton.NumPlanesInHangar);
		}
		// A player out of planes comes back offline: the offer shows disabled, a touch on it tells why, and the
		// no-internet panel's own button closes it.
		Application.internetReachability = NetworkReachability.NotReachable;
		try
		{
			using (GameRun run = new GameRun())
			{
				PlayerPrefsWrapper.SetIntSecure("HangarNumPlanes", 0);
				run.Restart();
				DialogSelectStage coSelect = run.Selector();
				GameRun.Frames(5);
				TDialogComponent coOfferNA = coSelect.GetDialogComponent("BtnAdsForShipNA");
				Assert.True(coSelect._BtnShowAds.Visible && coOfferNA.gameObject.activeInHierarchy);
				Buttons.Press(coSelect, coOfferNA);
				Assert.True(coSelect._FullScreenAdsNoInternet.activeSelf && coSelect._DialogFullScreenAds.Visible);
				Buttons.Press(coSelect, coSelect._FullScreenAdsNoInternet.GetComponentInChildren<TDialogComponent>());
				Assert.True(GameRun.Until(() => !coSelect._DialogFullScreenAds.Visible, 120));
			}
		}
		finally
		{
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	static GooglePurchase Purchase(string strProduct)
	{
		GooglePurchase coPurchase = new GooglePurchase();
		coPurchase.productId = strProduct;
		return coPurchase;
	}
}
