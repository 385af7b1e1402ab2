/*
 * Drives a tournament leaderboard dialog. Once the player is logged in to the game-services
 * account, it requests all tournament scores in one call and splits the JSON reply into world,
 * regional, regional-surrounding and friends rankings. These are shown on three pages that the
 * player can move between. ShowDialog is the entry point: it subscribes to login, logout and
 * friend-list events, resets the pages and status overlays, picks the social panel and status to
 * show, and then asks for scores. The score callback first builds a shared id-to-player table from
 * the "idid" array, and the other parsers keep only ids found there, so that parse must run first.
 * Side flows cover a push-notification prompt, fading back to stage selection, opening the
 * platform leaderboard, and reloading after the app resumes without connectivity.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using System.Diagnostics;

public class DialogMobileTournamentGC : TDialog
{
    /// <summary>
    /// Holds the three leaderboard pages; InitScrollPlatformSpecific fills _Pages[0] with world,
    /// _Pages[1] with regional and _Pages[2] with friends rows, and the Dot buttons move to the
    /// same indices.
    /// </summary>
    public RankingMover     _RankingMover;

    public DialogAnimInOutNormalized _PushInfoPopup;
    public GameObject                _ActivatePushButtoniOS;
    public GameObject                _ActivatePushButtonAndroid;

    /// <summary>
    /// Seconds DelayedRegisterToNothifications waits, with game input disabled, before it calls the
    /// push registration.
    /// </summary>
    public float            _DelayRegisterToPush = 0.5f;

    [Header("Friends")]
    public LocalizationTextMesh     _TitleFriends;
    public LocalizationTextMesh     _NameFriends;
    /// <summary>
    /// Two laurel transforms per section: index 0 goes left of the title and index 1 right, so each
    /// array needs at least two entries.
    /// </summary>
    public Transform[]              _LaursFriends;

    [Header("World")]
    public LocalizationTextMesh     _TitleWorld;
    public LocalizationTextMesh     _NameWorld;
    public Transform[]              _LaursWorld;

    [Header("Local")]
    public LocalizationTextMesh     _TitleLocal;
    public LocalizationTextMesh     _NameLocal;
    public Transform[]              _LaursLocal;

    [Header("Laurs Offsets")]
    public Vector3                  _LaurLeftOffset;
    public Vector3                  _LaurRightOffset;

    [Header("Dialog Status")]
    public GameObject               _StateUpdating;
    public GameObject               _StateError;
    public GameObject               _StateNoInternet;

    [Header("Panels Social")]
    public PanelMobileSocialsAndroid    _PanelSocialAndroid;
    public GameObject                   _PanelSocialAndroidRoot;
    public GameObject                   _PanelSocialiOSRoot;

    /// <summary>
    /// Starts true, so a resume with no earlier pause record is treated as having been online and
    /// does not trigger a reload.
    /// </summary>
    private bool                            m_bWasInternetBeforePause = true;

    public static event System.Action EventBtnLoginToGCPressed;
    /// <summary>
    /// Each leaderboard has a list that keeps the parsed order and is passed to the pages, plus a
    /// dictionary keyed by player id that the parsers use to skip repeated ids.
    /// </summary>
    private List<IDGameCenterWrapper.GCFriend> m_vWorldLeaderboardsList = new List<IDGameCenterWrapper.GCFriend>();    
    private List<IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsList = new List<IDGameCenterWrapper.GCFriend>();
    private List<IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsSurroundingList = new List<IDGameCenterWrapper.GCFriend>();
    private List<IDGameCenterWrapper.GCFriend> m_vFriendsLeaderboardsList = new List<IDGameCenterWrapper.GCFriend>();
    private Dictionary<string, IDGameCenterWrapper.GCFriend> m_vWorldLeaderboardsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    private Dictionary<string, IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    private Dictionary<string, IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsSurroundingDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    private Dictionary<string, IDGameCenterWrapper.GCFriend> m_vFriendsLeaderboardsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

    public static event System.Action EventEndFadingToSelectStage;
    public static event System.Action EventButtonRegisterToPushPressed;

    ////////////////////////////////////////////////////////////
    // OVERWRITES
    ////////////////////////////////////////////////////////////
    public override void ShowDialog()
    {
        base.ShowDialog();

        RegisterEvents();

        InitDialog();

        ShowDialogPlatformSpecific();

        // Does nothing unless the service reports a logged-in user, so a logged-out dialog stays
        // on the social login panel.
        RetrieveTournamentScores();
    }

    /// <summary>
    /// The label language handlers and the fade events from the other dialogs are hooked here for
    /// the object's whole lifetime, unlike the login events that RegisterEvents adds on each
    /// ShowDialog.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        _TitleFriends.EventNewLanguageLoaded += EvUpdateLaursPosFriends;
        _TitleWorld.EventNewLanguageLoaded += EvUpdateLaursPosWorld;
        _TitleLocal.EventNewLanguageLoaded += EvUpdateLaursPosLocal;

        _NameFriends.EventNewLanguageLoaded += EvUpdateLaursPosFriends;
        _NameWorld.EventNewLanguageLoaded += EvUpdateLaursPosWorld;
        _NameLocal.EventNewLanguageLoaded += EvUpdateLaursPosLocal;

        DialogSelectStage.EventEndFadingToGameCenterTournament += EvDialogSSMEndFadingToTournamentGameCenter;
        DialogMobileRetrieveIDId.EventEndFadingToDialogGameCenterTournament += EvDialogRetrieveIDIdEndFadingToTournamentGameCenter;

        GPGManager.userSignedOutEvent += EvUserLoggedOutFromGPlus;
    }

    protected override void Start()
    {
        base.Start();
        // The dialog starts hidden and is shown later by the fade events hooked in Awake.
        HideDialog();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        DialogSelectStage.EventEndFadingToGameCenterTournament -= EvDialogSSMEndFadingToTournamentGameCenter;
        DialogMobileRetrieveIDId.EventEndFadingToDialogGameCenterTournament -= EvDialogRetrieveIDIdEndFadingToTournamentGameCenter;
        UnregisterEvents();

        GPGManager.userSignedOutEvent -= EvUserLoggedOutFromGPlus;
    }

    ////////////////////////////////////////////////////////////
    // INTERNAL LOGIC
    ////////////////////////////////////////////////////////////
    protected void OnApplicationPause(bool bPause)
    {
        if(bPause)
        {
            m_bWasInternetBeforePause = SystemManager.IsInternetConnection;
        }
        else
        {
            // A reload happens only if the app was offline when paused and the dialog is on
            // screen; an online-to-online resume keeps the current rankings.
            if(!m_bWasInternetBeforePause && Visible)
            {
                if(SystemManager.IsInternetConnection)
                {
                    InitDialog();
                    ShowDialogPlatformSpecific();
                    RetrieveTournamentScores();
                }
                else
                {
                    // Still offline on resume, so polling waits for the connection instead of
                    // showing the full sequence now.
                    StartCoroutine(WaitForInternetConnection());
                }
            }

            if(MainMenuMusicManager.IsSingletonCreated)
            {
                // Music is faded back in on every resume, whether or not the dialog reloaded.
                MainMenuMusicManager.singleton.FadeIn();
            }
        }
    }

    /// <summary>
    /// Polls every 0.1 s with no limit until the connection returns, then runs the same reload as a
    /// resume with connectivity. StopAllCoroutines in EvBtnBackPressed or EvBtnGameCenterPressed
    /// ends the wait.
    /// </summary>
    protected IEnumerator WaitForInternetConnection()
    {
        while(!SystemManager.IsInternetConnection)
        {
            yield return new WaitForSeconds(0.1f);
        }

        InitDialog();
        ShowDialogPlatformSpecific();
        RetrieveTournamentScores();
    }

    protected void RegisterEvents()
    {
        // Unsubscribing first keeps repeated ShowDialog calls from adding each handler more than
        // once; removing a handler that is not subscribed has no effect.
        UnregisterEvents();

        IDFacebookWrapper.EventLogInSuccess += EvLogInFBSuccess;
        IDFacebookWrapper.EventLogInFailed += EvLogInFBFailed;

        IDServiceGameCenter.EventLogInSuccess += EvLogInGCSuccess;
        IDServiceGameCenter.EventLogInFailed += EvLogInGCFailed;

        // A platform login failure is routed to the same handler as a service login failure.
        IDGameCenterWrapper.EventPlatformLogInFailed += EvLogInGCFailed;

        // Both logout sources lead to EvUserLoggedOutFromGPlus, which rebuilds the dialog a frame
        // later.
        IDServiceGameCenter.EventLogOutCompleted += EvUserLoggedOutFromGPlus;

        FriendsManager.EventRetrieveAllAppFriendsCompleted += EvRetrieveAllAppFriendsCompleted;

        GPGManager.userSignedOutEvent += EvUserLoggedOutFromGPlus;
    }

    protected void UnregisterEvents()
    {
        IDFacebookWrapper.EventLogInFailed -= EvLogInFBFailed;
        IDFacebookWrapper.EventLogInSuccess -= EvLogInFBSuccess;

        IDServiceGameCenter.EventLogInSuccess -= EvLogInGCSuccess;
        IDServiceGameCenter.EventLogInFailed -= EvLogInGCFailed;

        IDGameCenterWrapper.EventPlatformLogInFailed -= EvLogInGCFailed;

        // Also removes the push prompt handler that ShowDialogPlatformSpecific may have added to
        // the fade.
        FadeScreen.EventEndHiding -= EvShowNotificationDialog;

        IDFacebookWrapper.EventLogInSuccess -= EvLogInFBSuccess;
        IDFacebookWrapper.EventLogInFailed -= EvLogInFBFailed;

        FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvRetrieveAllAppFriendsCompleted;

        IDServiceGameCenter.EventLogOutCompleted -= EvUserLoggedOutFromGPlus;

        GPGManager.userSignedOutEvent -= EvUserLoggedOutFromGPlus;
    }

    /// <summary>
    /// Puts the dialog back in its loading look: pages reset, Android social panel reset and
    /// hidden, push button off, Updating status on.
    /// </summary>
    private void InitDialog()
    {
        _RankingMover.Init();

        InitDialogPlatformSpecific();

        EnabledActivatePushButton(false);

        ShowStatusUpdating();
    }

    /// <summary>
    /// Waits one frame before InitDialog.
    /// </summary>
    private IEnumerator DelayedInit()
    {
        yield return null;
        InitDialog();
    }

    protected override void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {        
        // Dispatch depends on the GameObject names of the dialog components, so renaming a button
        // in the scene stops its action.
        switch(coDialogComponent.name)
        {
            case "BtnBack":
                EvBtnBackPressed();
            break;

            case "Dot_1":
                // The page indices match the order of _Pages: 0 is world, 1 is regional and 2 is
                // friends.
                _RankingMover.MoveTo(0);
            break;
            case "Dot_2":
                _RankingMover.MoveTo(1);
            break;
            case "Dot_3":
                _RankingMover.MoveTo(2);
            break;

            case "BtnActivatePush":
                EvBtnActivatePushPressed();
            break;
            case "BtnNotificationNo":
                EvBtnNotificationNoPressed();
            break;
            case "BtnNotificationYes":
                EvBtnNotificationYesPressed();
            break;

            case "BtnGameCenter":
                EvBtnGameCenterPressed();
            break;

            case "BtnLogInG+":
                EvBtnLogInToGPlusPressed();
            break;

            case "BtnLogOutG+":
                EvBtnLogOutFromGPlusPressed();
            break;
        }
    }

    ////////////////////////////////////////////////////////////
    // CONNECT TO GC
    ////////////////////////////////////////////////////////////
    private void EvBtnLogInToGPlusPressed()
    {
        // InitDialog runs before the platform login so the Updating state is showing while the
        // login is in progress; the result arrives through the login success or failure events
        // hooked in RegisterEvents.
        if(!TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn)
        {
            InitDialog();
            TSingleton<IDGameCenterWrapper>.singleton.PlatformLogIn();

            if(EventBtnLoginToGCPressed != null)
            {
                EventBtnLoginToGCPressed();
            }
        }
    }

    private void EvBtnLogOutFromGPlusPressed()
    {
        if(TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn)
        {
            TSingleton<IDGameCenterWrapper>.singleton.PlatformLogOut();
        }
    }

    private void EvUserLoggedOutFromGPlus()
    {
        // A frame is skipped before the dialog is rebuilt.
        StartCoroutine(DelayLoggedOutFromGPlus());
    }

    private IEnumerator DelayLoggedOutFromGPlus()
    {
        yield return null;
        // A full ShowDialog re-registers events, resets the pages and, with no user logged in,
        // shows the social login panel.
        ShowDialog();
    }

    private void EvStartLogginToFb()
    {
    }

    /// <summary>
    /// A Facebook login result changes the friend set, so the panel text is refreshed and scores
    /// are requested again on either success or failure.
    /// </summary>
    private void EvLogInFBSuccess()
    {
        RefreshButtons();
        RetrieveTournamentScores();
    }

    private void EvLogInFBFailed(string strError)
    {
        RefreshButtons();
        RetrieveTournamentScores();
    }

    private void EvLogOutFromFb()
    {
    }

    private void EvLogInGCSuccess()
    {
        RefreshButtons();
        RetrieveTournamentScores();
    }

    private void EvLogInGCFailed(string strError)
    {
        // Only the panel text is refreshed on failure; no score request is made because
        // RetrieveTournamentScores needs a logged-in user.
        RefreshButtons();
    }

    private void EvLogOutFromGC()
    {
        StartCoroutine(DelayEvLogOutFromGC());
    }

    private IEnumerator DelayEvLogOutFromGC()
    {
        yield return null;
        ShowDialog();
    }

    ////////////////////////////////////////////////////////////
    // COMMUNICATION
    ////////////////////////////////////////////////////////////
    private void EvRetrieveAllAppFriendsCompleted(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
    {
        // A finished friend list triggers a new score request so that the friends page includes
        // the new friends.
        RetrieveTournamentScores();
    }

    private void RetrieveTournamentScores()
    {
        // When nobody is logged in the method returns without touching the status, leaving
        // whatever ShowDialogPlatformSpecific chose.
        if(TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn)
        {
            Dictionary<string, IDServiceFriendData> appFriends = TSingleton<IDServiceGameCenter>.singleton.GetAppFriends();
            if(appFriends != null && appFriends.Count > 0)
            {                
                // The friend ids are the keys of the app-friend map, sent as a JSON string array
                // along with the current tournament's leaderboard id; the reply comes back through
                // EvRetrieveTournamentAllScoresCompleted.
                List<string> allFriends = new List<string>(appFriends.Keys);
                string[] users = allFriends.ToArray();
                IDLeaderboards.getAllScore(Tournament.singleton.LeaderboardID(),
                                           Json.encode(users),
                                           EvRetrieveTournamentAllScoresCompleted);
            }
            else
            {
                // Logged in but with no app friends, no request is made and the error or
                // no-internet status is shown instead.
                ShowError();
            }
        }
    }

    private void EvRetrieveTournamentAllScoresCompleted(bool bSuccess, string jSon)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // reply that arrives after the dialog was destroyed is dropped here.
        if(this == null)
        {
            return;
        }

        if(bSuccess)
        {
            Dictionary<string, IDGameCenterWrapper.GCFriend> vAllPlayers = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
            // The reply is one JSON object with optional arrays "idid", "friends", "regional",
            // "local_surrounding" and "global"; any missing key is passed on as null and the
            // matching parser only logs a warning.
            JsonObject allScores = Json.decode<JsonObject>(jSon);

            // Must run first: it clears and fills vAllPlayers with alias and avatar per id, and
            // the later parsers take alias and avatar from that table and skip ids that are not in
            // it.
            EvRetrieveAllTournamentPlayersCompleted(allScores.ContainsKey("idid") ? (JsonArray)allScores["idid"] : null, ref vAllPlayers);
            EvRetrieveFriendsScoresCompleted(allScores.ContainsKey("friends") ? (JsonArray)allScores["friends"] : null, ref vAllPlayers);
            EvRetrieveRegionalScoresCompleted(allScores.ContainsKey("regional") ? (JsonArray)allScores["regional"] : null, allScores.ContainsKey("local_surrounding") ? (JsonArray)allScores["local_surrounding"] : null, ref vAllPlayers);
            EvRetrieveWorldScoresCompleted(allScores.ContainsKey("global") ? (JsonArray)allScores["global"] : null, ref vAllPlayers);

            // An empty player table means no "idid" entries were usable, which is treated the same
            // as a failed request.
            if(vAllPlayers.Count > 0)
            {
                // On success the scroll pages are filled a frame later through DelayInitScroll.
                EvRetrieveTournamentAllScoresCompletedPlatformSpecific(ref vAllPlayers);
            }
            else
            {
                ShowError();    
            }
        }
        else
        {
            ShowError();
        }
    }

    /// <summary>
    /// Each "idid" entry is decoded again from its string form into a dictionary with keys "id",
    /// "al" and "av". An unparsable "av" becomes avatar 0. A missing key or a repeated id makes the
    /// indexer or Add throw.
    /// </summary>
    private void EvRetrieveAllTournamentPlayersCompleted(JsonArray pAllPlayers, ref Dictionary<string, IDGameCenterWrapper.GCFriend> vAllPlayers)
    {
        vAllPlayers.Clear();
        if(pAllPlayers != null)
        {
            foreach(object cPlayer in (pAllPlayers as List<object>))
            {
                Dictionary<string, object> player = Json.decode<Dictionary<string, object>>(cPlayer.ToString());

                int nAvatarID = 0;
                string strPlayerID = player["id"].ToString();
                if(int.TryParse(player["av"].ToString(), out nAvatarID))
                {
                    vAllPlayers.Add(strPlayerID, new IDGameCenterWrapper.GCFriend(TSingleton<IDServiceGameCenter>.singleton.IsRealFriend(strPlayerID), strPlayerID, player["al"].ToString(), nAvatarID));
                }
                else
                {
                    vAllPlayers.Add(strPlayerID, new IDGameCenterWrapper.GCFriend(TSingleton<IDServiceGameCenter>.singleton.IsRealFriend(strPlayerID), strPlayerID, player["al"].ToString(), 0));
                }
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning("EvRetrieveAllTournamentPlayersCompleted -> pAllPlayers == null!");
        }
    }

    /// <summary>
    /// The "friends" array is flat, with id and score alternating. For example,
    /// ["a","120","b","x","a","90"] gives a with score 120 and b with score 0, because "x" does not
    /// parse, and the second "a" is ignored because of the dictionary check.
    /// </summary>
    private void EvRetrieveFriendsScoresCompleted(JsonArray friendsScores, ref Dictionary<string, IDGameCenterWrapper.GCFriend> vAllPlayers)
    {
        m_vFriendsLeaderboardsDictionary.Clear();
        m_vFriendsLeaderboardsList.Clear();

        if(friendsScores != null)
        {
            int nIndex = 0; 
            string strPlayerID = string.Empty;
            foreach(object cItem in (friendsScores as List<object>))
            {
                //==========================================
                if(nIndex % 2 == 0)
                {
                    strPlayerID = cItem.ToString();
                }
                else
                {
                    int nScore = 0;
                    if(int.TryParse(cItem.ToString(), out nScore))
                    {
                        if(!string.IsNullOrEmpty(strPlayerID) && !m_vFriendsLeaderboardsDictionary.ContainsKey(strPlayerID))
                        {
                            // Friends missing from the "idid" table are dropped, because alias and
                            // avatar come only from there.
                            IDGameCenterWrapper.GCFriend cPlayer = GetPlayer(ref vAllPlayers, strPlayerID);
                            if(cPlayer != null)
                            {
                                // The rank passed here is only the insertion position; it is
                                // replaced after the sort below.
                                IDGameCenterWrapper.GCFriend gcFr = new IDGameCenterWrapper.GCFriend(TSingleton<IDServiceGameCenter>.singleton.IsRealFriend(strPlayerID), strPlayerID, cPlayer._Alias, cPlayer._AvatarId, nScore, (m_vFriendsLeaderboardsList.Count+1));
                                m_vFriendsLeaderboardsList.Add(gcFr);
                                m_vFriendsLeaderboardsDictionary.Add(gcFr._Id, gcFr);
                                if(!vAllPlayers.ContainsKey(gcFr._Id))
                                {
                                    vAllPlayers.Add(gcFr._Id, gcFr);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A score that fails to parse still lists the friend, with a score of 0.
                        if(!string.IsNullOrEmpty(strPlayerID) && !m_vFriendsLeaderboardsDictionary.ContainsKey(strPlayerID))
                        {
                            IDGameCenterWrapper.GCFriend cPlayer = GetPlayer(ref vAllPlayers, strPlayerID);
                            if(cPlayer != null)
                            {
                                IDGameCenterWrapper.GCFriend gcFr = new IDGameCenterWrapper.GCFriend(TSingleton<IDServiceGameCenter>.singleton.IsRealFriend(strPlayerID), strPlayerID, cPlayer._Alias, cPlayer._AvatarId, 0, (m_vFriendsLeaderboardsList.Count+1));
                                m_vFriendsLeaderboardsList.Add(gcFr);
                                m_vFriendsLeaderboardsDictionary.Add(gcFr._Id, gcFr);
                                if(!vAllPlayers.ContainsKey(gcFr._Id))
                                {
                                    vAllPlayers.Add(gcFr._Id, gcFr);
                                }
                            }
                        }
                    }
                }
                
                nIndex++;
                //==========================================
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning("EvRetrieveFriendsScoresCompleted -> friendsScores == null!");
        }
        
        if(m_vFriendsLeaderboardsList.Count > 0)
        {
            // Sorts by _Value from highest to lowest, then numbers the ranks from 1. For example,
            // values 80, 50, 50 give ranks 1, 2, 3. List.Sort is not stable, so the order of tied
            // entries can change.
            m_vFriendsLeaderboardsList.Sort(SortFriends);

            for(int n = 0; n < m_vFriendsLeaderboardsList.Count; n++)
            {
                m_vFriendsLeaderboardsList[n]._Rank = (n + 1);
            }
        }
    }

    /// <summary>
    /// Returns null rather than throwing for a null table, an empty id or an unknown id, so callers
    /// only need one null check.
    /// </summary>
    private IDGameCenterWrapper.GCFriend GetPlayer(ref Dictionary<string, IDGameCenterWrapper.GCFriend> vPlayers, string strID)
    {
        if((vPlayers != null) && (!string.IsNullOrEmpty(strID)) && vPlayers.ContainsKey(strID))
        {
            return vPlayers[strID];
        }
        return null;
    }

    /// <summary>
    /// Same id/score pair format as the friends array, but entries keep the server's order and are
    /// never sorted, so rank is simply the position among the kept entries. For example, pairs a, b
    /// and c with b unknown give a rank 1 and c rank 2.
    /// </summary>
    private void EvRetrieveRegionalScoresCompleted(JsonArray regionalScores, JsonArray regionalSurroundingScores, ref Dictionary<string, IDGameCenterWrapper.GCFriend> vAllPlayers)
    {
        m_vLocalLeaderboardsDictionary.Clear();
        m_vLocalLeaderboardsList.Clear();

        if(regionalScores != null)
        {
            int nIndex = 0;
            string strPlayerID = string.Empty;
            foreach(object cItem in (regionalScores as List<object>))
            {
                //==========================================
                if(nIndex % 2 == 0)
                {
                    strPlayerID = cItem.ToString();
                }
                else
                {
                    int nScore = 0;
                    if(int.TryParse(cItem.ToString(), out nScore))
                    {
                        if(!string.IsNullOrEmpty(strPlayerID) && !m_vLocalLeaderboardsDictionary.ContainsKey(strPlayerID) && vAllPlayers.ContainsKey(strPlayerID))
                        {
                            IDGameCenterWrapper.GCFriend gcFr = new IDGameCenterWrapper.GCFriend(TSingleton<IDServiceGameCenter>.singleton.IsRealFriend(strPlayerID), strPlayerID, vAllPlayers[strPlayerID]._Alias, vAllPlayers[strPlayerID]._AvatarId, nScore, (m_vLocalLeaderboardsList.Count+1));
                            m_vLocalLeaderboardsList.Add(gcFr);
                            m_vLocalLeaderboardsDictionary.Add(gcFr._Id, gcFr);
                        }
                    }
                    else
                    {
                        if(!string.IsNullOrEmpty(strPlayerID) && !m_vLocalLeaderboardsDictionary.ContainsKey(strPlayerID) && vAllPlayers.ContainsKey(strPlayerID))
                        {                            
                            IDGameCenterWrapper.GCFriend gcFr = new IDGameCenterWrapper.GCFriend(TSingleton<IDServiceGameCenter>.singleton.IsRealFriend(strPlayerID), strPlayerID, vAllPlayers[strPlayerID]._Alias, vAllPlayers[strPlayerID]._AvatarId, 0, (m_vLocalLeaderboardsList.Count + 1));
                            m_vLocalLeaderboardsList.Add(gcFr);
                            m_vLocalLeaderboardsDictionary.Add(gcFr._Id, gcFr);
                        }
                    }
                }

                nIndex++;
                //==========================================
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning("EvRetrieveRegionalScoresCompleted -> regionalScores == null!");
        }

        // The surrounding array is parsed after the regional one; the two lists are later passed
        // together to page 1.
        EvRetrieveRegionalSurroundingScoresCompleted(regionalSurroundingScores, ref vAllPlayers);
    }

    /// <summary>
    /// Parses the players listed around the local player regionally, with the same pairing,
    /// filtering and position-based rank as the regional parser, into its own list and dictionary.
    /// </summary>
    private void EvRetrieveRegionalSurroundingScoresCompleted(JsonArray regionalSurroundingScores, ref Dictionary<string, IDGameCenterWrapper.GCFriend> vAllPlayers)
    {
        m_vLocalLeaderboardsSurroundingDictionary.Clear();
        m_vLocalLeaderboardsSurroundingList.Clear();

        if(regionalSurroundingScores != null)
        {
            int nIndex = 0;
            string strPlayerID = string.Empty;

            foreach(object cItem in (regionalSurroundingScores as List<object>))
            {
                //==========================================
                if(nIndex % 2 == 0)
                {
                    strPlayerID = cItem.ToString();
                }
                else
                {
                    int nScore = 0;
                    if(int.TryParse(cItem.ToString(), out nScore))
                    {
                        if(!string.IsNullOrEmpty(strPlayerID) && !m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(strPlayerID) && vAllPlayers.ContainsKey(strPlayerID))
                        {
                            IDGameCenterWrapper.GCFriend gcFr = new IDGameCenterWrapper.GCFriend(TSingleton<IDServiceGameCenter>.singleton.IsRealFriend(strPlayerID), strPlayerID, vAllPlayers[strPlayerID]._Alias, vAllPlayers[strPlayerID]._AvatarId, nScore, (m_vLocalLeaderboardsSurroundingList.Count + 1));
                            m_vLocalLeaderboardsSurroundingList.Add(gcFr);
                            m_vLocalLeaderboardsSurroundingDictionary.Add(gcFr._Id, gcFr);
                        }
                    }
                    else
                    {
                        if(!string.IsNullOrEmpty(strPlayerID) && !m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(strPlayerID) && vAllPlayers.ContainsKey(strPlayerID))
                        {
                            IDGameCenterWrapper.GCFriend gcFr = new IDGameCenterWrapper.GCFriend(TSingleton<IDServiceGameCenter>.singleton.IsRealFriend(strPlayerID), strPlayerID, vAllPlayers[strPlayerID]._Alias, vAllPlayers[strPlayerID]._AvatarId, 0, (m_vLocalLeaderboardsSurroundingList.Count + 1));
                            m_vLocalLeaderboardsSurroundingList.Add(gcFr);
                            m_vLocalLeaderboardsSurroundingDictionary.Add(gcFr._Id, gcFr);
                        }
                    }
                }

                nIndex++;
                //==========================================
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning("EvRetrieveRegionalSurroundingScoresCompleted -> regionalSurroundingScores == null!");
        }
    }

    /// <summary>
    /// Fills the world page data from "global" with the same even/odd pairing, the requirement that
    /// the id appear in vAllPlayers, and ranks based on server order.
    /// </summary>
    private void EvRetrieveWorldScoresCompleted(JsonArray globalScores, ref Dictionary<string, IDGameCenterWrapper.GCFriend> vAllPlayers)
    {
        m_vWorldLeaderboardsDictionary.Clear();
        m_vWorldLeaderboardsList.Clear();

        if(globalScores != null)
        {
            int nIndex = 0;
            string strPlayerID = string.Empty;

            foreach(object cItem in (globalScores as List<object>))
            {
                //==========================================
                if(nIndex % 2 == 0)
                {
                    strPlayerID = cItem.ToString();
                }
                else
                {
                    int nScore = 0;
                    if(int.TryParse(cItem.ToString(), out nScore))
                    {
                        if(!string.IsNullOrEmpty(strPlayerID) && !m_vWorldLeaderboardsDictionary.ContainsKey(strPlayerID) && vAllPlayers.ContainsKey(strPlayerID))
                        {
                            IDGameCenterWrapper.GCFriend gcFr = new IDGameCenterWrapper.GCFriend(TSingleton<IDServiceGameCenter>.singleton.IsRealFriend(strPlayerID), strPlayerID, vAllPlayers[strPlayerID]._Alias, vAllPlayers[strPlayerID]._AvatarId, nScore, (m_vWorldLeaderboardsList.Count+1));
                            m_vWorldLeaderboardsList.Add(gcFr);
                            m_vWorldLeaderboardsDictionary.Add(gcFr._Id, gcFr);
                        }
                    }
                    else
                    {
                        if(!string.IsNullOrEmpty(strPlayerID) && !m_vWorldLeaderboardsDictionary.ContainsKey(strPlayerID) && vAllPlayers.ContainsKey(strPlayerID))
                        {
                            IDGameCenterWrapper.GCFriend gcFr = new IDGameCenterWrapper.GCFriend(TSingleton<IDServiceGameCenter>.singleton.IsRealFriend(strPlayerID), strPlayerID, vAllPlayers[strPlayerID]._Alias, vAllPlayers[strPlayerID]._AvatarId, 0, (m_vWorldLeaderboardsList.Count + 1));
                            m_vWorldLeaderboardsList.Add(gcFr);
                            m_vWorldLeaderboardsDictionary.Add(gcFr._Id, gcFr);
                        }
                    }
                }

                nIndex++;
                //==========================================
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning("EvRetrieveWorldScoresCompleted -> globalScores == null!");
        }
    }

    /// <summary>
    /// Builds descending fake scores, for example nNumScores 3 gives PLAYER_0 at 300, PLAYER_1 at
    /// 200 and PLAYER_2 at 100. Each entry is an object with "val" and "id" keys, not the
    /// alternating id/score pairs that the parsers above read.
    /// </summary>
    private JsonArray GenerateScores(int nNumScores)
    {
        List<Hashtable> allScores = new List<Hashtable>();
        for (int n = 0; n < nNumScores; n++)
        {
            Hashtable tScore = new Hashtable();
            tScore.Add("val", (nNumScores - n) * 100);
            tScore.Add("id", "PLAYER_" + n);

            allScores.Add(tScore);
        }
        // Encoding and decoding again turns the Hashtable list into the JsonArray type that the
        // rest of the code consumes.
        JsonArray scores = (JsonArray)Json.decode(Json.encode(allScores));
        return scores;
    }

    private IEnumerator DelayInitScroll()
    {   
        // Waits one frame before the Updating overlay is hidden and the rows are built.
        yield return null;
        HideStatus();
        InitScrollPlatformSpecific();
    }

    ////////////////////////////////////////////////////////////
    // EVENTS
    ////////////////////////////////////////////////////////////
    private void EvBtnActivatePushPressed()
    {
        // Setting DGC_SNoti to 1 stops ShowDialogPlatformSpecific from counting visits, so the
        // automatic prompt cannot be scheduled again.
        PlayerPrefsWrapper.SetInt("DGC_SNoti", 1);
        _PushInfoPopup.Visible = true;
    }

    private void EvBtnNotificationNoPressed()
    {
        _PushInfoPopup.Visible = false;
    }

    private void EvBtnNotificationYesPressed()
    {
        // The Yes choice is recorded before the delayed registration starts.
        PlayerPrefsWrapper.SetInt("PushAllowed",1);
        StartCoroutine(DelayedRegisterToNothifications());        
    }

    private IEnumerator DelayedRegisterToNothifications()
    {
        // Input stays off for the whole wait so the popup buttons cannot be pressed again while
        // registration is pending; it is switched back on at the end of the coroutine.
        GameInput.IsActive = false;
        yield return new WaitForSeconds(_DelayRegisterToPush);

        // Registration is skipped when no PushNotifications instance exists, but the popup is
        // still closed and the event still raised.
        if(PushNotifications.singleton != null)
        {
            PushNotifications.singleton.Register(); 
        }
        
        _PushInfoPopup.Visible = false;

        EnabledActivatePushButton(false);
            
        if(EventButtonRegisterToPushPressed != null)
        {
            EventButtonRegisterToPushPressed();
        }
	
        GameInput.IsActive = true;
    }

    /// <summary>
    /// Both buttons are turned off first, then only the Android button takes bEnable, so the iOS
    /// button always ends up inactive.
    /// </summary>
    private void EnabledActivatePushButton(bool bEnable)
    {
        _ActivatePushButtoniOS.SetActive(false);
        _ActivatePushButtonAndroid.SetActive(false);

        _ActivatePushButtonAndroid.SetActive(bEnable);
    }

    /// <summary>
    /// Removes itself before opening the popup, so one fade-out opens the popup once even if the
    /// handler was added on several visits.
    /// </summary>
    private void EvShowNotificationDialog()
    {
        FadeScreen.EventEndHiding -= EvShowNotificationDialog;
        EvBtnActivatePushPressed();
    }

    public override void EvKeyESCPressed()
    {
        // With the push popup open, Escape closes only the popup; otherwise it acts as the back
        // button.
        if(_PushInfoPopup.Visible)
        {
            EvBtnNotificationNoPressed();
        }
        else
        {
            EvBtnBackPressed();
        }

        base.EvKeyESCPressed();
    }

    private void EvBtnBackPressed()
    {
        // Stops this dialog's pending coroutines, such as the internet wait, the delayed logout
        // rebuild or the delayed leaderboard, so none of them runs after the dialog starts
        // leaving.
        StopAllCoroutines();

        // Remove then add keeps a single subscription even if back is pressed several times during
        // the fade.
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnBack;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowingBtnBack;

        TSingleton<FadeScreen>.singleton.Visible = true;
    }

    /// <summary>
    /// Runs when the fade screen is fully shown: the dialog is hidden under it and listeners of
    /// EventEndFadingToSelectStage take over the transition.
    /// </summary>
    public void EvFadeScreenEndShowingBtnBack()
    {
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnBack;

        HideDialog();
        if(EventEndFadingToSelectStage != null)
        {
            EventEndFadingToSelectStage();
        }
    }

    private void EvBtnGameCenterPressed()
    {
        // Cancels this dialog's pending coroutines before starting a new one.
        StopAllCoroutines();

        TSingleton<MainMenuMusicManager>.singleton.FadeOut();
        StartCoroutine(DelayShowLeaderboard());
    }

    public IEnumerator DelayShowLeaderboard()
    {   
        // The half-second wait gives the music fade-out time before the platform leaderboard panel
        // opens.
        yield return new WaitForSeconds(0.5f);
        TSingleton<IDGameCenterWrapper>.singleton.ShowPanelLeaderboard("GlobalHS");
    }

    /// <summary>
    /// Comparison for List.Sort that puts higher _Value first. For values 50 and 80 it returns 1,
    /// so 80 is placed before 50; equal values return 0.
    /// </summary>
    private int SortFriends(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
    {
        if(cFr1._Value < cFr2._Value)
        {
            return 1;
        }
        else if(cFr1._Value > cFr2._Value)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    ////////////////////////////////////////////////////////////
    // INTERNAL EVENTS
    ////////////////////////////////////////////////////////////
    private void EvSwitchLeaderboard(bool bNextLeaderboard)
    {
        if(bNextLeaderboard)
        {
            _RankingMover.MoveToNextPage();
        }
        else
        {
            _RankingMover.MoveToPrevPage();
        }
    }

    ////////////////////////////////////////////////////////////
    // EXTERNAL EVENTS
    ////////////////////////////////////////////////////////////
    private void EvDialogSSMEndFadingToTournamentGameCenter(DialogSelectStage coDialog)
    {
        ShowDialog();
        TSingleton<FadeScreen>.singleton.Visible = false;
    }
    
    private void EvDialogRetrieveIDIdEndFadingToTournamentGameCenter()
    {   
        ShowDialog();
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    private void EvDialogAddFriendEndFadingToTournamentGameCenter()
    {
        ShowDialog();
        TSingleton<FadeScreen>.singleton.Visible = false;
    }
    
    /// <summary>
    /// Places the laurels just outside the wider of the title and the name texts. For example, with
    /// a title half-width of 1.2 and a name half-width of 0.8, f is 1.2, so the left laurel goes at
    /// title position plus left offset minus 1.2 on x, and the right laurel mirrors that.
    /// </summary>
    private void EvUpdateLaursPosFriends(LocalizationTextMesh coLocalization)
    {
        Bounds titleBounds = _TitleFriends._TextMesh.GetComponent<MeshRenderer>().bounds;
        Bounds nameBounds = _NameFriends._TextMesh.GetComponent<MeshRenderer>().bounds;
        float f = Mathf.Max(titleBounds.extents.x, nameBounds.extents.x);

        _LaursFriends[0].localPosition = _TitleFriends.transform.localPosition + _LaurLeftOffset - new Vector3(f, 0, 0);
        _LaursFriends[1].localPosition = _TitleFriends.transform.localPosition + _LaurRightOffset + new Vector3(f, 0, 0);
    }

    /// <summary>
    /// Same placement as the friends handler, using the world title and name.
    /// </summary>
    private void EvUpdateLaursPosWorld(LocalizationTextMesh coLocalization)
    {
        Bounds titleBounds = _TitleWorld._TextMesh.GetComponent<MeshRenderer>().bounds;
        Bounds nameBounds = _NameWorld._TextMesh.GetComponent<MeshRenderer>().bounds;
        float f = Mathf.Max(titleBounds.extents.x, nameBounds.extents.x);

        _LaursWorld[0].localPosition = _TitleWorld.transform.localPosition + _LaurLeftOffset - new Vector3(f, 0, 0);
        _LaursWorld[1].localPosition = _TitleWorld.transform.localPosition + _LaurRightOffset + new Vector3(f, 0, 0);
    }

    /// <summary>
    /// Same placement as the friends handler, using the local title and name.
    /// </summary>
    private void EvUpdateLaursPosLocal(LocalizationTextMesh coLocalization)
    {
        Bounds titleBounds = _TitleLocal._TextMesh.GetComponent<MeshRenderer>().bounds;
        Bounds nameBounds = _NameLocal._TextMesh.GetComponent<MeshRenderer>().bounds;
        float f = Mathf.Max(titleBounds.extents.x, nameBounds.extents.x);

        _LaursLocal[0].localPosition = _TitleLocal.transform.localPosition + _LaurLeftOffset - new Vector3(f, 0, 0);
        _LaursLocal[1].localPosition = _TitleLocal.transform.localPosition + _LaurRightOffset + new Vector3(f, 0, 0);
    }

    ////////////////////////////////////////////////////////////
    // AUX
    ////////////////////////////////////////////////////////////
    private void ShowError()
    {
        // The connection is checked when the error is shown, so a dropped connection shows the
        // no-internet state instead of the generic error.
        if(!SystemManager.IsInternetConnection)
        {
            ShowStatusNoIntertnet();
        }
        else
        {
            ShowStatusError();
        }
    }
    
    protected void ShowStatusUpdating()
    {
        _StateUpdating.SetActive(true);
        _StateError.SetActive(false);
        _StateNoInternet.SetActive(false);
    }

    protected void ShowStatusError()
    {
        _StateUpdating.SetActive(false);
        _StateError.SetActive(true);
        _StateNoInternet.SetActive(false);

        // Showing either error state also hides the Android social panel.
        ShowStatusErrorPlatformSpecific(string.Empty);
    }

    protected void ShowStatusNoIntertnet()
    {
        _StateUpdating.SetActive(false);
        _StateError.SetActive(false);
        _StateNoInternet.SetActive(true);

        ShowStatusErrorPlatformSpecific(string.Empty);
    }

    protected void HideStatus()
    {
        _StateUpdating.SetActive(false);
        _StateError.SetActive(false);
        _StateNoInternet.SetActive(false);
    }
    
    /// <summary>
    /// With the Conditional attribute, calls to Log are removed at compile time unless
    /// DEBUG_DIALOG_TOURNAMENT_GC is defined.
    /// </summary>
    [Conditional("DEBUG_DIALOG_TOURNAMENT_GC")]
    private void Log(string strMessage)
    {
        UnityEngine.Debug.Log(GetType().Name + " -> " + strMessage);
    }

    /// <summary>
    /// Editor context-menu action that rotates the component array right by one. For example,
    /// [A,B,C] becomes [C,A,B,C] after the insert and [C,A,B] after the removal. With an empty
    /// array the index is -1 and the call throws.
    /// </summary>
    [ContextMenu("MoveLastToFirst")]
    public void MovelastToFirst()
    {        
        var aux = new List<TDialogComponent>(_Components);
        aux.Insert(0, aux[_Components.Length-1]);
        aux.RemoveAt(_Components.Length);

        _Components = aux.ToArray();
    }

    ////////////////////////////////////////////////////////////
    // PLATFORM SPECIFIC
    ////////////////////////////////////////////////////////////
    protected void ShowDialogPlatformSpecific()
    {
        // While the push popup has never been opened, every visit increments DGC_NumNoti. From the
        // second visit on, the popup is scheduled to open when the fade screen finishes hiding.
        // For example, visit 1 stores 1 and does nothing, and visit 2 stores 2 and hooks the fade.
        if(PlayerPrefsWrapper.GetInt("DGC_SNoti",0) == 0)
        {
            int numNotis = PlayerPrefsWrapper.GetInt("DGC_NumNoti",0);
            ++numNotis;
            PlayerPrefsWrapper.SetInt("DGC_NumNoti",numNotis);
            
            if(numNotis >=2)
            {
                FadeScreen.EventEndHiding -= EvShowNotificationDialog;
                FadeScreen.EventEndHiding += EvShowNotificationDialog;
            }
        }

        _PanelSocialAndroidRoot.SetActive(true);
        _PanelSocialiOSRoot.SetActive(false);

        // Logged in and online means scores are coming, so the login panel is hidden and Updating
        // shown; otherwise the panel offers login, with a no-internet or error status when offline
        // and no status when online.
        if(TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn && SystemManager.IsInternetConnection)
        {
            _PanelSocialAndroid.Hide();
            ShowStatusUpdating();
        }
        else
        {            
            _PanelSocialAndroid.Show();

            if(!SystemManager.IsInternetConnection)
            {
                ShowError();
            }
            else
            {
                HideStatus();
            }
        }
    }

    private void InitDialogPlatformSpecific() 
    {
        // Resets the Android social panel and hides it until ShowDialogPlatformSpecific decides
        // whether it is needed.
        _PanelSocialAndroid.ResetButtonsParent();
        _PanelSocialAndroid.Hide();
    }

    private void InitSlotsPlatformSpecific() {}
    private void RefreshButtons()
    {
        _PanelSocialAndroid.RefreshText();
    }

    private void ShowStatusErrorPlatformSpecific(string strError)
    {
        _PanelSocialAndroid.Hide();
    }

    /// <summary>
    /// The score table argument is not read; the pages are built from the member lists filled by
    /// the parsers, through a coroutine started on the CoroutineManager singleton.
    /// </summary>
    private void EvRetrieveTournamentAllScoresCompletedPlatformSpecific(ref Dictionary<string, IDGameCenterWrapper.GCFriend> vAllPlayers)
    {        
        TSingleton<CoroutineManager>.singleton.StartChildCoroutine(DelayInitScroll());
    }

    /// <summary>
    /// Hides the status, resets the social panel's parent, fills the three pages from the member
    /// lists (the friends page also receives the social panel's transform), then shows the panel
    /// again.
    /// </summary>
    private void InitScrollPlatformSpecific()
    {
        HideStatus();
        _PanelSocialAndroid.ResetParent();

        _RankingMover._Pages[0].InitScroll(m_vWorldLeaderboardsList);
        _RankingMover._Pages[1].InitScroll(m_vLocalLeaderboardsList, m_vLocalLeaderboardsSurroundingList);
        _RankingMover._Pages[2].InitScroll(m_vFriendsLeaderboardsList, _PanelSocialAndroid.transform);

        _PanelSocialAndroid.Show();
    }
}
