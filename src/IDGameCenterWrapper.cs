/*
 * Wraps a social gaming service behind one singleton component that tracks login state and friend
 * and leaderboard lists, caches scores, achievements, events, completed quests and quest rewards,
 * and reports every result through static events. In this class, login succeeds at once, friend
 * lists are read from semicolon-separated text files under the project's data path, and score
 * lookups answer with fixed sample entries; the virtual members let a subclass replace each of
 * these steps. Awake restores the caches on the registered singleton, and a pause or quit writes
 * them back through PlayerPrefsWrapper. Panel methods that need a session store themselves as a
 * login callback and call PlatformLogIn, and EvPlatformLogInSuccess runs that callback once login
 * completes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// TSingleton supplies the singleton field that Awake and OnDestroy compare against, so work done
/// only for the registered instance is guarded by that test.
/// </summary>
public class IDGameCenterWrapper : TSingleton<IDGameCenterWrapper>
{
	/// <summary>
	/// One player entry, used both for friends and for leaderboard rows: id, display alias, avatar
	/// as a path or a numeric id, leaderboard category, score value and rank. Constructors that
	/// take no value or rank leave _Value and _Rank at 0, and _Category stays null unless Init or
	/// the caller sets it.
	/// </summary>
	public class GCFriend
	{
		public string _Id;
		public string _Alias;
		public string _AvatarPath;
		public int _AvatarId;
		public string _AvartarStoragePath;
		public string _Category;
		public long _Value;
		public int _Rank;
		public Texture2D _Avatar;
		public bool _IsFriend;


		public GCFriend(GPGScore coScore)
		{
			Init(coScore);
		}

		public GCFriend()
		{
		}

		public GCFriend(bool bIsFriend, string strID, string strAlias, string strAvatarPath)
		{
			_Id = strID;
			_Alias = strAlias;
			_AvatarPath = strAvatarPath;
			_Value = 0;
			_IsFriend = bIsFriend;
		}

		public GCFriend(bool bIsFriend, string strID, string strAlias, int nAvatarID)
		{
			_Id = strID;
			_Alias = strAlias;
			_AvatarId = nAvatarID;
			_Value = 0;
			_IsFriend = bIsFriend;
		}


		public GCFriend(bool bIsFriend, string strID, string strAlias, string strAvatarPath, long nValue)
		{
			_Id = strID;
			_Alias = strAlias;
			_AvatarPath = strAvatarPath;
			_Value = nValue;
			_IsFriend = bIsFriend;
		}

		public GCFriend(bool bIsFriend, string strID, string strAlias, int nAvatarID, long nValue)
		{
			_Id = strID;
			_Alias = strAlias;
			_AvatarId = nAvatarID;
			_Value = nValue;
			_IsFriend = bIsFriend;
		}

		public GCFriend(bool bIsFriend, string strID, string strAlias, string strAvatarPath, long nValue, int nRank)
		{
			_Id = strID;
			_Alias = strAlias;
			_AvatarPath = strAvatarPath;
			_Value = nValue;
			_Rank = nRank;
			_IsFriend = bIsFriend;
		}

		public GCFriend(bool bIsFriend, string strID, string strAlias, int nAvatarID, long nValue, int nRank)
		{
			_Id = strID;
			_Alias = strAlias;
			_AvatarId = nAvatarID;
			_Value = nValue;
			_Rank = nRank;
			_IsFriend = bIsFriend;
		}

		/// <summary>
		/// Builds a field-by-field copy of gcFriend through Init, so the new entry shares string
		/// references but can be changed without touching the source. _Avatar is not copied.
		/// </summary>
		public GCFriend(GCFriend gcFriend)
		{
			Init(gcFriend);
		}

		public GCFriend(IDServiceFriendData gcFriend)
		{
			Init(gcFriend);
		}

		/// <summary>
		/// Copies one leaderboard score row. Convert.ToInt64 turns the score value into a long, and
		/// the rank is narrowed to int. _AvatarId and _IsFriend keep their defaults of 0 and false.
		/// </summary>
		public void Init(GPGScore coScore)
		{
			_AvatarPath = coScore.avatarUrl;
			_Id = coScore.playerId;
			_Alias = coScore.displayName;
			_Value = Convert.ToInt64(coScore.value);
			_Category = coScore.leaderboardId;
			_Rank = (int)coScore.rank;
		}

		/// <summary>
		/// Copies every identity, avatar and score field from gcFriend, so after the call this
		/// entry matches it except for _Avatar and _AvartarStoragePath.
		/// </summary>
		public void Init(GCFriend gcFriend)
		{
			_AvatarPath 	= gcFriend._AvatarPath;
			_AvatarId 		= gcFriend._AvatarId;
			_Alias 			= gcFriend._Alias;
			_Value 			= gcFriend._Value;
			_Category 		= gcFriend._Category;
			_Rank 			= gcFriend._Rank;
			_Id 			= gcFriend._Id;
			_IsFriend 		= gcFriend._IsFriend;
		}

		/// <summary>
		/// _AvatarPath is not assigned here, so it keeps whatever it held before, which is null for
		/// a newly built entry.
		/// </summary>
		public void Init(IDServiceFriendData gcFriend)
		{
			_AvatarId 		= gcFriend.AvatarId;
			_Alias 			= gcFriend.Alias;
			_Value 			= gcFriend.Value;
			_Category 		= gcFriend.LeaderboardID;
			_Rank 			= gcFriend.Rank;
			_Id 			= gcFriend.Id;
			_IsFriend 		= gcFriend.IsRealFriend;
		}

		/// <summary>
		/// Serialises the entry as a JSON array of seven strings in a fixed order: id, alias,
		/// avatar path, category, avatar id, value, rank. DecodeFromjSon reads the same positions,
		/// so the two orders must change together. For example, id p1, alias Ann, path a.png,
		/// category lb, avatar 3, value 250 and rank 2 give
		/// ["p1","Ann","a.png","lb","3","250","2"].
		/// </summary>
		public string EncodeTojSon()
		{
			List<string> pListValues = new List<string>() ;
			pListValues.Add(_Id) ;
			pListValues.Add(_Alias) ;
			pListValues.Add(_AvatarPath) ;
			pListValues.Add(_Category) ;
			pListValues.Add(_AvatarId.ToString()) ;
			pListValues.Add(_Value.ToString()) ;
			pListValues.Add(_Rank.ToString()) ;

			return Json.encode(pListValues) ;
		}

		/// <summary>
		/// Null or empty input leaves the entry unchanged. A list with fewer than seven items, or a
		/// non-numeric avatar, value or rank field, throws inside the try and is only logged.
		/// Fields assigned before the failing index keep their new values, so a partial decode can
		/// leave old and new data mixed.
		/// </summary>
		public void DecodeFromjSon(string strJSon)
		{
			if (!string.IsNullOrEmpty(strJSon))
			{
				try
				{
					List<string> pListValues = Json.decode<List<string>>(strJSon, null) ;
					if(pListValues != null)
					{
						_Id = pListValues[0] ;
						_Alias = pListValues[1] ;
						_AvatarPath = pListValues[2] ;
						_Category = pListValues[3] ;
						_AvatarId = int.Parse(pListValues[4]) ;
						_Value = long.Parse(pListValues[5]) ;
						_Rank = int.Parse(pListValues[6]) ;
					}
				}
				catch (Exception e)
				{
					Debug.LogError("GCFriend -> DecodeFromjSon -> Error = " + e.Message);
				}
			}
		}
	}

	/// <summary>
	/// Holds a reward as its undecoded JSON text plus the quest name. GetRewards decodes json into
	/// GCQuestReward only when rewards are requested.
	/// </summary>
	public class GCRewardRawData
	{
		public string json;
		public string questName;
	}

	/// <summary>
	/// Target of the reward JSON decode in GetRewards. After decoding, questName is overwritten
	/// from the raw data, whatever the JSON contained.
	/// </summary>
	public class GCQuestReward
	{
		public string reward;
		public string type;
		public int value;
		public int time;
		public string questName;
	}


	/// <summary>
	/// These events are static, so a handler stays attached until its subscriber removes it. Each
	/// Fire or Ev helper below checks for null before invoking, so raising with no subscribers does
	/// nothing.
	/// </summary>
	public static event Action							EventPlatformLogInSuccess;
	public static event Action							EventPlatformLoggedForTheFirstTime;

	public static event Action<string>					EventPlatformLogInFailed;

	public static event Action							EventPlatformLogInCanceled;

	public static event Action							EventPlatformLogOutCompleted;


	//friends
	public static event Action<Dictionary<string, GCFriend>>	EventPlatformRetrieveFriendsSuccess;
	/// <summary>
	/// Raised only through FireEventRetrievedNewFriends, and only with a non-empty dictionary.
	/// </summary>
	public static event Action<Dictionary<string, GCFriend>>	EventPlatformRetrievedNewFriends;
	public static event Action<string>							EventPlatformRetrieveFriendsFailed;

	//app friends
	public static event Action									EventPlatformNoAppFriendsRetrieved;

	public static event Action<string>							EventPlatformReportScoreSuccess;

	public static event Action<string>							EventPlatformReportScoreFailed;

	/// <summary>
	/// Carries the leaderboard id together with that leaderboard's friend dictionary.
	/// DelayRetrieveAppFriends passes the same instance stored in m_vPlatformAppFriends, so a
	/// handler that edits it changes the cache.
	/// </summary>
	public static event Action<string, Dictionary<string, GCFriend>>		EventPlatformRetrieveAppFriendsSuccess;
	
	public static event Action<string>							EventPlatformRetrieveAppFriendsFailed;

	public static event Action<GCFriend>						EventPlatformRetrievedUserScoreSuccess;
	public static event Action<string>							EventPlatformRetrievedUserScoreFailed;

	/// <summary>
	/// Raised with the subset of requested ids that were found; an empty list is still reported as
	/// success.
	/// </summary>
	public static event Action<List<GCFriend>>					EventPlatformRetrieveScoresForPlayerIdLoaded;
	public static event Action<string>							EventPlatformRetrieveUsersScoresFailed;

	public static event Action<Dictionary<string, GCFriend>>	EventPlatformRetrieveUsersDataSuccess;

	public static event Action<string>							EventPlatformRetrieveUsersDataFailed;

	public static event Action<GCFriend>						EventPlatformLocalPlayerScoreRetrievedSuccess;
	/// <summary>
	/// The first argument is the leaderboard id and the second is the error text.
	/// </summary>
	public static event Action<string, string>					EventPlatformLocalPlayerScoreRetrievedFailed;

	public static event Action<string>							EventPlatformLoadUserAvatarSuccess;

	public static event Action<string>							EventPlatformLoadUserAvatarFailed;

	public static event Action<Dictionary<string, string>>		EventPlatformRetrieveAliasesSuccess;
	public static event Action<string>							EventPlatformRetrieveAliasesFailed;


	public static event Action<GCQuestReward>					EventPlatformQuestCompleted;

	public static event Action									EventPlatformRewardClaimed;


	/// <summary>
	/// True while a login attempt is outstanding. Both the success handler and the failure handler
	/// clear it.
	/// </summary>
	protected bool m_bIsLoggingIn = false;

	protected bool m_bLoggedIn = false;

	protected bool m_bSystemAllowChallenges = false;

	protected bool m_bCurrentGameCancelWasPressed;


	/// <summary>
	/// Action to run once after the next successful login, set by the ShowPanel methods. The
	/// success handler and the failure handler both clear it, so it runs at most once.
	/// </summary>
	protected Action m_LoginCallback;
	/// <summary>
	/// Variant that takes a string, paired with m_strLoginCallback_val, its argument.
	/// ShowPanelLeaderboard(string) uses it to re-enter itself with the same leaderboard id.
	/// </summary>
	protected Action<string> m_LoginCallback_string;
	protected string m_strLoginCallback_val = string.Empty;

	/// <summary>
	/// Ids of completed quests, restored by LoadCachedQuests without duplicates and saved by
	/// SaveCachedQuests.
	/// </summary>
	protected List<string> m_vCompletedQuests = new List<string>();

	/// <summary>
	/// Friend list keyed by player id. RetrieveFriends and DelayRetrieveAppFriends replace it
	/// wholesale rather than merging into it, and GetAllFriends hands out copies of it.
	/// </summary>
	protected Dictionary<string, GCFriend> m_vPlatformFriends = new Dictionary<string, GCFriend>();

	/// <summary>
	/// Friend lists per leaderboard, keyed by leaderboard id. DelayRetrieveAppFriends clears it
	/// before adding, so the code here leaves at most one leaderboard in it.
	/// </summary>
	protected Dictionary<string, Dictionary<string, GCFriend>> m_vPlatformAppFriends = new Dictionary<string, Dictionary<string, GCFriend>>();

	/// <summary>
	/// Best score per leaderboard name. CacheScore only ever raises a stored value.
	/// </summary>
	protected Dictionary<string, long> m_vCashedLeaderboards = new Dictionary<string, long>();

	/// <summary>
	/// Achievements reported at 100 percent or more. No method here removes an entry, so once an
	/// achievement is in this dictionary, ReportAchievement ignores every later report for it.
	/// </summary>
	protected Dictionary<string, float> m_vCompletedAchievements = new Dictionary<string, float>();

	/// <summary>
	/// Latest reported percent for each achievement, whether completed or not. CacheAchievement
	/// overwrites the value rather than keeping the higher one.
	/// </summary>
	protected Dictionary<string, float> m_vCashedAchievements = new Dictionary<string, float>();

	/// <summary>
	/// Step counts accumulated per event id; CacheEvent adds the new steps to any existing count.
	/// </summary>
	protected Dictionary<string, int> m_vCachedEvents = new Dictionary<string, int>();

	/// <summary>
	/// Last submitted step count per event id; SubmittedEvent overwrites the value rather than
	/// adding to it.
	/// </summary>
	protected Dictionary<string, int> m_vSubmittedEvents = new Dictionary<string, int>();

	/// <summary>
	/// Quest rewards waiting to be claimed, keyed by quest id, still in raw JSON form.
	/// </summary>
	protected Dictionary<string, GCRewardRawData> m_vCachedRewards = new Dictionary<string, GCRewardRawData>();




	#region Platform getters, MonoBehaviour functions

	#region Platform getters
	/// <summary>
	/// Service names are virtual, so a subclass can report its own.
	/// </summary>
	public virtual string	ServiceName					{ get{return "Unity Editor";} }
	public virtual string	ShortServiceName				{ get{return "U3D";} }

	#endregion
	#region MonoBehaviour functions
	/// <summary>
	/// base.Awake decides which instance is the singleton. Only that instance restores the saved
	/// caches, so any other instance keeps empty caches.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (singleton == this)
		{
			// Loads scores first, then achievements, then quests. The three loads use separate
			// PlayerPrefs keys, so their order does not change the result.
			LoadCachedScores();

			LoadCachedAchievements();
			
			LoadCachedQuests();
		}
	}
	
	protected override void OnDestroy()
	{
		if (singleton == this)
		{

		}

		base.OnDestroy();
	}

	/// <summary>
	/// Quitting is handled as a pause, so the caches are written even when no pause callback
	/// arrives before the app exits.
	/// </summary>
	void OnApplicationQuit()
	{
		OnApplicationPause(true);
	}

	//Saves all platform data when the app is sent to background
	protected virtual void OnApplicationPause(bool bPause)
	{
		if ( bPause )
		{
			SaveCashedScores();

			SaveCashedAchievements();

			SaveCachedQuests();
		}
	}
	#endregion

	#endregion





	#region Modify getters and Login

	/// <summary>
	/// Always true in this class. The ShowPanel methods read it to decide whether to start a login
	/// when the user is logged out.
	/// </summary>
	public virtual bool IsServiceReady		{ get{return true;} }

	/// <summary>
	/// Stored in PlayerPrefs, so it lasts across runs, unlike PlatformCurrentGameWasCancelPressed,
	/// which lives only in memory. A failed login sets it and a successful one clears it.
	/// </summary>
	public bool		PlatformWasCancelPressed			{ get{return PlayerPrefs.GetInt("GC_Canceled", 0) == 1;} set{PlayerPrefs.SetInt("GC_Canceled", value ? 1 : 0);} }

	//has the user press Cancel (only cancel) in the current app run?
	public bool		PlatformCurrentGameWasCancelPressed	{ get{return m_bCurrentGameCancelWasPressed;} set{m_bCurrentGameCancelWasPressed = value;} }




	/// <summary>
	/// Virtual, so a subclass can report the real service state instead of the local flag.
	/// </summary>
	public virtual bool		PlatformIsLoggedIn				{ get{return m_bLoggedIn;} }




	//is service login in progress?
	public bool		PlatformIsLoggingIn					{ get{return m_bIsLoggingIn;} protected set{m_bIsLoggingIn = value;} }


	//has the user completed the login and did it succeed at least for the first time in the app's lifetime?
	public static bool	PlatformHasLoggedIn			{ get{return PlayerPrefsWrapper.GetIntSecure("LoggedToGC", 0) > 0;} set{PlayerPrefsWrapper.SetIntSecure("LoggedToGC", value ? 1 : 0);} }


	//starts the platform's login proccess
	public virtual void PlatformLogIn()
	{
		// Login here completes synchronously. The flag is set before EvPlatformLogInSuccess runs,
		// so a pending panel callback that checks PlatformIsLoggedIn takes its logged-in branch
		// instead of calling PlatformLogIn again.
		if (!m_bLoggedIn)
		{
			m_bLoggedIn = true;

			EvPlatformLogInSuccess();
		}
	}

	//ends the platform's login
	public virtual void PlatformLogOut()
	{
		// Logging out while already logged out does nothing and raises no event.
		if (m_bLoggedIn)
		{
			m_bLoggedIn = false;
			
			FireEventPlatformLogOutCompleted();
		}
	}

	/// <summary>
	/// The order matters. Pending callbacks run first; then the cancel flags and the logging-in
	/// flag are cleared; then the first-login event can fire; the general success event is raised
	/// last.
	/// </summary>
	protected virtual void EvPlatformLogInSuccess()
	{
		if (m_LoginCallback != null)
		{
			m_LoginCallback();
		}

		// Cleared after the call, so the callback runs only once. If the callback itself sets a
		// new m_LoginCallback, that new one is discarded here.
		m_LoginCallback = null;


		if (m_LoginCallback_string != null)
		{
			m_LoginCallback_string(m_strLoginCallback_val);
		}

		// The argument and the callback are reset together, so a later login cannot call the
		// string callback with a stale value.
		m_strLoginCallback_val = string.Empty;
		m_LoginCallback_string = null;
		

		PlatformWasCancelPressed = false;
		
		PlatformCurrentGameWasCancelPressed = false;

		m_bIsLoggingIn = false;

		// PlatformHasLoggedIn is read from stored preferences, so the first-login path runs only
		// until that stored flag is set, not once on every run.
		if (!PlatformHasLoggedIn)
		{
			EvPlatformLoggedToGCForTheFirstTime();
		}

		if (EventPlatformLogInSuccess != null)
		{
			EventPlatformLogInSuccess();
		}
	}

	/// <summary>
	/// Stores the flag before raising the event, so a handler that reads PlatformHasLoggedIn
	/// already sees true.
	/// </summary>
	protected virtual void EvPlatformLoggedToGCForTheFirstTime()
	{
		PlatformHasLoggedIn = true;

		FireEventPlatformLoggedForTheFirstTime();
	}

	protected void FireEventPlatformLoggedForTheFirstTime()
	{
		if (EventPlatformLoggedForTheFirstTime != null)
		{
			EventPlatformLoggedForTheFirstTime();
		}
	}

	/// <summary>
	/// Every failure marks cancel as pressed, both for this run and in stored preferences, whatever
	/// the error was. Only messages containing "cancelled" or "disabled" also raise
	/// EventPlatformLogInCanceled, and that happens before the general failure event. strError must
	/// not be null, because Contains is called on it.
	/// </summary>
	protected virtual void EvPlatformPlayerLogInFailed(string strError)
	{
		PlatformWasCancelPressed = true;
		
		PlatformCurrentGameWasCancelPressed = true;

		if ( strError.Contains("cancelled") || strError.Contains("disabled") )
		{
			if (EventPlatformLogInCanceled != null)
			{
				EventPlatformLogInCanceled();
			}
		}

		// Pending panel callbacks are dropped, so a later successful login does not run an action
		// queued before this failure.
		m_LoginCallback = null;
		m_LoginCallback_string = null;
		m_strLoginCallback_val = string.Empty;

		m_bIsLoggingIn = false;

		if (EventPlatformLogInFailed != null)
		{
			EventPlatformLogInFailed(strError);
		}
	}

	/// <summary>
	/// Clears the SilentLogInEnabled preference before notifying listeners, so handlers already see
	/// it cleared.
	/// </summary>
	protected void FireEventPlatformLogOutCompleted()
	{
		PlayerPrefsWrapper.SetInt("SilentLogInEnabled", 0);

		if (EventPlatformLogOutCompleted != null)
		{
			EventPlatformLogOutCompleted();
		}
	}

	#endregion





	#region Modify Other information

	//the platform's user identificator, used to pass an unique identifier to the analytics
	public virtual string		PlayerIdentifier		{ get{return "ID_" + SystemInfo.deviceName + "TestAuto4";} }
	
	//the platform's user alias
	public virtual string		PlayerAlias				{ get{return SystemInfo.deviceName;} }

	protected virtual void SendGCAlias()
	{
	}

	#endregion





	#region User, leaderboard information retrieval functions

	public virtual void LoadProfilePhotoForLocalPlayer()
	{
	}

	#region FriendDataLoading

	/// <summary>
	/// Answers synchronously with a fixed sample entry for the local player: rank 14 and value 100,
	/// tagged with the requested leaderboard id.
	/// </summary>
	public virtual void RetrieveLocalPlayerScore(string strLeaderboardID, bool bOnlyFriends)
	{
		// Score test
		GCFriend gcFacebookFriend = new GCFriend(true, PlayerIdentifier, PlayerAlias, string.Empty);
		gcFacebookFriend._Rank = 14;
		gcFacebookFriend._Value= 100;
		gcFacebookFriend._Category = strLeaderboardID;
		
		FireEventLocalPlayerScoreRetrievedSuccess(gcFacebookFriend);
	}

	protected void FireEventLocalPlayerScoreRetrievedSuccess(GCFriend gcFriend)
	{
		if (EventPlatformLocalPlayerScoreRetrievedSuccess != null)
		{
			EventPlatformLocalPlayerScoreRetrievedSuccess(gcFriend);
		}
	}

	protected void FireEventLocalPlayerScoreRetrievedFailed(string strLeaderboardID, string strError)
	{
		if (EventPlatformLocalPlayerScoreRetrievedFailed != null)
		{
			EventPlatformLocalPlayerScoreRetrievedFailed(strLeaderboardID, strError);
		}
	}

	public int NumFriends
	{
		get
		{
			return m_vPlatformFriends.Count;
		}
	}

	/// <summary>
	/// Counts the leaderboards held in m_vPlatformAppFriends, not the number of friends in them.
	/// </summary>
	public int NumAppFriends
	{
		get
		{
			return m_vPlatformAppFriends.Count;
		}
	}

	/// <summary>
	/// Returns a shallow copy. The dictionary is new, but the GCFriend objects are shared, so
	/// editing an entry changes the cached one.
	/// </summary>
	public Dictionary<string, GCFriend> GetAllFriends()
	{
		return new Dictionary<string, GCFriend>(m_vPlatformFriends);
	}

	/// <summary>
	/// The empty check comes first because Dictionary.ContainsKey throws on a null key.
	/// </summary>
	public bool IsFriend(string strPlayerID)
	{
		return !string.IsNullOrEmpty(strPlayerID) && m_vPlatformFriends.ContainsKey(strPlayerID);
	}

	/// <summary>
	/// Replaces the friend list with the contents of the friends file and fires the success event
	/// synchronously. Parse errors thrown by LoadUsersFromFile escape this call instead of raising
	/// the failure event.
	/// </summary>
	public virtual void RetrieveFriends(bool bLoadProfileImages, bool bLoadLargeProfileImages)
	{
		m_vPlatformFriends = new Dictionary<string, GCFriend>(LoadUsersFromFile("FriendsLeaderboard.txt"));
		
		FireEventRetrieveFriendsSuccess(m_vPlatformFriends);
	}

	/// <summary>
	/// Schedules the load on a coroutine, so results arrive later through
	/// EventPlatformRetrieveAppFriendsSuccess. The catch covers only starting the coroutine, not
	/// errors raised inside it.
	/// </summary>
	public virtual void RetrieveAppFriends(string strLeadernboardID)
	{
		try
		{
			StartCoroutine(DelayRetrieveAppFriends(strLeadernboardID));
		}
		catch (Exception e)
		{
			Debug.LogError(GetType().ToString() + " -> Error -> RetrieveAppFriends -> " + e.Message);
		}
	}

	/// <summary>
	/// Returns the cached instance itself, or null when the id is empty or unknown.
	/// </summary>
	public GCFriend GetFriend(string strFriendID)
	{
		if (!string.IsNullOrEmpty(strFriendID) && m_vPlatformFriends.ContainsKey(strFriendID))
		{
			return m_vPlatformFriends[strFriendID];
		}
		return null;
	}

	/// <summary>
	/// Both ids are checked for empty values, and each dictionary level is checked for its key, so
	/// a lookup with missing data returns null instead of throwing.
	/// </summary>
	public GCFriend GetAppFriend(string strLeaderboardID, string strFriendID)
	{
		if(!string.IsNullOrEmpty(strLeaderboardID) && m_vPlatformAppFriends.ContainsKey(strLeaderboardID) && !string.IsNullOrEmpty(strFriendID) && m_vPlatformAppFriends[strLeaderboardID].ContainsKey(strFriendID))
		{
			return m_vPlatformAppFriends[strLeaderboardID][strFriendID];
		}
		return null;
	}

	/// <summary>
	/// Returns the live dictionary, unlike GetAllFriends, which returns a copy. Returns null when
	/// that leaderboard has not been loaded.
	/// </summary>
	public Dictionary<string, GCFriend> GetAppFriends(string strLeaderboardID)
	{
		if(!string.IsNullOrEmpty(strLeaderboardID) && m_vPlatformAppFriends.ContainsKey(strLeaderboardID))
		{
			return m_vPlatformAppFriends[strLeaderboardID];
		}
		return null;
	}

	public GCFriend GetFriendToBeat(string strLeaderboardID, int nScore)
	{
		return null;
	}

	private IEnumerator DelayRetrieveAppFriends(string strLeadernboardID)
	{
		// Waits a random time between 0.5 and 2 seconds before answering, so callers must handle
		// the success event arriving after their other calls.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2.0f));


		Dictionary<string, GCFriend> app_friends = LoadUsersFromFile("CurrentLeaderboard.txt");
		
		// Clearing before Add matters: Dictionary.Add throws if the leaderboard id is still
		// present from an earlier call.
		m_vPlatformAppFriends.Clear();
		m_vPlatformAppFriends.Add(strLeadernboardID, app_friends);
		// The friend list becomes a new dictionary over the same entries, so both caches share the
		// GCFriend objects but not the dictionaries.
		m_vPlatformFriends = new Dictionary<string, GCFriend>(app_friends);

		FireEventRetrieveAppFriendsSuccess(strLeadernboardID, m_vPlatformAppFriends[strLeadernboardID]);
	}

	/// <summary>
	/// Each line has the form id;alias;value;rank. For example, "p7;Ann;250;3" becomes a friend
	/// with id p7, alias Ann, value 250, rank 3 and an empty avatar path. A line with fewer than
	/// four fields, a non-integer value or rank, or a repeated id throws, and nothing in this
	/// method catches it.
	/// </summary>
	private Dictionary<string, GCFriend> LoadUsersFromFile(string strFileName)
	{
		Dictionary<string, GCFriend> friends = new Dictionary<string, GCFriend>();

		string[] strLines = MineTra.UtilFile.ReadAllLines(Application.dataPath + "/#DebugStuff/" + strFileName);

		foreach(string strLine in strLines)
		{
			if (strLines.Length > 0)
			{
				string[] strSplitedLine = strLine.Split(';');

				friends.Add(strSplitedLine[0], new GCFriend(true, strSplitedLine[0], strSplitedLine[1], string.Empty, Int32.Parse(strSplitedLine[2]), Int32.Parse(strSplitedLine[3])));
			}
		}

		return friends;
	}

	/// <summary>
	/// Sends the ids to HerokuStatistics under the alias key and routes the reply into
	/// EvRetrieveAliasesCompleted, which turns it into events.
	/// </summary>
	public virtual void RetrieveAliases(string[] tPlayersID)
	{
		List<string> vPlayerIDs = new List<string>(tPlayersID);

		
		HerokuStatistics.GetServerHashtable("alias:ggs", vPlayerIDs, EvRetrieveAliasesCompleted);
	}

	/// <summary>
	/// Sends the same request, but the caller's callback receives the raw result, and no alias
	/// event is raised.
	/// </summary>
	public virtual void RetrieveAliases(string[] tPlayersID, Action<bool, Hashtable> EventRetrieveAliasesCompleted)
	{
		List<string> vPlayerIDs = new List<string>(tPlayersID);
		
		
		HerokuStatistics.GetServerHashtable("alias:ggs", vPlayerIDs, EventRetrieveAliasesCompleted);
	}

	/// <summary>
	/// A reply marked as successful but carrying a null table is still reported as a failure. Keys
	/// and values are read with the as operator, so a non-string value becomes a null alias. A
	/// non-string key becomes null, and ContainsKey then throws.
	/// </summary>
	protected void EvRetrieveAliasesCompleted(bool bSuccess, Hashtable vAliases)
	{
		if (bSuccess)
		{
			if (vAliases == null)
			{
				FireEventRetrieveAliasesFailed("EvRetrieveAliasesCompleted = null");
			}
			else
			{
				string	strPlayerID = string.Empty;
				string	strAlias = string.Empty;

				System.Collections.IDictionaryEnumerator Enum = vAliases.GetEnumerator();

				Dictionary<string, string> vAliasControl = new Dictionary<string, string>();

				// Inserts all the aliases from the Ht into vAliasControl
				while (Enum.MoveNext()) 
				{
					strAlias	= Enum.Value as string;
					strPlayerID	= Enum.Key as string;

					if(!vAliasControl.ContainsKey(strPlayerID))
					{
						vAliasControl.Add(strPlayerID, strAlias);
					}
					else
					{
						vAliasControl[strPlayerID] = strAlias;
					}
				}

				if(EventPlatformRetrieveAliasesSuccess != null)
				{
					EventPlatformRetrieveAliasesSuccess(vAliasControl);
				}
			}
		}
		else
		{
			FireEventRetrieveAliasesFailed("EvRetrieveAliasesCompleted -> Failed!");
		}
	}

	protected void FireEventRetrieveAliasesFailed(string strError)
	{
		if (EventPlatformRetrieveAliasesFailed != null)
		{
			EventPlatformRetrieveAliasesFailed(strError);
		}
	}

	protected void FireEventRetrieveAppFriendsSuccess(string strLeaderboardID, Dictionary<string, GCFriend> vAppGCFriends)
	{
		if (EventPlatformRetrieveAppFriendsSuccess != null)
		{
			EventPlatformRetrieveAppFriendsSuccess(strLeaderboardID, vAppGCFriends);
		}
	}

	protected void FireEventRetrieveFriendsSuccess(Dictionary<string, GCFriend> vFriends)
	{
		if (EventPlatformRetrieveFriendsSuccess != null)
		{
			EventPlatformRetrieveFriendsSuccess(vFriends);
		}
	}

	/// <summary>
	/// Suppresses the event for an empty dictionary. vFriends must not be null, because Count is
	/// read before the listener check.
	/// </summary>
	protected void FireEventRetrievedNewFriends(Dictionary<string, GCFriend> vFriends)
	{
		if ((vFriends.Count > 0) && (EventPlatformRetrievedNewFriends != null))
		{
			EventPlatformRetrievedNewFriends(vFriends);
		}
	}

	protected void FireEventRetrieveFriendsFailed(string strError)
	{
		if (EventPlatformRetrieveFriendsFailed != null)
		{
			EventPlatformRetrieveFriendsFailed(strError);
		}
	}

	protected void EvRetrievedAppFriendsFailed(string strError)
	{
		if (EventPlatformRetrieveAppFriendsFailed != null)
		{
			EventPlatformRetrieveAppFriendsFailed(strError);
		}
	}

	protected void FireEventNoAppFriendsRetrieved()
	{
		if (EventPlatformNoAppFriendsRetrieved != null)
		{
			EventPlatformNoAppFriendsRetrieved();
		}
	}

	protected void FireEventQuestCompleted(GCQuestReward gcReward)
	{
		if (EventPlatformQuestCompleted != null)
		{
			EventPlatformQuestCompleted(gcReward);
		}
	}
	#endregion

	#region user data Function

	/// <summary>
	/// Retrieves the users data
	/// </summary>
	/// <param name="strPlayerIdArray"> 
	///			the requested user's identificators </param>
	/// <param name="bLoadProfileImages"> 
	///			if this user's avatar should be loaded </param>
	/// <param name="bLoadLargeProfileImages"> 
	///			if the avatar to load must be the large size </param>
	public virtual void RetrieveUsersData(string[] strPlayerIdArray, bool bLoadProfileImages, bool bLoadLargeProfileImages)
	{
		// Answers from the cached friend list. The friends event fires before the users-data
		// event, and both receive the same live dictionary instance.
		FireEventRetrieveFriendsSuccess(m_vPlatformFriends);

		FireEventRetrieveUsersDataSuccess(m_vPlatformFriends);
	}

	/// <summary>
	/// Returns true when at least one handler is subscribed to the users-data success event.
	/// </summary>
	protected bool HasEventRetrieveUsersDataSuccessListeners()
	{
		return EventPlatformRetrieveUsersDataSuccess != null;
	}

	public virtual Texture2D GetUserAvatar(string strUserID)
	{
		Texture2D texture = null;
		return texture;
	}

	public virtual void ReleaseAvatars()
	{
	}

	protected void FireEventRetrieveUsersDataSuccess(Dictionary<string, GCFriend> vUsers)
	{
		if (EventPlatformRetrieveUsersDataSuccess != null)
		{
			EventPlatformRetrieveUsersDataSuccess(vUsers);
		}
	}

	/// <summary>
	/// A failure is reported on the friends failure event first and then on the users-data failure
	/// event.
	/// </summary>
	protected virtual void EvRetrieveUsersDataFailed(string strError)
	{
		FireEventRetrieveFriendsFailed(strError);

		if (EventPlatformRetrieveUsersDataFailed != null)
		{
			EventPlatformRetrieveUsersDataFailed(strError);
		}
	}

	protected void FireEventLoadUserAvatarSuccess(string strUserID)
	{
		if (EventPlatformLoadUserAvatarSuccess != null)
		{
			EventPlatformLoadUserAvatarSuccess(strUserID);
		}
	}

	protected void FireEventLoadUserAvatarFailed(string strError)
	{
		if (EventPlatformLoadUserAvatarFailed != null)
		{
			EventPlatformLoadUserAvatarFailed(strError);
		}
	}
	#endregion
	#endregion





	#region Modify score information
	
	/// <summary>
	/// Caches the score first, so it is kept even when the user is not logged in. The success event
	/// fires only when logged in; otherwise no event fires. IDFacebookWrapper receives the score
	/// cast to int.
	/// </summary>
	public virtual void ReportScore(long lScore, string strLeaderboardName, bool bReportOnFacebook)
	{
		CacheScore(lScore, strLeaderboardName);

		if (bReportOnFacebook)
		{
			IDFacebookWrapper.singleton.ReportScore((int)lScore, strLeaderboardName);
		}

		if (PlatformIsLoggedIn)
		{
			FireEventReportScoreSuccess(strLeaderboardName);
		}
	}

	public virtual void SubmitCachedScores()
	{
	}

	/// <summary>
	/// Writes the count, then one indexed id and value pair per entry, in dictionary order. For
	/// example, two entries give NumCashedLeaderboard 2 plus Leaderboard_id0/Leaderboard_val0 and
	/// Leaderboard_id1/Leaderboard_val1. With an empty cache nothing is written, so the count of 0
	/// stored by LoadCachedScores remains. Values are cast to int for storage.
	/// </summary>
	protected void SaveCashedScores()
	{
		int nNumCashedReports = m_vCashedLeaderboards.Count;

		if (nNumCashedReports > 0)
		{
			PlayerPrefsWrapper.SetIntSecure("NumCashedLeaderboard", nNumCashedReports);

			int i = 0;
			foreach (string leaderboardId in m_vCashedLeaderboards.Keys)
			{
				PlayerPrefsWrapper.SetStringSecure("Leaderboard_id" + i, leaderboardId);
				PlayerPrefsWrapper.SetIntSecure("Leaderboard_val" + i, (int)m_vCashedLeaderboards[leaderboardId]);

				++i;
			}
		}
	}

	/// <summary>
	/// Merges the saved entries through CacheScore, so a higher score already in memory wins. It
	/// then stores a count of 0, so these entries are not loaded again unless they are saved again.
	/// The indexed keys are left in place.
	/// </summary>
	protected void LoadCachedScores()
	{
		int nNumCashedReports = PlayerPrefsWrapper.GetIntSecure("NumCashedLeaderboard", 0);

		string strLeaderboardID = string.Empty;

		for (int i = 0; i < nNumCashedReports; ++i)
		{
			strLeaderboardID = PlayerPrefsWrapper.GetStringSecure("Leaderboard_id" + i, string.Empty);

			if (strLeaderboardID != string.Empty)
			{
				CacheScore(PlayerPrefsWrapper.GetIntSecure("Leaderboard_val" + i, 0), strLeaderboardID);
			}
		}

		PlayerPrefsWrapper.SetIntSecure("NumCashedLeaderboard", 0);
	}

	/// <summary>
	/// Keeps the maximum. Caching 300 and then 200 for the same leaderboard leaves 300; caching 300
	/// and then 450 leaves 450.
	/// </summary>
	protected void CacheScore(long lScore, string strLeaderboardName)
	{
		if (!m_vCashedLeaderboards.ContainsKey(strLeaderboardName))
		{
			m_vCashedLeaderboards.Add(strLeaderboardName, lScore);
		}
		else if (m_vCashedLeaderboards[strLeaderboardName] < lScore)
		{
			m_vCashedLeaderboards[strLeaderboardName] = lScore;
		}
	}


	/// <summary>
	/// Answers synchronously with a fixed sample entry: alias "Alias_" plus the user id, rank 7,
	/// value 1000, tagged with the requested leaderboard.
	/// </summary>
	public virtual void RetrieveUserScore(string strLeaderboardID, string strUserID)
	{
		GCFriend gcFacebookFriend = new GCFriend(true, strUserID, "Alias_" + strUserID, string.Empty);
		gcFacebookFriend._Rank = 7;
		gcFacebookFriend._Value= 1000;
		gcFacebookFriend._Category = strLeaderboardID;
		
		FireEventRetrieveUserScoreSuccess(gcFacebookFriend);
	}

	/// <summary>
	/// Reads the friends file again on each call instead of using the cache. Requested ids that are
	/// not in the file are skipped. strUsersIdArray must not be null.
	/// </summary>
	public virtual void RetrieveUsersScores(string[] strUsersIdArray, string strLeaderboardId)
	{
		List<GCFriend> friendsScoresList = new List<GCFriend>();

		Dictionary<string,GCFriend> friendDic = new Dictionary<string, GCFriend>( LoadUsersFromFile("FriendsLeaderboard.txt") );

		for (int i = 0; i < strUsersIdArray.Length; ++i)
		{
			if(friendDic.ContainsKey( strUsersIdArray[i] ))
			{
				friendsScoresList.Add( friendDic[strUsersIdArray[i]] );
			}
		}

		FireEventRetrieveUsersScoresSuccess(friendsScoresList);
	}
	
	protected void FireEventReportScoreSuccess(string strCategory)
	{
		if (EventPlatformReportScoreSuccess != null)
		{
			EventPlatformReportScoreSuccess(strCategory);
		}
	}
	
	
	protected void FireEventReportScoreFailed(string strError)
	{
		if (EventPlatformReportScoreFailed != null)
		{
			EventPlatformReportScoreFailed(strError);
		}
	}
	
	protected void FireEventRetrieveUserScoreSuccess(GCFriend gcFriend)
	{
		if (EventPlatformRetrievedUserScoreSuccess != null)
		{
			EventPlatformRetrievedUserScoreSuccess(gcFriend);
		}
	}

	protected void FireEventRetrieveUsersScoresSuccess(List<GCFriend> vFriendsScores)
	{
		if (EventPlatformRetrieveScoresForPlayerIdLoaded != null)
		{
			EventPlatformRetrieveScoresForPlayerIdLoaded(vFriendsScores);
		}
	}
	
	protected void FireEventRetrieveUserScoreFailed(string strError)
	{
		if (EventPlatformRetrievedUserScoreFailed != null)
		{
			EventPlatformRetrievedUserScoreFailed(strError);
		}
	}

	protected void FireEventRetrieveUsersScoresFailed(string strError)
	{
		if (EventPlatformRetrieveUsersScoresFailed != null)
		{
			EventPlatformRetrieveUsersScoresFailed(strError);
		}
	}


	#endregion





	#region Modify achievement information

	#region Platform Functions

	public virtual void RevealAchievement(string strAchievementID)
	{
		// Not used in UnityEditor
	}

	/// <summary>
	/// Only achievements reported at 100 percent or more count as completed; a partial report does
	/// not.
	/// </summary>
	public virtual bool IsAchievementCompleted(string strAchievementID)
	{
		return m_vCompletedAchievements.ContainsKey(strAchievementID);
	}

	/// <summary>
	/// Reports the achievement as fully complete, at 100 percent.
	/// </summary>
	public virtual void ReportAchievement(string strAchievementID)
	{
		ReportAchievement(strAchievementID, 100.0f);
	}

	/// <summary>
	/// Converts progress to a percent capped at 100. For example, 3 of 4 gives 75, and 5 of 4 gives
	/// 100. With a max of 0, a current of 0 takes the else branch and gives 100.
	/// </summary>
	public virtual void ReportAchievement(string strAchievementID, float fCurrentValue, float fMaxValue)
	{
		if (fCurrentValue < fMaxValue)
		{
			ReportAchievement(strAchievementID, 100.0f * fCurrentValue / fMaxValue);
		}
		else
		{
			ReportAchievement(strAchievementID, 100.0f);
		}
	}

	/// <summary>
	/// Once an achievement is in m_vCompletedAchievements, every later report is ignored, including
	/// the cache update. Otherwise the percent is cached whatever its value, and a value of 100 or
	/// more also marks the achievement complete.
	/// </summary>
	public virtual void ReportAchievement(string strAchievementID, float fPercent)
	{
		if ( !m_vCompletedAchievements.ContainsKey(strAchievementID) )
		{
			if (fPercent >= 100.0f)
			{
				m_vCompletedAchievements.Add(strAchievementID, fPercent);
			}

			CacheAchievement(strAchievementID, fPercent);

			if (PlatformIsLoggedIn)
			{
			}
		}
	}

	protected virtual void SubmitCachedAchievements()
	{
	}

	/// <summary>
	/// Cached percents are written only when there are any. The completed list is always written,
	/// skipping entries whose value is exactly 0. Its stored count is the number actually written,
	/// so the indices stay contiguous from 0.
	/// </summary>
	protected void SaveCashedAchievements()
	{
		int nNumCashedReports = m_vCashedAchievements.Count;

		if (nNumCashedReports > 0)
		{
			Dictionary<string, float>.Enumerator CashedAchievementsEnum = m_vCashedAchievements.GetEnumerator();

			PlayerPrefsWrapper.SetIntSecure("NumCashedAchievements", nNumCashedReports);

			int i = 0;
			while (CashedAchievementsEnum.MoveNext())
			{
				PlayerPrefsWrapper.SetStringSecure("Achieve_Cashed_id" + i, CashedAchievementsEnum.Current.Key);
				PlayerPrefsWrapper.SetFloatSecure("Achieve_Cashed_val" + i, CashedAchievementsEnum.Current.Value);

				++i;
			}
		}

		int NumCompletedAchievements = 0;

		Dictionary<string, float>.Enumerator CompletedAchievementsEnum = m_vCompletedAchievements.GetEnumerator();
		
		while (CompletedAchievementsEnum.MoveNext())
		{
			if (CompletedAchievementsEnum.Current.Value != 0f)
			{
				PlayerPrefsWrapper.SetStringSecure("Achieve_Complete_id" + NumCompletedAchievements, CompletedAchievementsEnum.Current.Key);
				PlayerPrefsWrapper.SetFloatSecure("Achieve_Complete_val" + NumCompletedAchievements, CompletedAchievementsEnum.Current.Value);
					
				++NumCompletedAchievements;
			}
		}

		PlayerPrefsWrapper.SetIntSecure("NumCompletedAchievements", NumCompletedAchievements);

	}

	/// <summary>
	/// Restores the cached percents and the completed set. A stored completed value below 100 is
	/// not restored as completed; this includes the default of 0 returned for a missing key. Unlike
	/// the score counts, the stored counts here are not reset after loading.
	/// </summary>
	protected void LoadCachedAchievements()
	{
		int nNumCashedReports = PlayerPrefsWrapper.GetIntSecure("NumCashedAchievements", 0);
		
		string strAchievementID = string.Empty;
		
		for (int i = 0; i < nNumCashedReports; ++i)
		{
			strAchievementID = PlayerPrefsWrapper.GetStringSecure("Achieve_Cashed_id" + i, string.Empty);
			
			if (strAchievementID != string.Empty)
			{
				CacheAchievement(strAchievementID, PlayerPrefsWrapper.GetFloatSecure("Achieve_Cashed_val" + i, 0f));
			}
		}

		int nNumCompletedReports = PlayerPrefsWrapper.GetIntSecure("NumCompletedAchievements", 0);
		
		float fAchivementPercent = 0f;

		for (int i = 0; i < nNumCompletedReports; ++i)
		{
			strAchievementID = PlayerPrefsWrapper.GetStringSecure("Achieve_Complete_id" + i, string.Empty);

			if (strAchievementID != string.Empty)
			{
				fAchivementPercent = PlayerPrefsWrapper.GetFloatSecure("Achieve_Complete_val" + i, 0f);

				if(!m_vCompletedAchievements.ContainsKey(strAchievementID))
				{
					if(fAchivementPercent >= 100.0f)
					{
						m_vCompletedAchievements.Add(strAchievementID, PlayerPrefsWrapper.GetFloatSecure("Achieve_Complete_val" + i, 0f));
					}
				}
			}
		}
	}

	/// <summary>
	/// Overwrites with the latest percent, so a lower report replaces a higher one. For example, 60
	/// and then 40 leaves 40.
	/// </summary>
	protected void CacheAchievement(string strAchievementName, float fPercent)
	{
		if (m_vCashedAchievements.ContainsKey(strAchievementName))
		{
			m_vCashedAchievements[strAchievementName] = fPercent;
		}
		else
		{
			m_vCashedAchievements.Add(strAchievementName, fPercent);
		}
	}

	public virtual void ResetAchievements()
	{
	}
	#endregion
	#endregion





	#region Modify Pound Resource Manager Functions
	public virtual void IncrementEvent(string strEventID, int nSteps)
	{
	}

	public virtual void SubmitCachedEvents()
	{
		// Not used in Unity Editor
	}

	/// <summary>
	/// Writes four independent blocks (rewards, cached events, submitted events, completed quests),
	/// each as a count plus indexed keys, and i restarts at 0 for each block. An empty collection
	/// writes nothing, so its previously stored count remains. The exception is rewards, whose
	/// count ClearRewards sets to 0.
	/// </summary>
	protected void SaveCachedQuests()
	{
		int i = 0;
		
		int nNumRewards = m_vCachedRewards.Count;

		if (nNumRewards > 0)
		{
			Dictionary<string, GCRewardRawData>.Enumerator CachedRewardsEnum = m_vCachedRewards.GetEnumerator();
			
			PlayerPrefsWrapper.SetIntSecure("NumCachedRewards", nNumRewards);

			while (CachedRewardsEnum.MoveNext())
			{
				GCRewardRawData gcRewardRawData = CachedRewardsEnum.Current.Value;

				PlayerPrefsWrapper.SetStringSecure("Reward_Cached_id" + i, CachedRewardsEnum.Current.Key);
				PlayerPrefsWrapper.SetStringSecure("Reward_Cached_val" + i, gcRewardRawData.json);
				PlayerPrefsWrapper.SetStringSecure("Reward_Cached_name" + i, gcRewardRawData.questName);
				
				++i;
			}
		}
		
		nNumRewards = m_vCachedEvents.Count;
		
		if (nNumRewards > 0)
		{
			Dictionary<string, int>.Enumerator CachedEventsEnum = m_vCachedEvents.GetEnumerator();
			
			PlayerPrefsWrapper.SetIntSecure("NumCachedEvents", nNumRewards);
			
			i = 0;
			while (CachedEventsEnum.MoveNext())
			{
				PlayerPrefsWrapper.SetStringSecure("Event_Cached_id" + i, CachedEventsEnum.Current.Key);
				PlayerPrefsWrapper.SetIntSecure("Event_Cached_val" + i, CachedEventsEnum.Current.Value);
				
				++i;
			}
		}
		
		nNumRewards = m_vSubmittedEvents.Count;
		
		if (nNumRewards > 0)
		{
			Dictionary<string, int>.Enumerator SubmittedEventsEnum = m_vSubmittedEvents.GetEnumerator();
			
			PlayerPrefsWrapper.SetIntSecure("NumSubmittedEvents", nNumRewards);
			
			i = 0;
			while (SubmittedEventsEnum.MoveNext())
			{
				PlayerPrefsWrapper.SetStringSecure("Event_Submitted_id" + i, SubmittedEventsEnum.Current.Key);
				PlayerPrefsWrapper.SetIntSecure("Event_Submitted_val" + i, SubmittedEventsEnum.Current.Value);
				
				++i;
			}
		}
		
		nNumRewards = m_vCompletedQuests.Count;
		
		if (nNumRewards > 0)
		{
			List<string>.Enumerator CompletedQuestsEnum = m_vCompletedQuests.GetEnumerator();
			
			PlayerPrefsWrapper.SetIntSecure("NumCompletedQuests", nNumRewards);
			
			i = 0;
			while (CompletedQuestsEnum.MoveNext())
			{
				PlayerPrefsWrapper.SetStringSecure("Quest_Completed_id" + i, CompletedQuestsEnum.Current);
				
				++i;
			}
		}
	}

	/// <summary>
	/// A reward is kept only when both its id and its JSON are non-empty. Dictionary.Add throws if
	/// that reward id is already cached, so this load must run before any CacheReward call. Events
	/// are summed through CacheEvent, submitted counts are overwritten through SubmittedEvent, and
	/// duplicate completed quest ids are skipped.
	/// </summary>
	protected virtual void LoadCachedQuests()
	{
		int nNumCachedRewards = PlayerPrefsWrapper.GetIntSecure("NumCachedRewards", 0);

		GCRewardRawData gcRewardRawData = null;
		
		string strRequestID = string.Empty;

		for (int i = 0; i < nNumCachedRewards; ++i)
		{
			gcRewardRawData = new GCRewardRawData();
			strRequestID = PlayerPrefsWrapper.GetStringSecure("Reward_Cached_id" + i, string.Empty);
			gcRewardRawData.json = PlayerPrefsWrapper.GetStringSecure("Reward_Cached_val" + i, string.Empty);
			gcRewardRawData.questName = PlayerPrefsWrapper.GetStringSecure("Reward_Cached_name" + i, string.Empty);

			if ( (strRequestID != string.Empty) && (gcRewardRawData.json != string.Empty) )
			{
				m_vCachedRewards.Add(strRequestID, gcRewardRawData);
			}
		}
		
		int nNumEvents = PlayerPrefsWrapper.GetIntSecure("NumCachedEvents", 0);
		
		string strEventID = string.Empty;
		
		for (int i = 0; i < nNumEvents; ++i)
		{
			strEventID = PlayerPrefsWrapper.GetStringSecure("Event_Cached_id" + i, string.Empty);
			
			if (strEventID != string.Empty)
			{
				CacheEvent(strEventID, PlayerPrefsWrapper.GetIntSecure("Event_Cached_val" + i, 0));
			}
		}

		nNumEvents = PlayerPrefsWrapper.GetIntSecure("NumSubmittedEvents", 0);
		
		for (int i = 0; i < nNumEvents; ++i)
		{
			strEventID = PlayerPrefsWrapper.GetStringSecure("Event_Submitted_id" + i, string.Empty);
			
			if (strEventID != string.Empty)
			{
				SubmittedEvent(strEventID, PlayerPrefsWrapper.GetIntSecure("Event_Submitted_val" + i, 0));
			}
		}
		
		int nNumCompletedQuests = PlayerPrefsWrapper.GetIntSecure("NumCompletedQuests", 0);
		
		strRequestID = string.Empty;
		
		for (int i = 0; i < nNumCompletedQuests; ++i)
		{
			strRequestID = PlayerPrefsWrapper.GetStringSecure("Quest_Completed_id" + i, string.Empty);
			
			if (strRequestID != string.Empty)
			{
				if ( !m_vCompletedQuests.Contains(strRequestID) )
				{
					m_vCompletedQuests.Add(strRequestID);
				}
			}
		}
	}

	/// <summary>
	/// Decodes every cached reward again on each call, skipping empty JSON and entries that decode
	/// to null. The cache is not changed, so rewards remain until ClearRewards runs.
	/// </summary>
	public List<GCQuestReward> GetRewards()
	{
		List<GCQuestReward> LRewards = new List<GCQuestReward>();

		foreach (KeyValuePair<string, GCRewardRawData> pair in m_vCachedRewards)
		{
			if (!string.IsNullOrEmpty(pair.Value.json))
			{
				GCQuestReward gcReward = Json.decode<GCQuestReward>(pair.Value.json, null);

				if(gcReward != null)
				{
					gcReward.questName = pair.Value.questName;
					LRewards.Add(gcReward);
				}
			}
		}

		return LRewards;
	}

	/// <summary>
	/// Clears the rewards in memory and stores a count of 0 at once. Rewards then do not return on
	/// the next start even if no pause save runs before exit, because SaveCachedQuests writes
	/// nothing for an empty collection.
	/// </summary>
	public void ClearRewards()
	{
		m_vCachedRewards.Clear();
		
		PlayerPrefsWrapper.SetIntSecure("NumCachedRewards", 0);
	}

	/// <summary>
	/// Adds steps to the existing count: 3 and then 2 for the same event gives 5.
	/// </summary>
	protected void CacheEvent(string strEventID, int nSteps)
	{
		if (m_vCachedEvents.ContainsKey(strEventID))
		{
			m_vCachedEvents[strEventID] += nSteps;
		}
		else
		{
			m_vCachedEvents.Add(strEventID, nSteps);
		}
	}
	
	/// <summary>
	/// Overwrites the stored count: 3 and then 2 for the same event leaves 2.
	/// </summary>
	protected void SubmittedEvent(string strEventID, int nSteps)
	{
		if (m_vSubmittedEvents.ContainsKey(strEventID))
		{
			m_vSubmittedEvents[strEventID] = nSteps;
		}
		else
		{
			m_vSubmittedEvents.Add(strEventID, nSteps);
		}
	}
	
	/// <summary>
	/// For a known quest id, the existing raw-data object is updated in place; otherwise a new one
	/// is added. A later reward for the same quest replaces the earlier one rather than being added
	/// alongside it.
	/// </summary>
	public void CacheReward(string strQuestID, string strQuestName, string json)
	{
		if (m_vCachedRewards.ContainsKey(strQuestID))
		{
			m_vCachedRewards[strQuestID].json = json;
			m_vCachedRewards[strQuestID].questName = strQuestName;
		}
		else
		{
			GCRewardRawData gcRewardRawData = new GCRewardRawData();
			gcRewardRawData.json = json;
			gcRewardRawData.questName = strQuestName;
			m_vCachedRewards.Add(strQuestID, gcRewardRawData);
		}
	}

	protected void LaunchEventRewardClaimed()
	{
		if (EventPlatformRewardClaimed != null)
		{
			EventPlatformRewardClaimed();
		}
	}
	#endregion





	#region FB Challenges Functions, C# allows only OS6+

	public bool SystemAllowChallenges		{ get{return m_bSystemAllowChallenges;} }

	/// <summary>
	/// Static, so it can be called without the singleton. It asks SystemManager whether the OS
	/// version is at least 6.0.
	/// </summary>
	public static bool CanSendChallengeOsVersion()
	{
		return SystemManager.IsMinOSVersion(6.0f);
	}

	public virtual void IssueScoreChallenge(int nScore, int nContext, string strLeaderboardId, string[] tPlayerIds, string strMessage)
	{
	}
	#endregion





	#region Check for user input functions

	/// <summary>
	/// Reachability is checked before login, so with no connection only the connection alert is
	/// shown, even when the user is also logged out. Returns true only when the network is
	/// reachable and the user is logged in.
	/// </summary>
	public bool CheckCanSubmitData(bool bShowAlert)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (bShowAlert)
			{
				IDEtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "No internet connection!", new string[]{"OK"});
			}
			return false;
		}
		
		if (!PlatformIsLoggedIn)
		{
			if (bShowAlert)
			{
				IDEtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "Please login to Game Center!", new string[]{"OK"});
			}
			return false;
		}
		return true;
	}



	public virtual void ShowPanelLeaderboard()
	{
		// When logged in, this submits the cached scores. When logged out and the service is
		// ready, the method queues itself as the login callback and logs in, so after success it
		// runs again and takes the logged-in branch. When the service is not ready, nothing
		// happens.
		if (PlatformIsLoggedIn)
		{
			SubmitCachedScores();
		}
		else if (IsServiceReady)
		{
			m_LoginCallback = ShowPanelLeaderboard;
			PlatformLogIn();
		}
	}

	public virtual void ShowPanelLeaderboard(string strLeaderboardID)
	{
		if (PlatformIsLoggedIn)
		{
			SubmitCachedScores();
		}
		else if (IsServiceReady)
		{
			// The method group converts to Action<string> and so selects this overload. Storing
			// the id lets the re-entry after login use the same leaderboard.
			m_LoginCallback_string = ShowPanelLeaderboard;
			m_strLoginCallback_val = strLeaderboardID;
			PlatformLogIn();
		}
	}

	public virtual void ShowPanelAchievements()
	{
		if (PlatformIsLoggedIn)
		{
			// Follows the same flow as ShowPanelLeaderboard, but submits cached achievements once
			// logged in.
			SubmitCachedAchievements();
		}
		else if (IsServiceReady)
		{
			m_LoginCallback = ShowPanelAchievements;
			PlatformLogIn();
		}
	}

	public virtual void ShowPanelQuests()
	{
		if (PlatformIsLoggedIn)
		{
			// Follows the same flow as ShowPanelLeaderboard, but submits cached events once logged
			// in.
			SubmitCachedEvents();
		}
		else if (IsServiceReady)
		{
			m_LoginCallback = ShowPanelQuests;
			PlatformLogIn();
		}
	}

	public virtual void ShowPanel()
	{
	}
	#endregion



	//ejemplo de como loggear cosas

	[System.Diagnostics.Conditional ("DEBUG_GC")]
	public static void Log(string strLog)
	{
		// Because of the Conditional attribute, calls to this method, and the evaluation of their
		// arguments, happen only when DEBUG_GC is defined for the calling code.
		Debug.Log(strLog);
	}
}
