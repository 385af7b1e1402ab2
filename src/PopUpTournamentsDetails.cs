/*
 * Shows a tournament details popup and keeps it in step with login, network, friend and tournament
 * state. Show registers refresh handlers and calls Init, which checks conditions in a fixed order
 * and shows one matching state root. In the unlocked state it starts a once-per-second UpdateIt
 * for the progress ring and countdown, and fills the friend slots from a cache of friend scores
 * keyed by GameSettings.SelectedStage. An empty cache makes RetrieveSurrounding request scores;
 * the asynchronous reply is matched back to a cache entry by leaderboard ID. Friend add or remove
 * events, and resuming from pause while shown, clear the cached lists so the next Init fetches
 * again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Prime31;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class PopUpTournamentsDetails : MonoBehaviour
{
	[Serializable]
	public class FriendSlot
	{
		/// <summary>
		/// Write-only; switches rank, alias and score together, so a slot is either fully shown or
		/// fully hidden.
		/// </summary>
		public bool Visible{ set { _Rank.gameObject.SetActive( value ); _Alias.gameObject.SetActive( value ); _Score.gameObject.SetActive( value ); } }
		public TextMesh _Rank;
		public TextMesh _Alias;
		public TextMesh _Score;
		
		/// <summary>
		/// The alias is upper-cased for display, and all three texts are tinted with the same
		/// SOColor.
		/// </summary>
		public void Init( int nRank, string strAlias, int nScore, SOColor vColor )
		{
			_Rank.text = nRank.ToString();
			_Rank.SetColorKeepAlpha( vColor._Color );
			
			_Alias.text = strAlias.ToUpper();
			_Alias.SetColorKeepAlpha( vColor._Color );
			
			_Score.text = nScore.ToString();
			_Score.SetColorKeepAlpha( vColor._Color );
		}
	}
	
	/// <summary>
	/// Cached friend scores for one stage. The list sets the display order once sorted; the
	/// dictionary holds the same objects by user ID, to skip duplicate replies and to find the
	/// local player's entry.
	/// </summary>
	private class TournamentData
	{
		// Friends Leaderboard
		public List<IDGameCenterWrapper.GCFriend> m_vFriendsLeaderboardsList = new List<IDGameCenterWrapper.GCFriend>();
		public Dictionary<string, IDGameCenterWrapper.GCFriend> m_vFriendsLeaderboardsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
		/// <summary>
		/// Set by RetrieveSurrounding just before a request. A score reply is routed to the entry
		/// whose ID equals the reply's leaderboard ID.
		/// </summary>
		public string m_strLeaderboardID = string.Empty;
	}
	
	public DialogFadeInOut _Fade;
	
	// Roots
	[Header("Roots")]
	public GameObject _RootUnlocked;
	public GameObject _RootLogIn;
	public GameObject _RootError;
	public GameObject _RootUpdating;
	public GameObject _RootNoInternet;
	public GameObject _RootFriendsRequired;
	public GameObject _RootUpdateRequired;
	public GameObject _RootFriends;
	public GameObject _RootFirstPlace;
	public GameObject _RootFirstPlaceSeparator;
	/// <summary>
	/// Local position for _RootFriends when the leader is shown in its own row above a separator;
	/// m_vRootFriendsInitPos is used otherwise.
	/// </summary>
	public Vector3 _RootFirstPlaceOffset;
	public GameObject _PeriodicText;
	
	// Cached Tournaments Data
	private Dictionary<int, TournamentData> m_vTournamentsData = new Dictionary<int, TournamentData>();
	
	// Current Tournament Info
	[Header("Progress Ring")]
	public TextMesh _TextMeshTimeDescription;
	public Renderer _ProgressRing;
	public TextMesh _TextMeshTimer;
	/// <summary>
	/// Copy taken in Init; UpdateIt reads this copy to choose the direction of the ring's texture
	/// offset.
	/// </summary>
	private bool m_bTournamentIsActvie = false;
	private bool m_bIsUnlocked = false;
	/// <summary>
	/// Both scales are captured once in Awake. Init assigns one of them instead of flipping the
	/// current scale, so repeated Init calls cannot toggle the direction by accident.
	/// </summary>
	private Vector3 m_vProgressRingInitScale;
	private Vector3 m_vProgressRingIvertScale;
	
	// Missing Friends to Unlock
	[Header("Num Friends")]
	public TextMesh _TextCurrentNumFriends;
	public TextMesh _TextNumFriendsDescription;
	public Transform _UnlockProgressBar;
	
	// Localization
	[Header("Localization")]
	[LocalizationID]
	public string _TextIDTournamentActive;
	[LocalizationID]
	public string _TextIDTournamentNotActive;
	[LocalizationID]
	public string _TextIDNumFriendsRequired = "ID_M_014";
	
	// Colors
	[Header("Colors")]
	public SOColor _SOColorTextTimerTournamentActive;
	public SOColor _SOColorTextTimerTournamentNotActive;
	public SOColor _SOColorLocalPlayerName;
	public SOColor _SOColorNotLocalPlayerName;
	
	// Progress Ring
	[Header("Timer")]
	public TournamentTimer _ProgressTimer;
	
	// Friends Slots
	[Header("Friends")]
	public FriendSlot[] _FriendsList;
	
	/// <summary>
	/// Captured in Awake and restored whenever the local player is within the top four.
	/// </summary>
	private Vector3 m_vRootFriendsInitPos;

	#region PROPERTIES
	/// <summary>
	/// Each Root*Visible setter works the same way: true shows its own root and hides the other six
	/// state roots, so only one state shows; false hides only its own root.
	/// </summary>
	public bool RootUnlockedVisible{
		set{
			_RootUnlocked.SetActive( value );
			
			if( value )
			{
				_RootLogIn.SetActive( false );
				_RootError.SetActive( false );
				_RootUpdating.SetActive( false );
				_RootNoInternet.SetActive( false );
				_RootFriendsRequired.SetActive( false );
				_RootUpdateRequired.SetActive( false );
				
			}
		}
	}
	public bool RootLogInVisible{
		set{
			_RootLogIn.SetActive( value );
			
			if( value )
			{
				_RootUnlocked.SetActive( false );
				_RootError.SetActive( false );
				_RootUpdating.SetActive( false );
				_RootNoInternet.SetActive( false );
				_RootFriendsRequired.SetActive( false );
				_RootUpdateRequired.SetActive( false );
			}
		}
	}
	public bool RootErrorVisible{
		set{
			_RootError.SetActive( value );
			
			if( value )
			{
				_RootUnlocked.SetActive( false );
				_RootLogIn.SetActive( false );
				_RootUpdating.SetActive( false );
				_RootNoInternet.SetActive( false );
				_RootFriendsRequired.SetActive( false );
				_RootUpdateRequired.SetActive( false );
			}
		}
	}
	public bool RootUpdatingVisible{
		set{
			_RootUpdating.SetActive( value );
			
			if( value )
			{
				_RootUnlocked.SetActive( false );
				_RootLogIn.SetActive( false );
				_RootError.SetActive( false );
				_RootNoInternet.SetActive( false );
				_RootFriendsRequired.SetActive( false );
				_RootUpdateRequired.SetActive( false );
			}
		}
	}
	public bool RootNoInternetVisible{
		set{
			_RootNoInternet.SetActive( value );
			
			if( value )
			{
				_RootUnlocked.SetActive( false );
				_RootLogIn.SetActive( false );
				_RootError.SetActive( false );
				_RootUpdating.SetActive( false );
				_RootFriendsRequired.SetActive( false );
				_RootUpdateRequired.SetActive( false );
			}
		}
	}
	public bool RootFriendsRequiredVisible{
		set{
			_RootFriendsRequired.SetActive( value );
			
			if( value )
			{
				// Refreshes the friend counter and progress bar before the root is shown.
				SetNumFriends( TSingleton<IDServiceGameCenter>.singleton.NumAppFriends );
				
				_RootUnlocked.SetActive( false );
				_RootLogIn.SetActive( false );
				_RootError.SetActive( false );
				_RootUpdating.SetActive( false );
				_RootNoInternet.SetActive( false );
				_RootUpdateRequired.SetActive( false );
			}
		}
	}
	public bool RootUpdateRequiredVisible{
		set{
			_RootUpdateRequired.SetActive( value );
			
			if( value )
			{
				_RootUnlocked.SetActive( false );
				_RootLogIn.SetActive( false );
				_RootError.SetActive( false );
				_RootUpdating.SetActive( false );
				_RootNoInternet.SetActive( false );
				_RootFriendsRequired.SetActive( false );
			}
		}
	}
	/// <summary>
	/// Friends list and the leader row are switched together, apart from the seven state roots.
	/// </summary>
	private bool RootFriendsVisible{ set{ _RootFriends.SetActive( value ); _RootFirstPlace.SetActive( value ); } }
	#endregion
	
	// Init
	void Awake()
	{
		m_vProgressRingInitScale = _ProgressRing.transform.localScale;
		m_vProgressRingIvertScale = m_vProgressRingInitScale;
		m_vProgressRingIvertScale.x *= -1.0f;
		
		m_vRootFriendsInitPos = _RootFriends.transform.localPosition;
		
		// Friend-change handlers stay registered for the component's whole lifetime; the refresh
		// handlers in RegisterEvents only while the popup is shown.
		DialogMobileAddFriend.EventAddedNewFriend += EvNewFriendAdded;
		DialogMobileAddFriend.EventFindingFriendsCompleted += EvNewFriendsAdded;
		
		IDServiceGameCenter.EventRemovedFriend += EvFriendRemoved;
	}
	
	void OnDestroy()
	{
		// Also drops the refresh handlers, in case the object is destroyed while the popup is
		// still shown.
		UnregisterEvents();
		
		DialogMobileAddFriend.EventAddedNewFriend -= EvNewFriendAdded;
		DialogMobileAddFriend.EventFindingFriendsCompleted -= EvNewFriendsAdded;
		
		IDServiceGameCenter.EventRemovedFriend -= EvFriendRemoved;
	}
	
	private void UnregisterEvents()
	{
		DialogMobileAddFriend.EventBtnBackPressed -= RefreshPanel;
		Tournament.EventServerDataCompleted -= RefreshPanel;
		IDServiceGameCenter.EventLogInSuccess -= RefreshPanel;
		IDGameCenterWrapper.EventPlatformLogInSuccess -= RefreshPanel;
	}
	
	private void RegisterEvents()
	{
		// Removing first keeps each handler registered once, even though Show and SetVisible may
		// each run many times.
		UnregisterEvents();
		
		DialogMobileAddFriend.EventBtnBackPressed += RefreshPanel;
		Tournament.EventServerDataCompleted += RefreshPanel;
		IDServiceGameCenter.EventLogInSuccess += RefreshPanel;
		IDGameCenterWrapper.EventPlatformLogInSuccess += RefreshPanel;
	}
	
	void	OnApplicationPause( bool bPause )
	{
		// Only on resume, and only once Init has run and the popup is visible for a tournament
		// stage; clears the cached scores and rebuilds so the timer and ranks match the time spent
		// paused.
		if( bPause == false && m_TournamentStageData != null )
		{
			if( _Fade.Visible && GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT )
			{
				ResetAllLeaderboards();
				Init( m_TournamentStageData );
			}
		}
	}
	
	// Friends Changed Events
	private void EvFriendRemoved( string strFriendID )
	{
		ResetAllLeaderboards();
	}
	
	private void EvNewFriendAdded( string strFriendID )
	{
		ResetAllLeaderboards();
	}
	
	private void EvNewFriendsAdded( List<string> vNewFriends )
	{
		// An empty result changes nothing, so the cached scores are kept.
		if( vNewFriends.Count > 0 )
			ResetAllLeaderboards();
	}
	
	/// <summary>
	/// Empties the lists but keeps each TournamentData and its leaderboard ID, so a reply still in
	/// flight can refill its entry.
	/// </summary>
	private void ResetAllLeaderboards()
	{
		var cEnumerator = m_vTournamentsData.GetEnumerator();
		
		while( cEnumerator.MoveNext() )
		{
			if( cEnumerator.Current.Value != null )
			{
				cEnumerator.Current.Value.m_vFriendsLeaderboardsDictionary.Clear();
				cEnumerator.Current.Value.m_vFriendsLeaderboardsList.Clear();
			}
		}
	}
	
	private void RefreshPanel()
	{
		if( m_TournamentStageData != null )
		{
			// Recomputes the stage's unlock state before Init reads cStage.Unlocked.
			m_TournamentStageData.CheckUnlocked();
			Init( m_TournamentStageData );
		}
	}
	
	private TournamentData GetSelectedTournament()
	{
		// Creates the entry on first use, so later calls for the same selected stage return the
		// same object.
		if( m_vTournamentsData.ContainsKey( GameSettings.SelectedStage ) == false )
			m_vTournamentsData.Add( GameSettings.SelectedStage, new TournamentData() );
		
		return m_vTournamentsData[ GameSettings.SelectedStage ];
	}
	
	// SHOW & HIDE
	public void Show( TournamentStageData cStage )
	{
		_Fade.Visible = true;

		RegisterEvents();
		Init( cStage );
	}
	
	public void Hide()
	{
		_Fade.Visible = false;
		UnregisterEvents();
		CancelInvoke( "UpdateIt" );
	}
	
	public void SetVisible( bool bVisible )
	{
		RegisterEvents();
		_Fade.SetVisible( bVisible );
	}
	
	// Init
	private TournamentStageData m_TournamentStageData;
	
	private void Init( TournamentStageData cStage )
	{
		m_TournamentStageData = cStage;
		m_bTournamentIsActvie = cStage.IsTournamentActive;
		m_bIsUnlocked = cStage.Unlocked;
		_PeriodicText.SetActive( cStage._IsPeriodic );
		
		// The checks run in priority order and the first failing one picks the root, so going
		// offline hides every later problem. The unlocked root is shown only when all checks pass
		// and the stage is unlocked; a locked stage with everything else fine sets no root here.
		if( SystemManager.IsInternetConnection == false )
		{
			RootNoInternetVisible = true;
		}
		else if( TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn == false )
		{
			RootLogInVisible = true;
		}
		else if( cStage.HasRequiredNumFriends == false )
		{
			RootFriendsRequiredVisible = true;
		}
		else if( TSingleton<Tournament>.singleton.IsReady == false )
		{
			RootErrorVisible = true;
		}
		else if( TSingleton<Tournament>.singleton.IsUpdateNeeded )
		{
			RootUpdateRequiredVisible = true;
		}
		else if( TSingleton<Tournament>.singleton.IsDownloading )
		{
			RootUpdatingVisible = true;
		}
		else if( m_bIsUnlocked == true )
		{
			RootUnlockedVisible = true;
			
			_TextMeshTimeDescription.text = cStage.IsTournamentActive ? TSingleton<LocalizationManager>.singleton.GetText( _TextIDTournamentActive ) : TSingleton<LocalizationManager>.singleton.GetText( _TextIDTournamentNotActive );
			
			// Active tournaments use the X-mirrored ring scale.
			_ProgressRing.transform.localScale = cStage.IsTournamentActive ? m_vProgressRingIvertScale : m_vProgressRingInitScale;
			
			_TextMeshTimer.SetColorKeepAlpha( cStage.IsTournamentActive ? _SOColorTextTimerTournamentActive : _SOColorTextTimerTournamentNotActive );
			
			// Fills the timer at once, since the first repeat tick comes one second later.
			UpdateIt();
			
			// Init Friends
			if( GetSelectedTournament().m_vFriendsLeaderboardsList.Count == 0 )
				RetrieveSurrounding();
			else
				InitAllSlots();
				
			InvokeRepeating( "UpdateIt", 1.0f, 1.0f );
		}
	}
	
	// Update
	private void UpdateIt()
	{
		if( m_TournamentStageData != null )
		{
			float fRemainingSeconds = ( float )TSingleton<Tournament>.singleton.getTimeSpan().TotalSeconds;
			float fTotalSeconds = ( float )TSingleton<Tournament>.singleton.getTotalTimeSpan().TotalSeconds;
			// Fraction of time left, with total clamped to at least one second so a zero total
			// cannot divide by zero. Example: 3600 of 14400 seconds left gives 0.25, so the offset
			// is -0.25 when active and 0.25 when not.
			float fComplete = fRemainingSeconds / Mathf.Max( 1.0f, fTotalSeconds );
			
			if( m_bTournamentIsActvie == true )
				_ProgressRing.material.SetTextureOffset( "_MainTex", new Vector2( - 0.5f + fComplete, 0.0f ) );
			else
				_ProgressRing.material.SetTextureOffset( "_MainTex", new Vector2( 0.5f - fComplete, 0.0f ) );

			// Seconds are rounded up, so 0.2 seconds left still shows as one second.
			TimeSpan sTime = new TimeSpan( 0, 0, Mathf.CeilToInt( fRemainingSeconds ) );
			
			// Under one day shows total hours:minutes:seconds, otherwise
			// days:hours:minutes:seconds. Example: 7384 s gives 02:03:04 and 93784 s gives
			// 01:02:03:04.
			if( Mathf.FloorToInt( ( float )sTime.TotalDays ) <= 0 )
				_TextMeshTimer.text = Mathf.FloorToInt( ( float )sTime.TotalHours ).ToString( "D2" ) + ":" + sTime.Minutes.ToString( "D2" ) + ":" + sTime.Seconds.ToString( "D2" );
			else
				_TextMeshTimer.text = Mathf.FloorToInt( ( float )sTime.TotalDays ).ToString( "D2" ) + ":" + sTime.Hours.ToString( "D2" ) + ":" + sTime.Minutes.ToString( "D2" ) + ":" + sTime.Seconds.ToString( "D2" );
		}
	}
	
	private void RetrieveSurrounding()
	{
		// Clear Slots
		for( int i = 0; i < _FriendsList.Length; i++ )
			_FriendsList[ i ].Visible = false;
		
		// Load Leaderboard
		Dictionary<string, IDServiceFriendData> cAppFriends = TSingleton<IDServiceGameCenter>.singleton.GetAppFriends();
		
		if( cAppFriends != null && cAppFriends.Count > 0 )
		{
			// The app friends' IDs are taken from the dictionary keys and sent as a JSON array.
			string[] vAppFriends = new List<string>( cAppFriends.Keys ).ToArray();
			
			if( vAppFriends.Length > 0 )
			{
				// Storing the ID on the selected entry lets the reply reach this stage's cache
				// even if the selection changes meanwhile.
				GetSelectedTournament().m_strLeaderboardID = TSingleton<Tournament>.singleton.LeaderboardID() + ":GLOB";
				IDLeaderboards.getFriendsScore( GetSelectedTournament().m_strLeaderboardID, Json.encode( vAppFriends ), EvRetrieveTournamentAllScoresCompleted );
			}
			else
			{
				RootFriendsVisible = false;
			}
		}
		else
		{
			RootFriendsVisible = false;
		}
	}
	
	private void ShowError( string strError )
	{
		if( SystemManager.IsInternetConnection == false )
		{
			RootNoInternetVisible = true;
		}
		else if( TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn == false )
		{
			RootLogInVisible = true;
		}
		else
		{
			RootErrorVisible = true;
		}
	}
	
	private void EvRetrieveTournamentAllScoresCompleted( bool bSuccess, string jSon )
	{
		if( bSuccess )
			EvRetrieveFriendsDataSuccess( jSon );
		else
			EvRetrieveFriendsDataFailed( jSon );
	}
	
	private void EvRetrieveFriendsDataSuccess( string strData )
	{
		string strLeaderboardID = null;
		List< object > vScores = null;
		
		// A reply that cannot be decoded is handled like a failed request.
		if( IDLeaderboards.DecodeGetScores( strData, ref strLeaderboardID, ref vScores ) == false )
		{
			EvRetrieveFriendsDataFailed( strData );
			return;
		}
		
		string strUserID = string.Empty;
		string strAlias = string.Empty;
		int nAvatar = 0;
		int nValue = 0;
		
		TournamentData cTournamentData = null;
		
		// The reply is matched by leaderboard ID, not by the current selection; with no match its
		// scores are dropped.
		var cEnumerator = m_vTournamentsData.GetEnumerator();
		
		while( cEnumerator.MoveNext() )
		{
			if( cEnumerator.Current.Value.m_strLeaderboardID == strLeaderboardID )
			{
				cTournamentData = cEnumerator.Current.Value;
				break;
			}
		}
		
		if( cTournamentData != null )
		{
			foreach( object cScore in vScores )
			{
				Dictionary< string, object > score = Json.decode< Dictionary< string, object > >( cScore.ToString() );
				strUserID = score[ "id" ].ToString();
				strAlias = score[ "alias" ].ToString();
				// int.TryParse yields 0 on bad input, and negative values are clamped to 0, so
				// avatar and score are never below 0.
				int.TryParse( score[ "avatar" ].ToString(), out nAvatar );
				nAvatar = Mathf.Max( 0, nAvatar );
				
				int.TryParse( score[ "score" ].ToString(), out nValue );
				nValue = Mathf.Max( 0, nValue );
				
				// When a user ID repeats, the first entry is kept.
				if( cTournamentData.m_vFriendsLeaderboardsDictionary.ContainsKey( strUserID ) == false )
				{
					IDGameCenterWrapper.GCFriend cFr = new IDGameCenterWrapper.GCFriend( false, strUserID, strAlias, nAvatar, nValue );
					
					cTournamentData.m_vFriendsLeaderboardsList.Add( cFr );
					cTournamentData.m_vFriendsLeaderboardsDictionary.Add( cFr._Id, cFr );
				}
			}
			
			// Redraws only if the reply belongs to the stage shown now; other stages just gain
			// cached data.
			if( cTournamentData == GetSelectedTournament() )
				InitAllSlots();
		}
	}
	
	private void InitAllSlots()
	{
		for( int i = 0; i < _FriendsList.Length; i++ )
			_FriendsList[ i ].Visible = false;
		
		try
		{
			string strPlayerID = string.Empty;
			
			// Without a logged-in player ID there is no row to place the player in, so the friends
			// list is hidden.
			if( TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn )
				strPlayerID = TSingleton<IDServiceGameCenter>.singleton.PlayerId;
			
			if( string.IsNullOrEmpty( strPlayerID ) == false )
			{
				// Orden
				GetSelectedTournament().m_vFriendsLeaderboardsList.Sort( SortFriends );
				
				// My Index
				int nMyIndex = 0;
				
				if( string.IsNullOrEmpty( strPlayerID ) == false && GetSelectedTournament().m_vFriendsLeaderboardsDictionary.ContainsKey( strPlayerID ) )
					nMyIndex = GetSelectedTournament().m_vFriendsLeaderboardsList.IndexOf( GetSelectedTournament().m_vFriendsLeaderboardsDictionary[ strPlayerID ] );
				
				// Rellenar Slots
				if( nMyIndex >= 0 )
				{
					// In the top four, slots show ranks 1 to 4 in a row. Otherwise slot 0 shows
					// the leader above the separator and the other slots show the player's
					// neighbours. Example: index 6 of 10 shows indices 0, 5, 6, 7; last place,
					// index 9, shows 0, 7, 8, 9 so no slot falls past the end. With fewer than
					// four friends InitSlot hides the extra slots.
					if( nMyIndex == 0 )
					{
						InitSlot( 0, nMyIndex + 0 );
						InitSlot( 1, nMyIndex + 1 );
						InitSlot( 2, nMyIndex + 2 );
						InitSlot( 3, nMyIndex + 3 );
						
						_RootFriends.transform.localPosition = m_vRootFriendsInitPos;
						
						_RootFirstPlaceSeparator.SetActive( false );
					}
					else if( nMyIndex == 1 )
					{
						InitSlot( 0, nMyIndex - 1 );
						InitSlot( 1, nMyIndex + 0 );
						InitSlot( 2, nMyIndex + 1 );
						InitSlot( 3, nMyIndex + 2 );
						
						_RootFriends.transform.localPosition = m_vRootFriendsInitPos;
						
						_RootFirstPlaceSeparator.SetActive( false );
					}
					else if( nMyIndex == 2 )
					{
						InitSlot( 0, nMyIndex - 2 );
						InitSlot( 1, nMyIndex - 1 );
						InitSlot( 2, nMyIndex + 0 );
						InitSlot( 3, nMyIndex + 1 );
						
						_RootFriends.transform.localPosition = m_vRootFriendsInitPos;
						
						_RootFirstPlaceSeparator.SetActive( false );
					}
					else if( nMyIndex == 3 )
					{
						InitSlot( 0, nMyIndex - 3 );
						InitSlot( 1, nMyIndex - 2 );
						InitSlot( 2, nMyIndex - 1 );
						InitSlot( 3, nMyIndex + 0 );
						
						_RootFriends.transform.localPosition = m_vRootFriendsInitPos;
						
						_RootFirstPlaceSeparator.SetActive( false );
					}
					else if( nMyIndex == GetSelectedTournament().m_vFriendsLeaderboardsList.Count - 1 )
					{
						InitSlot( 0, 0 );
						InitSlot( 1, nMyIndex - 2 );
						InitSlot( 2, nMyIndex - 1 );
						InitSlot( 3, nMyIndex + 0 );
						
						_RootFriends.transform.localPosition = _RootFirstPlaceOffset;
						
						_RootFirstPlaceSeparator.SetActive( true );
					}
					else
					{
						InitSlot( 0, 0 );
						InitSlot( 1, nMyIndex - 1 );
						InitSlot( 2, nMyIndex + 0 );
						InitSlot( 3, nMyIndex + 1 );
						
						_RootFriends.transform.localPosition = _RootFirstPlaceOffset;
						
						_RootFirstPlaceSeparator.SetActive( true );
					}
					
					RootFriendsVisible = true;
				}
				else
				{
					RootFriendsVisible = false;
				}
			}
			else
			{
				RootFriendsVisible = false;
			}
		}
		catch( Exception )
		{
			RootFriendsVisible = false;
		}
	}
	
	private void EvRetrieveFriendsDataFailed( string strError )
	{
		RootFriendsVisible = false;
	}
	
	/// <summary>
	/// Comparison for descending order: a higher _Value sorts first, and equal values compare as 0.
	/// </summary>
	private int SortFriends( IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2 )
	{
		if( cFr1._Value < cFr2._Value )
			return 1;
		else if( cFr1._Value > cFr2._Value )
			return -1;
		else
			return 0;
	}
	
	private void InitSlot( int nSlotIndex, int nFriendIndex )
	{
		if( nFriendIndex >= 0 && nFriendIndex < GetSelectedTournament().m_vFriendsLeaderboardsList.Count )
		{
			// Replaces the cached alias with the app friend's alias, or "PLAYER" when that friend
			// is not found, so the alias from the server reply is not shown.
			IDServiceFriendData cFriendData = TSingleton<IDServiceGameCenter>.singleton.GetAppFriend( GetSelectedTournament().m_vFriendsLeaderboardsList[ nFriendIndex ]._Id );
			
			if( cFriendData != null )
				GetSelectedTournament().m_vFriendsLeaderboardsList[ nFriendIndex ]._Alias = cFriendData.Alias;
			else
				GetSelectedTournament().m_vFriendsLeaderboardsList[ nFriendIndex ]._Alias = "PLAYER";
			
			// The local player's row is tinted differently from the others.
			SOColor vColor = ( ( GetSelectedTournament().m_vFriendsLeaderboardsList[ nFriendIndex ]._Id == TSingleton<IDServiceGameCenter>.singleton.PlayerId ) ? _SOColorLocalPlayerName : _SOColorNotLocalPlayerName );
			
			// The displayed rank is the list position plus one; the score is truncated to int.
			_FriendsList[ nSlotIndex ].Init( ( nFriendIndex + 1 ), GetSelectedTournament().m_vFriendsLeaderboardsList[ nFriendIndex ]._Alias,
				( int )GetSelectedTournament().m_vFriendsLeaderboardsList[ nFriendIndex ]._Value, vColor );
			_FriendsList[ nSlotIndex ].Visible = true;
		}
		else
		{
			_FriendsList[ nSlotIndex ].Visible = false;
		}
	}
	
	public	void	UpdateStatus()
	{
		if( m_TournamentStageData != null )
			Init( m_TournamentStageData );
	}
	
	private void SetNumFriends( int nNumFriends )
	{
		if( m_TournamentStageData != null )
		{
			// The bar's Y scale is the fraction of friends reached; e.g. 2 of 5 gives 0.4 and the
			// text "2 / 5".
			_UnlockProgressBar.localScale = new Vector3( 1.0f, ( float )nNumFriends / ( float )m_TournamentStageData._NumFriendsToUnlock, 1.0f );
			_TextCurrentNumFriends.text = nNumFriends + " / " + m_TournamentStageData._NumFriendsToUnlock;
			// The localized text is formatted with the number of friends required as its first
			// argument.
			_TextNumFriendsDescription.text = string.Format( TSingleton<LocalizationManager>.singleton.GetText( _TextIDNumFriendsRequired ), m_TournamentStageData._NumFriendsToUnlock );
		}
	}
	
	// Logs
	[System.Diagnostics.Conditional( "DEBUG_TOURNAMENT" )]
	void	Log( string strLog )
	{
		// Compiled only when DEBUG_TOURNAMENT is defined; otherwise calls to Log are removed.
		Debug.Log( GetType().ToString() + " -> " + strLog );
	}
}
