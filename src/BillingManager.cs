using System;
using UnityEngine;

/// <summary>
/// The game's side of in-app purchases. It listens to the store's purchase events
/// (IDInAppManager) and turns the bought products into what they grant: the remove-ads, stars
/// multiplier and hangar upgrade flags, kept in secure prefs across runs, and the stars of a pack.
/// Nothing is granted any other way. SystemManager adds it beside the store wrapper; it adds the
/// support tool's restore (IDRefundator) beside itself.
/// </summary>
public class BillingManager : TSingleton<BillingManager>
{
	// Product ids, as the store's product list (Resources/InApp) and DialogMobileIAP name them
	private const string	PRODUCT_STARS_PACK1			= "stars.pack1";
	private const string	PRODUCT_STARS_MULTIPLIER	= "stars.multiplier";
	private const string	PRODUCT_HANGAR_UPGRADE		= "hangar.upgrade";
	private const string	PRODUCT_REMOVE_ADS			= "removeads";

	// Secure prefs of the owned products; IDAdsManager reads IAP_RemoveAds itself
	private const string	PREF_REMOVE_ADS				= "IAP_RemoveAds";
	private const string	PREF_STARS_MULTIPLIER		= "IAP_StarsMultiplier";
	private const string	PREF_HANGAR_UPGRADE			= "IAP_HangarUpgrade";

	// Stars in one pack; the shop shows a special offer as a multiple of it
	private const int		NUM_STARS_PACK1				= 5000;

	// The bool is true when the event newly grants the product and false when it confirms one
	// already owned (a restore). The stars pack reports (false, 0) when its purchase fails.
	public static event Action<bool>		EventRemoveAdsPurchased;
	public static event Action<bool>		EventStarsMultiplierPurchased;
	public static event Action<bool>		EventHangarUpgradePurchased;
	public static event Action<bool, int>	EventStarsPack1Purchased;

	//--------------------------------------------------
	// Owned products, read from the secure prefs
	public static bool IAPRemoveAds
	{
		get { return PlayerPrefsWrapper.GetIntSecure(PREF_REMOVE_ADS, 0) != 0; }
	}

	public static bool IAPStarsMultiplier
	{
		get { return PlayerPrefsWrapper.GetIntSecure(PREF_STARS_MULTIPLIER, 0) != 0; }
	}

	public static bool IAPHangarUpgrade
	{
		get { return PlayerPrefsWrapper.GetIntSecure(PREF_HANGAR_UPGRADE, 0) != 0; }
	}

	//--------------------------------------------------
	// Unity
	protected override void Awake()
	{
		base.Awake();

		if (this == singleton)
		{
			IDInAppManager.EventPurchaseSuccesfull		+= EvPurchaseSuccesfull;
			IDInAppManager.EventPurchaseFailed			+= EvPurchaseFailed;
			IDInAppManager.EventPurchaseRevokeSuccess	+= EvPurchaseRevokeSuccess;

			// The support tool's restore comes with the purchases
			if (!IDRefundator.IsSingletonCreated)
				gameObject.AddComponent<IDRefundator>();
		}
	}

	protected override void OnDestroy()
	{
		if (this == singleton)
		{
			IDInAppManager.EventPurchaseSuccesfull		-= EvPurchaseSuccesfull;
			IDInAppManager.EventPurchaseFailed			-= EvPurchaseFailed;
			IDInAppManager.EventPurchaseRevokeSuccess	-= EvPurchaseRevokeSuccess;
		}

		base.OnDestroy();
	}

	//--------------------------------------------------
	// Store events (the store reports products by the name of its product list)
	private void EvPurchaseSuccesfull(string strProductName)
	{
		switch (strProductName)
		{
			case PRODUCT_STARS_PACK1:
				GrantStarsPack1();
				break;

			case PRODUCT_STARS_MULTIPLIER:
			{
				bool bNew = SetOwned(PREF_STARS_MULTIPLIER, true);
				if (EventStarsMultiplierPurchased != null)
					EventStarsMultiplierPurchased(bNew);
				break;
			}

			case PRODUCT_HANGAR_UPGRADE:
			{
				bool bNew = SetOwned(PREF_HANGAR_UPGRADE, true);
				if (EventHangarUpgradePurchased != null)
					EventHangarUpgradePurchased(bNew);
				break;
			}

			case PRODUCT_REMOVE_ADS:
			{
				bool bNew = SetOwned(PREF_REMOVE_ADS, true);
				IDAdsManager.RemoveAds(true);
				if (EventRemoveAdsPurchased != null)
					EventRemoveAdsPurchased(bNew);
				break;
			}

			default:
				Log("EvPurchaseSuccesfull -> unknown product " + strProductName);
				break;
		}
	}

	private void EvPurchaseFailed(string strProductName, string strError)
	{
		Log("EvPurchaseFailed -> " + strProductName + ": " + strError);

		// The shop waits for the pack's answer either way; the owned flags stay as they are.
		if (strProductName == PRODUCT_STARS_PACK1 && EventStarsPack1Purchased != null)
			EventStarsPack1Purchased(false, 0);
	}

	// The store took a purchase back: the product is no longer owned.
	private void EvPurchaseRevokeSuccess(string strProductName)
	{
		switch (strProductName)
		{
			case PRODUCT_STARS_MULTIPLIER:
				SetOwned(PREF_STARS_MULTIPLIER, false);
				break;

			case PRODUCT_HANGAR_UPGRADE:
				SetOwned(PREF_HANGAR_UPGRADE, false);
				break;

			case PRODUCT_REMOVE_ADS:
				if (SetOwned(PREF_REMOVE_ADS, false))
					IDAdsManager.RemoveAds(false);
				break;
		}
	}

	//--------------------------------------------------
	// Grants
	private void GrantStarsPack1()
	{
		int nStars = NUM_STARS_PACK1 * GetStarsPackMultiplier();
		SaveGame.CurrentNumCollectedStars += nStars;

		if (EventStarsPack1Purchased != null)
			EventStarsPack1Purchased(true, nStars);
	}

	// Stores the flag; true when it changed
	private static bool SetOwned(string strPref, bool bOwned)
	{
		bool bWasOwned = PlayerPrefsWrapper.GetIntSecure(strPref, 0) != 0;
		if (bWasOwned != bOwned)
		{
			PlayerPrefsWrapper.SetIntSecure(strPref, bOwned ? 1 : 0);
		}
		return bWasOwned != bOwned;
	}

	// The special offer the shop shows for the pack: the multiplier of the highest threshold of
	// bought upgrades that has been passed, else 1.
	private static int GetStarsPackMultiplier()
	{
		if (!SimpleConfigManager.IsSingletonCreated || !UpgradeManager.IsSingletonCreated)
			return 1;

		SimpleConfigManager.ConfigContainer coConfig = SimpleConfigManager.Container;
		if (coConfig == null || coConfig._NumUpgradesForSpecialOffer == null || coConfig._NumStarsMultiplierSpecialOffer == null)
			return 1;
		if (coConfig._NumUpgradesForSpecialOffer.Length == 0 || coConfig._NumStarsMultiplierSpecialOffer.Length == 0)
			return 1;

		int nBought = UpgradeManager.singleton.TotalNumBoughtUpgrades;
		for (int k = coConfig._NumUpgradesForSpecialOffer.Length - 1; k >= 0; --k)
		{
			if (coConfig._NumUpgradesForSpecialOffer[k] < nBought)
			{
				int nMultiplier = coConfig._NumStarsMultiplierSpecialOffer[Mathf.Clamp(k, 0, coConfig._NumStarsMultiplierSpecialOffer.Length - 1)];
				return Mathf.Max(1, nMultiplier);
			}
		}
		return 1;
	}

	//--------------------------------------------------
	[System.Diagnostics.Conditional("DEBUG_BILLING_MANAGER")]
	private void Log(string strLog)
	{
		Debug.Log(GetType().Name + " -> " + strLog);
	}
}
