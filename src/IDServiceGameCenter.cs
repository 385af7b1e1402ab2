/*
 * Manages the player's identity for the game. Once the platform account signs in, it finds or
 * creates the matching game-server account, loads the saved friends and pending friend invites,
 * and reports login success or failure through static events. Friend data lives in three
 * dictionaries, each mirrored in PlayerPrefs under keys that end with the platform ID. A version
 * counter lets a cloud copy of the friend list replace the local one only when the cloud copy is
 * newer. Friend searches run against the platform and the social network at once and pool their
 * results until both report back, while scores go to leaderboards through IDLeaderboards.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Prime31;

/// <summary>
/// Only the instance that TSingleton holds as its singleton hooks into the wrapper events, so any
/// other instance stays unsubscribed.
/// </summary>
public class IDServiceGameCenter : TSingleton<IDServiceGameCenter> {	
	
	/// <summary>
	/// The platform ID is appended to this prefix, as it is to the alias, avatar, friends, version,
	/// invites and added prefixes, so each platform account on a device keeps its own stored data.
	/// </summary>
	protected const string PP_ID 				= "IDServiceId_";
	protected const string PP_ALIAS 			= "IDServiceAlias_";
	protected const string PP_AVATAR_ID 		= "IDServiceAvatarId_";
	
	protected const string PP_FRIENDS 			= "IDServiceFriends_";
	protected const string PP_FRIENDSVERSION 	= "IDServiceFriendsVersion_";
	
	protected const string PP_FRIENDS_INVITES 	= "IDServiceFriendsInvites_";
	protected const string PP_FRIENDS_ADDED 	= "IDServiceFriendsAdded_";

	/// <summary>
	/// This key is not given the platform ID. A value of 1 means the next login must import friends
	/// from the platform before login success is announced; 0 means that import has already run.
	/// </summary>
	protected const string PP_LOAD_FRIENDS 		= "LoadAppFriendsFromGC";
	
	public const string LID_GLOBAL_HS			= "GlobalHS_SF";
	
	/// <summary>
	/// AddRealFriendInvite drops new IDs once this many invites are held, and the limit also
	/// applies while saved invites are reloaded.
	/// </summary>
	protected const int MAX_NUM_INVITES 		= 50;
	
	public static event System.Action 																		EventRegisterSuccess;
	
	public static event System.Action<string> 																EventRegisterFailed;
	
	public static event System.Action 																		EventStartLoggingIn;
	
	public static event System.Action 																		EventLogInSuccess;
	
	public static event System.Action<string> 																EventLogInFailed;
	
	public static event System.Action																		EventLogOutCompleted;
	
	public static event System.Action<string>																EventReportScoreSuccess;
	
	public static event System.Action<string, string>														EventReportScoreFailed;
	
	public static event System.Action<string>																EventReportTournamentScoreSuccess;
	
	public static event System.Action<string, string>														EventReportTournamentScoreFailed;

	public static event System.Action<string, List<IDServiceFriendData>>									EventRetrievePlayersScoreSuccess;
	
	public static event System.Action<string, string>														EventRetrievePlayersScoreFailed;

	public static event System.Action<string, List<IDServiceFriendData>>									EventRetrieveLeaderboardPlayersScoreSuccess;

	public static event System.Action<string, string>														EventRetrieveLeaderboardPlayersScoreFailed;
	
	public static event System.Action<string>																EventAddedFriend;
	
	public static event System.Action<string>																EventRemovedFriend;

	public static event System.Action																		EventLogInFriendFriendsRetrieved;
	
	public static event System.Action																		EventNewFriendsFromCloud;
	
	public static event System.Action<Dictionary<String, IDServiceFriendData>> 								EventFindingFriendsCompleted;
	
	public static event System.Action																		EventFindingFriendsCanceled;
		
	/// <summary>
	/// LogIn sets this and every end of the login clears it. Together with m_bIsSigningIn it stops
	/// a second LogIn from starting while one is running.
	/// </summary>
	protected bool														m_bIsLogging				= false;
	/// <summary>
	/// This stays true from Register's request until EvRegisterSuccess or EvRegisterFailed runs. A
	/// Register call made in that time is dropped and fires no event.
	/// </summary>
	protected bool														m_bIsSigningIn				= false;
	
	/// <summary>
	/// FindAllFriends sets both search flags before either search starts, and each search clears
	/// only its own flag. The pooled result is delivered once both are false.
	/// </summary>
	protected bool														m_bFindingFriendsInFB		= false;
	protected bool														m_bFindingFriendsInGC		= false;
	
	/// <summary>
	/// Every SaveAppFriends raises this by one and stores it next to the list.
	/// EvNewFriendsDataFromCloud adopts a cloud list only when the cloud version is strictly
	/// higher.
	/// </summary>
	protected int														m_nAppFriendsVersion		= 0;
	/// <summary>
	/// Saved friends, keyed by server player ID. After LoadAppFriends the local player's own entry
	/// is in here too.
	/// </summary>
	protected Dictionary<string, IDServiceFriendData>					m_vAppFriends				= new Dictionary<string, IDServiceFriendData>();

	/// <summary>
	/// Every ID ever added as an app friend, kept even after RemoveAppFriend. AddNewAppFriend and
	/// AddRealFriendInvite refuse any ID found here.
	/// </summary>
	protected Dictionary<string, string>								m_vAppFriendsAdded			= new Dictionary<string, string>();
	/// <summary>
	/// Holds IDs the player marked as real friends before they became app friends, with the same ID
	/// as key and value. When that ID arrives, AddAppFriend makes it a real friend and removes the
	/// entry.
	/// </summary>
	protected Dictionary<string, string>								m_vRealFriendsInvites		= new Dictionary<string, string>();
	/// <summary>
	/// Holds what the platform and social searches find, keyed by server ID, so a player found by
	/// both appears once. The pool is emptied when a search starts, is canceled or completes.
	/// </summary>
	protected Dictionary<string, IDServiceFriendData>					m_vFindingAppFriends		= new Dictionary<string, IDServiceFriendData>();
	
	protected int														m_nAvatarId					= 1; // Default
	protected string													m_strPlayerId				= string.Empty;
	protected string													m_strPlayerAlias			= string.Empty;
	
	/// <summary>
	/// Set on platform login and cleared on logout. An empty platform ID means the platform is
	/// signed out.
	/// </summary>
	protected string													m_strPlayerPlatformId		= string.Empty;
	protected string													m_strPlayerPlatformAlias	= string.Empty;
	
	/// <summary>
	/// Setting the ID through this property also stores it. EvLogInSuccess and EvLogInFailed write
	/// the field directly, so their changes are not stored.
	/// </summary>
	public string PlayerId {
		get { return m_strPlayerId; }
		protected set { 
			m_strPlayerId = value;
			PlayerPrefsWrapper.SetString(PP_ID+PlatformId, value);
		}
	}
	
	public string PlayerIdWithChecksum {
		get { return GetIDWithChecksum(m_strPlayerId); }
	}
	
	public string PlayerAlias {
		get { return m_strPlayerAlias; }
		protected set { 
			m_strPlayerAlias = value;
			PlayerPrefsWrapper.SetString(PP_ALIAS+PlatformId, value); 
		}
	}
	
	/// <summary>
	/// Setting the avatar stores it for this platform account and copies it into the player's own
	/// friend entry. The saved friend list is not rewritten.
	/// </summary>
	public int PlayerAvatarId {
		get { return m_nAvatarId; }
		set {
			m_nAvatarId = value;
			PlayerPrefsWrapper.SetInt(PP_AVATAR_ID + PlatformId, m_nAvatarId);
			if (IsLoggedIn && m_vAppFriends.ContainsKey(PlayerId)) {
				m_vAppFriends[PlayerId].AvatarId = m_nAvatarId;
			}
		}
	}

	/// <summary>
	/// Builds the ID shown to players: the checksum digit, then zeros that pad the ID to seven
	/// characters, then the ID. The checksum is the sum of the digits modulo 10. For "12345" the
	/// digits add up to 15, so the checksum is 5; two zeros are added, giving "50012345".
	/// Characters that are not digits are left out of the sum, and an ID of seven or more
	/// characters gets no padding.
	/// </summary>
	public string GetIDWithChecksum(string strPlayerId) {
		
		int nCheckSum = 0;
        int number = 0;
		
		// Get Check Sum
		for (int a = 0; a < strPlayerId.Length; a++) {
			if (Int32.TryParse(strPlayerId[a].ToString(), out number)) {
				nCheckSum += number;
			}
		}
		nCheckSum = nCheckSum % 10;
		string strTempString = string.Empty;
		
		for (int a = strPlayerId.Length; a < 7 ; a++) {
			strTempString += "0";
		}
		
		return nCheckSum.ToString() + strTempString + strPlayerId;
    }
    
	/// <summary>
	/// Only the live singleton subscribes to platform login, logout, cloud friends and social
	/// login.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		if (TSingleton<IDServiceGameCenter>.singleton == this) {
			IDGameCenterWrapper.EventPlatformLogInSuccess 			+= EvPlatformLogInSuccess;
			IDGameCenterWrapper.EventPlatformLogInFailed 			+= EvPlatformLogInFailed;
			IDGameCenterWrapper.EventPlatformLogOutCompleted 		+= EvLogOutCompleted;

			IDCloudManager.EventAppFriendsFromCloud					+= EvNewFriendsDataFromCloud;
			
			IDFacebookWrapper.EventLogInSuccess 					+= EvLogInToFBSuccess;
		}
	}

	/// <summary>
	/// Besides the handlers added in Awake, this removes every handler that the login and
	/// friend-search code adds as it runs, so a destroyed service gets no late callbacks.
	/// </summary>
	protected override void OnDestroy() {
		if (TSingleton<IDServiceGameCenter>.singleton == this) {
			IDGameCenterWrapper.EventPlatformLogInSuccess 			-= EvPlatformLogInSuccess;
			IDGameCenterWrapper.EventPlatformLogInFailed 			-= EvPlatformLogInFailed;
			IDGameCenterWrapper.EventPlatformLogOutCompleted 		-= EvLogOutCompleted;

			IDFacebookWrapper.EventLogInSuccess 					-= EvLogInToFBSuccess;
			EventFindingFriendsCompleted							-= EvFindFriendsCompletedAfterLogInSuccess;

			IDCloudManager.EventAppFriendsFromCloud					-= EvNewFriendsDataFromCloud;
			
			IDGameCenterWrapper.EventPlatformRetrieveFriendsSuccess 			-= EvRetrieveFindFriendsFromGCSuccess;
			IDGameCenterWrapper.EventPlatformRetrieveFriendsFailed				-= EvRetrieveFindFriendsFromGCFailed;
			IDFacebookWrapper.EventRetrieveFriendsSuccess 						-= EvRetrieveFindFriendsFromFBSuccess;
			IDFacebookWrapper.EventRetrieveFriendsFailed						-= EvRetrieveFindFriendsFromFBFailed;
			
			IDFacebookWrapper.EventRetrievedNewFriends						-= EvRetrievedNewFriendsFromFB;
			IDGameCenterWrapper.EventPlatformRetrievedNewFriends				-= EvRetrievedNewFriendsFromGC;
			
			IDGameCenterWrapper.EventPlatformRetrieveScoresForPlayerIdLoaded	-= EvRetrieveFriendsScoresSuccessToInit;
			IDGameCenterWrapper.EventPlatformRetrieveUsersScoresFailed			-= EvRetrieveFriendsScoresFailedToInit;
			IDGameCenterWrapper.EventPlatformRetrieveFriendsSuccess 			-= EvRetrieveFindFriendsFromGCToInitSuccess;
			IDGameCenterWrapper.EventPlatformRetrieveFriendsFailed				-= EvRetrieveFindFriendsFromGCToInitFailed;
		}
		
		base.OnDestroy();
	}
	
	/// <summary>
	/// When the app returns to the foreground, the game login is tried again if the platform is
	/// signed in, there is a connection, and the game login is neither done nor running.
	/// </summary>
	void OnApplicationPause(bool bPause) {
		if (!bPause && !IsLoggedIn && !IsLoggingIn && PlatformIsLoggedIn && SystemManager.IsInternetConnection) {
			LogIn();
		}
	}
	
	// ################################################################################
	// INIT
	// ################################################################################
	
	protected string PlatformId {
		get { return m_strPlayerPlatformId; }
	}
	
	protected string PlatformAlias {
		get { return m_strPlayerPlatformAlias; }
	}
	
	protected bool PlatformIsLoggedIn {
		get { return !string.IsNullOrEmpty(m_strPlayerPlatformId); }
	}

	public bool IsLoggedIn {
		get { return !string.IsNullOrEmpty(m_strPlayerId) && !string.IsNullOrEmpty(m_strPlayerAlias); }
	}
	
	public bool IsLoggingIn {
		get { return m_bIsLogging; }
	}
	
	/// <summary>
	/// Starts the game-server login for the signed-in platform account by asking the server which
	/// server ID belongs to the platform ID. A match goes on to EvLogInSuccess, no match registers
	/// a new account, and a failed request ends in EvLogInFailed.
	/// </summary>
	public void LogIn() {
		if (!m_bIsLogging && !m_bIsSigningIn) {

			m_bIsLogging = true;

			if (EventStartLoggingIn != null) {
				EventStartLoggingIn();
			}
			
			List<string> vIds = new List<string>();
			vIds.Add(PlatformId);
			
			HerokuStatistics.CheckServerIDID(vIds,  (bool result, Hashtable data) => {
				if (result) {
					// The reply maps platform IDs to server IDs. With no entry for this platform
					// ID, no server account exists, so the branch below registers one. Its avatar
					// comes from Random.Range(0,5), which gives 0 to 4 because the integer upper
					// bound is excluded.
					if (data != null && data[PlatformId] != null) {
						EvLogInSuccess(data[PlatformId].ToString());
					}
					else {
						//We have to register the player to you server
						
						Register(PlatformAlias, UnityEngine.Random.Range(0,5));
						 
					}
				}
				else {
					EvLogInFailed(string.Empty);
				}
			});
		}
	}
	
	/// <summary>
	/// Creates a server account for the platform ID, sending the alias and avatar packed into an
	/// IDServiceFriendData with an empty ID. The call fails at once when the platform is signed
	/// out, and is ignored while another registration is pending.
	/// </summary>
	public void Register(string strAlias, int nAvatarID) {
		if (PlatformIsLoggedIn) {
			
			if (!m_bIsSigningIn) {

				m_bIsSigningIn = true;

				m_nAvatarId = nAvatarID;

				IDServiceFriendData vIDServiceFriendData = new IDServiceFriendData(string.Empty, strAlias, nAvatarID);
				
				HerokuStatistics.CreateServerIDID(PlatformId, vIDServiceFriendData.Pack(), (bool result, string data) => {

					if (result) {

						// The server answers with "error" or "alias error" as plain strings.
						// "alias error" is passed on as it is, so listeners can tell an alias
						// problem from a general failure.
						if (data == "error") {
							EvRegisterFailed("Error");
							return;
						}
						
						if (data == "alias error") {
							EvRegisterFailed(data);
							return;
						}
						EvRegisterSuccess(data, strAlias);
				
					} else {
						EvRegisterFailed("Error");
					}
	            });
			}
		} else {
			EvRegisterFailed("Not Logged To GC");
		}
	}
	
	/// <summary>
	/// The registration reply is JSON with the new server ID under "idid". A missing key, or an
	/// exception while decoding, becomes a registration failure.
	/// </summary>
	protected void EvRegisterSuccess(string strData, string strAlias) {
		
		m_bIsSigningIn = false;
		m_bIsLogging = false;
		
		try {
			JsonObject vData = Json.decode<JsonObject>(strData);
			
			if (vData != null && vData.ContainsKey("idid")) {
				// Setting these through the properties stores the ID and alias under this platform
				// account's keys before the normal login path continues.
				PlayerId = vData["idid"].ToString();
				PlayerAlias = strAlias;
				
				if (EventRegisterSuccess != null) {
					EventRegisterSuccess();
				}
				EvLogInSuccess(PlayerId);
			} else {
				EvRegisterFailed("No ID");
			}
		}  catch (Exception e) {
			EvRegisterFailed(e.Message);
		}
	}

	/// <summary>
	/// Both in-progress flags are cleared before listeners are told. A login failure is then
	/// reported too, so listeners of either event see the attempt end.
	/// </summary>
	protected void EvRegisterFailed(string strError) {
		m_bIsSigningIn = false;
		m_bIsLogging = false;
		
		if (EventRegisterFailed != null) {
			EventRegisterFailed(strError);
		}
		EvLogInFailed(strError);
	}
	
	/// <summary>
	/// Second stage of the login; the server ID is kept in memory without being stored. The saved
	/// friend list is loaded first, which also adds the player's own entry. Invites are loaded
	/// after it, because reloading an invite skips IDs already in the friend list. Then user data
	/// is requested for every friend ID, the player's own included.
	/// </summary>
	protected void EvLogInSuccess(string strData) {
		
		m_strPlayerId = strData;
		
		LoadAppFriends();
		LoadRealFriendsInvites();
		
		List<string> vIds = new List<string>();
		vIds.AddRange(m_vAppFriends.Keys);
				
		HerokuStatistics.GetServerUserData(vIds, (bool result, Hashtable data) => {
			// The request's result flag is not checked here. The reply counts only if it holds the
			// player's own entry; otherwise the login fails with "NO ALIAS".
			if (data != null && data.ContainsKey(m_strPlayerId)) {
				EvRetrieveLocalPlayerDataSuccess(data);
			
			} else {
				EvLogInFailed("NO ALIAS");
			}
		});
	}
	
	/// <summary>
	/// Fetches packed user data for the given IDs and passes the caller a dictionary keyed by each
	/// entry's unpacked ID, not by the reply's key. Null values are skipped; an entry that fails to
	/// unpack is logged and skipped; for duplicate IDs the first one is kept. The error callback
	/// runs only when the request fails or returns null data.
	/// </summary>
	public void RetrievePlayersData(List<string> vPlayersID, System.Action<Dictionary<string, IDServiceFriendData>> eventSuccess, System.Action<string> eventError) {
		
		HerokuStatistics.GetServerUserData(vPlayersID, (bool result, Hashtable data) => {
			if (result && data != null) {
				
				if (eventSuccess != null) {
					
					Dictionary<string, IDServiceFriendData> vScores = new Dictionary<string, IDServiceFriendData>();
					IDictionaryEnumerator enumerator = data.GetEnumerator();				
					while (enumerator.MoveNext()) {
						try {
							if (enumerator.Value != null) {
								IDServiceFriendData vIDData = new IDServiceFriendData();
								vIDData.UnPack(enumerator.Value.ToString());
								
								if (!vScores.ContainsKey(vIDData.Id)) {
									vScores.Add(vIDData.Id, vIDData);
								}
							}
						} catch (System.Exception exce) {
							Debug.LogError("RetrieveUsersData -> Error = " + exce.Message);
						}
					}
					
					eventSuccess(vScores);
				}
			}
			else if (eventError != null) {
				eventError("RetrieveUsersData -> Failed!");
			}
		});
	}
				
	/// <summary>
	/// Completes the login from the server's user data. The player's own entry supplies the server
	/// ID, and the alias is always set to the platform alias. Afterwards friend aliases and avatars
	/// are refreshed, the global high score is reported, and login success is announced either now
	/// or after the first friend import.
	/// </summary>
	protected void EvRetrieveLocalPlayerDataSuccess(Hashtable vData) {
		
		m_bIsLogging = false;
		
		try {
			IDServiceFriendData vIDData = new IDServiceFriendData();
			vIDData.UnPack(vData[PlayerId].ToString());
			
			PlayerId = vIDData.Id;
			PlayerAlias = PlatformAlias;
			
			// Update Avatar
			bool bAvatarUpdated = (PlayerPrefsWrapper.GetInt("UpdateAvatar", 0) == 1);
			
			// Compares the platform alias with the alias the server holds; a difference is one
			// reason to send the player's data back below.
			bool bAlias = (PlayerAlias != vIDData.Alias);
			
			// A pending local avatar change, marked by the "UpdateAvatar" flag that UpdateAvatar
			// sets, wins over the server's avatar; without one, the server's avatar is used.
			// Either way the setter stores the value and updates the player's own friend entry.
			if (!bAvatarUpdated) {
				PlayerAvatarId = vIDData.AvatarId;
			} else if (bAvatarUpdated) {
				PlayerAvatarId = PlayerPrefsWrapper.GetInt(PP_AVATAR_ID + PlatformId, 0);
			}
			
			// The flag is cleared only when the edit succeeds, so a failed send is tried again at
			// the next login.
			if (bAvatarUpdated || bAlias) {
				HerokuStatistics.IDID_EditUserdata(PlayerId, PlayerAlias, PlayerAvatarId.ToString(), (bool result, string edit_user_data) => {
					if (result) {
						PlayerPrefsWrapper.SetInt("UpdateAvatar", 0);
					}
				});
			}
			
			// The same IDServiceFriendData is unpacked again for each friend, and only its alias
			// and avatar are copied out, so no saved entry ends up sharing it. Friends missing
			// from the reply keep their stored values.
			foreach (string strKey in m_vAppFriends.Keys) {
				if (vData.ContainsKey (strKey) && vData [strKey] != null) {
					vIDData.UnPack (vData [strKey].ToString ());
					m_vAppFriends [strKey].PlatformAlias = vIDData.Alias;
					m_vAppFriends [strKey].AvatarId = vIDData.AvatarId;
				}
			}
			
			// Save Global's score
			ReportScore(LID_GLOBAL_HS, GlobalGameData.GlobalHiScore);
			
			// When the first-import flag is set, login success waits for InitFriendsFromGC to
			// finish, and EvFindFriendsCompletedAfterLogInSuccess fires it then.
			if (PlayerPrefsWrapper.GetInt(PP_LOAD_FRIENDS, 1) == 1) {
				InitFriendsFromGC();
			}
			else {
				FireEventLogInSuccess();
			}
			
			// If the social login finished before this login, its account is linked to the server
			// ID here; EvLogInToFBSuccess handles the opposite order.
			if (TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn) {
				HerokuStatistics.IDID_RegisterFB(TSingleton<IDFacebookWrapper>.singleton.LocalPlayerID, PlayerId);
			}
			
		} catch (Exception e) {
			
			// Any exception while unpacking or applying the data ends the login as failed with
			// "Data NULL".
			Debug.Log ("EvRetrieveLocalPlayerDataSuccess -> Error = " + e.Message);
			EvLogInFailed("Data NULL");
		}
	}
	
	/// <summary>
	/// Clears the in-progress flag and the server ID, which makes IsLoggedIn false. The alias and
	/// friend data stay in memory.
	/// </summary>
	protected void EvLogInFailed(string strError) {
		
		m_bIsLogging = false;
		m_strPlayerId = string.Empty;
		
		FireEventLogInFailed(strError);
	}
	
	protected void FireEventLogInSuccess() {
		if (EventLogInSuccess != null) {
			EventLogInSuccess();
		}
	}
	
	protected void FireEventLogInFailed(string strError) {
		if (EventLogInFailed != null) {
			EventLogInFailed(strError);
		}
	}
	
	/// <summary>
	/// Handles a social login that finishes after the game login; before the game login it does
	/// nothing.
	/// </summary>
	protected void EvLogInToFBSuccess() {
		if (IsLoggedIn) {
			HerokuStatistics.IDID_RegisterFB(TSingleton<IDFacebookWrapper>.singleton.LocalPlayerID, PlayerId);
		}
	}

	/// <summary>
	/// A one-shot handler added by InitFriendsFromGC. It removes itself, adds every player found as
	/// an app friend (firing EventAddedFriend for each), and clears the first-import flag so later
	/// logins skip the import. It then fires the friends-retrieved event and then login success.
	/// </summary>
	protected void EvFindFriendsCompletedAfterLogInSuccess(Dictionary<String, IDServiceFriendData> vFriends) {
		
		EventFindingFriendsCompleted						-= EvFindFriendsCompletedAfterLogInSuccess;
		
		foreach (KeyValuePair<String, IDServiceFriendData> vDataKeyValue in vFriends) {
			AddAppFriend(vDataKeyValue.Value.Id, vDataKeyValue.Value.PlatformAlias, vDataKeyValue.Value.AvatarId);
		}
		
		
		PlayerPrefsWrapper.SetInt(PP_LOAD_FRIENDS, 0);
		
		if (EventLogInFriendFriendsRetrieved != null) {
			EventLogInFriendFriendsRetrieved();
		}
		
		FireEventLogInSuccess();
	}
	
	// ################################################################################
	// SCORES
	// ################################################################################
	
	public void ReportScore(string strLeaderboardID, int nScore) {
		
		// Every non-empty leaderboard ID gets a normal report. For the global board, a compare
		// report is also sent when the score is higher than the value stored in "ReportedScoreCP".
		// That value defaults to -1, so the first call always sends one. A separate flag sends one
		// more compare report the very first time, so that first call can send two. Example: with
		// 100 stored, a score of 150 sends a compare report, and its success stores 150.
		if (!string.IsNullOrEmpty(strLeaderboardID)) {
			IDLeaderboards.reportScore(nScore, strLeaderboardID, PlayerId, EvReportScoreCompleted);
			
			if (strLeaderboardID == LID_GLOBAL_HS) {
				
				if (PlayerPrefsWrapper.GetInt("ReportedScoreCP", -1) < nScore) {
					IDLeaderboards.reportScoreCompare(PlayerId, nScore, EvReportScoreToCompareCompleted);
				}
				
				if (PlayerPrefsWrapper.GetInt("ReportedScorePMIUESS", 0) == 0) {
					PlayerPrefsWrapper.SetInt("ReportedScorePMIUESS", 1);
					IDLeaderboards.reportScoreCompare(PlayerId, nScore, EvReportScoreToCompareCompleted);
				}
			}
		}
		else {
			EvReportScoreFailed(strLeaderboardID, "Leaderboard ID IsNullOrEmpty");
		}
	}
	
	/// <summary>
	/// Sends the same score to the tournament's global board (leaderboard ID plus ":GLOB") and its
	/// regional board (ID plus ":"). Both results come back through
	/// EvReportTournamentScoreCompleted. When the player is logged out, the failure is sent on
	/// EventReportScoreFailed under the ":GLOB" ID.
	/// </summary>
	public void ReportTournamentScore(int nScore, int nTournamentIndex) {
		if (IsLoggedIn) {
			IDLeaderboards.reportScore(nScore, TSingleton<Tournament>.singleton.LeaderboardID() + ":GLOB", PlayerId, EvReportTournamentScoreCompleted);
			IDLeaderboards.reportScoreRegional(nScore, TSingleton<Tournament>.singleton.LeaderboardID() + ":", PlayerId, EvReportTournamentScoreCompleted);
		} else if (EventReportScoreFailed != null) {
			EventReportScoreFailed(TSingleton<Tournament>.singleton.LeaderboardID() + ":GLOB", "Not Logged In");
		}
	}
		
	public void RetrievePlayersScore(string strLeaderboardID, string[] tPlayersID) {
		// The player IDs go out as a JSON array. The lambda keeps the requested leaderboard ID so
		// the reply is reported under it.
		IDLeaderboards.getFriendsScore(strLeaderboardID, Json.encode(tPlayersID), (bool result, string data) => {
			EvRetrievePlayersScoreCompleted(result, strLeaderboardID, data);
		});		
	}
	
	public void RetrieveLeaderboardPlayersScore(string strLeaderboardID, int nStartIndex, int nCount) {
		
	}
	
	protected void EvReportTournamentScoreCompleted(bool bSuccess, string strLeaderboardID, int nScore, string strError) {
		if (bSuccess) {
			EvReportTournamentScoreSuccess(strLeaderboardID, nScore);
		}
		else {
			EvReportTournamentScoreFailed(strLeaderboardID, strError);
		}
	}
	
	protected void EvReportTournamentScoreSuccess(string strLeaderboardID, int nScore) {
		if (EventReportTournamentScoreSuccess != null) {
			EventReportTournamentScoreSuccess(strLeaderboardID);
		}
	}
	
	protected void EvReportTournamentScoreFailed(string strLeaderboardID, string strError) {
		if (EventReportTournamentScoreFailed != null) {
			EventReportTournamentScoreFailed(strLeaderboardID, strError);
		}
	}
	
	protected void EvReportScoreCompleted(bool bSuccess, string strLeaderboardID, int nScore, string strError) {
		if (bSuccess) {
			EvReportScoreSuccess(strLeaderboardID, nScore);
		}
		else {
			EvReportScoreFailed(strLeaderboardID, strError);
		}
	}
	
	/// <summary>
	/// Keeps the last accepted score for each leaderboard, under "ReportedScoreHS_" plus the
	/// leaderboard ID.
	/// </summary>
	protected void EvReportScoreSuccess(string strLeaderboardID, int nScore) {
		
		PlayerPrefsWrapper.SetInt("ReportedScoreHS_" + strLeaderboardID, nScore);
		
		if (EventReportScoreSuccess != null) {
			EventReportScoreSuccess(strLeaderboardID);
		}
	}
	
	protected void EvReportScoreFailed(string strLeaderboardID, string strError) {
		if (EventReportScoreFailed != null) {
			EventReportScoreFailed(strLeaderboardID, strError);
		}
	}
		
	/// <summary>
	/// Only a successful compare report updates the stored best. A failure changes nothing, so any
	/// later call with a score above the stored value sends it again.
	/// </summary>
	protected void EvReportScoreToCompareCompleted(bool bSuccess, string strError, int nScore) {
		if (bSuccess) {
			EvReportScoreToCompareSuccess(nScore);
		}
		else {
			EvReportScoreToCompareFailed(strError);
		}
	}
	
	protected void EvReportScoreToCompareSuccess(int nScore) {
		PlayerPrefsWrapper.SetInt("ReportedScoreCP", nScore);
	}
	
	protected void EvReportScoreToCompareFailed(string strError) {
		
	}
	
	// Retrieve Friends Scores
	protected void EvRetrievePlayersScoreCompleted(bool bSuccess, string strLeaderboardID, string strData) {
		if (bSuccess) {
			RetrievePlayersScoreSuccess(strLeaderboardID, strData);
		}
		else {
			RetrievePlayersScoreFailed(strLeaderboardID, strData);
		}
	}
	
	/// <summary>
	/// The reply is decoded only when someone is listening. Each entry becomes an
	/// IDServiceFriendData whose Rank is its 1-based position in the reply, so the third entry gets
	/// Rank 3. Score and avatar stay 0 when they do not parse. The social alias is copied from the
	/// saved friend with the same ID.
	/// </summary>
	protected void RetrievePlayersScoreSuccess(string strLeaderboardID, string strData) {
		
		if (EventRetrievePlayersScoreSuccess != null) {
			
			List<IDServiceFriendData> vScores = new List<IDServiceFriendData>();

			string strLID = null;
			List<object> vFriendsScores = null;
			
			// A reply that IDLeaderboards cannot decode becomes a failure event that carries the
			// raw data.
			if (!IDLeaderboards.DecodeGetScores(strData, ref strLID, ref vFriendsScores)) {
				RetrievePlayersScoreFailed(strLeaderboardID, "Json.decode -> " + strData + " -> Failed!");
				return;
			}
			
			foreach (object vJsonData in vFriendsScores) {
				Dictionary<string, object> vJson = Json.decode<Dictionary<string, object>>(vJsonData.ToString());
				
				if (vJson != null) {
					string strId = vJson["id"].ToString();
					vScores.Add(new IDServiceFriendData(strId, vJson["alias"].ToString(), 0));
					
					int nResult = 0;
					
					if (Int32.TryParse(vJson["score"].ToString(), out nResult)) { 
						vScores[vScores.Count - 1].Value = nResult;
					}
					
					nResult = 0;
					if (Int32.TryParse(vJson["avatar"].ToString(), out nResult)) { 
						vScores[vScores.Count - 1].AvatarId = nResult;
					}
					
					vScores[vScores.Count - 1].Rank = vScores.Count;
					

					if (m_vAppFriends.ContainsKey(strId)) {
						vScores[vScores.Count - 1].FacebookAlias = m_vAppFriends[strId].FacebookAlias;
					}
				}
			}
			
			EventRetrievePlayersScoreSuccess(strLeaderboardID, vScores);
		}
	}
	
	protected void RetrievePlayersScoreFailed(string strLeaderboardID, string strData) {
		if (EventRetrievePlayersScoreFailed != null) {
			EventRetrievePlayersScoreFailed(strLeaderboardID, strData);
		}
	}
	
	// Retrieve Leaderboards Scores
	protected void EvRetrieveLeaderboardPlayersScoreCompleted(bool bSuccess, string strData) {
		if (bSuccess) {
			RetrieveLeaderboardPlayersScoreSuccess(strData);
		}
		else {
			RetrieveLeaderboardPlayersScoreFailed(strData);
		}
	}
	
	/// <summary>
	/// Only the "lid" field is read from the reply, and the list passed on is empty.
	/// </summary>
	protected void RetrieveLeaderboardPlayersScoreSuccess(string strData) {
		if (EventRetrieveLeaderboardPlayersScoreSuccess != null) {
			List<IDServiceFriendData> vScores = new List<IDServiceFriendData>();
			
			string strLID = string.Empty;
			
			JsonObject vJson = (JsonObject)Json.decode(strData);
			if (vJson != null) {
				if (vJson.ContainsKey("lid")) {
					strLID = vJson["lid"] as string;
				}
			}
			
			EventRetrieveLeaderboardPlayersScoreSuccess(strLID, vScores);
		}
	}
	
	/// <summary>
	/// Reads the leaderboard ID and error text from a JSON reply; any missing field stays an empty
	/// string.
	/// </summary>
	protected void RetrieveLeaderboardPlayersScoreFailed(string strData) {
		if (EventRetrieveLeaderboardPlayersScoreFailed != null) {
			string strLID = string.Empty;
			string strError = string.Empty;
			
			JsonObject vJson = (JsonObject)Json.decode(strData);
			if (vJson != null) {
				if (vJson.ContainsKey("lid")) {
					strLID = vJson["lid"] as string;
				}
				if (vJson.ContainsKey("error")) {
					strError = vJson["error"] as string;
				}
			}
			
			EventRetrieveLeaderboardPlayersScoreFailed(strLID, strError);
		}
	}

	// ################################################################################
	// FRIENDS
	// ##############################################################################
	public int NumRealFriends {
		// Counted by a full pass over the friend list on every read; the player's own entry counts
		// if it is marked.
		get {
			Dictionary<string, IDServiceFriendData>.Enumerator enumerator = m_vAppFriends.GetEnumerator();
			int nNumFriends = 0;
			
			while (enumerator.MoveNext()) {
				if (enumerator.Current.Value.IsRealFriend) {
					nNumFriends++;
				}
			}
			
			return nNumFriends;
		}
	}
	
	public bool IsRealFriend(string strId) {
		return !string.IsNullOrEmpty(strId) && m_vAppFriends.ContainsKey(strId) && m_vAppFriends[strId].IsRealFriend;
	}
	
	/// <summary>
	/// For a known app friend, this sets the flag, saves, and drops any pending invite. For an
	/// unknown ID it stores an invite, which AddAppFriend turns into a real friend when that ID is
	/// added later.
	/// </summary>
	public void AddRealFriend(string strId) {
		
		if (!string.IsNullOrEmpty(strId)) {
			if (m_vAppFriends.ContainsKey(strId)) {
				m_vAppFriends[strId].IsRealFriend = true;
				SaveAppFriends();
				
				RemoveRealFriendInvite(strId, true);
			} else {
				// Just Add the ID to the pool, so it can be added if s/he accepts the invitation
				AddRealFriendInvite(strId, true);
			}
		}
	}
	
	public void RemoveRealFriend(string strId) {
		if (!string.IsNullOrEmpty(strId) && m_vAppFriends.ContainsKey(strId)) {
			m_vAppFriends[strId].IsRealFriend = false; 	
			SaveAppFriends();
		}
		
		// The invite is removed even when the ID is not an app friend, so this also withdraws a
		// pending invite.
		RemoveRealFriendInvite(strId, true);
	}
	
	// Real Friends Invites
	public int NumRealFriendsInvites {
		get { return m_vRealFriendsInvites.Count; }
	}
	
	public Dictionary<string, string> GetRealFriendsInvites() {
		// Returns a copy, so callers cannot change the pending invites.
		return new Dictionary<string, string>(m_vRealFriendsInvites);
	}
	
	protected void AddRealFriendInvite(string strId, bool bSaveIfAdded) {
		// An invite is kept only when fewer than MAX_NUM_INVITES are held and the ID is non-empty,
		// not already invited, not a current app friend and never added before. bSaveIfAdded is
		// false while reloading, so storage is not rewritten for each entry.
		if (m_vRealFriendsInvites.Count < MAX_NUM_INVITES && !string.IsNullOrEmpty(strId) && !m_vRealFriendsInvites.ContainsKey(strId) && !m_vAppFriends.ContainsKey(strId) && !m_vAppFriendsAdded.ContainsKey(strId)) {
			m_vRealFriendsInvites.Add(strId, strId);
			if (bSaveIfAdded) {
				SaveRealFriendsInvites();
			}
		}
	}
	
	protected void RemoveRealFriendInvite(string strId, bool bSaveIfRemoved) {
		if (!string.IsNullOrEmpty(strId) && m_vRealFriendsInvites.ContainsKey(strId)) {
			m_vRealFriendsInvites.Remove(strId);
			if (bSaveIfRemoved) {
				SaveRealFriendsInvites();
			}
		}
	}
	
	protected void SaveRealFriendsInvites() {
		PlayerPrefsWrapper.SetString(PP_FRIENDS_INVITES + PlatformId, Json.encode(m_vRealFriendsInvites));
	}
	
	protected void LoadRealFriendsInvites() {
		// Rebuilds the invites from storage through AddRealFriendInvite, which applies the limit
		// and exclusions again and drops invites for IDs now in the friend list. Nothing is
		// cleared when no invites are stored. If decoding fails, the error is logged and the
		// entries added before the failure remain.
		if (PlayerPrefsWrapper.HasKey(PP_FRIENDS_INVITES + PlatformId)) {
			m_vRealFriendsInvites.Clear();
			
			try {
				JsonObject vJsonData = Json.decode(PlayerPrefsWrapper.GetString(PP_FRIENDS_INVITES + PlatformId, string.Empty)) as JsonObject;
				if (vJsonData != null) {
					Dictionary<string, object>.Enumerator enumerator = vJsonData.GetEnumerator();
					while (enumerator.MoveNext()) {
						AddRealFriendInvite(enumerator.Current.Key, false);
					}
				}
			}
			catch (System.Exception exce) {
				Debug.LogError(GetType().Name + " -> LoadRealFriendsInvites -> " + exce.Message);
			}
		}
	}
	
	// ############################################################################
	// FRIENDSHIP STATUS
	// ##########################################################################
	public IDServiceFriendData.EFriendState GetFriendshipStatus(string strId) {
		// Empty IDs and IDs not in the friend list give UNKNOWN.
		if (!string.IsNullOrEmpty(strId) && m_vAppFriends.ContainsKey(strId)) {
			return m_vAppFriends[strId].FriendshipStatus;
		}
		
		return IDServiceFriendData.EFriendState.UNKNOWN;
	}
	
	public void SetFriendshipStatus(string strId, IDServiceFriendData.EFriendState eStatus) {
		// Only existing friends change; the whole list is then saved, which raises the version.
		if (!string.IsNullOrEmpty(strId) && m_vAppFriends.ContainsKey(strId)) {
			m_vAppFriends[strId].FriendshipStatus = eStatus;
			SaveAppFriends();
		}
	}
	
	// ############################################################################
	// APP FRIENDS
	// ############################################################################
	public int NumAppFriends {
		get { return m_vAppFriends.Count; }
	}
	
	public void AddNewAppFriend(string strId, string strAlias, int nAvatarId = 0, bool bFireEvent = true) {
		// Unlike AddAppFriend, this refuses IDs that were ever added, so a removed friend does not
		// come back.
		if (!string.IsNullOrEmpty(strId) && !m_vAppFriendsAdded.ContainsKey(strId)) {
			AddAppFriend(strId, strAlias, nAvatarId, bFireEvent);
		}
	}
	
	public void AddAppFriend(string strId, string strAlias, int nAvatarId = 0, bool bFireEvent = true) {
		// Adds the friend and saves, and records the ID in the ever-added set. If an invite for
		// this ID was pending, the friend is marked real and the invite dropped. Empty or existing
		// IDs are ignored. LoadAppFriends passes bFireEvent as false when it adds the local
		// player.
		if (!string.IsNullOrEmpty(strId) && !m_vAppFriends.ContainsKey(strId)) {
			
			// Add Friend
			m_vAppFriends.Add(strId, new IDServiceFriendData(strId, strAlias, nAvatarId));
			SaveAppFriends();
			
			// Mark this player as added
			if (!m_vAppFriendsAdded.ContainsKey(strId)) {
				m_vAppFriendsAdded.Add(strId, strId);
				SaveAddedAppFriends();
			}
			
			// Check if this friend is Real Friend
			if (m_vRealFriendsInvites.ContainsKey(strId)) {
				m_vAppFriends[strId].IsRealFriend = true;
				m_vRealFriendsInvites.Remove(strId);
				SaveRealFriendsInvites();
			}
			
			if (bFireEvent && EventAddedFriend != null) {
				EventAddedFriend(strId);
			}
		}
	}
	
	public void RemoveAppFriend(string strId) {
		// The ID stays in the ever-added set, so AddNewAppFriend and new invites skip it
		// afterwards.
		if (!string.IsNullOrEmpty(strId) && m_vAppFriends.ContainsKey(strId)) {
			m_vAppFriends.Remove(strId);
			SaveAppFriends();
			
			if (EventRemovedFriend != null) {
				EventRemovedFriend(strId);
			}
		}
	}
	
	public bool ContainAppFriend(string strId) {
		return m_vAppFriends.ContainsKey(strId);
	}
	
	public IDServiceFriendData GetAppFriend(string strId) {
		// Returns the stored entry itself, so a caller's changes reach the list but are not stored
		// until the next save.
		if (!string.IsNullOrEmpty(strId) && m_vAppFriends.ContainsKey(strId)) {
			return m_vAppFriends[strId];
		}
		
		return null;
	}
	
	public Dictionary<string, IDServiceFriendData> GetAppFriends() {
		// The dictionary is new, but its entries are the same objects as in the list.
		return new Dictionary<string, IDServiceFriendData>(m_vAppFriends);
	}
	
	protected void SaveAppFriends() {
		// Each save raises the version by one and stores it next to the list, so any local change
		// makes the local copy newer than a cloud copy with the old version; version 4 becomes 5
		// after one save.
		PlayerPrefsWrapper.SetString(PP_FRIENDS + PlatformId, Json.encode(m_vAppFriends));
		
		m_nAppFriendsVersion++;
		PlayerPrefsWrapper.SetInt(PP_FRIENDSVERSION + PlatformId, m_nAppFriendsVersion);
	}
	
	protected void SaveAddedAppFriends() {
		PlayerPrefsWrapper.SetString(PP_FRIENDS_ADDED + PlatformId, Json.encode(m_vAppFriendsAdded));
	}
	
	protected void LoadAppFriends() {
		// Restores the friend list, its version and the ever-added set for the current platform
		// account. When no list is stored, it sets the first-import flag and leaves the in-memory
		// list alone. In both cases the local player is then added without an event, and the login
		// depends on that to fetch the player's own user data.
		if (PlayerPrefsWrapper.HasKey(PP_FRIENDS + PlatformId)) {
			
			m_vAppFriends.Clear();
			
			m_nAppFriendsVersion = PlayerPrefsWrapper.GetInt(PP_FRIENDSVERSION + PlatformId, 0);
			// A decode failure is logged, and the entries read before it remain.
			try {
				JsonObject vJsonData = Json.decode(PlayerPrefsWrapper.GetString(PP_FRIENDS + PlatformId, string.Empty)) as JsonObject;
				if (vJsonData != null) {
					Dictionary<string, object>.Enumerator enumerator = vJsonData.GetEnumerator();
					while (enumerator.MoveNext()) {
						m_vAppFriends.Add(enumerator.Current.Key, Json.decode<IDServiceFriendData>(enumerator.Current.Value.ToString()));
					}
				}
			}
			catch (System.Exception exce) {
				Debug.LogError(GetType().Name + " -> LoadAppFriends -> " + exce.Message);
			}
			
			m_vAppFriendsAdded.Clear();
			try {
				JsonObject vJsonData = Json.decode(PlayerPrefsWrapper.GetString(PP_FRIENDS_ADDED + PlatformId, string.Empty)) as JsonObject;
				if (vJsonData != null) {
					Dictionary<string, object>.Enumerator enumerator = vJsonData.GetEnumerator();
					while (enumerator.MoveNext()) {
						m_vAppFriendsAdded.Add(enumerator.Current.Key, enumerator.Current.Key);
					}
				}
			}
			catch (System.Exception exce) {
				Debug.LogError(GetType().Name + " -> LoadAppFriends -> " + exce.Message);
			}
			
			// Fix Update
			if (m_vAppFriends.Count > m_vAppFriendsAdded.Count) {
				Dictionary<string, IDServiceFriendData>.Enumerator enumerator = m_vAppFriends.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!m_vAppFriendsAdded.ContainsKey(enumerator.Current.Key)) {
						m_vAppFriendsAdded.Add(enumerator.Current.Key, enumerator.Current.Key);
						
					}
				}
			}
		}
		else {
			PlayerPrefsWrapper.SetInt(PP_LOAD_FRIENDS, 1);
		}
		
		// PlayerId is the server ID set by EvLogInSuccess; AddAppFriend ignores it when it is
		// empty.
		AddAppFriend(PlayerId, PlayerAlias, PlayerAvatarId, false);
	}
	
	public string GetDataForCloud() {
		// Packs the version and the friend list's JSON into a two-string JSON array, the form that
		// EvNewFriendsDataFromCloud reads back.
		List<string> vData = new List<string>(new string[]{m_nAppFriendsVersion.ToString(), Json.encode(m_vAppFriends)});
		return Json.encode(vData);
	}

	/// <summary>
	/// Replaces the friend list with the cloud copy only when the cloud version parses and is
	/// strictly higher than the local one. The new list is built in a temporary dictionary, so a
	/// failure leaves the current list as it was. Saving then raises the version once more: local 4
	/// and cloud 7 end at 8. The ever-added set and the invites are not changed.
	/// </summary>
	protected void EvNewFriendsDataFromCloud(string strData) {
		if (!string.IsNullOrEmpty(strData)) {
			List<string> vData = null;
			try {
				vData = Json.decode<List<string>>(strData);
				
				if (vData != null && vData.Count > 1) {
					int nVersion = 0;
					Dictionary<string, IDServiceFriendData> vTempAppFriends = new Dictionary<string, IDServiceFriendData>();
					
					if (Int32.TryParse(vData[0], out nVersion) && nVersion > m_nAppFriendsVersion) {
						try {
							JsonObject vJsonData = Json.decode(vData[1]) as JsonObject;
							if (vJsonData != null) {
								Dictionary<string, object>.Enumerator enumerator = vJsonData.GetEnumerator();
								while (enumerator.MoveNext()) {
									vTempAppFriends.Add(enumerator.Current.Key, Json.decode<IDServiceFriendData>(enumerator.Current.Value.ToString()));
								}
							
								m_nAppFriendsVersion = nVersion;
								m_vAppFriends = vTempAppFriends;
								SaveAppFriends();
							
								if (EventNewFriendsFromCloud != null) {
									EventNewFriendsFromCloud();
								}
							}
						} catch (System.Exception exce) {
							Debug.LogError(exce.Message);
						}
					}
				}
			}
			catch (System.Exception exce) {
				Debug.LogError(GetType().Name + " -> EvNewFriendsDataFromCloud -> " + exce.Message);
			}
		}
	}
	
	// ############################################################################
	// UPDATE AVATAR
	// ##########################################################################
	public void UpdateAvatar(int nAvatarId, System.Action<bool> EvCompleted = null) {
		// Marks the change as pending with the "UpdateAvatar" flag before contacting the server,
		// and clears it only on success, so a change made offline or one that fails is sent at the
		// next login. The callback gets false when logged out and the request's result otherwise.
		// It gets true at once when the avatar has not changed.
		if (PlayerAvatarId != nAvatarId) {
			
			PlayerAvatarId = nAvatarId;
			PlayerPrefsWrapper.SetInt("UpdateAvatar", 1);
			
			if (IsLoggedIn) {
				HerokuStatistics.IDID_EditUserdata(PlayerId, PlayerAlias, m_nAvatarId.ToString(), (bool result, string data) => {
					if (result) {
						PlayerPrefsWrapper.SetInt("UpdateAvatar", 0);
					}
					
					if (EvCompleted != null) {
						EvCompleted(result);
					}
				});
			}
			else if (EvCompleted != null) {
				EvCompleted(false);
			}
		}
		else if (EvCompleted != null) {
			EvCompleted(true);
		}
	}
	
	// ############################################################################
	// FIND FRIENDS
	// ##########################################################################
	public bool IsFindingFriends {
		// A search counts as running until both sources have reported back.
		get { return m_bFindingFriendsInFB || m_bFindingFriendsInGC; }
	}
	
	public void FindAllFriends() {
		if (!IsFindingFriends) {
			
			m_vFindingAppFriends.Clear();
			
			// Both flags go up before either search starts. Otherwise a source that answers at
			// once would find the other flag down and deliver only part of the result.
			m_bFindingFriendsInFB = true;
			m_bFindingFriendsInGC = true;
			
			FindFriendsInGC();
			FindFriendsInFB();
		}
	}
	
	protected void CancelFindingAllFriends() {
		if (IsFindingFriends) {
			// With both flags down, a search reply that arrives later skips its results.
			m_vFindingAppFriends.Clear();
			
			m_bFindingFriendsInFB = false;
			m_bFindingFriendsInGC = false;
			
			if (EventFindingFriendsCanceled != null) {
				EventFindingFriendsCanceled();
			}
		}
	}
	
	
	protected void EvFindingFriendsCompleted() {
		FireEventFindingFriendsCompleted();
	}
	
	protected void FireEventFindingFriendsCompleted() {
		if (EventFindingFriendsCompleted != null) {
			// Handlers receive the pool itself, which is cleared as soon as they return, so
			// anything they need later must be copied.
			EventFindingFriendsCompleted(m_vFindingAppFriends);
		}

		m_vFindingAppFriends.Clear();
	}
	
	protected void FindFriendsInFB() {
		// The handlers are removed and then added, so each is attached exactly once, and they
		// remove themselves on the first reply. A signed-out social account counts as a finished
		// search at once.
		if (TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn) {
			
			m_bFindingFriendsInFB = true;
			
			IDFacebookWrapper.EventRetrieveFriendsSuccess 		-= EvRetrieveFindFriendsFromFBSuccess;
			IDFacebookWrapper.EventRetrieveFriendsFailed 		-= EvRetrieveFindFriendsFromFBFailed;
			IDFacebookWrapper.EventRetrieveFriendsSuccess 		+= EvRetrieveFindFriendsFromFBSuccess;
			IDFacebookWrapper.EventRetrieveFriendsFailed 		+= EvRetrieveFindFriendsFromFBFailed;
			
			TSingleton<IDFacebookWrapper>.singleton.RetrieveFriends();
			
		} else {
			
			m_bFindingFriendsInFB = false;
			
			if (!IsFindingFriends) {
				EvFindingFriendsCompleted();
			}
		}
	}
	
	/// <summary>
	/// Looks up the game-server user data for each social friend's ID and pools every player that
	/// has a server ID. The social alias comes from the friend whose key matches the ID. A player
	/// the platform search already pooled gets only the social alias merged in. On every path this
	/// source's flag goes down, and completion fires once the other source is done too.
	/// </summary>
	protected void EvRetrieveFindFriendsFromFBSuccess(Dictionary<string, IDSocialUserData> vFriends) {
		
		IDFacebookWrapper.EventRetrieveFriendsSuccess			-= EvRetrieveFindFriendsFromFBSuccess;
		IDFacebookWrapper.EventRetrieveFriendsFailed			-= EvRetrieveFindFriendsFromFBFailed;
		
		if (m_bFindingFriendsInFB) {
			
			if (vFriends.Count > 0) {
				
				List<string> friends_id = new List<string>();
					
				Dictionary<string, IDSocialUserData>.Enumerator vFriendsEnum = vFriends.GetEnumerator();
				while(vFriendsEnum.MoveNext()) {
					if(!string.IsNullOrEmpty(vFriendsEnum.Current.Value._Id)) {
						friends_id.Add(vFriendsEnum.Current.Value._Id);
					}
				}
				
				HerokuStatistics.IDID_FB2Userdata(friends_id, (bool result, Dictionary<string, object> data) => {
					
					if (result && data != null) {
						for(int i=0; i != friends_id.Count; i++) {
							if (data.ContainsKey(friends_id[i])) {
								IDServiceFriendData vIDServiceFriendData = new IDServiceFriendData();
								vIDServiceFriendData.UnPack(data[friends_id[i]].ToString());
								
								if(vIDServiceFriendData != null && !string.IsNullOrEmpty(vIDServiceFriendData.Id)) {
									if (!string.IsNullOrEmpty(vIDServiceFriendData.Id)) {
										if (vFriends.ContainsKey(friends_id[i])) {
											vIDServiceFriendData.FacebookAlias = vFriends[friends_id[i]]._Alias;
										}
									}
									
									if (!m_vFindingAppFriends.ContainsKey(vIDServiceFriendData.Id)) {
										m_vFindingAppFriends.Add(vIDServiceFriendData.Id, vIDServiceFriendData);
									}
									else {
										m_vFindingAppFriends[vIDServiceFriendData.Id].FacebookAlias = vIDServiceFriendData.FacebookAlias;
									}
								}
							}
						}
					}
					
					m_bFindingFriendsInFB = false;

					if (!IsFindingFriends) {
						EvFindingFriendsCompleted();
					}
				});
			} else {
				
				m_bFindingFriendsInFB = false;
				
				if (!IsFindingFriends) {
					EvFindingFriendsCompleted();
				}
			}
		} else {
			
			m_bFindingFriendsInFB = false;
			
			if (!IsFindingFriends) {
				EvFindingFriendsCompleted();
			}
		}
	}
	
	/// <summary>
	/// A failed social query counts as finished with no results.
	/// </summary>
	protected void EvRetrieveFindFriendsFromFBFailed(string strError) {
		
		IDFacebookWrapper.EventRetrieveFriendsSuccess -= EvRetrieveFindFriendsFromFBSuccess;
		IDFacebookWrapper.EventRetrieveFriendsFailed -= EvRetrieveFindFriendsFromFBFailed;
		
		m_bFindingFriendsInFB = false;
		
		if (!IsFindingFriends) {
			EvFindingFriendsCompleted();
		}
	}
	
	/// <summary>
	/// A one-shot handler that removes itself and pools only players not yet in the friend list. It
	/// does not touch the search flags or fire completion, so these players are delivered only if a
	/// completion fires before the pool is next cleared.
	/// </summary>
	protected void EvRetrievedNewFriendsFromFB(Dictionary<string, IDSocialUserData> vFriends) {
		
		IDFacebookWrapper.EventRetrievedNewFriends -= EvRetrievedNewFriendsFromFB;
		
		if (vFriends.Count > 0) {
			
			List<string> friends_id = new List<string>();
				
			Dictionary<string, IDSocialUserData>.Enumerator vFriendsEnum = vFriends.GetEnumerator();
			while(vFriendsEnum.MoveNext()) {
				if(!string.IsNullOrEmpty(vFriendsEnum.Current.Value._Id)) {
					friends_id.Add(vFriendsEnum.Current.Value._Id);
				}
			}
			
			HerokuStatistics.IDID_FB2Userdata(friends_id, (bool result, Dictionary<string, object> data) => {
				
				if (result && data != null) {
					for(int i=0; i != friends_id.Count; i++) {
						if (data.ContainsKey(friends_id[i])) {
							IDServiceFriendData vIDServiceFriendData = new IDServiceFriendData();
							vIDServiceFriendData.UnPack(data[friends_id[i]].ToString());
							
							if(vIDServiceFriendData != null && !string.IsNullOrEmpty(vIDServiceFriendData.Id)) {
								
								if (!m_vAppFriends.ContainsKey(vIDServiceFriendData.Id)) {
									if(!string.IsNullOrEmpty(vIDServiceFriendData.Id)) {
										if (vFriends.ContainsKey(friends_id[i])) {
											vIDServiceFriendData.FacebookAlias = vFriends[friends_id[i]]._Alias;
										}
									}
									
									if (!m_vFindingAppFriends.ContainsKey(vIDServiceFriendData.Id)) {
										m_vFindingAppFriends.Add(vIDServiceFriendData.Id, vIDServiceFriendData);
									}
								}
							}
						}
					}
				}
			});
		}
	}
	
	// -----------------------------------------------------
	// Start - Init From GC
	protected void InitFriendsFromGC() {
		
		// The import run on first login. The login completion handler is attached once. If the
		// platform is signed in, the platform friends are fetched, their global scores are read
		// and sent to the server, and only then does the platform search run; otherwise the search
		// runs at once. The social search flag is not raised here.
		EventFindingFriendsCompleted 												-= EvFindFriendsCompletedAfterLogInSuccess;
		EventFindingFriendsCompleted 												+= EvFindFriendsCompletedAfterLogInSuccess;
		
		if (TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn) {
			
			IDGameCenterWrapper.EventPlatformRetrieveFriendsSuccess 				-= EvRetrieveFindFriendsFromGCToInitSuccess;
			IDGameCenterWrapper.EventPlatformRetrieveFriendsFailed 					-= EvRetrieveFindFriendsFromGCToInitFailed;
			IDGameCenterWrapper.EventPlatformRetrieveFriendsSuccess 				+= EvRetrieveFindFriendsFromGCToInitSuccess;
			IDGameCenterWrapper.EventPlatformRetrieveFriendsFailed 					+= EvRetrieveFindFriendsFromGCToInitFailed;
		
			TSingleton<IDGameCenterWrapper>.singleton.RetrieveFriends(false, false);
			
			return;
		}
		
		FindFriendsInGC();
	}
	
	protected void EvRetrieveFindFriendsFromGCToInitSuccess(Dictionary<string, IDGameCenterWrapper.GCFriend> vFriends) {
		
		IDGameCenterWrapper.EventPlatformRetrieveFriendsSuccess 				-= EvRetrieveFindFriendsFromGCToInitSuccess;
		IDGameCenterWrapper.EventPlatformRetrieveFriendsFailed 					-= EvRetrieveFindFriendsFromGCToInitFailed;

		// Reads each platform friend's score on the "GlobalHS" board; an empty friend list goes
		// straight to the search.
		if (vFriends.Count > 0) {
			
			IDGameCenterWrapper.EventPlatformRetrieveScoresForPlayerIdLoaded		-= EvRetrieveFriendsScoresSuccessToInit;
			IDGameCenterWrapper.EventPlatformRetrieveUsersScoresFailed				-= EvRetrieveFriendsScoresFailedToInit;
			IDGameCenterWrapper.EventPlatformRetrieveScoresForPlayerIdLoaded		+= EvRetrieveFriendsScoresSuccessToInit;
			IDGameCenterWrapper.EventPlatformRetrieveUsersScoresFailed				+= EvRetrieveFriendsScoresFailedToInit;
			
			TSingleton<IDGameCenterWrapper>.singleton.RetrieveUsersScores(new List<string>(vFriends.Keys).ToArray(), "GlobalHS");
			
			return;
		}
		
		FindFriendsInGC();
	}
	
	protected void EvRetrieveFindFriendsFromGCToInitFailed(string strError) {
		
		IDGameCenterWrapper.EventPlatformRetrieveFriendsSuccess 					-= EvRetrieveFindFriendsFromGCToInitSuccess;
		IDGameCenterWrapper.EventPlatformRetrieveFriendsFailed 						-= EvRetrieveFindFriendsFromGCToInitFailed;

		FindFriendsInGC();
	}
	
	/// <summary>
	/// Sends each friend's platform score, cast to int, to the server, and starts the platform
	/// search only after that reply arrives. With no scores, the search starts at once.
	/// </summary>
	protected void EvRetrieveFriendsScoresSuccessToInit(List<IDGameCenterWrapper.GCFriend> vScores) {
		
		IDGameCenterWrapper.EventPlatformRetrieveScoresForPlayerIdLoaded			-= EvRetrieveFriendsScoresSuccessToInit;
		IDGameCenterWrapper.EventPlatformRetrieveUsersScoresFailed					-= EvRetrieveFriendsScoresFailedToInit;
		
		if (vScores != null && vScores.Count > 0) {
			
			List<string> vPlayersID = new List<string>();
			List<int> vPlayersScores = new List<int>();
			for (int i = 0; i < vScores.Count; i++) {
				vPlayersID.Add(vScores[i]._Id);
				vPlayersScores.Add((int)vScores[i]._Value);
			}
		
			HerokuStatistics.IDID_EmergencyScoreSubmit(vPlayersID, vPlayersScores, (bool success) => {
				FindFriendsInGC();
			});
		} else {
			FindFriendsInGC();
		}
	}
	
	/// <summary>
	/// A failed score read skips the sending step and goes on to the search.
	/// </summary>
	protected void EvRetrieveFriendsScoresFailedToInit(string strError) {
		
		IDGameCenterWrapper.EventPlatformRetrieveScoresForPlayerIdLoaded			-= EvRetrieveFriendsScoresSuccessToInit;
		IDGameCenterWrapper.EventPlatformRetrieveUsersScoresFailed					-= EvRetrieveFriendsScoresFailedToInit;
		
		FindFriendsInGC();
	}
	// End - Init From GC
	// -----------------------------------------------------
	
	protected void FindFriendsInGC() {
		// Works like the social search: the handlers are attached once and removed on the first
		// reply, and a signed-out platform counts as a finished search at once.
		if (TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn) {
			
			m_bFindingFriendsInGC = true;
			
			IDGameCenterWrapper.EventPlatformRetrieveFriendsSuccess 				-= EvRetrieveFindFriendsFromGCSuccess;
			IDGameCenterWrapper.EventPlatformRetrieveFriendsFailed 					-= EvRetrieveFindFriendsFromGCFailed;
			IDGameCenterWrapper.EventPlatformRetrieveFriendsSuccess 				+= EvRetrieveFindFriendsFromGCSuccess;
			IDGameCenterWrapper.EventPlatformRetrieveFriendsFailed 					+= EvRetrieveFindFriendsFromGCFailed;
		
			TSingleton<IDGameCenterWrapper>.singleton.RetrieveFriends(false, false);
			
		} else {
			
			m_bFindingFriendsInGC = false;
			
			if (!IsFindingFriends) {
				EvFindingFriendsCompleted();
			}
		}
	}
	
	/// <summary>
	/// Looks up server user data for the platform friends' IDs; the reply is a list. Each entry
	/// with a server ID is pooled unless it is already there. Unlike the social path, nothing is
	/// merged into a player who is already pooled. This source's flag goes down on every path.
	/// </summary>
	protected void EvRetrieveFindFriendsFromGCSuccess(Dictionary<string, IDGameCenterWrapper.GCFriend> vFriends) {
		
		IDGameCenterWrapper.EventPlatformRetrieveFriendsSuccess 				-= EvRetrieveFindFriendsFromGCSuccess;
		IDGameCenterWrapper.EventPlatformRetrieveFriendsFailed 					-= EvRetrieveFindFriendsFromGCFailed;
		
		if (m_bFindingFriendsInGC) {
			
			if (vFriends.Count > 0) {
				
				List<string> friends_id = new List<string>();
			
				Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator vFriendsEnum = vFriends.GetEnumerator();
				while(vFriendsEnum.MoveNext()) {
					if(!string.IsNullOrEmpty(vFriendsEnum.Current.Value._Id)) {
						friends_id.Add(vFriendsEnum.Current.Value._Id);
					}
				}
				
				HerokuStatistics.IDID_Platform2Userdata(friends_id, (bool result, List<string> data) => {
				
						if (result && data != null) {
						    for(int i=0; i != data.Count; i++) {
							    if (data[i] != null) {
								    IDServiceFriendData vIDDServiceFriendData = new IDServiceFriendData();
								    vIDDServiceFriendData.UnPack(data[i].ToString());
								
								    if(vIDDServiceFriendData != null && !string.IsNullOrEmpty(vIDDServiceFriendData.Id)) {

									    if (!m_vFindingAppFriends.ContainsKey(vIDDServiceFriendData.Id)){
 										    m_vFindingAppFriends.Add(vIDDServiceFriendData.Id, vIDDServiceFriendData);
									    }
								    }
							    }
						    } 
						}
					
					m_bFindingFriendsInGC = false;

					if (!IsFindingFriends) {
						EvFindingFriendsCompleted();
					}
				});
			} else {
				
				m_bFindingFriendsInGC = false;
				
				if (!IsFindingFriends) {
					EvFindingFriendsCompleted();
				}
			}
		} else {
			
			m_bFindingFriendsInGC = false;
			
			if (!IsFindingFriends) {
				EvFindingFriendsCompleted();
			}
		}
	}
	
	/// <summary>
	/// A failed platform query counts as finished with no results.
	/// </summary>
	protected void EvRetrieveFindFriendsFromGCFailed(string strError) {
		
		IDGameCenterWrapper.EventPlatformRetrieveFriendsSuccess -= EvRetrieveFindFriendsFromGCSuccess;
		IDGameCenterWrapper.EventPlatformRetrieveFriendsFailed -= EvRetrieveFindFriendsFromGCFailed;
		
		m_bFindingFriendsInGC = false;
		
		if (!IsFindingFriends) {
			EvFindingFriendsCompleted();
		}
	}
	
	/// <summary>
	/// Works like the social version: it removes itself and pools only players who are neither
	/// friends nor already pooled. It leaves the flags and the completion event alone.
	/// </summary>
	protected void EvRetrievedNewFriendsFromGC(Dictionary<string, IDGameCenterWrapper.GCFriend> vFriends) {
		
		IDGameCenterWrapper.EventPlatformRetrievedNewFriends -= EvRetrievedNewFriendsFromGC;
		
		if (vFriends.Count > 0) {
			
			List<string> friends_id = new List<string>();
		
			Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator vFriendsEnum = vFriends.GetEnumerator();
			while(vFriendsEnum.MoveNext()) {
				if(!string.IsNullOrEmpty(vFriendsEnum.Current.Value._Id)) {
					friends_id.Add(vFriendsEnum.Current.Value._Id);
				}
			}
			
			HerokuStatistics.IDID_Platform2Userdata(friends_id, (bool result, List<string> data) => {
			
					if (result && data != null) {
					    for(int i=0; i != data.Count; i++) {
						    if (data[i] != null) {
							    IDServiceFriendData vIDDServiceFriendData = new IDServiceFriendData();
							    vIDDServiceFriendData.UnPack(data[i].ToString());
							
							    if(vIDDServiceFriendData != null && !string.IsNullOrEmpty(vIDDServiceFriendData.Id)) {
								
 								    if (!m_vAppFriends.ContainsKey(vIDDServiceFriendData.Id) && !m_vFindingAppFriends.ContainsKey(vIDDServiceFriendData.Id)) {
										 m_vFindingAppFriends.Add(vIDDServiceFriendData.Id, vIDDServiceFriendData);
								    }
							    }
						    }
					    } 
					}
			});
		}
	}
	
	/// <summary>
	/// Start of the login chain. It records the platform ID and alias that the stored keys depend
	/// on, then starts the game login.
	/// </summary>
	private void EvPlatformLogInSuccess() {
		m_strPlayerPlatformId = TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier;
		m_strPlayerPlatformAlias = TSingleton<IDGameCenterWrapper>.singleton.PlayerAlias;
		LogIn();
	}
	
	/// <summary>
	/// A failed platform sign-in is reported as a failed game login.
	/// </summary>
	private void EvPlatformLogInFailed(string strError) {
		EvLogInFailed(strError);
	}
	
	/// <summary>
	/// Clears identity and friend data in memory only; the stored values stay under the old
	/// platform ID's keys. Pending invites and the friends version are not reset. The avatar
	/// returns to the default without being stored.
	/// </summary>
	private void EvLogOutCompleted() {
		m_strPlayerPlatformId	= string.Empty;
		m_strPlayerPlatformAlias	= string.Empty;
		
		m_strPlayerId 			= string.Empty;
		m_strPlayerAlias		= string.Empty;
		
		m_nAvatarId				= 1;
		
		m_vAppFriends.Clear();
		m_vAppFriendsAdded.Clear();
		
		if (EventLogOutCompleted != null) {
			EventLogOutCompleted();
		}
	}
	
	// ################################################################################
	// STATIC FUNCTIONS
	// ################################################################################
	public static string FormatPlayerId(string strPlayerID) {
		// Removes spaces, then steps through the string and inserts a space at every third
		// position since the last one. Each inserted space counts toward the next group, so the
		// digits come out in pairs: "50012345" becomes "50 01 23 45". An ID of two characters or
		// fewer is returned as it is, spaces included.
		if (strPlayerID.Length > 2) {
			strPlayerID = strPlayerID.Replace(" ", string.Empty);
			int nCount = 0;
			
			for (int a = 0; a < strPlayerID.Length; a++) {
				nCount++;
				if (nCount == 3) {
					strPlayerID = strPlayerID.Insert(a, " ");
					nCount = 0;
				}
			}
		}
		
		return strPlayerID;
	}
	
	public static bool ValidatePlayerID(string strFriendID) {
		// Accepts only eight digits once spaces are removed, where the first digit equals the sum
		// of the other seven modulo 10, which matches what GetIDWithChecksum builds. "50 01 23 45"
		// passes: 0+0+1+2+3+4+5 = 15, and 15 mod 10 = 5. An ID longer than seven digits before the
		// checksum can never pass.
		if (string.IsNullOrEmpty(strFriendID)) {
			return false;
		}
		
		strFriendID = strFriendID.Replace(" ", string.Empty);
		
		if (strFriendID.Length != 8) {
			return false;
		}
		
		// Validate Only Numbers
		for (int a = 0; a < strFriendID.Length; a++) {
			if (strFriendID[a] < '0' || strFriendID[a] > '9') {
				return false;
			}
		}
		
		int nCheckSum = 0;
		if (!Int32.TryParse(strFriendID[0].ToString(), out nCheckSum)) {
			return false;
		}
		
		int nTempChecksum = 0;
		int number = 0;
		for (int a = 1; a < strFriendID.Length; a++) {
			if (!Int32.TryParse(strFriendID[a].ToString(), out number)) {
				return false;
			}
			
			nTempChecksum += number;
		}
		
		return nCheckSum == (nTempChecksum % 10);
	}
	
	public static string GetPlayerIdNoChecksum(string strPlayerId) {
		// Removes spaces, then drops the checksum digit and the zero padding after it, so
		// "50012345" gives "12345". The loop stops before the last character, so at least one
		// character remains: "50" gives "0".
		if (!string.IsNullOrEmpty(strPlayerId)) {
			strPlayerId = strPlayerId.Replace(" ", string.Empty);
		}
		
		if (strPlayerId.Length > 0) {
			int nStart = 1;
			
			while (nStart < (strPlayerId.Length - 1) && strPlayerId[nStart] == '0') {
				nStart++;
			}
			
			return strPlayerId.Substring(nStart);
		}
		
		return strPlayerId;
	}
	
	/// <summary>
	/// Calls to Log are left out of the build unless DEBUG_IDGC is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_IDGC")]
    protected void Log(string strLog) {
        Debug.Log(GetType().Name + " -> " + strLog);
    }
}
