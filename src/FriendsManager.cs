using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;
using static IDGameCenterWrapper;
using Debug = UnityEngine.Debug;

/// <summary>
/// Friends manager.
/// API singleton wrapper. Confines calls to the Social API to one central place. Eases (for example) change of SocialIntegration plugin
/// </summary>
public class FriendsManager : TSingleton<FriendsManager> {


	//======================================
	//  Private constants
	//--------------------------------------

	//======================================
	//  Private read-only
	//--------------------------------------

	//======================================
	//  Private variables
	//--------------------------------------
	private Dictionary<string, GCFriend> m_vAppFriends = new Dictionary<string, GCFriend>();
	// Used as cache
	private List<GCFriend> m_vCachedSortedAllAppFriends = new List<GCFriend>() ;
	private Dictionary<int, List<GCFriend>> m_vCachedSortedTournamentFriends = new Dictionary<int, List<GCFriend>>();
	private List<string> m_vCachedRealFriendRequests = new List<string>();

	//======================================
	//  Getters/Setters
	//--------------------------------------	
	// Events delegates
	
	// Publishers events
	protected const string PP_REALFRIENDREQUESTS = "FMRealFriendReqs_";
	protected const string PP_NEWFRIENDSSENT = "FMRealFriendReqsResent";
	// Keeps fired the retrieve scores a will call the next method, so other scenes can use it on start
	public static event Action<List<GCFriend>> EventRetrieveAllAppFriendsCompleted;
	

	// Obtain all gamers that play the game
	public int NumAllAppFriends
	{
		get{ return m_vAppFriends.Count; }
	}

	// Obtain all gamers that play the game, but remove the current player
	public int NumAppFriendsNoPlayer
	{
		get{ return NumAllAppFriends - 1; }
	}

	// Get app cached sorted friends
	public List<GCFriend> CachedSortedAllAppFriends
	{
		get{ return m_vCachedSortedAllAppFriends; }
	}

	// Get numero of cached all app friends
	public int NumCachedSortedAllAppFriends
	{
		get{ return m_vCachedSortedAllAppFriends.Count; }
	}

	// Get scores per stage
	public List<GCFriend> GetCachedSortedTurnamentFriends( int nIndex )
	{
		if( m_vCachedSortedTournamentFriends.ContainsKey( nIndex ) )
		{
			return new List<GCFriend>( m_vCachedSortedTournamentFriends[ nIndex ] ); 
		}

		return new List<GCFriend>();
	}

	// Set tournament scores
	public void SetCachedSortedTurnamentFriends( int nIndex, List<GCFriend> vValue )
	{
		if( m_vCachedSortedTournamentFriends.ContainsKey( nIndex ) )
		{
			m_vCachedSortedTournamentFriends[nIndex] = new List<GCFriend>( vValue );
		}else{
			m_vCachedSortedTournamentFriends.Add( nIndex, new List<GCFriend>( vValue ) );
		}
	}

	#region MonoBehaviour Methods
	//======================================
	//  MonoBehaviour Methods
	//--------------------------------------
	protected override void Awake()
	{
		// Awake is implemented as a way to guarantee that instance has been set before anyone needs it.
		// Anything that anyone will care about instance AWAKING (as opposed to STARTING) MUST go in here.
		// AND This method will be called BEFORE Start. So don approach that.
		base.Awake();

		if( singleton == this )
		{
			// Connect to the app wrapper events
			IDServiceGameCenter.EventRetrievePlayersScoreSuccess +=	EvRetrieveAppFriendsSuccess;
			IDServiceGameCenter.EventRetrievePlayersScoreFailed +=	EvRetrieveAppFriendsFailed;

			IDServiceGameCenter.EventAddedFriend+=EvAddedFriend;
			IDServiceGameCenter.EventRemovedFriend+=EvRemovedFriend;
			IDServiceGameCenter.EventLogInFriendFriendsRetrieved+=EvPlatformFriendsRetrieved;

			IDServiceGameCenter.EventLogInSuccess+=	EvLogInSuccess;
			IDServiceGameCenter.EventLogOutCompleted+=EvLogOutCompleted;
		}
	}

	protected override void OnDestroy()
	{
		if( singleton == this )
		{
			IDServiceGameCenter.EventRetrievePlayersScoreSuccess -=	EvRetrieveAppFriendsSuccess;
			IDServiceGameCenter.EventRetrievePlayersScoreFailed -=	EvRetrieveAppFriendsFailed;

			IDServiceGameCenter.EventAddedFriend-=EvAddedFriend;
			IDServiceGameCenter.EventRemovedFriend-=EvRemovedFriend;
			IDServiceGameCenter.EventLogInFriendFriendsRetrieved-=EvPlatformFriendsRetrieved;

			IDServiceGameCenter.EventLogInSuccess-=	EvLogInSuccess;
			IDServiceGameCenter.EventLogOutCompleted-=EvLogOutCompleted;
		}

		base.OnDestroy();
	}

	protected override void SingletonStart()
	{
		if (PlayerPrefsWrapper.HasKey(PP_REALFRIENDREQUESTS)) {
			try {
					m_vCachedRealFriendRequests = Prime31.Json.decode <List<string>>(PlayerPrefsWrapper.GetString(PP_REALFRIENDREQUESTS));
			}catch( Exception eEx ){
				Debug.LogError( eEx.Message );
			}
		}
	}
	#endregion
	
	#region Coroutines
	//======================================
	//  Coroutines
	//--------------------------------------
	private System.Collections.IEnumerator DelayRetrieveAllAppFriends( float fDelay, string strLeaderboardID )
	{
		yield return new WaitForSeconds( fDelay );
		
		RetrieveAllAppFriends( strLeaderboardID );
	}
	#endregion


	#region API Methods
	//======================================
	//  API Methods
	//--------------------------------------
	// Retrieve all app friends
	public void RetrieveAllAppFriends( string strLeaderboardID )
	{
		TSingleton< IDServiceGameCenter >.singleton.RetrievePlayersScore(  strLeaderboardID, new List<string>( TSingleton< IDServiceGameCenter >.singleton.GetAppFriends().Keys ).ToArray() );
	}

	// Obtain all game gamers
	public List<GCFriend> GetAllAppFriends()
	{
		return new List<GCFriend>( m_vAppFriends.Values );
	}

	// Obtain all game gamers
	public List<GCFriend> GetSortedAllAppFriends()
	{
		List<GCFriend> vResult = new List<GCFriend>( m_vAppFriends.Values );
		vResult.Sort( SortFriends );
		
		for( int i = 0; i < vResult.Count; ++i )
		{
			vResult[i]._Rank = i + 1 ;
		}
		
		return vResult;
	}

	
	
	// Obtain friend by Id
	public GCFriend GetAppFriend( string strId )
	{
		if( !string.IsNullOrEmpty( strId ) && m_vAppFriends.ContainsKey( strId ) )
		{
			return m_vAppFriends[ strId ] ;
		}

		// Default value
		return null;
	}
	
	// Obtain friends to beat ( Only shows the friends with bigger scores than the player)
	public List<GCFriend> GetFriendsToBeat()
	{
		List<GCFriend> vResult = GetSortedAllAppFriends() ;
		
		for( int i = vResult.Count -1; i>=0; --i )
		{
			if( vResult[i]._Id != TSingleton< IDServiceGameCenter >.singleton.PlayerId )
			{
				vResult.RemoveAt( i );
			}else{
				break;
			}
		}

		return vResult	;
	}
	
	// Obtain friends to beat ( Only shows the friends with bigger scores than the player)
	public List<GCFriend> GetFriendsToBeat( int nHiScore )
	{
		List<GCFriend> vResult = GetSortedAllAppFriends() ;
		
		for( int i = vResult.Count -1; i>=0; --i )
		{
			if( vResult[i]._Value < nHiScore )
			{
				vResult.RemoveAt( i );
			}else{
				break;
			}
		}

		return vResult	;
	}

	// Sort friends
	private int SortFriends( GCFriend cFr1, GCFriend cFr2 )
	{
		if( cFr1._Value < cFr2._Value ) return 1;
		if( cFr1._Value > cFr2._Value ) return -1;

		// Default Value
		return 0 ;
	}

	public bool IsPlayerID( string strID )
	{
		return !string.IsNullOrEmpty( strID ) && TSingleton< IDServiceGameCenter >.singleton.PlayerId == strID ;
	}

	// Publish Events
	protected void FireEventRetrieveAllAppFriendsCompleted()
	{
		if( EventRetrieveAllAppFriendsCompleted != null ) EventRetrieveAllAppFriendsCompleted( GetSortedAllAppFriends() );
	}
	#endregion

	
	#region TO USE OUTSIDE MANAGER, USED TO DISPLAY STORED DATA
	//======================================
	//  TO USE OUTSIDE MANAGER, USED TO DISPLAY STORED DATA
	//--------------------------------------
	// Saves and caches app friends
	public void CacheSortedAllAppFriends()
	{
		if( NumAllAppFriends > 1 )
		{
			// Just save it if we have info
			m_vCachedSortedAllAppFriends.Clear();
			List<GCFriend> vResults = GetSortedAllAppFriends();
			for( int i = 0; i <  vResults.Count; ++i )
			{
				m_vCachedSortedAllAppFriends.Add( new GCFriend( vResults[i] ) );
			}

			// Save it to local
			SaveCachedAppFriends();			
		}else if( TSingleton< IDServiceGameCenter >.singleton.IsLoggedIn ) // Load non cached data coming from not correctly downloaded all friends from platform
		{
			LoadCachedAppFriends();
		}
	}
	
	private void LoadCachedAppFriends()
	{
		if( PlayerPrefsWrapper.HasKey( "CashedAppFriends" ) )
		{
			try{
				List<string> vData = Prime31.Json.decode <List<string>>( PlayerPrefsWrapper.GetString( "CashedAppFriends" ) );	
				// Avoid accessing to a non finished document, we should read all or none!
				if( vData != null )
				{
					m_vCachedSortedAllAppFriends.Clear();
					GCFriend cFriend = null;
					for( int i = 0; i < vData.Count; ++i )
					{
						cFriend = new GCFriend();
						cFriend.DecodeFromjSon( vData[i] );
						m_vCachedSortedAllAppFriends.Add( cFriend );
					}
				}
			}catch( Exception eEx ) {
				Debug.LogError( "LoadCachedAppFriends -> Error = " + eEx.Message );
			}
		}
	}
	
	// Save app friends
	private void SaveCachedAppFriends()
	{
		if( m_vCachedSortedAllAppFriends.Count > 0 )
		{
			try{
				List<string> vFriends = new List<string>();
				for( int i = 0; i < m_vCachedSortedAllAppFriends.Count; ++i )
				{
					vFriends.Add( m_vCachedSortedAllAppFriends[i].EncodeTojSon() );
				}
				
				// Save it
				PlayerPrefsWrapper.SetString( "CashedAppFriends", Prime31.Json.encode( vFriends ) );
			}catch( Exception eEx ){
				Debug.LogError( "LoadCachedAppFriends -> Error = " + eEx.Message );
			}
		}
	}
	#endregion
	
	#region Event Receivers
	//======================================
	//  Event Receivers
	//--------------------------------------
	// Called when someone entered
	private void EvRetrieveAppFriendsSuccess( string strLeaderboardID, List<IDServiceFriendData> vPlayersScores )
	{
		// Skip this call if it's tournament mode
		if( GameSettings.SelectedStageType != GameSettings.EStageType.TOURNAMENT )
		{
			m_vAppFriends.Clear();
			
			// Friend data
			IDServiceFriendData vIDFriend = null;
			for( int i = 0 ; i < vPlayersScores.Count; ++i )
			{
				// Check for friend status
				vIDFriend = TSingleton< IDServiceGameCenter >.singleton.GetAppFriend( vPlayersScores[i].Id );
				
				// Restore friend status
				if( vIDFriend != null )
				{
					vPlayersScores[i].IsRealFriend = vIDFriend.IsRealFriend; 
				}
				
				// Register the friend
				m_vAppFriends.Add ( vPlayersScores[i].Id, new GCFriend( vPlayersScores[i] ) );
			}

			RetrieveRealFriends();

			FireEventRetrieveAllAppFriendsCompleted();
		}
	}

	private void SendRealFriends(string id = null)
	{
		List<string> tags = new List<string>();
		List<string> values = new List<string>();

		if (id == null) {
			bool first = false;
			if (!PlayerPrefsWrapper.HasKey (PP_NEWFRIENDSSENT)) {
				first = true;
				PlayerPrefsWrapper.SetBoolean (PP_NEWFRIENDSSENT, true);
			}

			// Check all friends that didnt send any indication before
			var appFriends = TSingleton<IDServiceGameCenter>.singleton.GetAppFriends ();
			foreach( string fr in appFriends.Keys ) {
				var state = TSingleton< IDServiceGameCenter >.singleton.GetFriendshipStatus( fr );
				if (state == IDServiceFriendData.EFriendState.NOT_CONNECTED_TO_IDGAMESERVICES || first) {
					if( fr != TSingleton< IDServiceGameCenter >.singleton.PlayerId ) {
						tags.Add (fr + ":FRIEND");
						TSingleton< IDServiceGameCenter >.singleton.SetFriendshipStatus( fr, IDServiceFriendData.EFriendState.NOT_A_FRIEND );
					}
				}
			}			
		}else{
			tags.Add(id + ":FRIEND");
		}

		// We send our friends IF WE'RE A FRIEND, not if he/she own/share tags
		string vl = "Friend." + TSingleton< IDServiceGameCenter >.singleton.PlayerId;
		values.Add(vl);
		
		// Send tags
		HerokuStatistics.PushServerCache (tags, values, (int)TimeSpan.FromDays(100).TotalSeconds, null);
	}
	
	private void SendRealFriendRemoved(string id)
	{
		List<string> tags = new List<string>();
		List<string> values = new List<string>();

		tags.Add(id + ":FRIEND");

		// We send the removing friend id IF WE REMOVED the friend
		string vl = "RemFriend." + TSingleton< IDServiceGameCenter >.singleton.PlayerId;
		values.Add(vl);
			
		// Send tags
		HerokuStatistics.PushServerCache (tags, values, (int)TimeSpan.FromDays(100).TotalSeconds, null);
	}
	
	private void SendRealFriendConfirmations(List<string> IDs) {
		List<string> values = new List<string>();
		
		// We send our friends IF WE'RE A FRIEND, not if he/she own/share tags
		string vl = "FriendConfirm." + TSingleton< IDServiceGameCenter >.singleton.PlayerId;
		values.Add(vl);
		
		// Send tags
		HerokuStatistics.PushServerCache (IDs, values, (int)TimeSpan.FromDays(100).TotalSeconds, null);
	}
	
	public void RetrieveRealFriends()
	{
		// Retrieve list of friends, those friends who did send us such an indication and therefore we know they're friends
		List<string> vData = new List<string>();
		vData.Add(TSingleton<IDServiceGameCenter>.singleton.PlayerId + ":FRIEND");
		HerokuStatistics.PullServerCache( vData, EvRetrievedRealFriends );
	}
	
	private void EvRetrievedRealFriends( List<String> items ) {
		Dictionary< string, IDServiceFriendData > appFriends = TSingleton<IDServiceGameCenter>.singleton.GetAppFriends();
		List<string> confirms = new List<string>();
		char[] delim = {'.'};

		// Go through all friends and update real friends
		if (items != null && items.Count > 0) {
			foreach (string s in items) {
				string[] tag = s.Split(delim, 2);
				if (tag[0].StartsWith("Friend")) {
					string id = tag[1];
						TSingleton< IDServiceGameCenter >.singleton.AddRealFriend( id );

						if (appFriends.ContainsKey( id )) {
							// Set friend properly - if person entered us already
							appFriends[id].IsRealFriend = true;
					
							// Send out a confirmation if not happened yet
							string conf = id + ":FRIEND";
							if (!confirms.Contains(conf) && !tag[0].StartsWith("FriendConfirm"))
								confirms.Add (conf);
					
					} else if (!m_vCachedRealFriendRequests.Contains( id )) {
						// Cache friend request for real friends
						m_vCachedRealFriendRequests.Add(id);
						PlayerPrefsWrapper.SetString( PP_REALFRIENDREQUESTS, Prime31.Json.encode( m_vCachedRealFriendRequests ) );
					}
				} else if (tag[0].StartsWith("RemFriend")) {
					string id = tag[1];
					TSingleton< IDServiceGameCenter >.singleton.RemoveRealFriend( id );
				
					if (appFriends.ContainsKey( id )) {
						appFriends[id].IsRealFriend = false;
					
						string conf = id + ":FRIEND";
						if (confirms.Contains(conf))
							confirms.Remove(conf);
					} else if (m_vCachedRealFriendRequests.Contains( id )) {
						// Cache friend request for real friends
						m_vCachedRealFriendRequests.Remove(id);
						PlayerPrefsWrapper.SetString( PP_REALFRIENDREQUESTS, Prime31.Json.encode( m_vCachedRealFriendRequests ) );
					}
				}
			}

			// Now send out confirmations that we know you're our friend
			SendRealFriendConfirmations( confirms );
		}
	}

	// Called when no scores received
	private void EvRetrieveAppFriendsFailed( string strLeaderboardID, string strError )
	{
		// Avoid retrieen after finished loading on mobile
		// Skip this call if it's tournament mode
		if( GameSettings.SelectedStageType != GameSettings.EStageType.TOURNAMENT )
		{
			FireEventRetrieveAllAppFriendsCompleted();
		}
	}

	// Called when player score has changed, update to be ready fro retrieving again
	public void SetPlayerHiScore( int nHiScore )
	{
		if( TSingleton< IDServiceGameCenter >.singleton.IsLoggedIn )
		{
			// Just update hi score
			if( !m_vAppFriends.ContainsKey( TSingleton< IDServiceGameCenter >.singleton.PlayerId ) )
			{
				// Create Session player
				GCFriend vFriend = new GCFriend();
				vFriend._Id = TSingleton< IDServiceGameCenter >.singleton.PlayerId;
				vFriend._Alias = TSingleton< IDServiceGameCenter >.singleton.PlayerAlias;
				vFriend._AvatarId = TSingleton< IDServiceGameCenter >.singleton.PlayerAvatarId;
				vFriend._IsFriend = true;
				
				// Add the player
				m_vAppFriends.Add( vFriend._Id, vFriend );
			}		
			
			// If current score is blgger thatn previous hi score update values
			if( m_vAppFriends[ TSingleton< IDServiceGameCenter >.singleton.PlayerId]._Value < nHiScore )
			{
				m_vAppFriends[ TSingleton< IDServiceGameCenter >.singleton.PlayerId]._Value = nHiScore;
				
				// Update friends positions
				List<GCFriend> vResult = new List<GCFriend>( m_vAppFriends.Values);
				vResult.Sort( SortFriends );
				
				int nRank = 1 ;
				
				for( int i = 0; i <  vResult.Count; ++i )
				{
					vResult[i]._Rank = nRank + i;
				}
			}
		}
	}

	// Set player hi score in cache
	public void SetPlayerHiScoreInCache( int nHiScore )
	{
		if( m_vCachedSortedAllAppFriends.Count > 0 )
		{
			for( int i = 0 ; i < m_vCachedSortedAllAppFriends.Count; ++i )
			{
				if( IsPlayerID( m_vCachedSortedAllAppFriends[i]._Id ) )
				{
					if( m_vCachedSortedAllAppFriends[i]._Value < nHiScore )
					{
						m_vCachedSortedAllAppFriends[i]._Value = nHiScore;

						// Players'scores have changed -> disorder it
						m_vCachedSortedAllAppFriends.Sort( SortFriends );
					}
					break;
				}
			}
		}
	}
	
	// Test output
	[ Conditional( "DEBUG_FRIENDS" ) ]
	public void PrintAllFriends()
	{
		List<GCFriend> vResults = GetAllAppFriends();
		for( int i = 0; i < vResults.Count; ++i )
		{
		}
	}
	
	// Test output
	[ Conditional( "DEBUG_FRIENDS" ) ]
	public void PrintCachedFriends()
	{
		for( int i = 0; i < m_vCachedSortedAllAppFriends.Count; ++i )
		{
		}
	}
	
	// LOg
	[ Conditional( "DEBUG_FRIENDS" ) ]
	private void Log( string strLog )
	{
		Debug.Log( strLog );
	}

	[ Conditional( "DEBUG_REAL_FRIENDS" ) ]
	private void LogRealFriends( string strLog )
	{
		Debug.Log( strLog );
	}

	private void EvPlatformFriendsRetrieved() {
		SendRealFriends ();
	}

	// Get Friends from UI wrapper
	private void EvLogInSuccess()
	{
		SendRealFriends ();
		RetrieveRealFriends ();
	}

	private void EvLogOutCompleted()
	{
		// Reset all caches
		m_vCachedSortedAllAppFriends.Clear();
		m_vCachedSortedTournamentFriends.Clear();
		m_vAppFriends.Clear ();
		m_vCachedRealFriendRequests.Clear();
		PlayerPrefsWrapper.SetString( PP_REALFRIENDREQUESTS, Prime31.Json.encode( m_vCachedRealFriendRequests ) );
	}

	private void EvRemovedFriend (string obj)
	{
		SendRealFriendRemoved (obj);
		RetrieveRealFriends ();
	}

	// Be a real friend
	private void EvAddedFriend (string obj)
	{
		// If it was a friend request, accept it
		if (m_vCachedRealFriendRequests.Contains (obj)) {
			TSingleton< IDServiceGameCenter >.singleton.AddRealFriend( obj );		
			List<string> confirmations = new List<string> ();
			confirmations.Add( obj + ":FRIEND");
			SendRealFriendConfirmations( confirmations );
		} else {
			// Not a friend, now friend, retrieve again
			// Send our data			
			SendRealFriends ( obj );
		
			// Retrieve all our friends again
			RetrieveRealFriends ();
		}
	}
	#endregion
	
}
