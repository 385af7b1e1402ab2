/*
 * Connects the game's shared game-center layer to Google Play Games through the Prime31 plugin.
 * Requests go out as PlayGameServices calls, and results come back as GPGManager events that the
 * Ev* methods handle. Fixed maps turn game-side names for leaderboards, achievements and events
 * into service IDs, and inverse maps turn the IDs in callbacks back into game names. Scores,
 * achievements and event counts are cached before sending, then removed from the cache or
 * reconciled with it as callbacks arrive, so they can be sent again after sign-in. Friend data
 * comes from leaderboard score lists. Avatars are downloaded by URL, written to <playerId>.jpg
 * under persistentDataPath/Avatars, and read back from there when a download fails.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;

using Prime31;

public class IDGameCenterWrapperAndroid : IDGameCenterWrapper
{		
	#region Constants
	public const string GOOGLE_PLAY_CLIENT_ID = "YOUR_GOOGLE_PLAY_CLIENT_ID.apps.googleusercontent.com";
	
	#endregion
	
	#region Members
	
	bool m_bPlayerAuthentificated = false;
	/// <summary>
	/// Counts the leaderboard score loads still outstanding for the current RetrieveFriends call.
	/// The load handlers fire the friends-complete events only when it drops to zero. A load
	/// started by RetrieveUserScore leaves it unchanged, so on its own that load does not fire
	/// those events.
	/// </summary>
	int m_nCounterFriendsLeaderboards = 0;
	
	/// <summary>
	/// Each map goes from a game-side name to a service ID. The matching inverse map is filled in
	/// Awake and translates the IDs received in callbacks.
	/// </summary>
	Dictionary<string, string> m_vLeaderboadDictionary;
	Dictionary<string, string> m_vInvertLeaderboadDictionary;
	Dictionary<string, string> m_vAchiementDictionary;
	Dictionary<string, string> m_vInvertAchiementDictionary;
	Dictionary<string, string> m_vEventDictionary;
	Dictionary<string, string> m_vInvertEventDictionary;

	/// <summary>
	/// Holds the pending single-player score request set by RetrieveUserScore. An empty player ID
	/// means no request is pending, and EvRetrievedAppFriendsSuccess or EvRetrievedAppFriendsFailed
	/// clears both fields once the request is answered.
	/// </summary>
	string m_strIDRetrievePlayerScore = string.Empty;
	string m_strLeaderboardIDRetrievePlayerScore = string.Empty;
	/// <summary>
	/// Set by RetrieveUsersData and used once the friend loads finish. These are the player IDs to
	/// report back and whether to request their avatars.
	/// </summary>
	bool m_bRetrieveAvatars = false;
	List<string>m_vRetrieveFriendsData = new List<string>();
	
	GPGPlayerInfo m_PlayerInfo = null;
	
	Dictionary<string, Texture2D> m_vPlayersAvatars = new Dictionary<string, Texture2D>();
	string m_strAvatarsPath = "";
		
	#endregion
	
	#region Implement IDGameCenterWrapper
	public IDGameCenterWrapperAndroid() : base()
	{		
		
	}
	
	public override string ServiceName
	{
		get{ return "GOOGLE PLAY SERVICES"; }
	}
	
	public override string ShortServiceName
	{
		get{ return "g+"; }
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		
		// Only the singleton instance subscribes and initialises, so a duplicate instance does not
		// handle every service event a second time. OnDestroy applies the same check before
		// unsubscribing.
		if(this == TSingleton<IDGameCenterWrapper>.singleton)
		{
		
			// listen to all the events so that we can inform the player of whats happening
			GPGManager.authenticationSucceededEvent += EvLogInSuccess;
			GPGManager.userSignedOutEvent += EvLogOutSuccess;
			GPGManager.authenticationFailedEvent += EvPlatformPlayerLogInFailed;
			
			GPGManager.loadScoresSucceededEvent += EvRetrievedAppFriendsSuccess;
			GPGManager.loadScoresFailedEvent += EvRetrievedAppFriendsFailed;
			
			GPGManager.loadPlayerCompletedEvent += EvloadPlayerCompleted;
			
			GPGManager.submitScoreSucceededEvent += EvReportScoreSuccess;
			GPGManager.submitScoreFailedEvent += EvReportScoreFailed;
			
			GPGManager.unlockAchievementSucceededEvent += EvAwardAchievementSucceeded;
			
			GPGManager.allEventsLoadedEvent += EvAllEventsLoaded;
			
			GPGManager.questCompletedEvent += EvQuestCompleted;
			GPGManager.questClaimedRewardsForQuestMilestoneEvent += EvQuestClaimedRewardsForQuestMilestone;
			GPGManager.questListLauncherAcceptedQuestEvent += EvQuestListLauncherAcceptedQuest;

			GPGManager.revealAchievementSucceededEvent += EvRevealAchievementSuccess;
			GPGManager.revealAchievementFailedEvent += EvRevealAchievementFailed;

			
			m_vLeaderboadDictionary = new Dictionary<string, string>()
			{
				{"GlobalHS","CgkIqLeu8pkYEAIQBg"},
			};
			
			// Add throws ArgumentException when two names share a service ID, so each ID in the
			// forward map must be unique or Awake stops here.
			m_vInvertLeaderboadDictionary = new Dictionary<string, string>();
			
			foreach(KeyValuePair<string, string> kvPair in m_vLeaderboadDictionary)
			{
				m_vInvertLeaderboadDictionary.Add(kvPair.Value, kvPair.Key);
			}
			
			m_vAchiementDictionary = new Dictionary<string, string>()
			{
				{"SFA_00","CgkIqLeu8pkYEAIQDw"},
				{"SFA_01","CgkIqLeu8pkYEAIQEA"},
				{"SFA_02","CgkIqLeu8pkYEAIQEQ"},
				{"SFA_03","CgkIqLeu8pkYEAIQEg"},
				{"SFA_04","CgkIqLeu8pkYEAIQEw"},
				{"SFA_05","CgkIqLeu8pkYEAIQFA"},
				{"SFA_06","CgkIqLeu8pkYEAIQFQ"},
				{"SFA_07","CgkIqLeu8pkYEAIQFg"},
				{"SFA_08","CgkIqLeu8pkYEAIQFw"},
				{"SFA_09","CgkIqLeu8pkYEAIQGA"},
				{"SFA_10","CgkIqLeu8pkYEAIQGQ"},
				{"SFA_11","CgkIqLeu8pkYEAIQGg"},
				{"SFA_12","CgkIqLeu8pkYEAIQGw"},
				{"SFA_13","CgkIqLeu8pkYEAIQHA"},
				{"SFA_14","CgkIqLeu8pkYEAIQHQ"},
				{"SFA_15","CgkIqLeu8pkYEAIQHg"},
				{"SFA_16","CgkIqLeu8pkYEAIQHw"},
				{"SFA_17","CgkIqLeu8pkYEAIQIA"},
				{"SFA_18","CgkIqLeu8pkYEAIQIQ"},
				{"SFA_19","CgkIqLeu8pkYEAIQIg"},
				{"SFA_20","CgkIqLeu8pkYEAIQIw"},
				{"SFA_21","CgkIqLeu8pkYEAIQJA"},
				{"SFA_22","CgkIqLeu8pkYEAIQJQ"},
				{"SFA_23","CgkIqLeu8pkYEAIQKg"},
				{"SFA_24","CgkIqLeu8pkYEAIQJg"},
				{"SFA_25","CgkIqLeu8pkYEAIQKw"},
				{"SFA_26","CgkIqLeu8pkYEAIQJw"},
			};
			
			m_vInvertAchiementDictionary = new Dictionary<string, string>();
			
			foreach(KeyValuePair<string, string> kvPair in m_vAchiementDictionary)
			{
				m_vInvertAchiementDictionary.Add(kvPair.Value, kvPair.Key);
			}
			
			m_vEventDictionary= new Dictionary<string, string>()
			{
				{"SFE_01", "CgkIqLeu8pkYEAIQLQ"},
				{"SFE_02", "CgkIqLeu8pkYEAIQLw"},
				{"SFE_03", "CgkIqLeu8pkYEAIQMA"},
				{"SFE_04", "CgkIqLeu8pkYEAIQOg"},
				{"SFE_05", "CgkIqLeu8pkYEAIQMQ"},
				{"SFE_06", "CgkIqLeu8pkYEAIQMg"},
				{"SFE_07", "CgkIqLeu8pkYEAIQMw"},
				{"SFE_08", "CgkIqLeu8pkYEAIQNA"},
				{"SFE_09", "CgkIqLeu8pkYEAIQNQ"},
				{"SFE_10", "CgkIqLeu8pkYEAIQNg"},
				{"SFE_11", "CgkIqLeu8pkYEAIQNw"},
				{"SFE_12", "CgkIqLeu8pkYEAIQQQ"},
				{"SFE_13", "unknown"},
				{"SFE_14", "CgkIqLeu8pkYEAIQRQ"},
				{"SFE_15", "CgkIqLeu8pkYEAIQRg"},
				{"SFE_16", "CgkIqLeu8pkYEAIQRw"},
				{"SFE_17", "CgkIqLeu8pkYEAIQSA"},
				{"SFE_18", "CgkIqLeu8pkYEAIQSQ"}, 
				{"SFE_19", "CgkIqLeu8pkYEAIQSg"},
				{"SFE_20", "CgkIqLeu8pkYEAIQSw"},
				{"SFE_21", "CgkIqLeu8pkYEAIQTA"},
			};
			
			m_vInvertEventDictionary = new Dictionary<string, string>();
			
			foreach(KeyValuePair<string, string> kvPair in m_vEventDictionary)
			{
				// This map uses indexer assignment instead of Add. When two event names share a
				// service ID, the later name wins instead of throwing.
				m_vInvertEventDictionary[kvPair.Value] = kvPair.Key;
			}
			
			m_strAvatarsPath = Application.persistentDataPath + "/Avatars";
			
			// A failure to create the directory is only logged. The avatar write in DownloadAvatar
			// has its own try block, so a missing directory costs only the disk copy.
			try
			{	
				if(!Directory.Exists(m_strAvatarsPath))
				{	
					Directory.CreateDirectory(m_strAvatarsPath);
				}
			}
			catch(Exception ex)
			{
				Debug.LogWarning("Nie udalo sie utworzyc katalogu " + m_strAvatarsPath + "\n" + ex.Message);
			}
	
			PlayGameServices.init(GOOGLE_PLAY_CLIENT_ID, true, false, true);
			// Silent sign-in runs only when EvLogInSuccess has stored the flag as 1.
			// PlatformLogOut stores 0, so a player who signed out is not signed in again at the
			// next launch.
			if(PlayerPrefsWrapper.GetInt("HasLoggedToGC", 0) == 1)
			{
				PlayGameServices.attemptSilentAuthentication();
			}
		}
	}
	
	protected override void OnDestroy ()
	{
		if(this == TSingleton<IDGameCenterWrapper>.singleton)
		{
			
			GPGManager.authenticationSucceededEvent -= EvLogInSuccess;
			GPGManager.userSignedOutEvent -= EvLogOutSuccess;
			GPGManager.authenticationFailedEvent -= EvPlatformPlayerLogInFailed;
			
			GPGManager.loadScoresSucceededEvent -= EvRetrievedAppFriendsSuccess;
			GPGManager.loadScoresFailedEvent -= EvRetrievedAppFriendsFailed;
			
			GPGManager.loadPlayerCompletedEvent -= EvloadPlayerCompleted;

			GPGManager.submitScoreSucceededEvent -= EvReportScoreSuccess;
			GPGManager.submitScoreFailedEvent -= EvReportScoreFailed;
			
			GPGManager.unlockAchievementSucceededEvent -= EvAwardAchievementSucceeded;
			
			GPGManager.allEventsLoadedEvent -= EvAllEventsLoaded;
			
			GPGManager.questCompletedEvent -= EvQuestCompleted;
			GPGManager.questClaimedRewardsForQuestMilestoneEvent -= EvQuestClaimedRewardsForQuestMilestone;
			GPGManager.questListLauncherAcceptedQuestEvent -= EvQuestListLauncherAcceptedQuest;
			
			GPGManager.revealAchievementSucceededEvent -= EvRevealAchievementSuccess;
			GPGManager.revealAchievementFailedEvent -= EvRevealAchievementFailed;

			

		}
		
		base.OnDestroy ();
	}
	
	public override string PlayerIdentifier
	{
		// Returns empty until EvLogInSuccess fills m_PlayerInfo.
		get{ return (m_PlayerInfo != null) ? m_PlayerInfo.playerId : string.Empty; }
	}
	
	public override string PlayerAlias
	{
		get{ return (m_PlayerInfo != null) ? m_PlayerInfo.name : string.Empty; }
	}
	
	public override void LoadProfilePhotoForLocalPlayer ()
	{
		// The returned texture is discarded. The call matters only for its side effect:
		// GetUserAvatar loads the local player's stored avatar into their friend entry when
		// GetFriend finds one.
		if(PlatformIsLoggedIn)
		{
			GetUserAvatar(PlayerIdentifier);
		}
	}

	public override bool PlatformIsLoggedIn
	{
		// Both the flag set by this class's callbacks and the plugin's own state must agree.
		get{ return m_bPlayerAuthentificated && PlayGameServices.isSignedIn(); }
	}
	
	public override void PlatformLogIn ()
	{
		// m_bIsLoggingIn stops a second authenticate call while one is already in progress.
		// Sign-out below is skipped during that time as well.
		if(!PlayGameServices.isSignedIn() && !m_bIsLoggingIn)
		{
			m_bIsLoggingIn = true;
			PlayGameServices.authenticate();
		}
	}

	public override void PlatformLogOut()
	{
		if(PlayGameServices.isSignedIn() && !m_bIsLoggingIn)
		{
			PlayerPrefsWrapper.SetInt("HasLoggedToGC", 0);
			m_bPlayerAuthentificated = false;
			PlayGameServices.signOut();
			FireEventPlatformLogOutCompleted();
		}
	}
	
	void EvLogOutSuccess()
	{
		FireEventPlatformLogOutCompleted();
	}
	
	protected void EvLogInSuccess(string strPlayedID)
	{	
		// The order matters here. RetrieveFriends checks PlatformIsLoggedIn, which needs the flag
		// set first, and SendGCAlias reads PlayerAlias and PlayerIdentifier from m_PlayerInfo,
		// which must be loaded before it runs.
		PlayerPrefsWrapper.SetInt("HasLoggedToGC", 1);
		m_bPlayerAuthentificated = true;
		m_PlayerInfo = PlayGameServices.getLocalPlayerInfo();
		RetrieveFriends(false, false);
		SendGCAlias();
		
		if(TSingleton<IDCloudManager>.IsSingletonCreated)
		{
			TSingleton<IDCloudManager>.singleton.EnableCloud();
		}
		
		base.EvPlatformLogInSuccess();
	}
	
	protected override void EvPlatformPlayerLogInFailed (string strError)
	{
		if(strError == "Canceled")
		{
			PlatformWasCancelPressed = false;
		}
		
		// Clearing the flag makes PlatformIsLoggedIn false even if the plugin still reports a
		// session.
		m_bPlayerAuthentificated = false;
		
		base.EvPlatformPlayerLogInFailed (strError);
	}
	
	public override void RetrieveFriends (bool bLoadProfileImages, bool bLoadLargeProfileImages)
	{
		if(PlatformIsLoggedIn)
		{
			// Only one leaderboard is requested, so the counter starts at 1 and a single success
			// or failure callback completes the request.
			m_nCounterFriendsLeaderboards = 1;
			
			RetrieveAppFriends("GlobalHS");
		}
	}
	
	public override void RetrieveAppFriends (string strLeadernboardID)
	{
		if(PlatformIsLoggedIn)
		{
			// strLeadernboardID must be a key in the leaderboard map; otherwise the indexer throws
			// KeyNotFoundException.
			PlayGameServices.loadScoresForLeaderboard(m_vLeaderboadDictionary[strLeadernboardID], GPGLeaderboardTimeScope.AllTime, true, false);
		}
	}

	/// <summary>
	/// Handles every successful score load, whether it was started by RetrieveFriends or
	/// RetrieveUserScore. The whole list is filed under the board ID of its first entry.
	/// </summary>
	void EvRetrievedAppFriendsSuccess(List<GPGScore> list)
	{
        if (list.Count > 0)
        {
            string strBoardaID = list[0].leaderboardId;

		    if(!m_vPlatformAppFriends.ContainsKey(strBoardaID))
		    {
			    m_vPlatformAppFriends.Add(strBoardaID, new Dictionary<string, GCFriend>());
		    }
		
		    // Only players not yet in m_vPlatformFriends go into vNewFriends; known players are
		    // refreshed through Init. The per-board map and the global map each get their own
		    // GCFriend built from the same score.
		    Dictionary<string, GCFriend> vNewFriends = new Dictionary<string, GCFriend>();
		
		    for(int nIndex = 0; nIndex < list.Count; nIndex++) 
            {
                if(!m_vPlatformAppFriends[strBoardaID].ContainsKey(list[nIndex].playerId))
                {
                    m_vPlatformAppFriends[strBoardaID].Add(list[nIndex].playerId, new GCFriend(list[nIndex]));
                }
                else
                {
                    m_vPlatformAppFriends[strBoardaID][list[nIndex].playerId].Init(list[nIndex]);
                }
                
                if(!m_vPlatformFriends.ContainsKey(list[nIndex].playerId))
                {
                    GCFriend gcFriend = new GCFriend(list[nIndex]);
                    m_vPlatformFriends.Add(list[nIndex].playerId, gcFriend);
                    vNewFriends.Add(list[nIndex].playerId, gcFriend);
                }
                else
                {
                    m_vPlatformFriends[list[nIndex].playerId].Init(list[nIndex]);
                }
            }
		
		    FireEventRetrieveAppFriendsSuccess(strBoardaID, m_vPlatformAppFriends[strBoardaID]);
		    FireEventRetrievedNewFriends(vNewFriends);
		
		    // A pending request is answered only when the loaded board maps back to the requested
		    // game name. The && keeps the inverse lookup from running when nothing is pending. For
		    // example, after RetrieveUserScore("GlobalHS", "p1"), the GlobalHS ID maps back to
		    // "GlobalHS": success fires with p1's entry if p1 is on the list, failure otherwise,
		    // and both outcomes clear the pending fields.
		    if(!string.IsNullOrEmpty(m_strIDRetrievePlayerScore) && m_vInvertLeaderboadDictionary[strBoardaID] == m_strLeaderboardIDRetrievePlayerScore)
		    {
			    if(m_vPlatformAppFriends[strBoardaID].ContainsKey(m_strIDRetrievePlayerScore))
			    {
				    GCFriend gcFriend = m_vPlatformAppFriends[strBoardaID][m_strIDRetrievePlayerScore];
				    m_strIDRetrievePlayerScore = string.Empty;
					m_strLeaderboardIDRetrievePlayerScore = string.Empty;
				    FireEventRetrieveUserScoreSuccess(gcFriend);
			    }
			    else
			    {
				    m_strIDRetrievePlayerScore = string.Empty;
					m_strLeaderboardIDRetrievePlayerScore = string.Empty;
				    FireEventRetrieveUserScoreFailed(string.Empty);
			    }
		    }
        }
        else
        {
            // An empty list answers any pending request with a failure.
            if(!string.IsNullOrEmpty(m_strIDRetrievePlayerScore))
            {
                m_strIDRetrievePlayerScore = string.Empty;
                m_strLeaderboardIDRetrievePlayerScore = string.Empty;
                FireEventRetrieveUserScoreFailed(string.Empty);
            }   
            
            FireEventNoAppFriendsRetrieved();
        }
	
		// The counter is decremented only while positive, so loads not started by RetrieveFriends
		// cannot push it below zero.
		if (m_nCounterFriendsLeaderboards > 0)
		{
			m_nCounterFriendsLeaderboards--;
			if(m_nCounterFriendsLeaderboards <= 0)
			{		
				FireEventRetrieveFriendsSuccess(m_vPlatformFriends);
	
				if(m_vRetrieveFriendsData.Count > 0)
				{
					// Copies each requested player found in the friends map; requested IDs that
					// are not found are left out without notice. When avatars were requested, each
					// found player gets a loadPlayer call, which leads on to
					// EvloadPlayerCompleted. The flag is then reset so later loads do not repeat
					// the requests.
					Dictionary<string, GCFriend> vRetrieveFriends = new Dictionary<string, GCFriend>();
	
					for (int nIndex = 0; nIndex < m_vRetrieveFriendsData.Count; ++nIndex) 
					{
						if(m_vPlatformFriends.ContainsKey(m_vRetrieveFriendsData[nIndex]))
						{
							
								
							vRetrieveFriends.Add(m_vRetrieveFriendsData[nIndex], new GCFriend(m_vPlatformFriends[m_vRetrieveFriendsData[nIndex]]));
							
							if(m_bRetrieveAvatars)
							{
								PlayGameServices.loadPlayer(m_vPlatformFriends[m_vRetrieveFriendsData[nIndex]]._Id);
							}
						}
					}
		
					m_bRetrieveAvatars = false;
					FireEventRetrieveUsersDataSuccess(vRetrieveFriends);
				}
			}
		}
	}


	/// <summary>
	/// Runs the same completion step as the success handler, so RetrieveFriends callers still get
	/// their events with whatever friends are already known. After that, any pending single-player
	/// request is answered with a failure.
	/// </summary>
	void EvRetrievedAppFriendsFailed(string strLeaderboard, string strError)
	{
		if (m_nCounterFriendsLeaderboards > 0)
		{
			m_nCounterFriendsLeaderboards--;
			if(m_nCounterFriendsLeaderboards <= 0)
			{		
				FireEventRetrieveFriendsSuccess(m_vPlatformFriends);
	
				if(m_vRetrieveFriendsData.Count > 0)
				{
					Dictionary<string, GCFriend> vRetrieveFriends = new Dictionary<string, GCFriend>();
	
					for (int nIndex = 0; nIndex < m_vRetrieveFriendsData.Count; ++nIndex) 
					{
						if(m_vPlatformFriends.ContainsKey(m_vRetrieveFriendsData[nIndex]))
						{
							
								
							vRetrieveFriends.Add(m_vRetrieveFriendsData[nIndex], new GCFriend(m_vPlatformFriends[m_vRetrieveFriendsData[nIndex]]));
							
							if(m_bRetrieveAvatars)
							{
								PlayGameServices.loadPlayer(m_vPlatformFriends[m_vRetrieveFriendsData[nIndex]]._Id);
							}
						}
					}
		
					m_bRetrieveAvatars = false;
					FireEventRetrieveUsersDataSuccess(vRetrieveFriends);
				}
			}
		}
		
		if(!string.IsNullOrEmpty(m_strIDRetrievePlayerScore))
		{
			m_strIDRetrievePlayerScore = string.Empty;
			m_strLeaderboardIDRetrievePlayerScore = string.Empty;
			FireEventRetrieveUserScoreFailed(string.Empty);		
		}

	}
	
	void EvloadPlayerCompleted(GPGPlayerInfo playerInfo, string strError)
	{
		// The error text is ignored. Only players already in the friends map get their avatar URL
		// stored and downloaded.
		if(null != playerInfo)
		{
			if(m_vPlatformFriends.ContainsKey(playerInfo.playerId))
			{
				m_vPlatformFriends[playerInfo.playerId]._AvatarPath = playerInfo.avatarUrl;
				
				LoadAvatar(playerInfo.playerId, playerInfo.avatarUrl);
			}
		}
	}
	
	public void LoadAvatar(string strPlayerID, string strAvatarPath)
	{
		if(!string.IsNullOrEmpty(strAvatarPath) && !string.IsNullOrEmpty(strPlayerID))
		{
			// A player already in m_vPlayersAvatars gets an immediate success event instead of a
			// new download.
			if(!m_vPlayersAvatars.ContainsKey(strPlayerID))
			{
				StartCoroutine(DownloadAvatar(strPlayerID, strAvatarPath));
			}
			else
			{
				FireEventLoadUserAvatarSuccess(strPlayerID);
			}
		}
		
	}
	
	/// <summary>
	/// Coroutine that downloads the avatar. On success it sets the texture on the friend entry,
	/// saves the raw bytes to &lt;playerId&gt;.jpg and fires the success event.
	/// </summary>
	protected IEnumerator DownloadAvatar(string strPlayerID, string strAvatarPath)
	{
		WWW www = new WWW(strAvatarPath);
		yield return www;

		// ******************** NETWORK TIMEOUT ********************
		// Wait for download to complete
		float elapsedTime = 0;
			
		while (!www.isDone)
		{
			elapsedTime += Time.deltaTime;
			
			// Time out reached?
			if (elapsedTime >= 4f)
			{
				break;
			}
			
			yield return null;
		}
		// ***********************************************************
			
		// Check for errors 
		if (string.IsNullOrEmpty (www.error) && www.texture != null && !string.IsNullOrEmpty(strPlayerID) && m_vPlatformFriends.ContainsKey(strPlayerID))
		{
			m_vPlatformFriends[strPlayerID]._Avatar = www.texture;
			
			string image_path = m_strAvatarsPath + "/" + strPlayerID + ".jpg";
			
			try
			{
				// The storage path is recorded before the write. If the write throws, the path
				// points at a file that may not exist, and LoadUserAvatar then returns null.
				m_vPlatformFriends[strPlayerID]._AvartarStoragePath = image_path;
				File.WriteAllBytes(image_path, www.bytes);
			}
			catch(Exception ex)
			{
				Debug.LogWarning("Nie udalo sie zapisac zdjecie gracza " + image_path + "\n" + ex.Message);
			}
			
			FireEventLoadUserAvatarSuccess(strPlayerID);
			
		}
		else if(!string.IsNullOrEmpty(strPlayerID) && m_vPlatformFriends.ContainsKey(strPlayerID))
		{			
			m_vPlatformFriends[strPlayerID]._Avatar = LoadUserAvatar(m_strAvatarsPath + "/" + strPlayerID + ".jpg");
			FireEventLoadUserAvatarSuccess(strPlayerID);
		}
	}

	public override void ReleaseAvatars ()
	{
		// StopAllCoroutines stops every coroutine on this component, including any avatar
		// downloads still in progress.
		StopAllCoroutines();
		m_vPlayersAvatars.Clear();
	}
	
	public override void RetrieveUsersData (string[] strPlayerIdArray, bool bLoadProfileImages, bool bLoadLargeProfileImages)
	{
		if(PlatformIsLoggedIn)
		{
			// Each call replaces the previous request list instead of adding to it.
			m_vRetrieveFriendsData.Clear();
			m_vRetrieveFriendsData.AddRange(strPlayerIdArray);
			
			m_bRetrieveAvatars = bLoadProfileImages;
			
			RetrieveFriends(bLoadProfileImages, bLoadLargeProfileImages);
		}
	}
	
		
		
	/// <summary>
	/// Returns null for an empty path, a missing file, a read or decode exception, or an image
	/// narrower than 64 pixels.
	/// </summary>
	public Texture2D LoadUserAvatar(string strImagePath)
	{		
		Texture2D texAvatar = null;
		
		if(!string.IsNullOrEmpty(strImagePath) && File.Exists(strImagePath))
		{
			try
			{
				byte[] imageBytes = File.ReadAllBytes(strImagePath);
				
				if(imageBytes != null) 
				{
					texAvatar = new Texture2D(128, 128, TextureFormat.RGBA32, false);
					// LoadImage resizes the texture to the decoded image, so the 128x128 size
					// given above is replaced by the file's real size.
					texAvatar.LoadImage(imageBytes);
				}
				
				
				// The width check applies to the decoded size. A 32-pixel-wide image is destroyed
				// and null is returned, while a 96-pixel-wide one is kept.
				if(texAvatar != null && texAvatar.width < 64)
				{
					Destroy(texAvatar);
					texAvatar = null;
				}
			}
			catch(Exception ex)
			{
				Debug.LogWarning("Nie udalo sie zaladowac zdjecie gracza " + strImagePath + "\n" + ex.Message);
				return null;
			}
		}
		
		return texAvatar;	
	}
	
	public override Texture2D GetUserAvatar (string strUserID)
	{
		GCFriend vGCFriend = GetFriend(strUserID);
		
		if(vGCFriend != null)
		{
			// Lazy load: the stored file is read only the first time the texture is needed, and
			// the result is kept on the friend entry.
			if(vGCFriend._Avatar == null)
			{
				vGCFriend._Avatar = LoadUserAvatar(vGCFriend._AvartarStoragePath);
			}
			
			return vGCFriend._Avatar;
		}	
		
		return null;
	}
	
	public override void ReportScore (long lScore, string strLeaderboardName, bool bReportOnFacebook)
	{
		// The score is cached first, so it is kept even when the player is signed out or the name
		// is not in the leaderboard map.
		CacheScore(lScore, strLeaderboardName);
		
		if(bReportOnFacebook)
		{
			// The Facebook wrapper takes an int, so scores outside the int range do not carry over
			// unchanged.
			TSingleton<IDFacebookWrapper>.singleton.ReportScore((int)lScore, strLeaderboardName);		
		}

		if(PlatformIsLoggedIn)
 		{
			if(m_vLeaderboadDictionary.ContainsKey(strLeaderboardName))
			{
				PlayGameServices.submitScore(m_vLeaderboadDictionary[strLeaderboardName], lScore, string.Empty);
			}

		}
	}

	void EvReportScoreSuccess(string strCathegory, Dictionary<string, object>vExtraData)
	{
		// The cache is keyed by game name, so the callback's service ID is translated first. The
		// inverse indexer throws KeyNotFoundException for an ID that is not in the map.
		if(m_vCashedLeaderboards.ContainsKey(m_vInvertLeaderboadDictionary[strCathegory]))
		{
			m_vCashedLeaderboards.Remove(m_vInvertLeaderboadDictionary[strCathegory]);
		}
		
		FireEventReportScoreSuccess(m_vInvertLeaderboadDictionary[strCathegory]);
	}
	
	void EvReportScoreFailed(string strLeaderboardID, string strError)
	{
		FireEventReportScoreFailed(strError);
	}

	public override void SubmitCachedScores ()
	{
		if(PlatformIsLoggedIn)
		{		
			// Every cached score with a known name is sent again. Entries stay in the cache until
			// EvReportScoreSuccess removes them.
			Dictionary<string, long>.Enumerator iterCached = m_vCashedLeaderboards.GetEnumerator();

			while(iterCached.MoveNext())
			{
				if(m_vLeaderboadDictionary.ContainsKey(iterCached.Current.Key))
				{				
					PlayGameServices.submitScore(m_vLeaderboadDictionary[iterCached.Current.Key], iterCached.Current.Value, string.Empty);
						
				}
			}

		}
	}

	
	public override void RetrieveLocalPlayerScore (string strLeaderboardID, bool bOnlyFriends)
	{
		if(PlatformIsLoggedIn)
		{
			Debug.LogError("Android -> RetrieveLocalPlayerScore -> Not Implemented!");
		}
	}
	
	public override void RetrieveUserScore (string strLeaderboardID, string strUserID)
	{
		if(PlatformIsLoggedIn)
		{
			// The request is stored before the load starts. A second call made before the result
			// arrives replaces the first. strLeaderboardID must be a key of the leaderboard map.
			m_strIDRetrievePlayerScore = strUserID;
			m_strLeaderboardIDRetrievePlayerScore = strLeaderboardID;
					
			PlayGameServices.loadScoresForLeaderboard(m_vLeaderboadDictionary[strLeaderboardID], GPGLeaderboardTimeScope.AllTime, true, false);
		}
		else
		{
			FireEventRetrieveUserScoreFailed("Not Logged In");
		}
			
	}
	
	public override void RetrieveUsersScores(string[] strPlayerIdArray, string strLeaderboardId)
	{
		Debug.LogError("Android -> RetrieveUsersScores -> Not Implemented!");
		FireEventRetrieveUsersScoresFailed("Not Implemented");
	}

	public override void RevealAchievement(string strAchievementID)
	{
		if(m_vAchiementDictionary.ContainsKey(strAchievementID))
		{
			PlayGameServices.revealAchievement(m_vAchiementDictionary[strAchievementID]);
		}
	}

	public override void ReportAchievement(string strAchievementID)
	{
		ReportAchievement(strAchievementID, 100.00f);
	}
	
	public override void ReportAchievement (string strAchievementID, float fPercent)
	{
		// Once an ID is in m_vCompletedAchievements, further reports are ignored. For example,
		// reporting 50 only caches the value with no service call; reporting 100 then marks the ID
		// completed, caches it and unlocks it.
		if(!m_vCompletedAchievements.ContainsKey(strAchievementID))
		{
			if(fPercent >= 100.00f)
			{
				m_vCompletedAchievements.Add(strAchievementID, fPercent);
			}
			
			CacheAchievement(strAchievementID, fPercent);
			
			if(PlatformIsLoggedIn)
			{
				if(m_vAchiementDictionary.ContainsKey(strAchievementID))
				{
					if(fPercent >= 100.00f && m_vAchiementDictionary.ContainsKey(strAchievementID))
					{
						PlayGameServices.unlockAchievement(m_vAchiementDictionary[strAchievementID], true);
					}
					
				}
				else
				{
					// Unknown IDs are logged only while signed in; they stay in the cache either
					// way.
					Debug.LogError("Nie ma achievementu o ID = " + strAchievementID);
				}
			}
		}
	}

	protected override void SubmitCachedAchievements ()
	{
		if(PlatformIsLoggedIn)
		{
			Dictionary<string, float>.Enumerator iterCached = m_vCashedAchievements.GetEnumerator();
			
			while(iterCached.MoveNext())
			{
				// Only cached entries at 100 percent or more are unlocked here; partial progress
				// is never sent to the service.
				if(iterCached.Current.Value >= 100.00f)
				{
					if(m_vAchiementDictionary.ContainsKey(iterCached.Current.Key))
					{
						PlayGameServices.unlockAchievement(m_vAchiementDictionary[iterCached.Current.Key], true);
					}
				}
			}
		}
	}

	
	public override void ResetAchievements ()
	{
		Debug.LogError("Android -> ResetAchievements -> Not Implemented");
	}
	
	void EvAwardAchievementSucceeded(string strAchievementID, bool bNewlyUnlocked)
	{		
		// The service ID is translated back to the game name because the cache is keyed by name.
		// This throws KeyNotFoundException for an ID that is not in the map.
		if(m_vCashedAchievements.ContainsKey(m_vInvertAchiementDictionary[strAchievementID]))
		{
			m_vCashedAchievements.Remove(m_vInvertAchiementDictionary[strAchievementID]);
		}
	}

	void EvRevealAchievementSuccess(string strAchievementID)
	{
		
	}

	void EvRevealAchievementFailed(string strAchievementID, string strError)
	{
		
	}
	
	public override void IncrementEvent (string strEventID, int nSteps)
	{
		base.IncrementEvent (strEventID, nSteps);
		
		// The base class runs first, then the step count is cached for SubmitCachedEvents.
		CacheEvent(strEventID, nSteps);
	}
	
	public override void SubmitCachedEvents ()
	{
		base.SubmitCachedEvents ();
		
		if(PlatformIsLoggedIn)
		{
			Dictionary<string, int>.Enumerator iterEvents = m_vCachedEvents.GetEnumerator();
			while(iterEvents.MoveNext())
			{
				// Sends only the part of the cached total not yet submitted. For example, a cached
				// 7 against a submitted 5 sends an increment of 2, while SubmittedEvent receives
				// the full total of 7. Totals at or below the submitted count send nothing.
				int nDiffrence = iterEvents.Current.Value;
                if (m_vSubmittedEvents.ContainsKey(iterEvents.Current.Key))
                {
                    nDiffrence -= m_vSubmittedEvents[iterEvents.Current.Key];
                }

                if (nDiffrence > 0)
				{
				    if(m_vEventDictionary.ContainsKey(iterEvents.Current.Key))
				    {
					    SubmittedEvent(iterEvents.Current.Key, iterEvents.Current.Value);
					    PlayGameServices.incrementEvent(m_vEventDictionary[iterEvents.Current.Key], nDiffrence);
				    }
				}
			}
		}
	}
	
	protected override void LoadCachedQuests ()
	{
		base.LoadCachedQuests ();
		// The result arrives asynchronously in EvAllEventsLoaded, which merges the server counts
		// into the cache.
		PlayGameServices.loadAllEvents();
	}
		
	void EvAllEventsLoaded(List<GPGEvent> vEvents)
	{
		foreach(GPGEvent vEvent in vEvents)
		{
			if(m_vInvertEventDictionary.ContainsKey(vEvent.eventId))
			{
				string strEvent = m_vInvertEventDictionary[vEvent.eventId];
				
				if(m_vCachedEvents.ContainsKey(strEvent))
				{
					// The cache keeps the larger of the local and server counts. A local 3 against
					// a server 5 becomes 5, while a local 8 stays 8. SubmittedEvent then receives
					// the server's count.
					if(m_vCachedEvents[strEvent] < vEvent.count)
					{
						m_vCachedEvents[strEvent] = (int)vEvent.count;
					}
				}
				else
				{
					m_vCachedEvents.Add(strEvent, (int)vEvent.count);
				}
				
				SubmittedEvent(strEvent, (int)vEvent.count);
			}
			else
			{
				// Service events missing from the inverse map are only logged.
				Debug.LogWarning("--> Event: " + vEvent.eventId + "/" + vEvent.name + " NOT supported!");	
			}
		}
	}
	
	
	void EvQuestCompleted(GPGQuest gpgQuest)
	{
		// A reward is cached once per quest ID, and only when the current milestone carries reward
		// data.
		if(!m_vCompletedQuests.Contains(gpgQuest.questId) && gpgQuest.currentMilestone != null && !string.IsNullOrEmpty(gpgQuest.currentMilestone.rewardData))
		{
			CacheReward(gpgQuest.questId, gpgQuest.name, gpgQuest.currentMilestone.rewardData);
			m_vCompletedQuests.Add(gpgQuest.questId);
		}
	}
	
	void EvQuestClaimedRewardsForQuestMilestone(GPGQuestMilestone gpgQuestMilestone)
	{
		
	}
	
	void EvQuestListLauncherAcceptedQuest(GPGQuest gpgQuest)
	{
		// A quest that has not started shows a toast and is removed from the completed set, so
		// finishing it again can pay out again. A started quest that is not yet completed is
		// handled as completed and its reward claimed; otherwise the player is told the reward was
		// already claimed.
		if(gpgQuest.currentMilestone.stateEnum == GPGQuestMilestoneState.NotStarted)
		{
			EtceteraAndroid.showToast("Quest Accepted: " + gpgQuest.name, false);
			
			if(m_vCompletedQuests.Contains(gpgQuest.questId))
			{
				m_vCompletedQuests.Remove(gpgQuest.questId);
			}
		}
		else if(!m_vCompletedQuests.Contains(gpgQuest.questId))
		{
			EvQuestCompleted(gpgQuest);
			LaunchEventRewardClaimed();
		}
		else
		{
			EtceteraAndroid.showToast("Reward already claimed!", false);
		}
	}
	
	public override void IssueScoreChallenge (int nScore, int nContext, string strLeaderboardId, string[] tPlayerIds, string strMessage)
	{
		Debug.LogError("Android -> IssueScoreChallenge -> Not Implemented!");
	}
	
	public override void ShowPanelLeaderboard ()
	{
		// Cached scores are flushed before the panel opens so it shows them. When not signed in
		// but the service is ready, this method is stored in m_LoginCallback and sign-in is
		// started; nothing is shown in this call.
		if(PlatformIsLoggedIn)
		{
			SubmitCachedScores();
			
			PlayGameServices.showLeaderboards();
		}
		else if(IsServiceReady)
		{
			m_LoginCallback = ShowPanelLeaderboard;
			PlatformLogIn();
		}
		
		
	}
	
	public override void ShowPanelLeaderboard (string strLeaderboardID)
	{
		if(PlatformIsLoggedIn)
		{
			SubmitCachedScores();

			string strGoogleLeaderboardID = string.Empty;
			
			// An unknown name falls back to the list of all leaderboards.
			if(m_vLeaderboadDictionary.TryGetValue(strLeaderboardID, out strGoogleLeaderboardID))
			{
				PlayGameServices.showLeaderboard(strGoogleLeaderboardID);	
			}
			else
			{
				PlayGameServices.showLeaderboards();
			}
		}
		else if(IsServiceReady)
		{
			// This overload uses the string callback slot and keeps the requested name alongside
			// it.
			m_LoginCallback_string = ShowPanelLeaderboard;
			m_strLoginCallback_val = strLeaderboardID;
			PlatformLogIn();
		}
	}
		
	public override void ShowPanelAchievements ()
	{
		if(PlatformIsLoggedIn)
		{
			// Cached achievements are flushed first so the panel reflects them.
			SubmitCachedAchievements();
			
			PlayGameServices.showAchievements();
		}
		else if(IsServiceReady)
		{
			m_LoginCallback = ShowPanelAchievements;
			PlatformLogIn();
		}
	}
	
	public override void ShowPanelQuests()
	{
		if(PlatformIsLoggedIn)
		{
			// Cached event counts are sent first so quest progress is current when the list opens.
			SubmitCachedEvents();
			PlayGameServices.showQuestList();
		}
		else if(IsServiceReady)
		{
			m_LoginCallback = ShowPanelQuests;
			PlatformLogIn();
		}
	}
	
	
	public override void ShowPanel ()
	{
		// This call does no sign-in check and does not flush any cache.
		PlayGameServices.showLeaderboards();
	}

	protected override void SendGCAlias ()
	{
		// The alias is sent only when it is non-empty and differs from the copy cached under
		// "GC_Alias".
		string strCachedAlias = PlayerPrefsWrapper.GetString("GC_Alias", string.Empty);
		
		if(!string.IsNullOrEmpty(PlayerAlias) && PlayerAlias != strCachedAlias)
		{
			Hashtable aliasHashtable = new Hashtable();
			aliasHashtable.Add(PlayerIdentifier, PlayerAlias);
			HerokuStatistics.SetServerHashtable("alias:ggs", aliasHashtable, EvSendAliasCompleted);
		}
	}
	
	void EvSendAliasCompleted(bool bSuccess, string json)
	{
		if(bSuccess)
		{
			// The cache is updated only after a successful send, so a failed send is tried again
			// at the next sign-in.
			PlayerPrefsWrapper.SetString("GC_Alias", PlayerAlias);	
		}
	}
	
	public override void RetrieveAliases (string[] tPlayersID)
	{
		List<string>tIdsList = new List<string>(tPlayersID);
		// Looks up the given IDs in the same "alias:ggs" table that SendGCAlias writes to; results
		// go to EvRetrieveAliasesCompleted.
		HerokuStatistics.GetServerHashtable("alias:ggs", tIdsList, EvRetrieveAliasesCompleted);
	}

	protected override void EvPlatformLoggedToGCForTheFirstTime ()
	{
		// Sets the static flag before firing the event, so listeners see it already set.
		IDGameCenterWrapper.PlatformHasLoggedIn = true;	
		FireEventPlatformLoggedForTheFirstTime();
	}

	#endregion
}
