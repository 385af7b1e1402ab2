// Settings for the plugin stand-ins, set by the host or tests: who the local player is, how a
// sign-in ends, the local player's Facebook friends, whether ads are served, the store's prices and the game service's quests.
using System.Collections.Generic;

public enum PluginSignInResult
{
	Succeed,
	Fail,
	Cancel
}

// A quest of the game service: its milestone counts one of the game's events from its acceptance, up to
// Count, and then gives the reward its data names.
public class PluginQuest
{
	public string Id;
	public string Name;
	public string EventId;
	public long Count;
	public string RewardData;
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

	// The quests the game service offers (none by default).
	public static List<PluginQuest> Quests = new List<PluginQuest>();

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
		Quests = new List<PluginQuest>();
		PluginFrame.Clear();
		Prime31.PlayGameServices.Clear();
		Prime31.FacebookAndroid.Clear();
	}
}
