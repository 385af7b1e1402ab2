// Stands in for the Prime31 Google Play Game Services plugin's manager (GPGManager): the events
// through which the service answers.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class GPGManager
	{
		// Player id.
		public static event Action<string> authenticationSucceededEvent;

		// Error; "Canceled" when the player backed out.
		public static event Action<string> authenticationFailedEvent;

		public static event Action userSignedOutEvent;

		public static event Action<List<GPGScore>> loadScoresSucceededEvent;

		// Leaderboard id and error.
		public static event Action<string, string> loadScoresFailedEvent;

		// Player (null when not found) and error.
		public static event Action<GPGPlayerInfo, string> loadPlayerCompletedEvent;

		// Leaderboard id and the report.
		public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;

		// Leaderboard id and error.
		public static event Action<string, string> submitScoreFailedEvent;

		// Achievement id and whether it was unlocked just now.
		public static event Action<string, bool> unlockAchievementSucceededEvent;

		public static event Action<string> revealAchievementSucceededEvent;

		// Achievement id and error.
		public static event Action<string, string> revealAchievementFailedEvent;

		public static event Action<List<GPGEvent>> allEventsLoadedEvent;

		public static event Action<GPGQuest> questCompletedEvent;

		/// <summary>
		/// Nothing in this stub raises this event, so its handlers never run here, whereas the
		/// plugin raises it when the reward of a quest milestone is claimed.
		/// </summary>
		public static event Action<GPGQuestMilestone> questClaimedRewardsForQuestMilestoneEvent;

		public static event Action<GPGQuest> questListLauncherAcceptedQuestEvent;

		internal static void RaiseAuthenticationSucceeded(string playerId)
		{
			if (authenticationSucceededEvent != null)
				authenticationSucceededEvent(playerId);
		}

		internal static void RaiseAuthenticationFailed(string error)
		{
			if (authenticationFailedEvent != null)
				authenticationFailedEvent(error);
		}

		internal static void RaiseUserSignedOut()
		{
			if (userSignedOutEvent != null)
				userSignedOutEvent();
		}

		internal static void RaiseLoadScoresSucceeded(List<GPGScore> scores)
		{
			if (loadScoresSucceededEvent != null)
				loadScoresSucceededEvent(scores);
		}

		internal static void RaiseLoadScoresFailed(string leaderboardId, string error)
		{
			if (loadScoresFailedEvent != null)
				loadScoresFailedEvent(leaderboardId, error);
		}

		internal static void RaiseLoadPlayerCompleted(GPGPlayerInfo player, string error)
		{
			if (loadPlayerCompletedEvent != null)
				loadPlayerCompletedEvent(player, error);
		}

		internal static void RaiseSubmitScoreSucceeded(string leaderboardId, Dictionary<string, object> report)
		{
			if (submitScoreSucceededEvent != null)
				submitScoreSucceededEvent(leaderboardId, report);
		}

		internal static void RaiseSubmitScoreFailed(string leaderboardId, string error)
		{
			if (submitScoreFailedEvent != null)
				submitScoreFailedEvent(leaderboardId, error);
		}

		internal static void RaiseUnlockAchievementSucceeded(string achievementId, bool newlyUnlocked)
		{
			if (unlockAchievementSucceededEvent != null)
				unlockAchievementSucceededEvent(achievementId, newlyUnlocked);
		}

		internal static void RaiseRevealAchievementSucceeded(string achievementId)
		{
			if (revealAchievementSucceededEvent != null)
				revealAchievementSucceededEvent(achievementId);
		}

		internal static void RaiseRevealAchievementFailed(string achievementId, string error)
		{
			if (revealAchievementFailedEvent != null)
				revealAchievementFailedEvent(achievementId, error);
		}

		internal static void RaiseQuestCompleted(GPGQuest quest)
		{
			if (questCompletedEvent != null)
				questCompletedEvent(quest);
		}

		internal static void RaiseQuestListLauncherAcceptedQuest(GPGQuest quest)
		{
			if (questListLauncherAcceptedQuestEvent != null)
				questListLauncherAcceptedQuestEvent(quest);
		}

		internal static void RaiseAllEventsLoaded(List<GPGEvent> events)
		{
			if (allEventsLoadedEvent != null)
				allEventsLoadedEvent(events);
		}
	}
}
