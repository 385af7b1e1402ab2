// Stands in for the Prime31 Facebook plugin's Graph API client (Facebook.instance). Requests answer
// on the next frame from memory: "me" is the local player, friends are PluginSettings', and the scores
// the player posts are kept and read back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Prime31
{
	public class Facebook
	{
		static Facebook s_Instance;
		// Score the local player posted; -1 when none.
		static long s_lScore = -1;

		const string NOT_LOGGED_IN = "The session is not open";

		public static Facebook instance
		{
			get
			{
				if (s_Instance == null)
					s_Instance = new Facebook();
				return s_Instance;
			}
		}

		internal static void Clear()
		{
			s_lScore = -1;
		}

		public void checkSessionValidityOnServer(Action<bool> completionHandler)
		{
			// Reads the local session flag; the plugin asks Facebook's servers instead.
			PluginFrame.Post(() => completionHandler(FacebookAndroid.SessionOpen));
		}

		public void getMe(Action<string, FacebookMeResult> completionHandler)
		{
			PluginFrame.Post(() =>
			{
				if (!FacebookAndroid.SessionOpen)
				{
					completionHandler(NOT_LOGGED_IN, null);
					return;
				}
				FacebookMeResult me = new FacebookMeResult();
				me.id = PluginSettings.LocalPlayerId;
				me.name = PluginSettings.LocalPlayerName;
				completionHandler(null, me);
			});
		}

		// The local player's friends are those of PluginSettings.
		public void getFriends(Action<string, FacebookFriendsResult> completionHandler)
		{
			PluginFrame.Post(() =>
			{
				if (FacebookAndroid.SessionOpen)
				{
					FacebookFriendsResult friends = new FacebookFriendsResult();
					foreach (KeyValuePair<string, string> kv in PluginSettings.FacebookFriends)
						friends.data.Add(new FacebookFriend { id = kv.Key, name = kv.Value });
					completionHandler(null, friends);
				}
				else
					completionHandler(NOT_LOGGED_IN, null);
			});
		}

		public void getSessionPermissionsOnServer(Action<string, List<string>> completionHandler)
		{
			PluginFrame.Post(() =>
			{
				// Gives the permissions kept at login, not a server answer.
				if (FacebookAndroid.SessionOpen)
					completionHandler(null, new List<string>(FacebookAndroid.Permissions));
				else
					completionHandler(NOT_LOGGED_IN, null);
			});
		}

		public void graphRequest(string graphPath, Action<string, object> completionHandler)
		{
			graphRequest(graphPath, HTTPVerb.GET, null, completionHandler);
		}

		public void graphRequest(string graphPath, HTTPVerb httpMethod, Action<string, object> completionHandler)
		{
			graphRequest(graphPath, httpMethod, null, completionHandler);
		}

		public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			Dictionary<string, object> vParams = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
			PluginFrame.Post(() =>
			{
				string strError;
				object result = Answer(graphPath ?? string.Empty, httpMethod, vParams, out strError);
				completionHandler(strError, result);
			});
		}

		// Answers the requests the game makes: users by id, and the local player's score.
		static object Answer(string strPath, HTTPVerb verb, Dictionary<string, object> vParams, out string strError)
		{
			strError = null;
			if (!FacebookAndroid.SessionOpen)
			{
				strError = NOT_LOGGED_IN;
				return null;
			}
			string strLocal = PluginSettings.LocalPlayerId;
			strPath = strPath.Trim('/');
			if (strPath.Length == 0 && vParams.ContainsKey("ids"))
			{
				// Each known user under its id; only the local player is known.
				JsonObject users = new JsonObject();
				foreach (string strId in Convert.ToString(vParams["ids"], CultureInfo.InvariantCulture).Split(','))
					if (strId.Trim() == strLocal)
						users[strLocal] = LocalUser();
				return users;
			}
			if (strPath == "me/scores" && verb == HTTPVerb.POST)
			{
				object score;
				long lScore;
				if (!vParams.TryGetValue("score", out score) || !long.TryParse(Convert.ToString(score, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out lScore))
				{
					strError = "A score is required";
					return null;
				}
				s_lScore = lScore;
				JsonObject ok = new JsonObject();
				ok["success"] = true;
				return ok;
			}
			if (verb == HTTPVerb.GET && (strPath == "me/scores" || strPath.EndsWith("/scores")))
			{
				// The app's scores: the local player's, if posted.
				JsonArray vData = new JsonArray();
				if (s_lScore >= 0)
				{
					JsonObject entry = new JsonObject();
					entry["user"] = LocalUser();
					entry["score"] = s_lScore;
					vData.Add(entry);
				}
				JsonObject scores = new JsonObject();
				scores["data"] = vData;
				return scores;
			}
			// Any other request fails here; the real client sends every Graph path to Facebook and
			// returns its reply.
			strError = "Unsupported request: " + verb + " " + strPath;
			return null;
		}

		static JsonObject LocalUser()
		{
			JsonObject user = new JsonObject();
			user["id"] = PluginSettings.LocalPlayerId;
			user["name"] = PluginSettings.LocalPlayerName;
			return user;
		}
	}
}
