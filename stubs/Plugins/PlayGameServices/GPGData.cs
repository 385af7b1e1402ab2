// Stands in for the Prime31 Google Play Game Services plugin's data classes and enums (GPGPlayerInfo,
// GPGScore, GPGEvent, GPGQuest, GPGQuestMilestone, GPGLeaderboardTimeScope, GPGQuestMilestoneState).

namespace Prime31
{
	public enum GPGLeaderboardTimeScope
	{
		AllTime
	}

	public enum GPGQuestMilestoneState
	{
		NotStarted,
		CompletedNotClaimed
	}

	public class GPGPlayerInfo
	{
		public string playerId;
		public string name;
		public string avatarUrl;
	}

	public class GPGScore
	{
		public string playerId;
		public string displayName;
		public string avatarUrl;
		public string leaderboardId;
		public long value;
		public long rank;
	}

	public class GPGEvent
	{
		public string eventId;
		public string name;
		public long count;
	}

	public class GPGQuest
	{
		public string questId;
		public string name;
		public GPGQuestMilestone currentMilestone;
	}

	public class GPGQuestMilestone
	{
		public string rewardData;
		public GPGQuestMilestoneState stateEnum;
	}
}
