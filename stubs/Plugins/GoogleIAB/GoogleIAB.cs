// Stands in for the Prime31 Google Play in-app billing plugin (GoogleIAB). Billing answers
// unpaid, on the next frame: the inventory lists, without purchases, the asked products the store
// has a price for (PluginSettings.StorePrices, none by default), a purchase fails, a consume fails.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	// Google Play's answer code when the user backs out of the purchase.
	const int RESPONSE_USER_CANCELED = 1;

	// Answers with the details of the asked products the store prices, and no purchases.
	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> vSkus = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			string strPrice;
			if (PluginSettings.StorePrices.TryGetValue(sku, out strPrice))
			{
				GoogleSkuInfo info = new GoogleSkuInfo();
				info.productId = sku;
				info.price = strPrice;
				vSkus.Add(info);
			}
		}
		PluginFrame.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), vSkus));
	}

	// Nothing is bought: the purchase ends in the failed event.
	public static void purchaseProduct(string sku)
	{
		Debug.Log("GoogleIAB: purchase of " + sku + " not paid");
		PluginFrame.Post(() => GoogleIABManager.RaisePurchaseFailed("Purchase not completed: " + sku, RESPONSE_USER_CANCELED));
	}

	// Nothing is owned, so nothing can be consumed.
	public static void consumeProduct(string sku)
	{
		PluginFrame.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
	}
}
