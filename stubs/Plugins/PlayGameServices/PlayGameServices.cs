// Stands in for the Prime31 Google Play Game Services plugin (PlayGameServices). Sign-in ends as
// PluginSettings says (by default the local player signs in); scores, achievements and events are
// kept in memory and given back when asked. The quests of PluginSettings: the quest list accepts the
// first open one (the player's pick), an accepted quest counts its event from then on and completes at
// its milestone's count. Answers come through GPGManager on the next frame.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class PlayGameServices
	{
		static bool s_bSignedIn;
		// Best score of the local player per leaderboard.
		static readonly Dictionary<string, long> s_vScores = new Dictionary<string, long>();
		static readonly HashSet<string> s_vUnlocked = new HashSet<string>();
		static readonly HashSet<string> s_vRevealed = new HashSet<string>();
		static readonly Dictionary<string, long> s_vEvents = new Dictionary<string, long>();
		// Accepted quests not yet completed: id -> their event's count at the acceptance.
		static readonly Dictionary<string, long> s_vAccepted = new Dictionary<string, long>();
		static readonly HashSet<string> s_vCompleted = new HashSet<string>();

		const string NOT_SIGNED_IN = "Not signed in";

		// Forgets the sign-in and all that was kept.
		internal static void Clear()
		{
			s_bSignedIn = false;
			s_vScores.Clear();
			s_vUnlocked.Clear();
			s_vRevealed.Clear();
			s_vEvents.Clear();
			s_vAccepted.Clear();
			s_vCompleted.Clear();
		}

		public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
		{
			Log("init");
		}

		// Signs in without asking the player: only a sign-in that would succeed does.
		public static void attemptSilentAuthentication()
		{
			PluginFrame.Post(() =>
			{
				if (PluginSettings.SignInResult == PluginSignInResult.Succeed)
					SignIn();
				else
					GPGManager.RaiseAuthenticationFailed("Sign-in required");
			});
		}

		public static void authenticate()
		{
			PluginFrame.Post(() =>
			{
				switch (PluginSettings.SignInResult)
				{
				case PluginSignInResult.Succeed:
					SignIn();
					break;
				case PluginSignInResult.Cancel:
					GPGManager.RaiseAuthenticationFailed("Canceled");
					break;
				default:
					GPGManager.RaiseAuthenticationFailed("Sign-in failed");
					break;
				}
			});
		}

		static void SignIn()
		{
			s_bSignedIn = true;
			GPGManager.RaiseAuthenticationSucceeded(PluginSettings.LocalPlayerId);
		}

		public static void signOut()
		{
			s_bSignedIn = false;
			PluginFrame.Post(GPGManager.RaiseUserSignedOut);
		}

		public static bool isSignedIn()
		{
			return s_bSignedIn;
		}

		public static GPGPlayerInfo getLocalPlayerInfo()
		{
			return s_bSignedIn ? LocalPlayer() : null;
		}

		static GPGPlayerInfo LocalPlayer()
		{
			GPGPlayerInfo info = new GPGPlayerInfo();
			info.playerId = PluginSettings.LocalPlayerId;
			info.name = PluginSettings.LocalPlayerName;
			info.avatarUrl = string.Empty;
			return info;
		}

		// Only the local player is known; other players are not found.
		public static void loadPlayer(string playerId)
		{
			PluginFrame.Post(() =>
			{
				if (s_bSignedIn && playerId == PluginSettings.LocalPlayerId)
					GPGManager.RaiseLoadPlayerCompleted(LocalPlayer(), null);
				else
					GPGManager.RaiseLoadPlayerCompleted(null, s_bSignedIn ? "Player not found" : NOT_SIGNED_IN);
			});
		}

		// The leaderboard holds the local player's best score, if one was submitted.
		public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
		{
			PluginFrame.Post(() =>
			{
				if (!s_bSignedIn)
				{
					GPGManager.RaiseLoadScoresFailed(leaderboardId, NOT_SIGNED_IN);
					return;
				}
				List<GPGScore> vScores = new List<GPGScore>();
				long lScore;
				if (s_vScores.TryGetValue(leaderboardId, out lScore))
				{
					GPGScore score = new GPGScore();
					score.playerId = PluginSettings.LocalPlayerId;
					score.displayName = PluginSettings.LocalPlayerName;
					score.avatarUrl = string.Empty;
					score.leaderboardId = leaderboardId;
					score.value = lScore;
					score.rank = 1;
					vScores.Add(score);
				}
				GPGManager.RaiseLoadScoresSucceeded(vScores);
			});
		}

		// Keeps the best score per leaderboard.
		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
			if (!s_bSignedIn)
			{
				PluginFrame.Post(() => GPGManager.RaiseSubmitScoreFailed(leaderboardId, NOT_SIGNED_IN));
				return;
			}
			long lBest;
			bool bNewBest = !s_vScores.TryGetValue(leaderboardId, out lBest) || score > lBest;
			if (bNewBest)
				s_vScores[leaderboardId] = score;
			Dictionary<string, object> vReport = new Dictionary<string, object>();
			vReport["leaderboardId"] = leaderboardId;
			vReport["score"] = score;
			vReport["newBest"] = bNewBest;
			PluginFrame.Post(() => GPGManager.RaiseSubmitScoreSucceeded(leaderboardId, vReport));
		}

		public static void revealAchievement(string achievementId)
		{
			PluginFrame.Post(() =>
			{
				if (!s_bSignedIn)
				{
					GPGManager.RaiseRevealAchievementFailed(achievementId, NOT_SIGNED_IN);
					return;
				}
				s_vRevealed.Add(achievementId);
				GPGManager.RaiseRevealAchievementSucceeded(achievementId);
			});
		}

		// Tells whether the achievement was unlocked just now.
		public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
		{
			if (!s_bSignedIn)
			{
				Log("achievement " + achievementId + " not unlocked: " + NOT_SIGNED_IN);
				return;
			}
			bool bNew = s_vUnlocked.Add(achievementId);
			s_vRevealed.Add(achievementId);
			PluginFrame.Post(() => GPGManager.RaiseUnlockAchievementSucceeded(achievementId, bNew));
		}

		public static void incrementEvent(string eventId, int steps)
		{
			long lCount;
			s_vEvents.TryGetValue(eventId, out lCount);
			s_vEvents[eventId] = lCount + steps;
			foreach (PluginQuest quest in PluginSettings.Quests)
			{
				long lStart;
				if (quest.EventId == eventId && s_vAccepted.TryGetValue(quest.Id, out lStart) && lCount + steps - lStart >= quest.Count)
				{
					s_vAccepted.Remove(quest.Id);
					s_vCompleted.Add(quest.Id);
					GPGQuest completed = Quest(quest, GPGQuestMilestoneState.CompletedNotClaimed);
					PluginFrame.Post(() => GPGManager.RaiseQuestCompleted(completed));
				}
			}
		}

		static GPGQuest Quest(PluginQuest quest, GPGQuestMilestoneState state)
		{
			GPGQuest gpgQuest = new GPGQuest();
			gpgQuest.questId = quest.Id;
			gpgQuest.name = quest.Name;
			gpgQuest.currentMilestone = new GPGQuestMilestone();
			gpgQuest.currentMilestone.rewardData = quest.RewardData;
			gpgQuest.currentMilestone.stateEnum = state;
			return gpgQuest;
		}

		// Gives back the events counted so far.
		public static void loadAllEvents()
		{
			PluginFrame.Post(() =>
			{
				if (!s_bSignedIn)
				{
					Log("events not loaded: " + NOT_SIGNED_IN);
					return;
				}
				List<GPGEvent> vEvents = new List<GPGEvent>();
				foreach (KeyValuePair<string, long> e in s_vEvents)
				{
					GPGEvent ev = new GPGEvent();
					ev.eventId = e.Key;
					ev.name = e.Key;
					ev.count = e.Value;
					vEvents.Add(ev);
				}
				GPGManager.RaiseAllEventsLoaded(vEvents);
			});
		}

		public static void showLeaderboards()
		{
			Log("leaderboards shown");
		}

		public static void showLeaderboard(string leaderboardId)
		{
			Log("leaderboard " + leaderboardId + " shown");
		}

		public static void showAchievements()
		{
			Log("achievements shown");
		}

		// The player accepts the first quest neither accepted nor completed.
		public static void showQuestList()
		{
			Log("quest list shown");
			PluginQuest open = PluginSettings.Quests.Find(q => !s_vAccepted.ContainsKey(q.Id) && !s_vCompleted.Contains(q.Id));
			if (open == null)
				return;
			long lCount;
			s_vEvents.TryGetValue(open.EventId, out lCount);
			s_vAccepted[open.Id] = lCount;
			GPGQuest accepted = Quest(open, GPGQuestMilestoneState.NotStarted);
			PluginFrame.Post(() => GPGManager.RaiseQuestListLauncherAcceptedQuest(accepted));
		}

		static void Log(string text)
		{
			Debug.Log("PlayGameServices: " + text);
		}
	}
}
