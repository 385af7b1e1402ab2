// Stands in for the Prime31 Google Play in-app billing plugin's purchase record (GooglePurchase).

public class GooglePurchase
{
	public string productId;
}
