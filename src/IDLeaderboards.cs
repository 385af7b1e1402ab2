/*
 * Sends and fetches leaderboard scores through NetTransporter as JSON-encoded Hashtables, and
 * decodes the returned score lists. The region suffix is resolved lazily by Init, from NetConfig
 * or from the device country code. Calls that need a logged-in Game Center session or enabled
 * leaderboards report failure through the callback instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using Prime31;

public class IDLeaderboards : MonoBehaviour {
	/// <summary>
	/// Appended to leaderboard ids; it stays empty until Init runs.
	/// </summary>
	public static string region = string.Empty;
	private static bool initialized;

	#region IDLeaderboards API

	public static void Init() {
		// A configured region takes priority over the device's country code.
		if(string.IsNullOrEmpty(NetConfig.region))
			region = IDEtceteraWrapper.GetCountryCode();
		else
			region = NetConfig.region;
		initialized = true;
	}

	public static void reportScoreRegional(int score, string leaderboardID, string strPlayerID, Action<bool, string, int, string> onComplete) {
		// Does nothing, and never calls back, unless Game Center is logged in.
		if (TSingleton<IDServiceGameCenter>.IsSingletonCreated && TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn) {
			if(!initialized)
				Init();
			// The regional board id is the base id with the region appended.
			reportScore(score, leaderboardID + region, strPlayerID, onComplete);
		}

	} // reportScoreRegional


	/* WEBSERVICE API */
	public static void reportScoreCompare(string strPlayerID, int nScore, Action<bool, string, int> onDone) {
		
	} // reportScoreCompare

	public static void reportScore(int score, string leaderboardID, string strPlayerID, Action<bool, string, int, string> onComplete) {
		Hashtable dic = new Hashtable();
		dic.Add("score", score);
		dic.Add("uid", strPlayerID);
		dic.Add("lid", leaderboardID);
		// Wraps the callback so the caller also gets back the leaderboard id and score it sent.
		NetTransporter.SendData("set_highscore", Json.encode(dic), (bool result, string data) => { if (onComplete != null) onComplete(result, leaderboardID, score, data); }, true);
	}

	public static void getScore(string leaderboardID, string friends, Action<bool ,string> onComplete) {
		// Re-resolves the region on every call.
		Init();
		if (NetConfig.IDLeaderboards) {
			Hashtable dic = new Hashtable();
			dic.Add("uids", friends);
			dic.Add("lid", leaderboardID);
			NetTransporter.SendData("get_highscores", Json.encode(dic), onComplete, true);
		}else if (onComplete != null) {
			onComplete(false, "IDLeaderboards Disabled");
		}
	} // getScore

	public static void getAllScore(string leaderboardID, string friends, Action<bool, string> onComplete) {
		// Uses the region as it stands, without calling Init.
		if (NetConfig.IDLeaderboards && IDSocial.singleton != null) {
			Hashtable dic = new Hashtable();
			dic.Add("uids", friends);
			dic.Add("lid", leaderboardID);
			dic.Add("reg", region);
			dic.Add("playerid", IDSocial.singleton.ID());
			NetTransporter.SendData("get_highallscoresIDID", Json.encode(dic), onComplete, true);
		}else if (onComplete != null) {
			onComplete(false, "Tournaments Disabled");
		}
	} // getAllScore

	public static void getFriendsScore(string leaderboardID, string friends, Action<bool, string> onComplete) {
		Init();
		if (TSingleton<IDServiceGameCenter>.IsSingletonCreated && TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn) {
			Hashtable dic = new Hashtable();
			dic.Add("uids", friends);
			dic.Add("lid", leaderboardID);
			dic.Add("ver", "v2");
			NetTransporter.SendData("get_highscoresIDID", Json.encode(dic), onComplete, true);
		}else if (onComplete != null) {
			onComplete(false, "Log in To IDServiceGameCenter");
		}
	} // getFriendsScore

	/// <summary>
	/// Expects a JSON array whose first element is the leaderboard id and whose second element is
	/// JSON text for the entries. It returns true only when both parse, and parse errors are
	/// logged. Both outputs are nulled first, so a failed call never leaves stale values.
	/// </summary>
	public static bool DecodeGetScores(string strData, ref string leaderboard_id, ref List<object> entries) {
		JsonArray arjResult = null;
		try {
			arjResult = Json.decode<JsonArray>(strData);
		} catch (Exception ex) {
			Debug.LogError("DecodeGetScores -> " + ex.ToString());
		}
		
		entries = null;
		leaderboard_id = null;
		if (arjResult != null && arjResult.Count >= 2) {
			try {
				leaderboard_id = arjResult[0].ToString();
				entries = Json.decode<List<object>>(arjResult[1].ToString());
			} catch (Exception ex) {
				Debug.LogError("DecodeGetScores -> " + ex.ToString());
			}
		}
		
		if(!string.IsNullOrEmpty(leaderboard_id) && entries != null)
			return true;
		return false;
	} // DecodeGetScores

	#endregion

} // class IDLeaderboards
