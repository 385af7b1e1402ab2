/*
 * Runs a friends-leaderboard dialog. Showing it subscribes to login, logout and friend-list
 * events, resets the view to an updating state and asks FriendsManager for all app friends. The
 * result is copied into m_vFriendsScores and, one frame later, turned into GUIFriend slots inside
 * _Scroll, with the local player's slot coloured and newly added friends highlighted and focused.
 * Buttons and the switcher start platform login or logout, native leaderboard, achievement and
 * quest panels, and push registration. Moving to another dialog waits for a FadeScreen handler
 * that removes itself, hides this dialog and raises a static event. Scroll touch events drive a
 * horizontal swipe that opens a per-friend delete button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class DialogMobileGameCenter : TDialog
{
    // Prefab Slot GC
    public GameObject _FriendPrefab;

    // Max number of slot to show when opening dialog
    public int _MaxNumFriendsToShow = 10;

    // Max ay to compare friends
    public float _MaxDragToCompareFriends = 5.0f;

    // Min Ay to delete friend
    public float _MinDragToDeleteFriend = 15.0f;

    // Scrollable list
    public IDScrollableList _Scroll;

    // Player bgr color in the global leaderboard
    public SOColor _SOPlayerNameColor;

    // Push notification
    public DialogAnimInOutNormalized _PushInfoPopup;
    /// <summary>
    /// Seconds that DelayedRegisterToNothifications waits, with game input off, before registering
    /// for push and closing the popup.
    /// </summary>
    public float _DelayRegisterToPush = 0.5f;

    #region DIALOG_STATUS
    // Text messages
    [Header("Dialog Status")]
    public GameObject _StateUpdating = null;
    /// <summary>
    /// Together with _StateUpdating these form one status display: each ShowStatus method activates
    /// exactly one of the three objects, and HideStatus turns all of them off.
    /// </summary>
    public GameObject _StateError = null;
    public GameObject _StateNoInternet = null;
    #endregion

    #region GOOGLE_PLUS
    [Header("Panels Social Android")]
    public PanelMobileSocialsAndroid _PanelSocialAndroid;

    // Root to active and desactive panels for IOS and Android socials
    public GameObject _PanelSocialAndroidRoot = null;

    // Activate notification
    public GameObject _ActivatePushButtonAndroid;

    // Root panels
    public GameObject _PanelButtonsAndroidRootWithPush = null;
    /// <summary>
    /// EnabledActivatePushButton shows exactly one of these two roots: the one with push while the
    /// activate button is enabled, the other one otherwise.
    /// </summary>
    public GameObject _PanelButtonsAndroidRootWithoutPush = null;
    #endregion // GOOGLE_PLUS

    #region GAME_CENTER
    [Header("Panels Social iOS")]
    public PanelMobileSocialsiOS _PanelSocialiOS;

    // Root to active and desactive panels for IOS and Android socials
    public GameObject _PanelSocialiOSRoot = null;

    // Activate notification
    public GameObject _ActivatePushButton;
    #endregion // GAME_CENTER

    #region SWITCHERS
    [Header("Switchers")]
    public SliderHorizontal _AndroidSwitcherGPlus = null;
    #endregion

    #region TUTORIAL
    [Header("Tutorial")]
    public GameObject _TutorialCompareFriends;
    /// <summary>
    /// Local position given to the tutorial after InitSlots reparents it under the player's score
    /// object.
    /// </summary>
    public Vector3 _TutorialOffset;

    /// <summary>
    /// Set by EvScrollerTouchDown when a touch closes an open slot or presses its delete button, so
    /// the click that follows starts no compare; cleared on every click and every touch up.
    /// </summary>
    private bool m_bLockCompare = false;

    // New App friend was added
    private Dictionary<string, string> m_vNewAppFriendAdded = new Dictionary<string, string>();
    #endregion

    /// <summary>
    /// Raised right after PlatformLogIn is started from the login button or the switcher.
    /// </summary>
    public static event Action EventBtnLoginToGCPressed;

    public static event Action EventEndFadingToSelectStage;
    public static event Action EventEndFadingToAddFriend;
    public static event Action EventEndFadingToSelectAvatar;
    public static event Action EventButtonRegisterToPushPressed;

    /// <summary>
    /// Slot currently dragged horizontally, chosen in EvScrollerTouchPressed; m_COOpenedSlot is the
    /// slot left swiped open. Opening another slot swipes the previous one closed first, so at most
    /// one stays open.
    /// </summary>
    GUILeaderboardEntryGC m_COSelectedSlot = null;
    GUILeaderboardEntryGC m_COOpenedSlot = null;

    public static event Action<string, string> EventPlayerSelectedToCompare;
    public static event Action EventEndFadingToDialogCompareFriends;


    // Slot friends
    private List<GUIFriend> m_vFriendsSlot = new List<GUIFriend>();

    // Keep slot reference by ID
    private Dictionary<string, GUIFriend> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();

    // Friends retrieved in OnRetrieveFriendsCompleted event
    private List<IDGameCenterWrapper.GCFriend> m_vFriendsScores = new List<IDGameCenterWrapper.GCFriend>();

    // Index of the player infront
    private int m_nPlayerIndex = -1;

    /// <summary>
    /// Scroll and switcher events are subscribed once for the object's lifetime. The static events
    /// of other dialogs fire when those dialogs fade back to this one, and they are removed again
    /// in OnDestroy, because a static event would otherwise keep calling a destroyed object.
    /// </summary>
    public override void Awake()
    {
    	base.Awake();
        
        _Scroll.EventTouchDown += EvScrollerTouchDown;
        _Scroll.EventTouchClicked += EvScrollerClicked;
        
        _Scroll.EventTouchUp += EvScrollerTouchUp;
        _Scroll.EventTouchPressed += EvScrollerTouchPressed;
        _AndroidSwitcherGPlus.EventBtnUp += EvSwitcherGPlusUp;
        _AndroidSwitcherGPlus.EventBtnClick += EvSwitcherGPlusClick;

        // Each of these re-entry handlers calls ShowDialog and then hides FadeScreen, so the
        // dialog is rebuilt while the fade still covers it.
        DialogSelectStage.EventEndFadingToGameCenter += EvDialogSSMEndFadingToGameCenter;
        PanelMobileSSRegisterToPush.EventButtonRegisterToPushPressed += EvBtnRegisterToPushGiftPressed;

        DialogMobileRetrieveIDId.EventEndFadingToDialogGameCenter += EvDialogLogInToIDServiceEndFadingToGC;
        DialogMobileAddFriend.EventEndFadingToDialogGameCenter += EvDialogAddFriendIDServiceEndFadingToGC;
        DialogMobileAddFriend.EventAddedNewFriend += EvNewAppFriendAdded;
        DialogMobileAddFriend.EventFindingFriendsCompleted += EvFindFriendsCompleted;

        DialogMobileSelectAvatar.EventEndFadingToDialogGameCenter += EvDialogSelectAvatarEndFadingToGC;
    }

    // Called when the GameObject is destroyed
    public override void OnDestroy()
    {
        // UnregisterEvents drops the subscriptions made by ShowDialog; the lines below drop the
        // static ones from Awake and any fade handler still pending, so a fade that ends after
        // destruction does not call into this object.
        UnregisterEvents();

        DialogSelectStage.EventEndFadingToGameCenter -= EvDialogSSMEndFadingToGameCenter;
        DialogMobileRetrieveIDId.EventEndFadingToDialogGameCenter -= EvDialogLogInToIDServiceEndFadingToGC;
        DialogMobileAddFriend.EventEndFadingToDialogGameCenter -= EvDialogAddFriendIDServiceEndFadingToGC;
        DialogMobileAddFriend.EventAddedNewFriend -= EvNewAppFriendAdded;
        DialogMobileAddFriend.EventFindingFriendsCompleted -= EvFindFriendsCompleted;
        PanelMobileSSRegisterToPush.EventButtonRegisterToPushPressed -= EvBtnRegisterToPushGiftPressed;
        DialogMobileSelectAvatar.EventEndFadingToDialogGameCenter -= EvDialogSelectAvatarEndFadingToGC;

        FadeScreen.EventEndShowing -= EvEndFadingToDialogComparePlayers;
        FadeScreen.EventEndShowing -= EvEndFadingToAddFriend;
        FadeScreen.EventEndShowing -= EvEndFadingToSelectAvatar;

        FadeScreen.EventEndHiding -= EvEndFadingToShowAddedFriend;

        base.OnDestroy();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // The dialog starts hidden; it is only shown through ShowDialog, which the fade-back
        // events call.
        HideDialog();
    }

    // Register to events
    private void RegisterEvents()
    {
        // Removing first makes RegisterEvents idempotent: ShowDialog runs on every re-entry, and
        // without this each handler would be added again and called several times per event.
        UnregisterEvents();

        IDFacebookWrapper.EventLogInSuccess += EvLogInFBSuccess;
        IDFacebookWrapper.EventLogInFailed += EvLogInFBFailed;

        IDServiceGameCenter.EventLogInSuccess += EvLogInGCSuccess;

        IDGameCenterWrapper.EventPlatformLogInFailed += EvLogInGCFailed;

        IDServiceGameCenter.EventLogOutCompleted += EvUserLoggedOutFromGPlus;

        FriendsManager.EventRetrieveAllAppFriendsCompleted += EvRetrieveAllAppFriendsCompleted;

        IDGameCenterWrapper.EventPlatformLogInCanceled += EvEvLogInGCCanceled;
    }

    // Unregister to events
    private void UnregisterEvents()
    {
        IDFacebookWrapper.EventLogInSuccess -= EvLogInFBSuccess;
        IDFacebookWrapper.EventLogInFailed -= EvLogInFBFailed;

        IDServiceGameCenter.EventLogInSuccess -= EvLogInGCSuccess;

        IDGameCenterWrapper.EventPlatformLogInFailed -= EvLogInGCFailed;

        IDServiceGameCenter.EventLogOutCompleted -= EvUserLoggedOutFromGPlus;

        FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvRetrieveAllAppFriendsCompleted;

        IDGameCenterWrapper.EventPlatformLogInCanceled -= EvEvLogInGCCanceled;

        // These two are subscribed elsewhere (ShowDialogPlatformSpecific and OnApplicationPause),
        // so unregistering also cancels a pending push prompt and a pending reshow after a
        // connectivity refresh.
        FadeScreen.EventEndHiding -= EvShowNotificationDialog;

        SystemManager.EventEndRefreshingInternetConnection -= EvInternetConnectionChanged;
    }

    /// <summary>
    /// Resets the view to the updating state before new data arrives. Old slots are only hidden
    /// here; InitSlots destroys them later. Score and id maps are cleared and the player index is
    /// reset, and m_nPlayerIndex is reset only here.
    /// </summary>
    private void InitDialog()
    {
        // Init platform specifics
        InitDialogPlatformSpecific();

        // Tutorial
        _TutorialCompareFriends.SetActive(false);
        // The tutorial may still be parented under a slot from the last build; moving it back
        // keeps it alive when InitSlots destroys that slot's object.
        _TutorialCompareFriends.transform.parent = transform;

        m_bLockCompare = false;

        // Remove swip fb
        m_COSelectedSlot = null;
        m_COOpenedSlot = null;
        m_vFriendsSlotDictionary.Clear();
        m_vFriendsScores.Clear();
        _Scroll.Clear();

        m_nPlayerIndex = -1;
        // The slots stay in m_vFriendsSlot, so InitSlots can destroy them on the next build.
        for (int nFriend = 0; nFriend < m_vFriendsSlot.Count; ++nFriend)
        {
            m_vFriendsSlot[nFriend].gameObject.SetActive(false);
        }

        // "PushAllowed" becomes 1 once the player accepts notifications. The activate button shows
        // while the key is missing or holds 0.
        if (PlayerPrefsWrapper.HasKey("PushAllowed"))
        {
            int nAllow = PlayerPrefsWrapper.GetInt("PushAllowed", 0);
            EnabledActivatePushButton(nAllow == 0);
        }
        else
        {
            EnabledActivatePushButton(true);
        }

        // Updating...
        ShowStatusUpdating();
    }

    /// <summary>
    /// Rebuilds every slot from the given list. It destroys all previous slots, then creates one
    /// slot per distinct non-empty _Id in list order, indexing each in m_vFriendsSlotDictionary and
    /// recording the local player's slot index. Finally it shows the tutorial if needed, hands the
    /// slots to the platform step and clears the status text.
    /// </summary>
    private void InitSlots(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
    {
        // Clear scroll
        _Scroll.Clear();

        // Destroy previous slots
        for (int nSlot = 0; nSlot < m_vFriendsSlot.Count; ++nSlot)
        {
            GameObject.Destroy(m_vFriendsSlot[nSlot].gameObject);
        }

        m_vFriendsSlot.Clear();
        m_vFriendsSlotDictionary.Clear();

        for (int nPlayer = 0; nPlayer < vAllAppFriends.Count; ++nPlayer)
        {
            // Entries with a null or empty _Id get no slot, and a repeated _Id keeps only its
            // first slot, so slot indices can fall behind list indices.
            if (!string.IsNullOrEmpty(vAllAppFriends[nPlayer]._Id))
            {
                if (!m_vFriendsSlotDictionary.ContainsKey(vAllAppFriends[nPlayer]._Id))
                {
                    GameObject coPrefab = GameObject.Instantiate(_FriendPrefab) as GameObject;
                    m_vFriendsSlot.Add(coPrefab.GetComponent<GUIFriend>());
                    m_vFriendsSlotDictionary.Add(vAllAppFriends[nPlayer]._Id, m_vFriendsSlot[m_vFriendsSlot.Count - 1]);

                    // The fourth argument alternates by position in the source list: entries 0, 1,
                    // 2 pass 1, 0, 1. Skipped entries still advance it. _Value is truncated to
                    // int.
                    m_vFriendsSlot[m_vFriendsSlot.Count - 1].InitForGC(vAllAppFriends[nPlayer]._Rank,
                                                                       vAllAppFriends[nPlayer]._Alias,
                                                                       (int)vAllAppFriends[nPlayer]._Value,
                                                                       (nPlayer + 1) % 2,
                                                                       vAllAppFriends[nPlayer]._IsFriend,
                                                                       vAllAppFriends[nPlayer]._Id);

                    m_vFriendsSlot[m_vFriendsSlot.Count - 1].SetAvatar(AvatarsManager.singleton.GetAvatarPrefab(vAllAppFriends[nPlayer]._AvatarId), false);

                    // Player
                    if (FriendsManager.singleton.IsPlayerID(vAllAppFriends[nPlayer]._Id))
                    {
                        // The local player's slot gets _SOPlayerNameColor for name, score and
                        // index, plus a visible avatar background. Its index is later used to
                        // focus the scroll and anchor the tutorial.
                        m_vFriendsSlot[m_vFriendsSlot.Count - 1].AvatarBgrVisible = true;
                        m_vFriendsSlot[m_vFriendsSlot.Count - 1].FriendNameColor = _SOPlayerNameColor._Color;
                        m_vFriendsSlot[m_vFriendsSlot.Count - 1].FriendScoreColor = _SOPlayerNameColor._Color;
                        m_vFriendsSlot[m_vFriendsSlot.Count - 1].IndexColor = _SOPlayerNameColor._Color;
                        m_nPlayerIndex = m_vFriendsSlot.Count - 1;
                    }
                    else
                    {
                        m_vFriendsSlot[m_vFriendsSlot.Count - 1].AvatarBgrVisible = false;
                    }
                }
                else
                {
                }
            }
        }

        // Tutorial
        if (m_vFriendsScores.Count > 1 && PlayerPrefsWrapper.GetInt("ShowTutorialCompare", 1) == 1 &&
            m_nPlayerIndex >= 0 && m_nPlayerIndex < m_vFriendsScores.Count)
        {
            // Shown only with more than one entry, with "ShowTutorialCompare" still at its default
            // of 1 and with a player slot found. It is parented to the player's score object, so
            // it scrolls with that slot; EvEndFadingToSelectAvatar sets the pref to 0.
            _TutorialCompareFriends.SetActive(true);
            _TutorialCompareFriends.transform.parent = m_vFriendsSlot[m_nPlayerIndex]._FriendScore.transform;
            _TutorialCompareFriends.transform.localPosition = _TutorialOffset;
        }

        // Must run after the slots are built, because it adds them and the invite button to
        // _Scroll.
        InitSlotsPlatformSpecific();

        HideStatus();
    }

    /// <summary>
    /// Returns true only when a request was sent, which needs both internet and a logged-in
    /// service. Without internet it shows the error state at once. With internet but no login it
    /// does nothing, and the status set by the caller stays. The answer arrives in
    /// EvRetrieveAllAppFriendsCompleted, which is only subscribed while the dialog is shown.
    /// </summary>
    private bool RetrieveFriends()
    {
        if (SystemManager.IsInternetConnection)
        {
            if (IDServiceGameCenter.singleton.IsLoggedIn)
            {
                FriendsManager.singleton.RetrieveAllAppFriends("GlobalHS_SF");
                return true;
            }
        }
        else
        {
            ShowError();
        }

        return false;
    }

    /// <summary>
    /// Dispatches by the GameObject name of the pressed component, so the strings must match the
    /// scene objects exactly; any other name is ignored.
    /// </summary>
    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        switch (coDialogComponent.name)
        {
            case "BtnNext":
                EvBtnNextPressed();
                break;

            case "BtnBack":
                EvBtnBackPressed();
                break;

            case "BtnGameCenter":
                EvBtnGameCenterPressed();
                break;

            case "BtnActivatePush":
                EvBtnActivatePushPressed();
                break;

            case "BtnQuests":
                EvBtnQuestsPressed();
                break;

            case "BtnNotificationNo":
                EvBtnNotificationNoPressed();
                break;

            case "BtnNotificationYes":
                EvBtnNotificationYesPressed();
                break;

            case "BtnLogInG+":
                EvBtnLogInToGPlusPressed();
                break;
            
            case "BtnLogOutG+":
                EvBtnLogOutFromGPGSPressed();
                break;

            case "BtnInvite":
                EvBtnInviteFriendsPressed();
                break;

            case "BtnAchievements":
                EvBtnAchievementsPressed();
                break;

            case "BtnSelectAvatar":
                EvBtnSelectAvatarPressed();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Stops pending delayed actions of this dialog, then fades in. Removing before adding keeps a
    /// single subscription even when the button is pressed twice during the fade.
    /// </summary>
    private void EvBtnNextPressed()
    {
        StopAllCoroutines();
        
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnNext;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowingBtnNext;
        FadeScreen.singleton.Visible = true;
    }

    /// <summary>
    /// The tutorial is returned to the dialog before leaving, so it is not left under a slot.
    /// </summary>
    private void EvBtnBackPressed()
    {
        _TutorialCompareFriends.SetActive(false);
        _TutorialCompareFriends.transform.parent = transform;

        StopAllCoroutines();
        
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingToSelectStage;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowingToSelectStage;
        FadeScreen.singleton.Visible = true;

    }

    /// <summary>
    /// Acts only when the platform is not logged in. If the platform recorded a cancelled login for
    /// this game, an alert is shown instead of another attempt. Otherwise the view is reset to
    /// updating and login starts; its result comes back through EvLogInGCSuccess or
    /// EvLogInGCFailed.
    /// </summary>
    private void EvBtnLogInToGPlusPressed()
    {
        if (!IDGameCenterWrapper.singleton.PlatformIsLoggedIn)
        {
            if (!IDGameCenterWrapper.singleton.PlatformCurrentGameWasCancelPressed)
            {
                _AndroidSwitcherGPlus.Value = 1.0f;
                _AndroidSwitcherGPlus.PrevValue = 1.0f;


                InitDialog();

                IDGameCenterWrapper.singleton.PlatformLogIn();

                if (EventBtnLoginToGCPressed != null)
                {
                    EventBtnLoginToGCPressed();
                }
            }
            else
            {
                IDEtceteraWrapper.ShowAlertWithTitleMessageAndButtons(LocalizationManager.singleton.GetText("ID_ERROR"),
                                                                      LocalizationManager.singleton.GetText("ID_LOG_IN_TO_GC_POPUP"),
                                                                      new string[] { LocalizationManager.singleton.GetText("ID_PERM_OK") }
                                                                      );
            }
        }
    }

    /// <summary>
    /// Only when logged in. The switcher is set off at once; completion arrives through
    /// EventLogOutCompleted in EvUserLoggedOutFromGPlus.
    /// </summary>
    private void EvBtnLogOutFromGPGSPressed()
    {
        if (IDGameCenterWrapper.singleton.PlatformIsLoggedIn)
        {
            _AndroidSwitcherGPlus.Value = 0.0f;
            _AndroidSwitcherGPlus.PrevValue = 0.0f;
            IDGameCenterWrapper.singleton.PlatformLogOut();
        }
    }

    private void EvUserLoggedOutFromGPlus()
    {
        StartCoroutine(DelayLoggedOutFromGPlus());
    }

    /// <summary>
    /// Yielding null resumes on the next frame, so ShowDialog runs after the logout event has
    /// finished dispatching rather than from inside it.
    /// </summary>
    private IEnumerator DelayLoggedOutFromGPlus()
    {
        yield return null;

        ShowDialog();
    }

    // Activate notification
    private void EvBtnActivatePushPressed()
    {
        // Marks the prompt as shown, which stops ShowDialogPlatformSpecific from counting visits
        // and scheduling it again.
        PlayerPrefsWrapper.SetInt("DGC_SNoti", 1);

        _PushInfoPopup.Visible = true;
    }

    private void EvBtnNotificationNoPressed()
    {
        _PushInfoPopup.Visible = false;
    }

    private void EvBtnNotificationYesPressed()
    {
        PlayerPrefsWrapper.SetInt("PushAllowed", 1);

        // The choice is saved at once; the registration itself waits for
        // DelayedRegisterToNothifications.
        StartCoroutine(DelayedRegisterToNothifications());
    }

    private IEnumerator DelayedRegisterToNothifications()
    {
        // Game input stays off from here until the last line, covering the wait and the
        // registration call.
        GameInput.IsActive = false;

        yield return new WaitForSeconds(_DelayRegisterToPush);

        // Registration is skipped when no PushNotifications singleton exists, but the popup still
        // closes and the activate button is still hidden.
        if (PushNotifications.singleton != null)
        {
            PushNotifications.singleton.Register();
        }

        _PushInfoPopup.Visible = false;

        EnabledActivatePushButton(false);

        if (EventButtonRegisterToPushPressed != null)
        {
            EventButtonRegisterToPushPressed();
        }

        GameInput.IsActive = true;
    }

    private void EvBtnAchievementsPressed()
    {
        // StopAllCoroutines cancels any other delayed action of this dialog, so only the latest
        // panel request opens.
        StopAllCoroutines();

        MainMenuMusicManager.singleton.FadeOut();
        StartCoroutine(DelayShowAchievements());
    }

    private void EvBtnQuestsPressed()
    {
        StopAllCoroutines();

        // When the store has a newer version, quests are not opened; the new-version dialog is
        // shown instead.
        if (!SystemVersion.singleton.IsNewVersionInAppStore)
        {
            MainMenuMusicManager.singleton.FadeOut();
            StartCoroutine(DelayShowQuests());
        }
        else
        {
            SystemVersion.singleton.ShowDialogNewGameVersion = true;
            DialogManager.singleton.ShowDialog("DialogNewVersion");
        }
    }

    private void EvBtnGameCenterPressed()
    {
        StopAllCoroutines();

        MainMenuMusicManager.singleton.FadeOut();
        StartCoroutine(DelayShowLeaderboard());
    }

    /// <summary>
    /// Fades in; EvEndFadingToAddFriend then hides this dialog and raises
    /// EventEndFadingToAddFriend.
    /// </summary>
    private void EvBtnInviteFriendsPressed()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToAddFriend;
        FadeScreen.EventEndShowing += EvEndFadingToAddFriend;
        FadeScreen.singleton.Visible = true;
    }

    private void EvBtnSelectAvatarPressed()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToSelectAvatar;
        FadeScreen.EventEndShowing += EvEndFadingToSelectAvatar;
        FadeScreen.singleton.Visible = true;
    }

    private void EvSwitcherFBClick(SliderHorizontal coSlider)
	{
        if (coSlider.Value == coSlider.PrevValue)
        {
            if (coSlider.Value <= 0.5f)
            {
                coSlider.Value = 1.0f;
                coSlider.PrevValue = 1.0f;
            }
            else
            {
                coSlider.Value = 0.0f;
                coSlider.PrevValue = 0.0f;
            }
        }
	}

    /// <summary>
    /// Snaps on release. If the value moved since it last settled, it goes to 1 when it moved up or
    /// stayed level and to 0 when it moved down; the result then picks logout (at most 0.5) or
    /// login. Example: PrevValue 0 and release at 0.3 gives a difference of 0.3, so Value becomes 1
    /// and login runs. Both targets check the login state first, so a repeat is harmless.
    /// </summary>
    private void EvSwitcherGPlusUp()
	{
        if (_AndroidSwitcherGPlus.Value != _AndroidSwitcherGPlus.PrevValue)
        {
            _AndroidSwitcherGPlus.Value = _AndroidSwitcherGPlus.Value - _AndroidSwitcherGPlus.PrevValue >= 0 ? 1.0f : 0.0f;
        }

        if (_AndroidSwitcherGPlus.Value <= 0.5f)
        {
            EvBtnLogOutFromGPGSPressed();
        }
        else
        {
            EvBtnLogInToGPlusPressed();
        }
	}

    /// <summary>
    /// A tap without a drag (Value equal to PrevValue) flips both values between 0 and 1.
    /// </summary>
    private void EvSwitcherGPlusClick()
	{
        if (_AndroidSwitcherGPlus.Value == _AndroidSwitcherGPlus.PrevValue)
        {
            if (_AndroidSwitcherGPlus.Value <= 0.5f)
            {
                    _AndroidSwitcherGPlus.Value = 1.0f;
                    _AndroidSwitcherGPlus.PrevValue = 1.0f;
            }
            else
            {
                _AndroidSwitcherGPlus.Value = 0.0f;
                _AndroidSwitcherGPlus.PrevValue = 0.0f;
            }
        }
	}
	
    // Called from the ESC key
    public override void EvKeyESCPressed()
    {
        // ESC closes the push popup when it is open and acts as Back otherwise; the base handler
        // runs in both cases.
        if (_PushInfoPopup.Visible)
        {
            EvBtnNotificationNoPressed();
        }
        else
        {
            EvBtnBackPressed();
        }

        base.EvKeyESCPressed();
    }

    /// <summary>
    /// Runs when the fade has fully shown. The dialog is hidden and the loading screen shown before
    /// the fade is hidden again, and the handler removes itself so later fades do not repeat this.
    /// </summary>
    public void EvFadeScreenEndShowingBtnNext()
    {
        HideDialog();

        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnNext;

        LevelLoadingScreen.singleton.Visible = true;

        FadeScreen.singleton.Visible = false;
    }

    /// <summary>
    /// The handler removes itself first, so it runs once per Back press.
    /// </summary>
    public void EvFadeScreenEndShowingToSelectStage()
    {
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingToSelectStage;

        HideDialog();
        if (EventEndFadingToSelectStage != null)
        {
            EventEndFadingToSelectStage();
        }
    }

    // Ask if player wants to receive notifications
    private void EvShowNotificationDialog()
    {
        // One-shot: ShowDialogPlatformSpecific subscribes it to fire when the fade finishes
        // hiding, and it then opens the push prompt.
        FadeScreen.EventEndHiding -= EvShowNotificationDialog;
        EvBtnActivatePushPressed();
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

    /// <summary>
    /// While still logged in, an empty result is given one entry for the local player (rank 1,
    /// global high score, friend flag), so the list shows at least the player. The entry is
    /// appended to the list passed in by the event. The list is copied into m_vFriendsScores and
    /// the slots are built next frame. If the login ended in the meantime, the scores are cleared
    /// and the dialog is rebuilt next frame instead.
    /// </summary>
    private void EvRetrieveAllAppFriendsCompleted(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
    {
        if (IDServiceGameCenter.singleton.IsLoggedIn)
        {
            if (vAllAppFriends.Count == 0)
            {
                // No Validated
                if (IDServiceGameCenter.singleton.IsLoggedIn)
                {
                    IDGameCenterWrapper.GCFriend coPlayerData = new IDGameCenterWrapper.GCFriend();
                    coPlayerData._IsFriend = true;
                    coPlayerData._Id = IDServiceGameCenter.singleton.PlayerId;
                    coPlayerData._Alias = IDServiceGameCenter.singleton.PlayerAlias;
                    coPlayerData._Value = GlobalGameData.GlobalHiScore;
                    coPlayerData._AvatarId = IDServiceGameCenter.singleton.PlayerAvatarId;
                    coPlayerData._Rank = 1;
                    vAllAppFriends.Add(coPlayerData);
                }
                else
                {
                    // Validate ID
                    StartCoroutine(DelayShowError());

                    return;
                }
            }

            m_vFriendsScores.Clear();
            m_vFriendsScores.AddRange(vAllAppFriends);

            StartCoroutine(DelayedShowSlots());
        }
        else
        {
            m_vFriendsScores.Clear();

            StartCoroutine(DelayShowDialog());
        }
    }

    /// <summary>
    /// On resume (bPause false) ShowDialog runs every time. Without internet, the dialog also waits
    /// for SystemManager's next connectivity refresh to rebuild once more, and music fades back in
    /// when its manager exists.
    /// </summary>
    private void OnApplicationPause(bool bPause)
    {
        if (!bPause)
        {
            if (!SystemManager.IsInternetConnection)
            {
                SystemManager.EventEndRefreshingInternetConnection -= EvInternetConnectionChanged;
                SystemManager.EventEndRefreshingInternetConnection += EvInternetConnectionChanged;
            }

            if (MainMenuMusicManager.IsSingletonCreated)
            {
                MainMenuMusicManager.singleton.FadeIn();
            }

            ShowDialog();
        }
    }

    private void EvInternetConnectionChanged(bool bEnabled)
    {
        // One-shot handler: it removes itself before rebuilding.
        SystemManager.EventEndRefreshingInternetConnection -= EvInternetConnectionChanged;

        ShowDialog();
    }

    private IEnumerator DelayShowDialog()
    {
        yield return null;

        ShowDialog();
    }

    private IEnumerator DelaysChallengeFriends()
    {
        yield return new WaitForSeconds(0.5f);

        IDEtceteraWrapper.ShareWithNativeShareIntent(LocalizationManager.singleton.GetText("ID_INVITE_EMAIL_BODY_A"),
                                                     LocalizationManager.singleton.GetText("ID_INVITE_EMAIL_TITLE"),
                                                     "Invite via",
                                                     null);
    }

    private IEnumerator DelayShowLeaderboard()
    {
        // The global high score is reported before the leaderboard panel opens, but only while the
        // platform is logged in; the panel opens after half a second either way.
        if (IDGameCenterWrapper.singleton.PlatformIsLoggedIn)
        {
            IDGameCenterWrapper.singleton.ReportScore(GlobalGameData.GlobalHiScore, "GlobalHS", false);
        }

        yield return new WaitForSeconds(0.5f);

        IDGameCenterWrapper.singleton.ShowPanelLeaderboard("GlobalHS");
    }

    private IEnumerator DelayShowAchievements()
    {
        // Completed achievements are reported before the achievements panel opens half a second
        // later.
        AchievementsManager.singleton.ReportAllCompletedAchievements();

        yield return new WaitForSeconds(0.5f);

        IDGameCenterWrapper.singleton.ShowPanelAchievements();
    }

    private IEnumerator DelayShowQuests()
    {
        yield return new WaitForSeconds(0.5f);

        IDGameCenterWrapper.singleton.ShowPanelQuests();
    }

    /// <summary>
    /// Builds the slots one frame after the friend list arrives. Each recorded new friend that has
    /// a slot is prepared with InitJustUnlocked. Its highlight plays at once unless FadeScreen is
    /// visible, in which case EvEndFadingToShowAddedFriend plays it when the fade hides. The scroll
    /// focuses the last matching slot, or else the player's slot.
    /// </summary>
    private IEnumerator DelayedShowSlots()
    {
        yield return null;

        InitSlots(m_vFriendsScores);

        // Focus on the new added friend
        if (m_vNewAppFriendAdded.Count > 0)
        {
            int nFocusIndex = -1;
            for (int nPlayer = 0; nPlayer < m_vFriendsSlot.Count; ++nPlayer)
            {
                if (!string.IsNullOrEmpty(m_vFriendsSlot[nPlayer].FriendID) &&
                    m_vNewAppFriendAdded.ContainsKey(m_vFriendsSlot[nPlayer].FriendID))
                {
                    // This is overwritten on each match, so with several new friends the focus
                    // lands on the last one in slot order.
                    nFocusIndex = nPlayer;

                    // If fadescreen is visible it should not highlight the entry now.
                    m_vFriendsSlot[nPlayer].InitJustUnlocked();

                    if (!FadeScreen.singleton.Visible)
                    {
                        m_vFriendsSlot[nPlayer].ShowJustUnlocked();
                    }
                    else
                    {
                        FadeScreen.EventEndHiding -= EvEndFadingToShowAddedFriend;
                        FadeScreen.EventEndHiding += EvEndFadingToShowAddedFriend;
                    }
                }
            }

            if (nFocusIndex >= 0)
            {
                _Scroll.SetFocusOnItem(nFocusIndex);
            }

            // While a fade is visible the set is kept, because EvEndFadingToShowAddedFriend still
            // needs it and clears it itself.
            if (!FadeScreen.singleton.Visible)
            {
                m_vNewAppFriendAdded.Clear();
            }
        }
        else if (m_nPlayerIndex > -1)
        {
            _Scroll.SetFocusOnItem(m_nPlayerIndex);
        }

        if (m_vFriendsScores.Count > 0)
        {
            string[] vProfileImagesID = new string[m_vFriendsScores.Count];
            for (int nProfileImage = 0; nProfileImage < m_vFriendsScores.Count; ++nProfileImage)
            {
                vProfileImagesID[nProfileImage] = m_vFriendsScores[nProfileImage]._Id;
            }
        }

        // Here because ipad needs to be activated and deactivated to refresh the gameobjects to its right position
        if (_Scroll.gameObject.activeSelf)
        {
            // Toggling only happens while the list is active; toggling an inactive list would
            // switch it on.
            _Scroll.gameObject.SetActive(false);
            _Scroll.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Plays the highlight on every slot whose id was recorded, then clears the whole set,
    /// including ids that had no slot.
    /// </summary>
    private void EvEndFadingToShowAddedFriend()
    {
        FadeScreen.EventEndHiding -= EvEndFadingToShowAddedFriend;

        if (m_vNewAppFriendAdded.Count > 0)
        {
            for (int nSlot = 0; nSlot < m_vFriendsSlot.Count; ++nSlot)
            {
                if (!string.IsNullOrEmpty(m_vFriendsSlot[nSlot].FriendID) &&
                    m_vNewAppFriendAdded.ContainsKey(m_vFriendsSlot[nSlot].FriendID))
                {
                    m_vFriendsSlot[nSlot].ShowJustUnlocked();
                }
            }
            m_vNewAppFriendAdded.Clear();

        }
    }

    private void EvLogInFBSuccess()
    {
        // A Facebook login result only refreshes the switcher and panel text.
        RefreshButtons();
    }

    private void EvLogInFBFailed(string strError)
    {
        RefreshButtons();
    }

    private void EvLogInGCSuccess()
    {
        RefreshButtons();

        // A successful service login also starts the friend request.
        RetrieveFriends();
    }

    private void EvLogInGCFailed(string strError)
    {
        RefreshButtons();
    }

    private void EvEvLogInGCCanceled()
    {
    }

    /// <summary>
    /// Clears the scores and picks the no-internet state or the generic error state from the
    /// current connectivity.
    /// </summary>
    void ShowError()
    {
        m_vFriendsScores.Clear();

        if (!SystemManager.IsInternetConnection)
        {
            ShowStatusNoIntertnet();
        }
        else
        {
            ShowStatusError();
        }
    }

    private IEnumerator DelayShowError()
    {
        yield return null;

        ShowError();
    }

    /// <summary>
    /// Order matters. Events are registered before the friend request starts, so the completion
    /// handler is in place. InitDialog sets the updating state, the platform step may replace it
    /// with the login panel or an error, and only then are friends requested.
    /// </summary>
    public override void ShowDialog()
    {
        base.ShowDialog();

        RegisterEvents();

        InitDialog();

        ShowDialogPlatformSpecific();

        RetrieveFriends();
    }

    public override void HideDialog()
    {
        base.HideDialog();

        // Unsubscribing means login results and friend lists that arrive while the dialog is
        // hidden are not handled.
        UnregisterEvents();
    }

    private void EvDialogSSMEndFadingToGameCenter(DialogSelectStage coDialog)
    {
        // Rebuilds the dialog first and then hides the fade, so the new content appears as the
        // fade goes away.
        ShowDialog();

        FadeScreen.singleton.Visible = false; 
    }

    private void EvDialogLogInToIDServiceEndFadingToGC()
    {
        ShowDialog();

        FadeScreen.singleton.Visible = false;
    }

    private void EvDialogAddFriendIDServiceEndFadingToGC()
    {
        ShowDialog();

        FadeScreen.singleton.Visible = false;
    }

    private void EvDialogSelectAvatarEndFadingToGC()
    {
        ShowDialog();

        FadeScreen.singleton.Visible = false;
    }

    #region DIALOG_STATUS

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

        // The platform hook hides the social panel whenever an error or no-internet state is
        // shown.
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


    #endregion // DIALOG_STATUS

    #region SORT
    private int SortFriendsByValue(IDGameCenterWrapper.GCFriend cFr1,
                                   IDGameCenterWrapper.GCFriend cFr2)
    {
        if (cFr1._Value < cFr2._Value)
        {
            return 1;
        }
        else if (cFr1._Value > cFr2._Value)
        {
            return -1;
        }

        return 0;
    }
    #endregion // SORT

    #region ACTIVATE_PUSH_BUTTON
    /// <summary>
    /// Registering for push from another panel hides this dialog's activate button too.
    /// </summary>
    private void EvBtnRegisterToPushGiftPressed()
    {
        EnabledActivatePushButton(false);
    }
    #endregion

    #region SWIPE_FRIEND
    /// <summary>
    /// Handles touch down only while a slot is selected. If the slot is partly or fully open
    /// (FadeTime above 0), a touch outside its collider swipes it closed, drops the selection,
    /// disables scrolling until touch up and locks the next compare; a touch inside is passed to
    /// its delete button. A closed slot just loses the selection.
    /// </summary>
    private void EvScrollerTouchDown(IDScrollableList coScroll, int nID, Vector3 vPos, Camera coCamera)
    {
        if (m_COSelectedSlot != null)
        {
            if (m_COSelectedSlot._AnimMoveScore.FadeTime > 0.0f)
            {
                Ray coRay = coCamera.ScreenPointToRay(vPos);

                RaycastHit coHit;
                if(!m_COSelectedSlot._Collider.Raycast(coRay, out coHit, float.PositiveInfinity))
                {
                    m_COSelectedSlot.EvSwipeRight();

                    m_COSelectedSlot = null;

                    _Scroll.ScrollingEnabled = false;

                    m_bLockCompare = true;
                }
                else
                {
                    m_COSelectedSlot._BtnDelete.EvBtnDown(  coRay,
                                                            nID,
                                                            vPos,
                                                            coCamera,
                                                            null);

                    m_bLockCompare = true;
                }
            }
            else
            {
                m_COSelectedSlot = null;
            }
        }
    }

    private void EvScrollerTouchPressed(IDScrollableList coScroll, int nID, Vector3 vPos, Camera coCamera)
    {
        if (m_COSelectedSlot != null)
        {
            // Scrolling is allowed only while the selected slot is fully closed; any open amount
            // freezes the list during the drag.
            _Scroll.ScrollingEnabled = m_COSelectedSlot._AnimMoveScore.FadeTime == 0;

            // A drag that became a scroll past the list's threshold cancels the swipe and closes
            // any open slot.
            if (_Scroll.ScrollingEnabled && _Scroll.TotalScroll >= _Scroll._MinTotalScrollToDrag)
            {
                m_COSelectedSlot = null;

                // Also - if you swipe the friend and then you swipe horizontally, close the friend panel
                if (m_COOpenedSlot != null)
                {
                    m_COOpenedSlot.EvSwipeRight();
                    m_COOpenedSlot = null;
                }
            }
            else
            {
                Ray coRay = coCamera.ScreenPointToRay(vPos);

                // check if the mouse was over the collider
                RaycastHit hit;
                if (m_COSelectedSlot._Collider.Raycast(coRay, out hit, float.PositiveInfinity))
                {
                    Vector3 vectorDelta = m_COSelectedSlot._AnimMoveScore._PositionTo - m_COSelectedSlot._AnimMoveScore._PositionFrom;
                    // Turns horizontal drag into animation progress. Example: _PositionFrom.x 0,
                    // _PositionTo.x -4 and CurrentDragDistance.x -1 give 0.25, added to both the
                    // move and the delete-button fade times. A positive value (dragging toward
                    // _PositionTo) closes any other open slot.
                    float fPercentage = _Scroll.CurrentDragDistance.x / vectorDelta.x;

                    m_COSelectedSlot._AnimMoveScore.FadeTime += fPercentage;
                    m_COSelectedSlot._AnimFadeBtn.FadeTime += fPercentage;

                    if (m_COOpenedSlot != null && m_COOpenedSlot != m_COSelectedSlot && fPercentage > 0)
                    {
                        m_COOpenedSlot.EvSwipeRight();
                        m_COOpenedSlot = null;
                    }
                }
            }
        }
        else
        {
            // Without a selection, a drag that is still below the scroll threshold but has moved
            // at least that far horizontally selects the active slot under the pointer. The local
            // player's slot is excluded. The cast leaves the selection null for a slot that is not
            // a GUILeaderboardEntryGC.
            if (_Scroll.TotalScroll < _Scroll._MinTotalScrollToDrag)
            {
                if (Mathf.Abs(_Scroll.TotalDragDistance.x) >= _Scroll._MinTotalScrollToDrag)
                {
                    Ray coRay = coCamera.ScreenPointToRay(vPos);

                    for (int nFriend = 0; nFriend < m_vFriendsSlot.Count; ++nFriend)
                    {
                        if (m_vFriendsSlot[nFriend].gameObject.activeSelf)
                        {
                            if (IDServiceGameCenter.singleton.PlayerId != m_vFriendsSlot[nFriend].FriendID)
                            {
                                if (m_vFriendsSlot[nFriend]._Collider != null)
                                {
                                    // FB
                                    RaycastHit hit;
                                    if (m_vFriendsSlot[nFriend]._Collider.Raycast(coRay, out hit, float.PositiveInfinity))
                                    {
                                        m_COSelectedSlot = m_vFriendsSlot[nFriend] as GUILeaderboardEntryGC;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void EvScrollerClicked(IDScrollableList coScroll, int nID, Vector3 vPos, Camera coCamera)
    {
        // Unless the lock is set, the click is first offered to the selected slot's delete button.
        // If that does not take it and the total scroll stays below _MaxDragToCompareFriends, the
        // click is treated as a compare. The lock is cleared in every case.
        if (!m_bLockCompare)
        {
            if (m_COSelectedSlot == null || ! m_COSelectedSlot._BtnDelete.EvBtnClick(nID, vPos, coCamera, null))
            {
                if (_Scroll.TotalScroll < _MaxDragToCompareFriends)
                {
                    EvComparatorPressed(coScroll, nID, vPos, coCamera);
                    m_COSelectedSlot = null;
                }
            }

        }

        m_bLockCompare = false;
    }

    /// <summary>
    /// Settles the gesture on release. Releasing on the delete button removes that friend, resets
    /// the dialog and fetches the list again. Otherwise a slot at least half open (FadeTime 0.5 or
    /// more) snaps open and closes any other open slot, and a smaller value snaps it closed.
    /// Example: 0.6 opens, 0.4 closes. Scrolling is always re-enabled and the lock cleared.
    /// </summary>
    private void EvScrollerTouchUp(IDScrollableList coScroll, int nID, Vector3 vPos, Camera coCamera)
    {
        if (m_COSelectedSlot != null)
        {

            Ray coRay = coCamera.ScreenPointToRay(vPos);
                    
            if (m_COSelectedSlot._BtnDelete.EvBtnUp(coRay, nID, vPos, coCamera,null))
            {
                IDServiceGameCenter.singleton.RemoveAppFriend(m_COSelectedSlot.FriendID);

                InitDialog();

                RetrieveFriends();
            }
            else if (m_COSelectedSlot._AnimMoveScore.FadeTime >= 0.5f)
            {
                if (m_COOpenedSlot != null && m_COOpenedSlot != m_COSelectedSlot)
                {
                    m_COOpenedSlot.EvSwipeRight();
                }

                m_COSelectedSlot.GetComponent<GUIFriend>().EvSwipeLeft();
                m_COOpenedSlot = m_COSelectedSlot;
            }
            else
            {
                m_COSelectedSlot.GetComponent<GUIFriend>().EvSwipeRight();

                if (m_COOpenedSlot != null && m_COOpenedSlot == m_COSelectedSlot)
                {
                    m_COOpenedSlot = null;
                }
            }
        }

        m_bLockCompare = false;
        _Scroll.ScrollingEnabled = true;
    }

    /// <summary>
    /// Finds the first active slot whose collider the click ray hits and stops there. Only the
    /// local player's slot does anything, fading to avatar selection; other slots are ignored.
    /// </summary>
    private void EvComparatorPressed(IDScrollableList coScroll, int nID, Vector3 vPos, Camera coCamera)
    {
        Ray coRay = coCamera.ScreenPointToRay(vPos);

        for (int nFriend = 0; nFriend < m_vFriendsSlot.Count; ++nFriend)
        {
            if (m_vFriendsSlot[nFriend].gameObject.activeSelf)
            {
                if (m_vFriendsSlot[nFriend]._Collider != null)
                {
                    // FB
                    RaycastHit hit;
                    if (m_vFriendsSlot[nFriend]._Collider.Raycast(coRay, out hit, float.PositiveInfinity))
                    {
                        if (FriendsManager.singleton.IsPlayerID(m_vFriendsSlot[nFriend].FriendID))
                        {
                            FadeScreen.EventEndShowing -= EvEndFadingToSelectAvatar;
                            FadeScreen.EventEndShowing += EvEndFadingToSelectAvatar;
                            FadeScreen.singleton.Visible = true;
                        }

                        break;
                    }
                }
            }
        }
    }

    private void EvDeleteFriendEnabled(IDScrollableList coScroll, int nID, Vector3 vPos, Camera coCamera)
    {
        Ray coRay = coCamera.ScreenPointToRay(vPos);

        for (int nFriend = 0; nFriend < m_vFriendsSlot.Count; ++nFriend)
        {
            if (m_COSelectedSlot.gameObject.activeSelf)
            {
                if (m_COSelectedSlot._Collider != null)
                {
                    // FB
                    RaycastHit hit;
                    if (m_COSelectedSlot._Collider.Raycast(coRay, out hit, float.PositiveInfinity))
                    {
                        if (!FriendsManager.singleton.IsPlayerID(m_COSelectedSlot.FriendID))
                        {
                            _TutorialCompareFriends.SetActive(false);
                            _TutorialCompareFriends.transform.parent = transform;
                            EventPlayerSelectedToCompare(m_vFriendsSlot[nFriend].FriendID, m_vFriendsSlot[nFriend].FriendName);
                            FadeScreen.EventEndShowing -= EvEndFadingToDialogComparePlayers;
                            FadeScreen.EventEndShowing += EvEndFadingToDialogComparePlayers;
                            FadeScreen.singleton.Visible = true;
                        }
                        else
                        {
                            FadeScreen.EventEndShowing -= EvEndFadingToSelectAvatar;
                            FadeScreen.EventEndShowing += EvEndFadingToSelectAvatar;
                            FadeScreen.singleton.Visible = true;
                        }

                        break;
                    }
                }
            }
        }
    }

    private void EvEndFadingToDialogComparePlayers()
    {
        // Fade handlers like this remove themselves first, so each runs once per request, then
        // hide the dialog and raise the matching static event.
        FadeScreen.EventEndShowing -= EvEndFadingToDialogComparePlayers;

        HideDialog();

        if (EventEndFadingToDialogCompareFriends != null)
        {
            EventEndFadingToDialogCompareFriends();
        }
    }

    private void EvDialogCompareFriendsEndHiding()
    {
        ShowDialog();

        FadeScreen.singleton.Visible = false; 
    }
    
    private void EvEndFadingToAddFriend()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToAddFriend;

        HideDialog();
        if (EventEndFadingToAddFriend != null)
        {
            EventEndFadingToAddFriend();
        }
    }

    private void EvEndFadingToSelectAvatar()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToSelectAvatar;

        // First time
        PlayerPrefsWrapper.SetInt("ShowTutorialCompare", 0);

        HideDialog();
        if (EventEndFadingToSelectAvatar != null)
        {
            EventEndFadingToSelectAvatar();
        }
    }
    #endregion // SWIPE_FRIEND

    #region NEW_FRIENDS
    /// <summary>
    /// The dictionary is used as a set of ids, with key and value equal; null, empty and repeated
    /// ids are ignored. DelayedShowSlots and EvEndFadingToShowAddedFriend consume and clear it.
    /// </summary>
    private void EvNewAppFriendAdded(string strPlayedId)
    {
        if (!string.IsNullOrEmpty(strPlayedId) && ! m_vNewAppFriendAdded.ContainsKey(strPlayedId))
        {
            m_vNewAppFriendAdded.Add(strPlayedId, strPlayedId);
        }
    }

    private void EvFindFriendsCompleted(List<string> vFriends)
    {
        // Same rule as EvNewAppFriendAdded, applied to a batch of ids.
        for (int nPlayer = 0; nPlayer < vFriends.Count; ++nPlayer)
        {
            if (!string.IsNullOrEmpty(vFriends[nPlayer]) && !m_vNewAppFriendAdded.ContainsKey(vFriends[nPlayer]))
            {
                m_vNewAppFriendAdded.Add(vFriends[nPlayer], vFriends[nPlayer]);
            }
        }
    }
    #endregion // NEW_FRIENDS

    /// <summary>
    /// Because of the Conditional attribute, calls to Log are compiled out unless DEBUG_DIALOG_GC
    /// is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_DIALOG_GC")]
    private void Log(string strMessage)
    {
        Debug.Log(GetType().Name + " -> " + strMessage);
    }
}
