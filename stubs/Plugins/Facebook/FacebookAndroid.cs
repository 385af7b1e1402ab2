// Stands in for the Prime31 Facebook plugin for Android (FacebookAndroid): the session. A login
// ends as PluginSettings says (by default the local player logs in) and answers through
// FacebookManager on the next frame. The session lives in memory.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class FacebookAndroid
	{
		static bool s_bSession;
		static readonly List<string> s_vPermissions = new List<string>();

		internal static bool SessionOpen { get { return s_bSession; } }

		internal static List<string> Permissions { get { return s_vPermissions; } }

		// Ends the session and forgets the scores.
		internal static void Clear()
		{
			s_bSession = false;
			s_vPermissions.Clear();
			Facebook.Clear();
		}

		public static void init(bool printDebugOutput)
		{
			Debug.Log("FacebookAndroid: init");
		}

		// A token exists only while the session is open.
		public static string getAccessToken()
		{
			return s_bSession ? "local-token-" + PluginSettings.LocalPlayerId : string.Empty;
		}

		public static bool isSessionValid()
		{
			return s_bSession;
		}

		public static void login()
		{
			loginWithReadPermissions(new string[0]);
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			string[] vAsked = (string[])permissions.Clone();
			PluginFrame.Post(() =>
			{
				switch (PluginSettings.SignInResult)
				{
				case PluginSignInResult.Succeed:
					s_bSession = true;
					s_vPermissions.Clear();
					s_vPermissions.Add("public_profile");
					foreach (string p in vAsked)
						if (!s_vPermissions.Contains(p))
							s_vPermissions.Add(p);
					FacebookManager.RaiseSessionOpened();
					break;
				case PluginSignInResult.Cancel:
					FacebookManager.RaiseLoginFailed(new P31Error("Login cancelled by the user"));
					break;
				default:
					FacebookManager.RaiseLoginFailed(new P31Error("Login failed"));
					break;
				}
			});
		}

		public static void logout()
		{
			s_bSession = false;
			s_vPermissions.Clear();
		}

		public static List<object> getSessionPermissions()
		{
			return s_bSession ? new List<object>(s_vPermissions) : new List<object>();
		}
	}
}
