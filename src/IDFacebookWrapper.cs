/*
 * Wraps the social network behind a singleton: login state, friend and app-friend lists, avatar
 * and score requests, with every result reported through static events. Each request becomes an
 * IDFBAction in m_vFacebookActions. AddAction and RemoveAction only ever start the first entry, so
 * requests run one after another, and each completion, routed through EvActionCompleted, starts
 * the next. Friends, app friends, permissions and the local avatar also keep their action in a
 * dedicated field, which blocks a second request until the success or failure handler clears it.
 * Several entry points are virtual, and their base versions report NOT_SUPPORTED, return false or
 * do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class IDFacebookWrapper : TSingleton<IDFacebookWrapper> {
    public enum EAvatarSize {
        none, large, normal, square
    };
    /// <summary>
    /// Receives every string passed to Log(string), so it is only raised when DEBUG_FB is defined.
    /// </summary>
    public static System.Action<string> EventPrintLog;
        
    protected bool m_bIsLogging = false;
    protected bool m_bIsSessionOpened = false;
    public int _FacebookLogInBonus = 200;

    /// <summary>
    /// PrintSessionPermissions logs these entries one per line.
    /// </summary>
    protected string[] m_tReadPermissions = new string[] { "public_profile", "user_friends" };
    // Przyjaciele grający w tą samą grę co my i zalogowani na FB.
    protected Dictionary<string, IDSocialUserData> m_vFriends = new Dictionary<string, IDSocialUserData>( );
    // Przyjaciele grający w tą samą grę co my .
    protected Dictionary<string, IDSocialUserData> m_vAppFriends = new Dictionary<string, IDSocialUserData>( );
    // Przyjaciele grający w tą samą grę co my. Nie tracimy ich jeżeli logout i wyświetlamy na ekranie.
    protected Dictionary<string, IDSocialUserData> m_vCachedAppFriends = new Dictionary<string, IDSocialUserData>( );

    /// <summary>
    /// While this is null, the LocalPlayer properties below return null or string.Empty instead of
    /// throwing.
    /// </summary>
    protected IDSocialUserData m_LocalPlayer = null;
        
    // Wszystkie akcje Facebooka..
    protected List<IDFBAction> m_vFacebookActions = new List<IDFBAction>( );
        
    // Tylko jedna akcja na raz.
    protected IDFBActionRetrieveFriends m_FBActionRetrieveFriends = null;
    protected IDFBActionRetrieveAppFriends m_FBActionRetrieveAppFriends = null;
    protected IDFBActionRetrieveAvatars m_FBActionRetrieveLocalUserAvatar = null;
    protected IDFBActionRetrievePermissions m_FBActionRetrievePermissions = null;
        
    public static event System.Action EventLogInSuccess;
    public static event System.Action<string> EventLogInFailed;
    public static event System.Action EventLoggedForTheFirstTime;
    public static event System.Action EventLogoutSuccess;
    public static event System.Action<IDFBError.EErrorCode> EventLogoutFailed;

    public static event System.Action< Texture2D > EventRetrieveLocalUserAvatarSuccess;
    public static event System.Action< IDFBError.EErrorCode > EventRetrieveLocalUserAvatarFailed;

    public static event System.Action< string >  EventRetrieveFriendsFailed;
    public static event System.Action< Dictionary< string, IDSocialUserData > > EventRetrieveFriendsSuccess;
    public static event System.Action< Dictionary< string, IDSocialUserData > > EventRetrievedNewFriends;
    public static event System.Action< Dictionary< string, IDSocialUserData > > EventRetrieveAppFriendsSuccess;
    public static event System.Action< IDFBError.EErrorCode > EventRetrieveAppFriendsFailed;

    public static event System.Action EventReportScoreSuccess;
    public static event System.Action< IDFBError.EErrorCode > EventReportScoreFailed;
        
    public static event System.Action< List< string > > EventRetrievePermissionsSuccess;
    public static event System.Action< IDFBError.EErrorCode > EventRetrievePermissionsFailed;
        
    public Texture2D LocalPlayerAvatar {
        get { return ( ( m_LocalPlayer != null ) ? m_LocalPlayer.Avatar : null ); }
    }

    public string LocalPlayerID {
        get { return ( ( m_LocalPlayer != null ) ? m_LocalPlayer._Id : string.Empty ); }
    }

    public string LocalPlayerAlias {
        get { return ( ( m_LocalPlayer != null ) ? m_LocalPlayer._Alias : string.Empty ); }
    }

    public IDSocialUserData LocalPlayer {
        get { return m_LocalPlayer; }
    }

    protected virtual void RetrieveLocalPlayerData( ) { }

    /// <summary>
    /// Returns false for a null or empty id, or when not logged in, so an empty LocalPlayerID never
    /// matches an empty argument.
    /// </summary>
    public bool IsLocalPlayerID( string strPlayerID ) {
        return ( !string.IsNullOrEmpty( strPlayerID ) && IsLoggedIn && LocalPlayerID == strPlayerID );
    }

    /// <summary>
    /// Every queued action gets this as its completion callback; all it does is take the action out
    /// of the queue.
    /// </summary>
    protected void EvActionCompleted( IDFBAction action )
    {	
        RemoveAction( action );
    }

    /// <summary>
    /// Disposes the action even if it was not in the list, then starts the new head if it is not
    /// enabled. Example: the queue is [A, B] and A completes, leaving [B]; B is not enabled, so
    /// B.Start() runs.
    /// </summary>
    protected void RemoveAction( IDFBAction action )
    {
        if( action != null )
        {
            if( m_vFacebookActions.Contains( action ) )
                m_vFacebookActions.Remove( action );
				
            action.Dispose( );
				
            // Only index 0 is checked, so the next action starts only when the front slot is idle.
            if( m_vFacebookActions.Count > 0 && !m_vFacebookActions[0].IsEnabled )
                m_vFacebookActions[0].Start( );
        }
    }

    /// <summary>
    /// Appends the action and starts the head only if it is idle. Example: with an empty queue,
    /// adding A starts A; adding B while A is enabled leaves B waiting for RemoveAction.
    /// </summary>
    protected void AddAction( IDFBAction action )
    {
        if( action != null )
        {			
            m_vFacebookActions.Add( action );
			
            if( !m_vFacebookActions[0].IsEnabled )
                m_vFacebookActions[0].Start( );
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Only the instance registered as the singleton sets up the avatar directory.
        if( this == TSingleton<IDFacebookWrapper>.singleton ) {
            // Tworze katalog jeżeli nie istnieje.
            string strAvatarDirPath = Application.persistentDataPath + "/Avatars";
            // A failure to create the directory is logged as a warning and does not stop Awake.
            try
            {
                if( !Directory.Exists( strAvatarDirPath ) )
                    Directory.CreateDirectory( strAvatarDirPath );
            }
            catch( System.Exception exception ) {
                Debug.LogWarning( "Nie udalo sie utworzyc katalogu " + strAvatarDirPath + "\n" + exception.Message );
            }
        }
    }

    /// <summary>
    /// The singleton disposes the four single-request actions, then every queued action, and
    /// empties the queue before the base teardown; other instances skip straight to the base.
    /// </summary>
    protected override void OnDestroy() {
        if( this == TSingleton<IDFacebookWrapper>.singleton )
        {
            if( m_FBActionRetrieveFriends != null )
            {
                m_FBActionRetrieveFriends.Dispose( );
                m_FBActionRetrieveFriends = null;
            }
			
            if( m_FBActionRetrieveAppFriends != null )
            {
                m_FBActionRetrieveAppFriends.Dispose( );
                m_FBActionRetrieveAppFriends = null;
            }
			
            if( m_FBActionRetrieveLocalUserAvatar != null )
            {
                m_FBActionRetrieveLocalUserAvatar.Dispose( );
                m_FBActionRetrieveLocalUserAvatar = null;
            }

            if( m_FBActionRetrievePermissions != null )
            {
                m_FBActionRetrievePermissions.Dispose( );
                m_FBActionRetrievePermissions = null;
            }

            for( int i = 0; i < m_vFacebookActions.Count; i++ )
                m_vFacebookActions[ i ].Dispose( );
            m_vFacebookActions.Clear( );
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Stored as 1 or 0 under "LoggedToFb" through the secure PlayerPrefs wrapper, so it outlasts
    /// the session.
    /// </summary>
    public bool HasLoggedToFB {
        get{ return ( PlayerPrefsWrapper.GetIntSecure( "LoggedToFb", 0 ) > 0 ); }
        set{ PlayerPrefsWrapper.SetIntSecure( "LoggedToFb", ( value ? 1 : 0 ) ); }
    }

    /// <summary>
    /// The base returns false, so IsLocalPlayerID, ReportScore and RetrieveLocalUserAvatar all
    /// refuse at this level.
    /// </summary>
    public virtual bool IsLoggedIn { get{ return false; } }

    public virtual bool HasToken { get { return false; } }

    /// <summary>
    /// The base reports NOT_SUPPORTED through FireEventLoginFailed, which also clears m_bIsLogging.
    /// </summary>
    public virtual void LogIn( ) {
        FireEventLoginFailed( IDFBError.EErrorCode.NOT_SUPPORTED );
    }

    protected virtual bool IsSessionValid( )
    {
        return m_bIsSessionOpened;
    }

    protected void FireEventLoggedToFbForTheFirstTime( )
    {
        // The flag is set before handlers run, so a handler reading HasLoggedToFB already sees
        // true.
        HasLoggedToFB = true;
        if( EventLoggedForTheFirstTime != null )
            EventLoggedForTheFirstTime( );
    }

    protected void FireEventLoginSuccess( )
    {
        // On the first login, listeners get EventLoggedForTheFirstTime before EventLogInSuccess.
        m_bIsLogging = false;

        if( !HasLoggedToFB ) 
            FireEventLoggedToFbForTheFirstTime( );

        if( EventLogInSuccess != null )
            EventLogInSuccess( );
    }

    protected void FireEventLoginFailed( IDFBError.EErrorCode eError ) {
        m_bIsLogging = false;

        if( EventLogInFailed != null )
            EventLogInFailed( IDFBError.GetDescription( eError ) );
    }

    public virtual void Logout( ) {
        // The session flag is cleared even though the base reports failure, so IsSessionValid
        // returns false afterwards.
        m_bIsSessionOpened = false;
        FireEventLogOutFailed( IDFBError.EErrorCode.NOT_SUPPORTED );
    }

    protected void FireEventLogOutSuccess( )
    {
        if( EventLogoutSuccess != null )
            EventLogoutSuccess( );
    }

    protected void FireEventLogOutFailed( IDFBError.EErrorCode eErrorCode ) {
        if( EventLogoutFailed != null )
            EventLogoutFailed( eErrorCode );
    }


    public void RetrievePermissions( )
    {
        // While m_FBActionRetrievePermissions is non-null, repeated calls do nothing; both
        // handlers below reset it.
        if( m_FBActionRetrievePermissions == null ) {
            m_FBActionRetrievePermissions = new IDFBActionRetrievePermissions(
                EvActionCompleted,
                EvRetrievePermissionsSuccess,
                EvRetrievePermissionsFailed );
			
            AddAction( m_FBActionRetrievePermissions );
        }
    }

    protected void EvRetrievePermissionsSuccess( List< string > vPermissions )
    {
        // Listeners never receive null: a missing list becomes an empty one.
        if( vPermissions == null )
            vPermissions = new List< string >( );

        if( EventRetrievePermissionsSuccess != null )
            EventRetrievePermissionsSuccess( vPermissions );

        // The field is cleared only after notifying, so a listener that calls RetrievePermissions
        // from inside the event still sees it set and is ignored.
        m_FBActionRetrievePermissions = null;
    }

    protected void EvRetrievePermissionsFailed( IDFBError.EErrorCode eError )
    {
        if( EventRetrievePermissionsFailed != null )
            EventRetrievePermissionsFailed( eError );

        m_FBActionRetrievePermissions = null;
    }

    public virtual void LoginWithReadPermissions( ) { }
    public virtual void LoginWithReadPermissions( string[] permissions ) { }

    public int NumFriends {
        get{ return m_vFriends.Count; }
    }
    
    // Metody tylko do odczytu!
    public Dictionary< string, IDSocialUserData > GetFriends( ) {
        return new Dictionary< string, IDSocialUserData >( m_vFriends );		
    }
    
    public bool HasFriend( string strPlayerID ) {
        return ( !string.IsNullOrEmpty( strPlayerID ) && m_vFriends.ContainsKey( strPlayerID ) );
    }

    // Metody tylko do odczytu!
    public IDSocialUserData GetFriend( string strId )
    {
        if( !string.IsNullOrEmpty( strId ) && m_vFriends.ContainsKey( strId ) )
        {
            return m_vFriends[ strId ];
        }
        return null;
    }
		
    public virtual void RetrieveFriends( )
    {
        // Same duplicate guard as for permissions: a pending request makes further calls no-ops
        // until a handler nulls the field.
        if( m_FBActionRetrieveFriends == null )
        {
            m_FBActionRetrieveFriends = new IDFBActionRetrieveFriends(
                EvActionCompleted, 
                EvRetrieveFriendsSuccess, 
                EvRetrieveFriendsFailed );
			
            AddAction( m_FBActionRetrieveFriends );
        }
    }
	
    /// <summary>
    /// The new-friend set is computed against the old list before it is replaced. Example: old keys
    /// {a, b} and received {b, c} give vNewFriends {c}, and m_vFriends becomes a copy of {b, c}. A
    /// null vFriends throws in the foreach.
    /// </summary>
    protected virtual void EvRetrieveFriendsSuccess( Dictionary< string, IDSocialUserData > vFriends )
    {
        Dictionary< string, IDSocialUserData > vNewFriends = new Dictionary< string, IDSocialUserData >( );
        foreach( KeyValuePair< string, IDSocialUserData > PairIDUser in vFriends )
        {
            // Empty keys never count as new friends, but they are still copied into m_vFriends
            // below.
            if( !string.IsNullOrEmpty( PairIDUser.Key ) ) {
                if( !m_vFriends.ContainsKey( PairIDUser.Key ) )
                    vNewFriends.Add( PairIDUser.Key, PairIDUser.Value );
            }
        }

        // Must come after the loop; replacing first would make every received friend look already
        // known and leave vNewFriends empty.
        m_vFriends = new Dictionary< string, IDSocialUserData >( vFriends );
			
        FireEventRetrieveFriendsSuccess( vFriends );
        FireEventRetrievedNewFriends( vNewFriends );
			
        m_FBActionRetrieveFriends = null;
    }
	
    protected virtual void EvRetrieveFriendsFailed( IDFBError.EErrorCode eErrorCode )
    {
        FireEventRetrieveFriendsFailed( eErrorCode );
        m_FBActionRetrieveFriends = null;
    }
	
    protected void FireEventRetrieveFriendsSuccess( Dictionary< string, IDSocialUserData > vFriends )
    {		
        if( EventRetrieveFriendsSuccess != null )
            EventRetrieveFriendsSuccess( vFriends );
    }

    protected void FireEventRetrievedNewFriends( Dictionary< string, IDSocialUserData > vFriends )
    {		
        // Skipped when nothing is new, so listeners only ever get non-empty sets.
        if( vFriends.Count > 0 && EventRetrievedNewFriends != null )
            EventRetrievedNewFriends( vFriends );
    }

    protected void FireEventRetrieveFriendsFailed( IDFBError.EErrorCode eErrorCode )
    {		
        if( EventRetrieveFriendsFailed != null )
            EventRetrieveFriendsFailed( IDFBError.GetDescription( eErrorCode ) );
    }

    /// <summary>
    /// Unlike the guarded requests, this has no duplicate check: each call queues a new
    /// IDFBActionRetrieveUsers with EvActionCompleted as its completion callback.
    /// </summary>
    public virtual void RetrieveUsers( 
        string[] strPlayerIdArray, 
        ref IDFBActionRetrieveUsers action,
        EAvatarSize eAvatarSize, 
        System.Action< List< IDSocialUserData > > EventRetrieveUsersSuccess, 
        System.Action< IDFBError.EErrorCode > EventRetrieveUsersFailed ) 
    {
        AddAction( 
            new IDFBActionRetrieveUsers( 
                strPlayerIdArray, 
                eAvatarSize,
                ref action,
                EventRetrieveUsersSuccess, 
                EventRetrieveUsersFailed, 
                EvActionCompleted ) );
    }

    public virtual void ReportScore( int nScore, string strLeaderboardID ) {
        // Login is checked before connectivity; each missing precondition raises
        // EventReportScoreFailed with its own code and returns.
        if( !IsLoggedIn ) {
            FireEventReportScoreFailed( IDFBError.EErrorCode.NOT_LOGGED_IN );
            return;
        }

        if( !SystemManager.IsInternetConnection ) {
            FireEventReportScoreFailed( IDFBError.EErrorCode.NO_INTERNET_CONNECTION );
            return;
        }

    }

    /// <summary>
    /// Maps the boolean result to the success event or to an UNKNOWN failure; strData is not read.
    /// </summary>
    protected void EvReportScoreCompleted( bool bResult, string strData ) {
        if( bResult )
            FireEventReportScoreSuccess( );
        else
            FireEventReportScoreFailed( IDFBError.EErrorCode.UNKNOWN );
    }

    protected void FireEventReportScoreSuccess( ) {
        if( EventReportScoreSuccess != null )
            EventReportScoreSuccess( );
    }

    protected void FireEventReportScoreFailed( IDFBError.EErrorCode eErrorCode ) {
        if( EventReportScoreFailed != null )
            EventReportScoreFailed( eErrorCode );
    }

    public int NumAppFriends {
        get{ return m_vAppFriends.Count; }
    }
    
    // Metody tylko do odczytu!
    public Dictionary< string, IDSocialUserData > GetAppFriends() {
        // Returns a copy, so edits to the result leave m_vAppFriends unchanged.
        return new Dictionary<string,IDSocialUserData>( m_vAppFriends );		
    }
    
    // Metody tylko do odczytu!
    public IDSocialUserData GetAppFriend( string strId ) {		
        if( !string.IsNullOrEmpty( strId ) && m_vAppFriends.ContainsKey( strId ) )
        {
            return m_vAppFriends[ strId ];
        }
        return null;
    }
		
    public bool HasAppFriend( string strPlayerID ) {	
        return ( !string.IsNullOrEmpty( strPlayerID ) && m_vAppFriends.ContainsKey( strPlayerID ) );
    }

    public virtual void RetrieveAppFriends( string strLeaderboardID )
    {
        // The leaderboard id goes into the action. Because of the duplicate guard, a second call
        // with a different id while one is pending is ignored.
        if( m_FBActionRetrieveAppFriends == null )
        {
            m_FBActionRetrieveAppFriends = new IDFBActionRetrieveAppFriends(
                strLeaderboardID,
                EvActionCompleted, 
                EvRetrieveAppFriendsSuccess, 
                EvRetrieveAppFriendsFailed );
			
            AddAction( m_FBActionRetrieveAppFriends );
        }
    }
	
    protected void EvRetrieveAppFriendsSuccess( Dictionary< string, IDSocialUserData > vAppFriends ) {
        // The received dictionary is copied, but listeners are given m_vAppFriends itself, so a
        // listener that edits it changes the stored list.
        m_vAppFriends = new Dictionary< string, IDSocialUserData >( vAppFriends );
			
        FireEventRetrieveAppFriendsSuccess( m_vAppFriends );
			
        m_FBActionRetrieveAppFriends = null;
    }
	
    protected void EvRetrieveAppFriendsFailed( IDFBError.EErrorCode eErrorCode ) {
        FireEventRetrieveAppFriendsFailed( eErrorCode );
        m_FBActionRetrieveAppFriends = null;
    }

    protected void FireEventRetrieveAppFriendsSuccess( Dictionary< string, IDSocialUserData > vAppFriends ) {		
        if( EventRetrieveAppFriendsSuccess != null )
            EventRetrieveAppFriendsSuccess( vAppFriends );
    }
	
    /// <summary>
    /// If a previous list exists, listeners get it through the success event instead of the
    /// failure, so only a first-ever failure reaches EventRetrieveAppFriendsFailed.
    /// </summary>
    protected void FireEventRetrieveAppFriendsFailed( IDFBError.EErrorCode eErrorCode ) {
        if( m_vAppFriends.Count > 0 ) {
            if( EventRetrieveAppFriendsSuccess != null )
                // Mamy starą wersję App Friends.
                EventRetrieveAppFriendsSuccess( m_vAppFriends );
        }
        else if( EventRetrieveAppFriendsFailed != null )
            EventRetrieveAppFriendsFailed( eErrorCode );
    }

    public void CacheAppFriends( ) {
        // The cache is overwritten only by a non-empty list, so an empty fetch keeps the last
        // known app friends for display.
        if( m_vAppFriends.Count > 0 )
            m_vCachedAppFriends = new Dictionary<string,IDSocialUserData>( m_vAppFriends );
    }

    public void LoadCachedAppFriends( ) {
        try {
            // Reads the JSON written by SaveCachedAppFriends under the same key. An empty string
            // keeps the current cache, and a decode exception is logged before assignment, so the
            // cache is also left unchanged.
            string strData = PlayerPrefsWrapper.GetString( "CashedFBAppFriends", string.Empty );
            if( !string.IsNullOrEmpty( strData ) )
                m_vCachedAppFriends = Prime31.Json.decode<Dictionary< string, IDSocialUserData > >( strData );
        }
        catch( System.Exception exception ) {
            Debug.LogException( exception );
        }
    }

    public void SaveCachedAppFriends( ) {
        // Runs only when m_vAppFriends holds at least one entry. It then writes
        // m_vCachedAppFriends as Prime31 JSON, and any exception is logged instead of thrown.
        if( m_vAppFriends.Count > 0 ) {
            try {
                PlayerPrefsWrapper.SetString( "CashedFBAppFriends", Prime31.Json.encode( m_vCachedAppFriends ) ); 
            }
            catch( System.Exception exception ) {
                Debug.LogException( exception );
            }
        }
    }

    public virtual void RetrieveUserAvatar( IDSocialUserData socialUser, ref IDFBActionRetrieveAvatars action, EAvatarSize eAvatarSize, System.Action<IDFBActionRetrieveAvatars> EventRetrieveAvatarsSuccess, System.Action< IDFBError.EErrorCode, IDFBActionRetrieveAvatars > EventRetrieveAvatarsFailed ) {
        // Wraps the single user in a one-element list and reuses the batch path.
        List<IDSocialUserData> vUsers = new List<IDSocialUserData>();
        vUsers.Add( socialUser );
        RetrieveUsersAvatar( vUsers, ref action, eAvatarSize, EventRetrieveAvatarsSuccess, EventRetrieveAvatarsFailed );
    }

    public virtual void RetrieveUsersAvatar( 
        List< IDSocialUserData > vSocialUsers, 
        ref IDFBActionRetrieveAvatars action,
        EAvatarSize eAvatarSize, 
        System.Action<IDFBActionRetrieveAvatars> EventRetrieveAvatarsSuccess, 
        System.Action< IDFBError.EErrorCode, IDFBActionRetrieveAvatars > EventRetrieveAvatarsFailed ) {
        // Each call queues a separate avatar action with no duplicate check; the caller's ref and
        // callbacks are handed straight to the action.
        AddAction( 
            new IDFBActionRetrieveAvatars( 
                vSocialUsers, 
                eAvatarSize, 
                ref action,
                EvActionCompleted,
                EventRetrieveAvatarsSuccess, 
                EventRetrieveAvatarsFailed ) );
    }

    public virtual void RetrieveLocalUserAvatar( ) {
        // Needs a login and no pending local-avatar request; the request uses the large size and
        // passes the m_FBActionRetrieveLocalUserAvatar field by ref.
        if( IsLoggedIn && m_FBActionRetrieveLocalUserAvatar == null ) {
            List< IDSocialUserData > vUsers= new List< IDSocialUserData >( );
            vUsers.Add( m_LocalPlayer );

            RetrieveUsersAvatar( 
                vUsers,
                ref m_FBActionRetrieveLocalUserAvatar,
                EAvatarSize.large,
                EvRetrieveLocalUserAvatarSuccess, 
                EvRetrieveLocalUserAvatarFailed );
        }
    }

    private void EvRetrieveLocalUserAvatarSuccess( IDFBActionRetrieveAvatars action ) {
        // Detaches both local-avatar handlers from the stored action before notifying. The texture
        // reported is the one held by m_LocalPlayer, not anything taken from the action argument.
        if( m_FBActionRetrieveLocalUserAvatar != null ) {
            m_FBActionRetrieveLocalUserAvatar.EventSuccess -= EvRetrieveLocalUserAvatarSuccess;
            m_FBActionRetrieveLocalUserAvatar.EventFailed -= EvRetrieveLocalUserAvatarFailed;
        }
        if( EventRetrieveLocalUserAvatarSuccess != null )
            EventRetrieveLocalUserAvatarSuccess( m_LocalPlayer.Avatar );

        m_FBActionRetrieveLocalUserAvatar = null;
    }

    private void EvRetrieveLocalUserAvatarFailed( IDFBError.EErrorCode eError, IDFBActionRetrieveAvatars action ) {
        // Detaches the same pair of handlers as on success, then forwards the error code
        // unchanged.
        if( m_FBActionRetrieveLocalUserAvatar != null ) {
            m_FBActionRetrieveLocalUserAvatar.EventSuccess -= EvRetrieveLocalUserAvatarSuccess;
            m_FBActionRetrieveLocalUserAvatar.EventFailed -= EvRetrieveLocalUserAvatarFailed;
        }
        if( EventRetrieveLocalUserAvatarFailed != null )
            EventRetrieveLocalUserAvatarFailed( eError );

        m_FBActionRetrieveLocalUserAvatar = null;
    }

    public virtual void RetrieveUserScore( 
        string strUserID, 
        string strLeaderboardID, 
        ref IDFBActionRetrieveScores action, 
        System.Action< string, Dictionary< string, long > > eventSuccess, 
        System.Action< string, IDFBError.EErrorCode > eventFailed ) {
        // Wraps the single id in a one-element array and reuses the batch path.
        RetrieveUsersScores( new string[] {strUserID}, strLeaderboardID, ref action, eventSuccess, eventFailed );
    }

    public virtual void RetrieveUsersScores( 
        string[] strUsersIdArray, 
        string strLeaderboardID, 
        ref IDFBActionRetrieveScores action, 
        System.Action< string, Dictionary< string , long > > eventSuccess, 
        System.Action< string, IDFBError.EErrorCode > eventFailed ) {
        // Queued like any other action with no duplicate check; EvActionCompleted removes it from
        // the queue when it finishes.
        AddAction( 
            new IDFBActionRetrieveScores( 
               strUsersIdArray, 
               strLeaderboardID,
               ref action,
               eventSuccess, 
               eventFailed, 
               EvActionCompleted ) );
    }

    /// <summary>
    /// Calls to the DEBUG_FB overloads are dropped unless that symbol is defined. When they run,
    /// the text goes to the Unity console and to EventPrintLog.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_FB")]
    public static void Log( string strLog ) {
        Debug.Log( strLog );
        if( EventPrintLog != null )
            EventPrintLog( strLog ); 
    }

    [System.Diagnostics.Conditional("DEBUG_FB")]
    public static void Log( IDSocialUserData vUser ) {
    }

    [System.Diagnostics.Conditional("DEBUG_FB")]
    public static void Log( List< IDSocialUserData > vList ) {
        // Each element is forwarded to the single-user overload.
        for( int i = 0; i < vList.Count; i++ )
            Log( vList[ i ] );
    }

    [System.Diagnostics.Conditional("DEBUG_FB")]
    public static void Log( Dictionary< string, IDSocialUserData > vList ) {
        foreach( KeyValuePair< string, IDSocialUserData > Pairs in vList )
            Log( Pairs.Value );
    }

    [System.Diagnostics.Conditional("DEBUG_FB")]
    public static void Log( Dictionary< string, long > vList ) {
    }

    public virtual void PrintSessionPermissions( ) {
        // Like the other Print methods, this only produces output when DEBUG_FB is defined,
        // because it goes through Log.
        for( int i = 0; i < m_tReadPermissions.Length; i++ ) {
            Log( "Permission -> " + m_tReadPermissions[ i ] );
        }
    }

    public virtual void PrintToken( ) {}

    public void PrintFriends( ) {
        Log( "Friends List: \n" );
        foreach( KeyValuePair< string, IDSocialUserData > pair in m_vFriends ) 
            Log( pair.Value );
    }

    public void PrintAppFriends( ) {
        Log( "App Friends List: \n" );
        foreach( KeyValuePair< string, IDSocialUserData > pair in m_vAppFriends ) 
            Log( pair.Value );
    }

    public void PrintLocalPlayer( ) {
        if( m_LocalPlayer != null ) {
            // Each field goes out as its own log line.
            Log( "ID: '" + m_LocalPlayer._Id );
            Log( "Alias: '" + m_LocalPlayer._Alias );
            Log( "Email: '" + m_LocalPlayer._Email );
            Log( "Score: '" + m_LocalPlayer._Score );
        }
        else 
            Log( "Local Player == NULL" );
    }

    public void PrintPublicReadPermissions( ) {
    }

    public void PrintFbFriends( ) {
        Log( "Friends List: \n" );
        foreach( KeyValuePair<string, IDSocialUserData> pair in m_vFriends) 
            Log( pair.Value );
    }
}
