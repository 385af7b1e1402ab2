// Jobs J21-J23: achievements, quests and in-app purchases, through the scenes the host builds.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ProgressMoneyJobsTests
{
	static GooglePurchase Purchase(string strProduct)
	{
		GooglePurchase coPurchase = new GooglePurchase();
		coPurchase.productId = strProduct;
		return coPurchase;
	}

	static T Dialog<T>(string strName) where T : TDialog
	{
		return (T)TSingleton<DialogManager>.singleton.GetDialog(strName);
	}

	//--------------------------------------------------
	// J23 in-app purchases
	[Fact]
	public void J23_ShopListsPricesAndGrantsOnlyWhatTheStorePaysFor()
	{
		using (Play play = new Play())
		{
			// The store prices remove-ads only.
			PluginSettings.StorePrices["removeads"] = "4,99 EUR";
			DialogMobileIAP coShop = null;
			Assert.DoesNotContain("No Localized String ID", OnlineJobsTests.LogOf(() => coShop = OpenShop(play)));
			Assert.Contains(">5000<", coShop._PreciousCargoText.Text);

			// The product list; the store's price on its slot, the product config's own price where the store gives none.
			Assert.Equal(4, IDInAppManager.singleton.GetAllInAppsID().Length);
			Assert.Equal("4,99 EUR", coShop._SlotAdsRemoval._TxtPrice.text);
			Assert.Equal("$0.99", coShop._SlotBuyStars._TxtPrice.text);
			Assert.Equal("$1.99", coShop._Slot2X._TxtPrice.text);

			// Remove-ads, tapped: billing answers unpaid, so nothing is granted and the slot stays buyable in the shop.
			ShellJobsTests.Tap(coShop, "BtnBuyAdsRemoval");
			GameRun.Frames(30);
			Assert.True(coShop.Visible);
			Assert.False(BillingManager.IAPRemoveAds);
			Assert.True(coShop._SlotAdsRemoval._RootActive.activeSelf);

			// The store pays for it: ads go, the slot shows as owned, its buy button gone.
			GameRun.Raise(typeof(GoogleIABManager), "purchaseSucceededEvent", Purchase("removeads"));
			Assert.True(BillingManager.IAPRemoveAds);
			Assert.False(IDAdsManager.AdsEnabled);
			Assert.False(coShop._SlotAdsRemoval._RootActive.activeSelf);
			Assert.True(coShop._SlotAdsRemoval._RootNotActive.activeSelf);
			Assert.False(coShop.GetDialogComponent("BtnBuyAdsRemoval").gameObject.activeInHierarchy);
		}
	}

	// The player opens the upgrade shop from the selector, and the in-app shop from there.
	internal static DialogMobileIAP OpenShop(GameRun play)
	{
		DialogSelectStage coSelect = play.Selector();
		GameRun.Frames(5);	// the scene's first frames: the shops' Start hides them
		Buttons.Press(coSelect, "BtnSHOP");
		DialogUpgradeShop coUpgrades = Dialog<DialogUpgradeShop>("DialogUpgradeShop");
		Assert.True(GameRun.Until(() => coUpgrades.Visible && !FadeScreen.singleton.Visible, 300));
		Buttons.Press(coUpgrades, "BtnIAP");
		DialogMobileIAP coShop = Dialog<DialogMobileIAP>("DialogMobileIAP");
		Assert.True(GameRun.Until(() => coShop.Visible && !FadeScreen.singleton.Visible, 300));
		return coShop;
	}

	[Fact]
	public void StarsPackRefusedGivesNothingAndLeavesToTheUpgradeShopPaidAndConsumedGivesItsStars()
	{
		using (Play play = new Play())
		{
			DialogMobileIAP coShop = OpenShop(play);
			int nStars = SaveGame.CurrentNumCollectedStars;

			// Refused (the billing stand-in): the shop hears it and fades to the upgrade shop.
			Buttons.Press(coShop, "BtnBuyStars");
			for (int i = 0; i < 300 && coShop.Visible; i++) { GameRun.Frames(1); }
			Assert.Equal(nStars, SaveGame.CurrentNumCollectedStars);
			Assert.False(coShop.Visible);
			Assert.True(Dialog<DialogUpgradeShop>("DialogUpgradeShop").Visible);

			// Paid: a consumable is granted only once the store has consumed it; the shop's stars count up to it.
			GameRun.Raise(typeof(GoogleIABManager), "purchaseSucceededEvent", Purchase("stars.pack1"));
			GameRun.Frames(2);
			Assert.Equal(nStars, SaveGame.CurrentNumCollectedStars);
			GameRun.Raise(typeof(GoogleIABManager), "consumePurchaseSucceededEvent", Purchase("stars.pack1"));
			Assert.Equal(nStars + 5000, SaveGame.CurrentNumCollectedStars);
			TextMesh coStars = Dialog<DialogUpgradeShop>("DialogUpgradeShop")._TextNumStars;
			Assert.True(GameRun.Until(() => int.Parse(coStars.text) > nStars && int.Parse(coStars.text) < nStars + 5000, 300), "counting up");
			Assert.True(GameRun.Until(() => coStars.text == (nStars + 5000).ToString(), 300), "counted");
		}
	}

	[Fact]
	public void RestoreGrantsOwnedProductsOnceAndAProductOffTheListNothing()
	{
		using (Play play = new Play())
		{
			DialogMobileIAP coShop = OpenShop(play);
			Buttons.Press(coShop, "BtnRestorePurchases");
			GameRun.Frames(30);
			Assert.False(BillingManager.IAPHangarUpgrade);	// the stand-in owns nothing

			int nUpgrades = 0;
			Action<bool> coHeard = bNew => { if (bNew) nUpgrades++; };
			BillingManager.EventHangarUpgradePurchased += coHeard;
			try
			{
				// The store's inventory lists what the player owns (and a product the game does not sell).
				List<GooglePurchase> vOwned = new List<GooglePurchase> { Purchase("hangar.upgrade"), Purchase("gold.bars") };
				GameRun.Raise(typeof(GoogleIABManager), "queryInventorySucceededEvent", vOwned, new List<GoogleSkuInfo>());
				GameRun.Raise(typeof(GoogleIABManager), "queryInventorySucceededEvent", vOwned, new List<GoogleSkuInfo>());
			}
			finally
			{
				BillingManager.EventHangarUpgradePurchased -= coHeard;
			}
			Assert.True(BillingManager.IAPHangarUpgrade);
			Assert.Equal(1, nUpgrades);
			Assert.False(coShop._SlotPlaneGenerator._RootActive.activeSelf);
			Assert.False(BillingManager.IAPStarsMultiplier || BillingManager.IAPRemoveAds);
		}
	}

	//--------------------------------------------------
	// J21 achievements
	static List<string> UnlockedOnService()
	{
		List<string> vUnlocked = new List<string>();
		Prime31.GPGManager.unlockAchievementSucceededEvent += (strId, bNew) => vUnlocked.Add(strId);
		return vUnlocked;
	}

	// The player opens the upgrade shop from the selector and closes it, back at the selector.
	static void ShowUpgradeShop(Play play)
	{
		DialogSelectStage coSelect = play.Selector();
		Buttons.Press(coSelect, "BtnSHOP");
		DialogUpgradeShop coShop = Dialog<DialogUpgradeShop>("DialogUpgradeShop");
		Assert.True(GameRun.Until(() => coShop.Visible && !FadeScreen.singleton.Visible, 300));
		Buttons.Press(coShop, "BtnClose");
		Assert.True(GameRun.Until(() => coSelect.Visible && !coShop.Visible && !FadeScreen.singleton.Visible, 300));
	}

	[Fact]
	public void J21_AchievementEarnedSignedOutIsSentWhenThePlayerOpensAchievements()
	{
		using (Play play = new Play())
		{
			PluginSettings.SignInResult = PluginSignInResult.Fail;
			List<string> vUnlocked = UnlockedOnService();
			play.Selector();
			Assert.False(TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn);

			// 20000 stars in the bank when the upgrade shop opens: "SFA_11", kept while signed out.
			SaveGame.CurrentNumCollectedStars = 19999;
			ShowUpgradeShop(play);
			Assert.False(TSingleton<IDGameCenterWrapper>.singleton.IsAchievementCompleted("SFA_11"));
			SaveGame.CurrentNumCollectedStars = 20000;
			ShowUpgradeShop(play);
			Assert.True(TSingleton<IDGameCenterWrapper>.singleton.IsAchievementCompleted("SFA_11"));
			Assert.Empty(vUnlocked);

			// The player opens the achievements: sign-in, then the kept achievement goes to the service.
			PluginSettings.SignInResult = PluginSignInResult.Succeed;
			OnTheBoard(play, "BtnAchievements");
			Assert.True(TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn);
			Assert.Equal(new[] { "CgkIqLeu8pkYEAIQGg" }, vUnlocked.ToArray());
		}
	}

	// The selector's board button (a player not signed in signs in first, with the log-in dialog's button),
	// the board's button of that name, then back to the selector.
	static void OnTheBoard(Play play, string strButton)
	{
		DialogSelectStage coSelect = play.Selector();
		Buttons.Press(coSelect, "BtnGameCenter");
		DialogMobileGameCenter coBoard = Dialog<DialogMobileGameCenter>("DialogMobileGameCenter");
		DialogMobileRetrieveIDId coLogIn = Dialog<DialogMobileRetrieveIDId>("DialogMobileRetrieveIDId");
		Assert.True(GameRun.Until(() => (coBoard.Visible || coLogIn.Visible) && !FadeScreen.singleton.Visible, 600));
		if (coLogIn.Visible)
		{
			Buttons.Press(coLogIn, "BtnLogInToGC");
		}
		Assert.True(GameRun.Until(() => coBoard.Visible && !FadeScreen.singleton.Visible, 900));
		Buttons.Press(coBoard, strButton);
		GameRun.Frames(60);
		Buttons.Press(coBoard, "BtnBack");
		Assert.True(GameRun.Until(() => coSelect.Visible && !FadeScreen.singleton.Visible, 600));
	}

	[Fact]
	public void AchievementKeptOfflineSurvivesARestartAndGoesToTheServiceOnce()
	{
		using (Play play = new Play())
		{
			PluginSettings.SignInResult = PluginSignInResult.Fail;
			play.Selector();
			SaveGame.CurrentNumCollectedStars = 25000;
			ShowUpgradeShop(play);
			Application.Quit();
		}

		// A new start on the same data (no sign-in at the start after a refused one).
		using (Play play = new Play(false))
		{
			List<string> vUnlocked = UnlockedOnService();
			play.Selector();
			Assert.False(TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn);
			Assert.True(TSingleton<IDGameCenterWrapper>.singleton.IsAchievementCompleted("SFA_11"));
			ShowUpgradeShop(play);
			Assert.Empty(vUnlocked);	// earned before: not earned again

			OnTheBoard(play, "BtnAchievements");
			OnTheBoard(play, "BtnAchievements");
			Assert.Equal(new[] { "CgkIqLeu8pkYEAIQGg" }, vUnlocked.ToArray());
		}
	}

	//--------------------------------------------------
	// J22 quests and events
	// The game service tells that the player completed a quest (only a test plays the service's part here).
	static void ServiceCompletesQuest(string strId, string strName, string strReward)
	{
		Prime31.GPGQuest coQuest = new Prime31.GPGQuest();
		coQuest.questId = strId;
		coQuest.name = strName;
		coQuest.currentMilestone = new Prime31.GPGQuestMilestone();
		coQuest.currentMilestone.rewardData = strReward;
		FieldInfo coField = typeof(Prime31.GPGManager).GetField("questCompletedEvent", BindingFlags.Static | BindingFlags.NonPublic);
		((Action<Prime31.GPGQuest>)coField.GetValue(null))(coQuest);
	}

	// J22: quests the service offers, accepted from the board's quests button; the stage's single shots fired and
	// an aircraft destroyed, counted by the game's events, reach their milestones; the service completes them and
	// the map pays their stars.
	[Fact]
	public void J22_QuestAcceptedOnTheBoardPaysItsRewardOnceAStagesEventReachesItsMilestone()
	{
		using (Play play = new Play())
		{
			PluginQuest coQuest = new PluginQuest();
			coQuest.Id = "quest.shots";
			coQuest.Name = "Shots";
			coQuest.EventId = "CgkIqLeu8pkYEAIQNA";	// the platform's event of the game's SFE_08, single shots fired
			coQuest.Count = 5;
			coQuest.RewardData = "{\"reward\":\"Stars\",\"type\":\"\",\"value\":500,\"time\":0}";
			PluginSettings.Quests.Add(coQuest);
			// And one for an aircraft destroyed (the game's SFE_16, counted by the unit's tag).
			PluginQuest coAircraft = new PluginQuest();
			coAircraft.Id = "quest.aircraft";
			coAircraft.Name = "Aircraft";
			coAircraft.EventId = "CgkIqLeu8pkYEAIQRw";
			coAircraft.Count = 1;
			coAircraft.RewardData = "{\"reward\":\"Stars\",\"type\":\"\",\"value\":300,\"time\":0}";
			PluginSettings.Quests.Add(coAircraft);
			int nAccepted = 0, nCompleted = 0;
			Action<Prime31.GPGQuest> coAccepted = q => nAccepted++, coCompleted = q => nCompleted++;
			Prime31.GPGManager.questListLauncherAcceptedQuestEvent += coAccepted;
			Prime31.GPGManager.questCompletedEvent += coCompleted;
			try
			{
				DialogSelectStage coSelect = play.Selector();
				Buttons.Press(coSelect, "BtnGameCenter");
				DialogMobileGameCenter coBoard = Dialog<DialogMobileGameCenter>("DialogMobileGameCenter");
				Assert.True(GameRun.Until(() => coBoard.Visible && !FadeScreen.singleton.Visible, 600), "board");
				Buttons.Press(coBoard, "BtnQuests");
				Assert.True(GameRun.Until(() => nAccepted == 1, 120), "quest accepted");
				Buttons.Press(coBoard, "BtnQuests");
				Assert.True(GameRun.Until(() => nAccepted == 2, 120), "second quest accepted");
				Buttons.Press(coBoard, "BtnBack");
				Assert.True(GameRun.Until(() => coSelect.Visible && !FadeScreen.singleton.Visible, 600), "map");
				GameRun.Frames(30);

				// A stage flown a while, then left from the pause menu: the shots are counted, the quest completes.
				Buttons.Press(coSelect, "BtnGO");
				TDialog coEquip = GameRun.ToEquipment();
				GameRun.Frames(30);
				Buttons.Press(coEquip, "BtnClose");
				Assert.True(GameRun.Until(() => Player.singleton.IsFlying && Stage.singleton._Stats_SingleShotBulletsFired >= 5 && Stage.singleton._Stats_UnitsDestroyed >= 1, 900), "shots fired, a unit down");
				Assert.Equal(0, nCompleted);
				DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
				Buttons.Press(coPanel, "BtnQuit");
				TDialog coPause = Dialog<TDialog>("DialogQuitGame");
				Assert.True(GameRun.Until(() => coPause.Visible, 300), "pause");
				GameRun.Frames(30);
				int nStars = SaveGame.CurrentNumCollectedStars;
				Buttons.Press(coPause, "BtnQuit");
				Assert.True(GameRun.Until(() => nCompleted == 2, 300), "quests completed");
				DialogSelectStage coMap = null;
				Assert.True(GameRun.Until(() => (coMap = UnityEngine.Object.FindObjectOfType<DialogSelectStage>()) != null && coMap.Visible, 900), "back on the map");
				GameRun.Frames(10);
				Assert.Equal(nStars + 800, SaveGame.CurrentNumCollectedStars);
			}
			finally
			{
				Prime31.GPGManager.questListLauncherAcceptedQuestEvent -= coAccepted;
				Prime31.GPGManager.questCompletedEvent -= coCompleted;
			}
		}
	}

	[Fact]
	public void J22_QuestsCompletedOnTheServiceGiveTheirRewardsOnceWhenTheSelectorShows()
	{
		using (Play play = new Play())
		{
			play.Selector();
			int nStars = SaveGame.CurrentNumCollectedStars;
			ServiceCompletesQuest("quest.stars", "Stars", "{\"reward\":\"Stars\",\"type\":\"\",\"value\":500,\"time\":0}");
			ServiceCompletesQuest("quest.stars", "Stars", "{\"reward\":\"Stars\",\"type\":\"\",\"value\":500,\"time\":0}");
			ServiceCompletesQuest("quest.card", "Card", "{\"reward\":\"RandomCard\",\"type\":\"\",\"value\":1,\"time\":0}");
			Assert.Equal(nStars, SaveGame.CurrentNumCollectedStars);

			// Back at the selector: the rewards are handed out, each quest once.
			ShowUpgradeShop(play);
			Assert.Equal(nStars + 500, SaveGame.CurrentNumCollectedStars);
			int nCards = 0;
			for (int i = 1; i <= CardsManager.NUM_CARDS; i++)
				nCards += CardsManager.singleton.GetCollectedCards(i)._NumCollected;
			Assert.Equal(1, nCards);

			// The board's quests button opens the service's quest list.
			Assert.Contains("quest list shown", OnlineJobsTests.LogOf(() => OnTheBoard(play, "BtnQuests")));

			ShowUpgradeShop(play);
			ServiceCompletesQuest("quest.stars", "Stars", "{\"reward\":\"Stars\",\"type\":\"\",\"value\":500,\"time\":0}");
			ShowUpgradeShop(play);
			Assert.Equal(nStars + 500, SaveGame.CurrentNumCollectedStars);
		}
	}
}
