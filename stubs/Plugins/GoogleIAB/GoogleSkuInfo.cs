// Stands in for the Prime31 Google Play in-app billing plugin's product details (GoogleSkuInfo).

public class GoogleSkuInfo
{
	public string productId;

	// Price as shown to the player, with its currency.
	public string price;
}
