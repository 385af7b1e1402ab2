// Stands in for the Prime31 Google Play in-app billing plugin's manager (GoogleIABManager): the
// events through which billing answers. Billing is supported: a handler that joins
// billingSupportedEvent hears so on the next frame, as the service answers once it is connected.
using System;
using System.Collections.Generic;

public static class GoogleIABManager
{
	static Action s_BillingSupported;

	public static event Action billingSupportedEvent
	{
		add
		{
			s_BillingSupported += value;
			Action handler = value;
			PluginFrame.Post(() =>
			{
				// Only a handler still listening hears it.
				if (s_BillingSupported != null && Array.IndexOf(s_BillingSupported.GetInvocationList(), handler) >= 0)
					handler();
			});
		}
		remove
		{
			s_BillingSupported -= value;
		}
	}

	public static event Action<string> billingNotSupportedEvent;

	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

	public static event Action<string> queryInventoryFailedEvent;

	// Purchase data and signature.
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;

	public static event Action<GooglePurchase> purchaseSucceededEvent;

	// Error message and response code.
	public static event Action<string, int> purchaseFailedEvent;

	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
			queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaisePurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error, response);
	}

	internal static void RaiseConsumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null)
			consumePurchaseFailedEvent(error);
	}
}
