// Settings for the plugin stand-ins, set by the host or tests: who the local player is, how a
// sign-in ends, the local player's Facebook friends, whether ads are served and the store's prices.
using System.Collections.Generic;

public enum PluginSignInResult
{
	Succeed,
	Fail,
	Cancel
}

public static class PluginSettings
{
	// Name of the local player on the game service and Facebook.
	public static string LocalPlayerName = "Player";

	// Id of the local player on the game service and Facebook.
	public static string LocalPlayerId = "1000001";

	// How a sign-in ends (game service and Facebook).
	public static PluginSignInResult SignInResult = PluginSignInResult.Succeed;

	// The local player's Facebook friends: id -> name.
	public static Dictionary<string, string> FacebookFriends = new Dictionary<string, string>();

	// False: no ad is ready and loading one fails.
	public static bool AdsAvailable = true;

	// The billing store's prices, as shown to the player: product id -> price (none by default).
	public static Dictionary<string, string> StorePrices = new Dictionary<string, string>();

	// Back to the defaults; also forgets what the services keep in memory (sign-ins, scores,
	// achievements, events, sessions).
	public static void Reset()
	{
		LocalPlayerName = "Player";
		LocalPlayerId = "1000001";
		SignInResult = PluginSignInResult.Succeed;
		AdsAvailable = true;
		FacebookFriends = new Dictionary<string, string>();
		StorePrices = new Dictionary<string, string>();
		PluginFrame.Clear();
		Prime31.PlayGameServices.Clear();
		Prime31.FacebookAndroid.Clear();
	}
}
