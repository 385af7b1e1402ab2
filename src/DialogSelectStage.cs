using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using IDFX;
using IDTools;

/// <summary>
/// The events are static, so listeners subscribe without holding a reference to the dialog; the
/// ones typed with DialogSelectStage pass this instance so the listener can act on it.
/// </summary>
public class DialogSelectStage : TDialog
{
	/// <summary>
	/// Raised only when an unlocked normal or bonus stage below its unlocked count is picked;
	/// selecting a locked stage or the tournament does not raise it.
	/// </summary>
	public static event Action EventStageSelected;
	
	/// <summary>
	/// Raised from DelayStartStage after the dialog hides and the fade screen has been made visible
	/// at once, before the fade-out begins.
	/// </summary>
	public static event Action EventStartStage;
	
	/// <summary>
	/// Raised from EvFadeScreenEndHiding, which removes itself after running, so at most once per
	/// ShowDialog.
	/// </summary>
	public static event Action EventDialogActivated;
	
	/// <summary>
	/// Raised at the top of ShowDialog, before Init rebuilds the stages and the selection.
	/// </summary>
	public static event Action EventDialogBecomeVisible;
	
	/// <summary>
	/// Guarded by m_bStartMission in EvBtnStartGamePressed, so it fires at most once per dialog
	/// instance.
	/// </summary>
	public static event Action EventBtnStartStagePressed;
	
	/// <summary>
	/// Shared by the options button (EvBtnBackPressed) and the bestiary button, since both leave
	/// this scene.
	/// </summary>
	public static event Action EventBtnMainMenuPressed;
	
	public static event Action EventBtnUpgradeShopPressed;
	
	/// <summary>
	/// Raised by both the leaderboard and the tournament leaderboard buttons, whether or not the
	/// player is logged in.
	/// </summary>
	public static event Action EventBtnGameCenterPressed;
	
	public static event Action EventBtnShowAdsPressed;	
	
	public static event Action EventBtnAddFriendPressed;
	
	/// <summary>
	/// Raised here with ("AdsForShip", true) when IAPRemoveAds is set, so the reward comes without
	/// a finished video; EvNewPlaneFromAd has the same signature and listens to
	/// IDAdsManager.EventVideoDidFinish.
	/// </summary>
	public static event Action<string, bool> EventNewPlaneFromAd;
	
	public static event Action EventBtnQuitGamePressed;
	
	public static event Action EventBtnShipsForAdsPressed;
	
	/// <summary>
	/// Raised by AnimationComletedMedals once the selected stage's small medal rows are shown.
	/// </summary>
	public static event Action<DialogSelectStage> EventAnimationAwardMedalsCompleted;
	
	public static event Action EventQuitGame;
	
	/// <summary>
	/// These end-of-fade events fire after HideDialog; the dialog comes back through the other
	/// dialogs' EventEndFadingToSelectStage events subscribed in Awake.
	/// </summary>
	public static event Action<DialogSelectStage> EventEndFadingToGameCenter;
	
	public static event Action<DialogSelectStage> EventEndFadingToGameCenterTournament;
	
	public static event Action<DialogSelectStage> EventEndFadingToRetrieveIDServiceId;
	
	public static event Action<DialogSelectStage> EventEndFadingToAddFriendFromTournament;
	
	/// <summary>
	/// Raised at the end of each Init, which runs on each ShowDialog.
	/// </summary>
	public static event Action<DialogSelectStage> EventEndInitializing;

	#region inspector variables
	public Color _ColorStageLocked; 
    public Color _ColorStageUnlocked;
	
	public Material[] _MaterialMedalsOn;
	
	public Material[] _MaterialMedalsOff;
	
	/// <summary>
	/// Localization id for normal stage names; GetStageName and the coming-soon caption append a
	/// space and the one-based number in two digits, so index 2 becomes "… 03".
	/// </summary>
	public string _StageLocalizationID;
	
	public string _BonusStageLocalizationID;
	
	/// <summary>
	/// Text shown in place of the countdown when the hangar is full or the time left rounds up to
	/// zero seconds.
	/// </summary>
	public string _MaxNumPlanesID;
	
	public PopUpStageDetails _PopUpStageDetails;
	
	public GameObject _NewItemExclamationMark;
	
	public TextMesh _TimeToNextPlane;
	
	/// <summary>
	/// Shows planes as a two-digit count, a slash and the hangar maximum, for example "03/05".
	/// </summary>
	public TextMesh _Ships;
	
	/// <summary>
	/// Filled with GetTimeLeft01 while planes are being produced and with 1 when the hangar is
	/// full.
	/// </summary>
	public ProgressRingOffset _ProductionRing;
	
	public GameObject _HangarInfo;
	
	/// <summary>
	/// Shown in every tutorial mode except TutorialUpgShop; the tutorial press-hint effect is
	/// placed at its position.
	/// </summary>
	public TButton _BtnUpgradeShop;
	
	/// <summary>
	/// Besides the button state, its touch down and up events move a plane out of and back into the
	/// hangar (see EvBtnStartGameDown).
	/// </summary>
	public ButtonStartGame _BtnStartStage;
	
	public ButtonStartGame _BtnStartStageCoop;
	
	public TButton _BtnOptions;
	
	/// <summary>
	/// Its TextMesh children, inactive ones included, are cached in Awake and each gets the current
	/// speed-up cost in Update.
	/// </summary>
	public TButton _BtnSpeedUpHangar;
	
	public TButton _BtnLeaderboards;
	
	public TButton _BtnTournamentLeaderboards;
	
	public TButton _BtnShowAds;
	
	public TButton _BtnBestiary;
	
	/// <summary>
	/// Each of these overlays is opened with m_bLockShowingMissionDetails set and closed through a
	/// handler that clears it; EvKeyESCPressed and EvKeyNextPressed check them in a fixed order.
	/// </summary>
	public DialogAnimInOutNormalized _DialogQuitGame;
	
	public DialogAnimInOutNormalized _DialogFullScreenAds;
	
	public DialogAnimInOutNormalized _DialogCloudSync;
	
	public DialogAnimInOutNormalized _DialogAnimPoll;

	public DialogAnimInOutNormalized _DialogNightmareUnlocked;

	/// <summary>
	/// The four ad panels share _DialogFullScreenAds; each opening path sets all four, so at most
	/// one of them is active.
	/// </summary>
	public GameObject _FullScreenAdsNoInternet;
	
	public GameObject _FullScreenAdsNA;
	
	public GameObject _FullScreenAdsWatch;
	
	public GameObject _FullScreenAdsThanks;
	
	/// <summary>
	/// Receives m_strTextNotAvailable only once the details popup has finished hiding, in
	/// EvEndHidingDetails.
	/// </summary>
	public TextMesh _BonusStageLockedText;
	
	public TextMesh _BonusStageLockedName;
	
	/// <summary>
	/// Filled with the stage name when a poll stage has enough votes and the COMMING_SOON popup is
	/// chosen.
	/// </summary>
	public TextMesh _DialogCommingSonneStageName;
	
	/// <summary>
	/// Init shows it at once only when m_bBackFromUpgradeShop is set; otherwise
	/// AnimationShowNavigationButtons shows it, and its end-of-showing event drives the bestiary
	/// hint, the nightmare popup and the tutorial hint.
	/// </summary>
	public DialogInOut _NavigationButtons;
	
	/// <summary>
	/// Its _BtnCaptureInputFromStages is shown while the start button is held and hidden when the
	/// press is released without launching.
	/// </summary>
	public DialogSelectStageAnimation _DialogSelectStageAnimation;
	
	/// <summary>
	/// Template instantiated as a press hint over the bestiary button and, in the hangar tutorial,
	/// over the upgrade shop button.
	/// </summary>
	public GameObject _FxTutorialPressBtn;
	
	public GameObject _FxStageUnlocked;
	
	public GameObject _FxStageJustUnlocked;
	
	/// <summary>
	/// Not instantiated; the scene object itself is stored in m_GOAdsFxPressBtn and switched on or
	/// off through FXManager.
	/// </summary>
	public GameObject _FxPressBtnAds;
	
	public AudioSource _SfxDetailsFadeIn;
	
	public GameObject _SfxMissionBegins;	

    /// <summary>
    /// Indexed by zero-based stage index; loops in this class hard-code 9 normal and 1 bonus
    /// entries, so the arrays must hold at least that many.
    /// </summary>
    public NormalStageData[] _Stages;
	
	public BonusStageData[] _BonusStages;
	
	/// <summary>
	/// Only index 0 is ever selected; SelectTournament fixes the index there.
	/// </summary>
	public TournamentStageData[] _TournamentStages;
	
	#region poll
	/// <summary>
	/// One marker per normal stage, indexed by the VIP stage number minus one; InitVIPs ignores
	/// numbers outside the array.
	/// </summary>
	public GameObject[] m_Vips;
	
	/// <summary>
	/// Scaled on its Y axis by InitPollBar; its renderer bounds place the percentage text.
	/// </summary>
	public GameObject m_PollBar;
	
	public TextMesh m_PollSectorText;
	
	public TextMesh m_PollResultText;
	
	public TextMesh m_PollToGoText;
	
	public TextMesh m_PollPilotsText;
	
	/// <summary>
	/// Awake copies the localization ids from the poll TextMeshes, because InitPollBar overwrites
	/// their text with formatted values and needs the ids to format them again.
	/// </summary>
	private string m_orgToGoText;
	
	private string m_orgPilotsText;
	
	private string m_orgPollSectorText;
	#endregion
	
	public GameObject _TournamentButton;
	
	/// <summary>
	/// Init places it with SetFocus and the selection handlers call MoveTo; both take the selected
	/// stage's root local position.
	/// </summary>
	public TStagesMover _StagesMover;
	
	#region popup
	/// <summary>
	/// Text and clips for the "stage unlocked" popup, driven through PopUpJustUnlockedVisible.
	/// </summary>
	public TextMesh _TextAnimPopUpStageJustUnlocked;
	
	public Animation _AnimPopUpStageJustUnlocked;
	
	public AnimationClip _AnimClipPopUpStageJustUnlockedShow;
	
	public AnimationClip _AnimClipPopUpStageJustUnlockedHide;
	#endregion
	
	/// <summary>
	/// The gamepad switchers' events are subscribed in Awake: difficulty switches go to the
	/// difficulty mover, stage switches go through ButtonPressed.
	/// </summary>
	public GamePadDifficultySwitcher _GamePadDiffSwitcher;
	
	public GamePadStageSwitcher _GamePadStageSwitcher;
	#endregion

    // Time
    public float _FadeTimeToStage = 0.2f;


    // Temp
    private int m_nShowTutorial = 2;
    /// <summary>
    /// Set not only on return from the shop: a tournament selection in Init, the Game Center paths
    /// and the first finished details popup set it too. While true, Init and EvFadeScreenEndHiding
    /// show details at once, AnimationShowStageDetails does nothing and the navigation buttons
    /// appear without waiting.
    /// </summary>
    private bool m_bBackFromUpgradeShop = false;
	/// <summary>
	/// Read from "ShowStageSelector" (default 1), which Start then sets to 0, so only the first
	/// Start after the flag is set shows this dialog directly; EvEndFadingReinit sets the flag back
	/// to 1 before reloading.
	/// </summary>
	private bool m_bFromMainMenu = false;
	/// <summary>
	/// True from the ad launch in DelayShowAdForShip until the app resumes; it blocks a second
	/// launch, and OnApplicationPause clears it and fades the menu music back in.
	/// </summary>
	private bool m_bFullScreenAdsLaunched = false;
    /// <summary>
    /// Set when the player picks a reachable stage, so EvEndHidingDetails plays the fade-in sound;
    /// ButtonPressed clears it first and Init clears it after its own selection, so the initial
    /// selection stays silent.
    /// </summary>
    private bool m_bStagePressed = false;
	
	/// <summary>
	/// While set, details are not re-shown after the popup hides, and Update and
	/// SetStartStageButtonState keep the start button from becoming usable.
	/// </summary>
	private bool m_bLockShowingMissionDetails = false;
	
	/// <summary>
	/// Set on the first start press and not reset anywhere in this class, so the start sequence
	/// runs at most once per instance; it also changes how EvBtnStartGameDown takes a plane.
	/// </summary>
	private bool m_bStartMission = false;

    /// <summary>
    /// Zero-based index into the array chosen by GameSettings.SelectedStageType;
    /// GameSettings.SelectedStage is written as this value plus one, except for the tournament,
    /// where it gets the level id.
    /// </summary>
    private int m_nSelectedStageIndex = 0;
	
	/// <summary>
	/// Number of completed missions, recomputed at the start of each Init; the unlock rules compare
	/// stage medal requirements with it.
	/// </summary>
	private int m_nTotalMedals = 0;
	
	/// <summary>
	/// Counts unlocked normal stages; SelectStage treats an index below it as reachable, and
	/// leaving from a locked stage stores it as the one-based selected stage.
	/// </summary>
	private int m_nUnlockedStages = 0;
	
	private int m_nUnlockedBonusStages = 0;
	
	/// <summary>
	/// One-based stage number whose poll bar was last drawn; InitPollBar sets it and the vote
	/// button uses it.
	/// </summary>
	private int m_nPollSelectedStage = 0;
	
	/// <summary>
	/// Static and mirrored in the "AskForReview" pref: 0 turns the prompt off, 2 shows it once, and
	/// DelayedAskForReview then lowers it to 1.
	/// </summary>
	private static int m_nAskForReviewActivated = 0;

    /// <summary>
    /// Blinking coroutine for the first locked stage after a completed one, kept so SelectStage and
    /// InitStages can stop it.
    /// </summary>
    IEnumerator m_eEnumeratorBlinking = null;

    /// <summary>
    /// Instantiated tutorial hint over the upgrade shop; EvBtnShopPressed switches it off.
    /// </summary>
    GameObject m_GOTutorialFxPressBtn = null;
	
	/// <summary>
	/// Bestiary hint, created once in EvEndShowingNavigationButtons and cleared after the bestiary
	/// is opened.
	/// </summary>
	GameObject m_GOBestaryFxPressBtn = null;
	
	GameObject m_GOAdsFxPressBtn = null;
	
	/// <summary>
	/// Cached in Awake with inactive children included, so each cost label updates even while
	/// hidden.
	/// </summary>
	TextMesh[] m_tCostSpeedUpHangar = null;
	
	/// <summary>
	/// Pending locked-stage message set on selection and shown, then emptied, once the popup has
	/// hidden.
	/// </summary>
	string m_strTextNotAvailable = string.Empty;

    DialogNews m_CODialogNews = null;
    DialogUpgradeShop m_CODialogUpgradeShop = null;

    #region Properties
    public int NumUnlockedStages { get { return m_nUnlockedStages; } }
	public int NumUnlockedBonusStages { get { return m_nUnlockedBonusStages; } }
	public int NumTotalMedals { get { return m_nTotalMedals; } }

	public static int AskForReviewActivated
	{
		get { return m_nAskForReviewActivated; }
		// Writes the pref only when the value changes, so repeated assignments of the same value
		// cost nothing.
		set
		{
			if(m_nAskForReviewActivated != value)
			{
				m_nAskForReviewActivated = value;
				PlayerPrefsWrapper.SetInt("AskForReview", value);
			}
		}
	}

    #endregion

    #region Functions

    #region General

    /// <summary>
    /// The base call shows the dialog, then listeners are told, then subscriptions are refreshed,
    /// and Init runs last so it sees the dialog visible.
    /// </summary>
    public override void ShowDialog()
    {
        base.ShowDialog();
		if(EventDialogBecomeVisible != null)
			EventDialogBecomeVisible();
		
		// Removing before adding keeps a single subscription when the dialog is shown many times.
		IDAdsManager.EventVideoDidFinish -= EvNewPlaneFromAd;
		IDAdsManager.EventVideoDidFinish += EvNewPlaneFromAd;
		
		// EvFadeScreenEndHiding removes itself once it runs, so each show must add it again.
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
		FadeScreen.EventEndHiding += EvFadeScreenEndHiding;
        Init();
    }

	public override void HideDialog()
	{
		base.HideDialog();
		
		// With this removed, a video finishing while the dialog is hidden does not reach
		// EvNewPlaneFromAd; the FadeScreen handler stays until it fires.
		IDAdsManager.EventVideoDidFinish -= EvNewPlaneFromAd;
	}
	
    public override void Awake()
    {
        base.Awake();
		
		// Cloud data is consumed before any of the prefs below are read, so the values read come
		// after the sync.
		IDCloudManager.singleton.ConsumeCloudData();
		m_nAskForReviewActivated = PlayerPrefsWrapper.GetInt("AskForReview", 0);
		
		// A missing or zero status for stage 1 is raised to 1; TryUnlockStage and EvCloudSyncOk
		// treat status 2 as completed.
		if(PlayerPrefsWrapper.GetInt("Stage1Status", 0) == 0)
			PlayerPrefsWrapper.SetInt("Stage1Status", 1);

        m_tCostSpeedUpHangar = _BtnSpeedUpHangar.GetComponentsInChildren<TextMesh>(true);

        // These touch handlers are removed in OnDestroy.
        _BtnStartStage.EventTouchDown += EvBtnStartGameDown;
        _BtnStartStage.EventTouchUp += EvBtnStartGameUp;
		
		m_orgPollSectorText = m_PollSectorText.GetComponent<LocalizationTextMesh>()._TextID;
		m_orgToGoText = m_PollToGoText.GetComponent<LocalizationTextMesh>()._TextID;
		m_orgPilotsText = m_PollPilotsText.GetComponent<LocalizationTextMesh>()._TextID;

        _GamePadDiffSwitcher.EventSwitchDifficulty += EvGamePadDifficultySwitch;
        _GamePadDiffSwitcher.EvSelectNextComponent += GamePadSetFocus;

        _GamePadStageSwitcher.EventSwitchToStage += EvGamePadStageSwitch;
        _GamePadStageSwitcher.EvSelectNextComponent += GamePadSetFocus;

        // Subscribed once in Awake instead of ShowDialog because these events bring the dialog
        // back while it is hidden; OnDestroy removes them.
        DialogMobileAddFriend.EventEndFadingToDialogSelectStage += EvDialogAddFriendEndFadingToSelectStage;
        DialogMobileRetrieveIDId.EventEndFadingToDialogSelectStage += EvDialogRetrieveIDServiceIdEndFadingToSelectStage;
        DialogMobileGameCenter.EventEndFadingToSelectStage += EvDialogGameCenterEndFadingToSelectStage;
        DialogMobileStageFriendsToBeat.EventEndFadingToSelectStage += EvDialogStageFriendsToBeatEndFadingToSelectStage;
        DialogMobileTournamentGC.EventEndFadingToSelectStage += EvDialogTournamentGCEndFadingToSelectStage;
    }

    /// <summary>
    /// Static events keep their delegates alive, so the subscriptions made in Awake, ShowDialog and
    /// InitStages are removed here before the object goes away.
    /// </summary>
    public override void OnDestroy()
    {
        FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
        FadeScreen.EventEndShowing -= EvFadeScreenToQuitEndShowing;
        DialogUpgradeShop.EventEndHidingToStage -= EvDialogUpgradeShopEndHiding;
        IDAdsManager.EventVideoDidFinish -= EvNewPlaneFromAd;
        
        Tournament.EventServerDataCompleted -= EvTournamentServerDataCompleted;
        FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvRefreshTournamentUnlocked;

        FadeScreen.EventEndShowing -= EvEndFadingToAddFriendFromTournament;

        DialogMobileRetrieveIDId.EventEndFadingToDialogSelectStage -= EvDialogRetrieveIDServiceIdEndFadingToSelectStage;
        DialogMobileAddFriend.EventEndFadingToDialogSelectStage -= EvDialogAddFriendEndFadingToSelectStage;
        DialogMobileGameCenter.EventEndFadingToSelectStage -= EvDialogGameCenterEndFadingToSelectStage;
        DialogMobileStageFriendsToBeat.EventEndFadingToSelectStage -= EvDialogStageFriendsToBeatEndFadingToSelectStage;
        DialogMobileTournamentGC.EventEndFadingToSelectStage -= EvDialogTournamentGCEndFadingToSelectStage;

        _BtnStartStage.EventTouchDown -= EvBtnStartGameDown;
        _BtnStartStage.EventTouchUp -= EvBtnStartGameUp;

        base.OnDestroy();
    }

	/// <summary>
	/// Runs only on resume: after a ship ad, music fades back in, and promotions are refreshed one
	/// frame later.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		if(!bPause) // resume
		{
			if(m_bFullScreenAdsLaunched)
			{
				m_bFullScreenAdsLaunched = false;
				
				if(MainMenuMusicManager.singleton)
					MainMenuMusicManager.singleton.FadeIn();
			}
			StartCoroutine(UpdatePromotions());
		}
	}
	
	/// <summary>
	/// Waits one frame, then resets the VIP markers and, once Start has found the shop dialog,
	/// refreshes the new-item mark.
	/// </summary>
	IEnumerator UpdatePromotions()
	{
		yield return null;
		
		InitVIPs();
		if(m_CODialogUpgradeShop)
			EnableNewItemIndication(IndicatorVisible);
	}

    protected override void Start()
    {
        Log( "Start" );

        base.Start();


		// The flag is read, then cleared, so a later scene load without it set goes through the
		// news dialog.
		m_bFromMainMenu = PlayerPrefsWrapper.GetInt("ShowStageSelector", 1) == 1;
        PlayerPrefsWrapper.SetInt( "ShowStageSelector", 0 );

        m_CODialogNews = TSingleton<DialogManager>.singleton.GetDialog( "DialogNews" ) as DialogNews;
        m_CODialogUpgradeShop = TSingleton<DialogManager>.singleton.GetDialog( "DialogUpgradeShop" ) as DialogUpgradeShop;

        if( GameCamera.singleton != null )
            GameCamera.singleton.EnableCameras( false, false, false );
		
		// Coming from the main menu this dialog shows itself and hides the news; otherwise the
		// fade is cleared instantly, this dialog hides and the news dialog opens with its next
		// button active.
		if( m_bFromMainMenu )
		{
            TSingleton<GUICamera>.singleton._Vignette.SetActive( false );
            GameInput.IsActive = true;	// the stage's ship locked it on waking (before the tutorial may lock it)
            ShowDialog();
            m_CODialogNews.HideDialog();
		}
		else
		{
            TSingleton<FadeScreen>.singleton.SetVisble( false );
            HideDialog();
            m_CODialogNews._BtnNext.SetActive( true );
            TSingleton<DialogManager>.singleton.ShowDialog( "DialogNews" );
            GameInput.IsActive = true;
		}

        // The shop ad is requested only when the ad manager exists and InitAds reports success.
        if( TSingleton<IDAdsManager>.IsSingletonCreated && TSingleton<IDAdsManager>.singleton.InitAds() )
            IDAdsManager.RequestAd( "UpgradeShop", 0f );

		if(IDAdsManager.singleton)
		{
			// The ship-ad location is prepared only at 3 planes or fewer; 4 planes skip it.
			if(Hangar.singleton.NumPlanesInHangar <= 3)
				IDAdsManager.InitializeLocation("AdsForShip");
			
			// The prize location needs both an unlocked gift system and a gift available.
			if(GiftsManager.singleton.Unlocked && GiftsManager.singleton.IsGiftAvailable)
				IDAdsManager.InitializeLocation("AdsForPrize");
		}
    }

    private void Init()
    {	
		// Medals must be counted before InitStages, because the unlock checks compare against
		// NumTotalMedals.
		m_nTotalMedals = MissionsManager.singleton.GetMissionsCompletedNum();
		
		InitVIPs ();
		
		InitStages();
		
		// Converts the one-based stored stage to an index clamped at 0 from below; a stored 3
		// selects index 2, and a stored 0 selects index 0.
		EvBtnStagePressed( Mathf.Clamp( GameSettings.SelectedStage - 1, 0, GlobalGameData.GetMaxNumStages( GameSettings.SelectedStageType ) ), GameSettings.SelectedStageType );

        // SetFocus places the mover directly on the selected stage, where the click handlers use
        // MoveTo.
        _StagesMover.SetFocus( GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType )._Root.localPosition );

        // Cleared after the initial selection, so the details shown for it play no sound.
        m_bStagePressed = false;
        UpdateDetails( m_nSelectedStageIndex );

        // The popup starts from NONE; the end-of-showing and end-of-hiding handlers below carry
        // the show and hide cycle from here on.
        _PopUpStageDetails.SetVisible( PopUpStageDetails.EPopUpType.NONE );

        _PopUpStageDetails.EventEndShowing -= EvEndShowingDetails;
        _PopUpStageDetails.EventEndShowing += EvEndShowingDetails;

        _PopUpStageDetails.EventEndHiding -= EvEndHidingDetails;
        _PopUpStageDetails.EventEndHiding += EvEndHidingDetails;
		
		EnableNewItemIndication( IndicatorVisible );

        // Hangar production counts while this screen is active; Update turns the counter off once
        // the hangar is full.
        Hangar.singleton.EnableCounter = true;

        // widac opcje i powrot z upgradeshop
        if( GameSettings.IsSelectedTournamentStage )
            m_bBackFromUpgradeShop = true;
		
		// Navigation appears at once only when returning; otherwise AnimationShowNavigationButtons
		// reveals it later.
		_NavigationButtons.SetVisible( m_bBackFromUpgradeShop );

        InitTutorialComponents();

        // Shows details without the hide and show cycle, because the popup was just set to NONE.
        if( m_bBackFromUpgradeShop )
            ShowStageDetailsNow();

        // Resumes Update, which turns itself off again once the hangar is full.
        enabled = true;
		
		if(EventEndInitializing != null)
			EventEndInitializing(this);
    }

    private void InitTutorialComponents()
    {
        // Tutorial mode values other than the three cases below leave button visibility unchanged.
        m_nShowTutorial = SaveGame.ShowTutorial;
		
		switch(m_nShowTutorial)
		{
			case (int)TutorialMode.Normal:
				_BtnOptions.Visible = true;
				_BtnBestiary.Visible = CardsManager.singleton.HasCollectedAnyCard;
		
				_NavigationButtons._EvEndShowing -= EvEndShowingNavigationButtons;
				_NavigationButtons._EvEndShowing += EvEndShowingNavigationButtons;
				
				// Exactly one of the two leaderboard buttons is visible: the tournament one only
				// when the tournament is selected.
				_BtnLeaderboards.Visible = GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT ? false : true;
				_BtnStartStage.Visible = true;
				_HangarInfo.SetActive(true);
				_BtnUpgradeShop.Visible = true;
				_BtnTournamentLeaderboards.Visible = !_BtnLeaderboards.Visible;
				_BtnSpeedUpHangar.Visible = !Hangar.singleton.IsMaxPlanesInHangar;
				break;
			// In the hangar-waiting tutorial only the shop button is visible and input is blocked;
			// EvTutorialEndShowingNavigationButtons turns input back on.
			case (int)TutorialMode.HangarWaiting:
				_BtnOptions.Visible = false;
				_BtnBestiary.Visible = false;
				_BtnLeaderboards.Visible = false;
				_BtnStartStage.Visible = false;
				_HangarInfo.SetActive(false);
				_BtnUpgradeShop.Visible = true;
				_BtnTournamentLeaderboards.Visible = false;
				_BtnSpeedUpHangar.Visible = false;
				
				GameInput.IsActive = false;
				
				_NavigationButtons._EvEndShowing -= EvTutorialEndShowingNavigationButtons;
				_NavigationButtons._EvEndShowing += EvTutorialEndShowingNavigationButtons;
				break;
			// The TutorialUpgShop case does not touch the start button.
			case (int)TutorialMode.TutorialUpgShop:
				_BtnOptions.Visible = false;
				_BtnBestiary.Visible = false;
				_BtnLeaderboards.Visible = false;
				_BtnUpgradeShop.Visible = false;
				_HangarInfo.SetActive(true);
				_BtnSpeedUpHangar.Visible = !Hangar.singleton.IsMaxPlanesInHangar;
				_BtnTournamentLeaderboards.Visible = false;
				break;
		}

        // dzieki temu pierwszy przycisk bedzie zaznaczony
        GamePadSetFocus( _BtnStartStage.Enabled && _BtnStartStage.Visible ? _BtnStartStage : _BtnUpgradeShop );
    }

    private void Update()
    {
		// Read once so a press in progress keeps Update from overwriting the start button state.
		bool bStartPressed = _BtnStartStage.IsPressed;

		if( !Hangar.singleton.IsMaxPlanesInHangar )
        {
            // Seconds left are rounded up: 125.3 s becomes 126 and shows as "00:02:06".
            TimeSpan coTimeSpan = new TimeSpan( 0, 0, Mathf.CeilToInt( Hangar.singleton.GetTimeLeft() ) );

            // A countdown that reaches zero before the hangar reports full shows the max-planes
            // text and max over max.
            if( coTimeSpan.TotalSeconds > 0 )
            {
                _TimeToNextPlane.text = coTimeSpan.Hours.ToString("D2") + ":" + coTimeSpan.Minutes.ToString("D2") + ":" + coTimeSpan.Seconds.ToString("D2");
                _Ships.text = Hangar.singleton.NumPlanesInHangar.ToString("D2") + "/" + Hangar.singleton.MaxNumPlanesInHangar;
            }
            else
            {
                _TimeToNextPlane.text = LocalizationManager.singleton.GetText( _MaxNumPlanesID );
                _Ships.text = Hangar.singleton.MaxNumPlanesInHangar.ToString("D2") + "/" + Hangar.singleton.MaxNumPlanesInHangar;
            }

            _ProductionRing.Fill( Hangar.singleton.GetTimeLeft01() );

            int nCost = Hangar.singleton.SpeedUpCost;
            for( int i = 0; i < m_tCostSpeedUpHangar.Length; ++i )
                m_tCostSpeedUpHangar[i].text = nCost.ToString();

            // The start state is refreshed only for a startable stage, with the button not held
            // and no overlay open; otherwise the state set elsewhere stays.
            if( GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).CanStartStage && !bStartPressed && !m_bLockShowingMissionDetails )
            {
                // Speed-up is enabled only when collected stars cover the cost, for example 20
                // stars against a cost of 20.
                _BtnSpeedUpHangar.Enabled = SaveGame.CurrentNumCollectedStars >= nCost;

                SetStartStageButtonState( Hangar.singleton.NumPlanesInHangar > 0 ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED );
            }
        }
        else
        {
            _TimeToNextPlane.text = LocalizationManager.singleton.GetText( _MaxNumPlanesID );
            _Ships.text = Hangar.singleton.NumPlanesInHangar.ToString("D2") + "/" + Hangar.singleton.MaxNumPlanesInHangar;
            _ProductionRing.Fill( 1.0f );
            Hangar.singleton.EnableCounter = false;
            _BtnSpeedUpHangar.Visible = false;

			if( GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).CanStartStage  && !bStartPressed )
                SetStartStageButtonState( ButtonStartGame.EState.ACTIVE );
        }

        // koniec klepsydrem
        enabled = !Hangar.singleton.IsMaxPlanesInHangar;
    }

    private void UpdateDetails( int nStageIndex )
    {
        // Difficulty is stored per stage under the stage name prefix, "_SelDif" and the index, and
        // defaults to 0.
        GameSettings.SelectedDifficulty = (EGameDifficulty)PlayerPrefsWrapper.GetInt(GameSettings.StageNamePrefix + "_SelDif" + nStageIndex, 0);

        _PopUpStageDetails.UpdateDetails( GetStage( nStageIndex, GameSettings.SelectedStageType ), nStageIndex, GameSettings.SelectedStageType );
    }

    /// <summary>
    /// The open overlays are checked in a fixed order (cloud sync, ads, quit, nightmare); with none
    /// open, Escape opens the quit dialog.
    /// </summary>
    public override void EvKeyESCPressed()
    {
		if(_DialogCloudSync.Visible)
		{
			EvCloudSyncCancel();
		}
		else if(_DialogFullScreenAds.Visible)
		{
			EvBtnFullscreenAdsBack();
		}
        else if(_DialogQuitGame.Visible)
        {
            EvQuitGameCancel();
        }
        else if (_DialogNightmareUnlocked.Visible)
        {
            EvBtnNightmarePressed();
        }
        else
            EvQuitGamePressed();
    }

    /// <summary>
    /// Same order as Escape, but the key confirms quitting and does nothing when no overlay is
    /// open.
    /// </summary>
    public override void EvKeyNextPressed()
    {
		if(_DialogCloudSync.Visible)
		{
			EvCloudSyncCancel();
		}
		else if(_DialogFullScreenAds.Visible)
		{
			EvBtnFullscreenAdsBack();
		}
        else if(_DialogQuitGame.Visible)
        {
            EvQuitGameOk();
        }
        else if (_DialogNightmareUnlocked.Visible)
        {
            EvBtnNightmarePressed();
        }
    }
	
	private void EvQuitGamePressed()
	{
		// Quitting is offered only while the navigation buttons are visible.
		if(_NavigationButtons.Visible)
		{
			_DialogQuitGame.Visible = true;
			
			EnableNavigationButtons( false );
	        m_bLockShowingMissionDetails = true;
	        HideStageDetails();
	        _BtnShowAds.Visible = false;
			_BtnStartStage.State = ButtonStartGame.EState.NOT_AVAILABLE;
			SetStartCoopButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
			
			FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
			FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
			if(EventBtnQuitGamePressed != null)
				EventBtnQuitGamePressed();
		}
	}
	
	private void EvQuitGameCancel()
    {
        _DialogQuitGame.Visible = false;
        m_bLockShowingMissionDetails = false;

        EnableNavigationButtons( true );
        
		EnableNewItemIndication(IndicatorVisible);
		// Re-running the selection rebuilds the start and ads state that the quit dialog forced to
		// NOT_AVAILABLE and hidden.
		EvBtnStagePressed( m_nSelectedStageIndex, GameSettings.SelectedStageType );
        ShowStageDetails();
		
		FXManager.SetFxEnabled(true, m_GOAdsFxPressBtn);
		FXManager.SetFxEnabled(true, m_GOBestaryFxPressBtn);
    }
	
	private void EvQuitGameOk()
	{
		QuitGame();
	}
	
	/// <summary>
	/// Cloud data is sent first; the app quits only when the fade screen has finished showing.
	/// </summary>
	private void QuitGame()
	{
		if(EventQuitGame != null)
			EventQuitGame();
		
		IDCloudManager.singleton.SendDataToCloud();
		
		FadeScreen.EventEndShowing -= EvFadeScreenToQuitEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenToQuitEndShowing;
		FadeScreen.singleton.Visible = true;
	}
	
	private void EvFadeScreenToQuitEndShowing()
	{
		// Unsubscribes first, so a repeated fade cannot call Application.Quit again.
		FadeScreen.EventEndShowing -= EvFadeScreenToQuitEndShowing;
		
		Application.Quit();
	}
	
	/// <summary>
	/// Same undo sequence as the quit and ads overlays: clear the lock, enable navigation, reselect
	/// and show details.
	/// </summary>
	private void HideCloudSyncPopup()
	{
		_DialogCloudSync.Visible = false;
        m_bLockShowingMissionDetails = false;
		
        EnableNavigationButtons( true );
        
		EnableNewItemIndication(IndicatorVisible);
		EvBtnStagePressed( m_nSelectedStageIndex, GameSettings.SelectedStageType );
        ShowStageDetails();
	}
	
	private void EvCloudSyncCancel()
    {
		// Declining turns the cloud off before the popup closes.
		IDCloudManager.singleton.DisableCloud();
		HideCloudSyncPopup();
    }
	
	/// <summary>
	/// Accepting enables the cloud and adjusts state from the synced prefs, then fades and reloads
	/// through EvEndFadingReinit; the counter and Update stop while fading.
	/// </summary>
	private void EvCloudSyncOk()
	{
		IDCloudManager.singleton.EnableCloud();
		
		// A shield upgrade above 0 switches the tutorial to Normal mode.
		if(SaveGame.UpgradeLevelShield > 0)
			SaveGame.ShowTutorial = (int)TutorialMode.Normal;
		
		// A completed first stage (status 2) turns ads on.
		if(PlayerPrefsWrapper.GetInt("Stage1Status", 0) == 2)
			IDAdsManager.AdsEnabled = true;
		
		_DialogCloudSync.Visible = false;
		
		FadeScreen.EventEndShowing += EvEndFadingReinit;
		FadeScreen.singleton.Visible = true;
		
		Hangar.singleton.EnableCounter = false;
		enabled = false;
	}

    public void AnimationShowStageDetails()
    {
        // Skipped when details were already shown at once through ShowStageDetailsNow.
        if( !m_bBackFromUpgradeShop )
            _PopUpStageDetails.ShowStageDetails( GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ), m_nSelectedStageIndex );
    }

    public void AnimationComletedMedals()
    {
        // Shows the medal rows for the selected stage, then notifies listeners.
        GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).ShowSmallMedalsRows();
		
		if(EventAnimationAwardMedalsCompleted != null)
			EventAnimationAwardMedalsCompleted(this);
    }

    public bool AnimationShowBtnDifficulty( bool bPlaySfx )
    {
        return _PopUpStageDetails.ShowBtnDifficulty( bPlaySfx, GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ) );
    }

    public bool AnimationShowMedalJustCompleted()
    {
        // When the popup reports a medal that should trigger a review request, the prompt is
        // scheduled here as well as returned.
        bool bNeedToAskForReview = _PopUpStageDetails.ShowMedalJustCompleted( GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ), m_nSelectedStageIndex );

        if( bNeedToAskForReview )
            AskForReview();

        return bNeedToAskForReview;
    }

    public void AnimationShowNavigationButtons()
    {
        _NavigationButtons.Visible = true;
        // Re-applies the tutorial layout, because showing the buttons may undo visibility set
        // before.
        InitTutorialComponents();
    }

    public bool IsStageJustUnlocked()
    {
        // Only the first 9 normal stages and the first bonus stage are checked, however long the
        // arrays are.
        for( int i = 0; i < 9; ++i )
        {
            if( _Stages[i].JustUnlocked )
                return true;
        }

        for( int i = 0; i < 1; ++i )
        {
            if( _BonusStages[i].JustUnlocked )
                return true;
        }

        return false;
    }
	
    public void ShowStageJustUnlocked()
    {
        // Each just-unlocked stage gets a light effect, loses its lock cloud and its flag; stages
        // already unlocked but not yet visited get an exclamation mark instead.
        for( int i = 0; i < 9; ++i )
        {
            if( _Stages[i].JustUnlocked )
            {
                // pojawia sie efekt swiatla
                _Stages[i].CreateFxJustUnlocked( _FxStageJustUnlocked, EvFxStageJustUnlockedDestroyed );

                // chmurka znika
                _Stages[i].IconLockedVisible = false;

                _Stages[i].JustUnlocked = false;
                // The popup names the stage with a two-digit number (i = 4 gives "05"); if several
                // unlock in one pass, the text shows the last one.
                _TextAnimPopUpStageJustUnlocked.text = string.Format(LocalizationManager.singleton.GetText("ID_STAGE_UNLOCKED"), (i + 1).ToString("D2"));
                PopUpJustUnlockedVisible = true;
            }
            // wykrzyknik na nie wybranym stage'u ale odblokowanym
            else if( _Stages[i].ExclamationMarkVisible )
                _Stages[i].CreateExclamationMark( _FxStageUnlocked );
        }

        // Bonus stages get the effect and the mark, but no popup text.
        for( int i = 0; i < 1; ++i )
        {
            // jezeli stage byl wlasnie odblokowany to pojawia sie efekt swiatla
            if( _BonusStages[i].JustUnlocked )
            {
                _BonusStages[i].CreateFxJustUnlocked( _FxStageJustUnlocked, EvFxStageJustUnlockedDestroyed );

                // chmurka znika
                _BonusStages[i].IconLockedVisible = false;

                _BonusStages[i].JustUnlocked = false;
            }
            // wykrzyknik na nie wybranym stage'u ale odblokowanym
            else if( _BonusStages[i].ExclamationMarkVisible )
                _BonusStages[i].CreateExclamationMark( _FxStageUnlocked );
        }
    }

    public void SetStartStageButtonState( ButtonStartGame.EState eState )
    {
        // The requested state is applied first and may be overridden below.
        _BtnStartStage.State = eState;
		
		SetStartCoopButtonState(eState);

        // The ads button is offered only with an empty hangar; it is enabled when a ship ad is
        // available and there is internet or the remove-ads purchase.
        bool bNoPlaneInHangar = Hangar.singleton.NumPlanesInHangar == 0;

        _BtnShowAds.Visible = bNoPlaneInHangar;
		if(bNoPlaneInHangar)
		{
			_BtnShowAds.Enabled = IDAdsManager.IsAdvertAvailable("AdsForShip") && (SystemManager.IsInternetConnection || BillingManager.IAPRemoveAds);
		}
		else if(m_bLockShowingMissionDetails)
		{
			_BtnStartStage.State = ButtonStartGame.EState.NOT_AVAILABLE;
			SetStartCoopButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
		}
		
		// On Kindle devices the ads button and its effect are turned off.
		if(GameSettings.IsKindleDevice)
		{
			_BtnShowAds.Visible = false;
			
			if(m_GOAdsFxPressBtn != null)
			{
				FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
				m_GOAdsFxPressBtn = null;
			}
		}
		else
		{
			// The AND keeps the button hidden if it already is and also hides it while the quit
			// dialog is open.
			_BtnShowAds.Visible &= !_DialogQuitGame.Visible;

			// The press-hint effect runs only while the ads button is shown and enabled; otherwise
			// it is switched off and the handle cleared.
			if(bNoPlaneInHangar && _BtnShowAds.Enabled && !_DialogQuitGame.Visible && _BtnShowAds.Visible)
			{
				if(m_GOAdsFxPressBtn == null)
				{
					m_GOAdsFxPressBtn = _FxPressBtnAds;
				}
				
				FXManager.SetFxEnabled(true, m_GOAdsFxPressBtn);
			}
			else if(m_GOAdsFxPressBtn != null)
			{
				FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
				m_GOAdsFxPressBtn = null;
			}
		}
    }

    #endregion

    #region TDialogComponent events

    protected override void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera )
    {
        // Cleared first, so only the stage-selection paths below can set it and trigger the
        // details sound.
        m_bStagePressed = false;

        // Dispatches on the GameObject name, so the scene objects must keep these exact names;
        // "btnstage_9" maps to index 8.
        switch( coDialogComponent.name )
        {
            case "btnstage_1":
                EvBtnStagePressed( 0, GameSettings.EStageType.NORMAL );
                break;
            case "btnstage_2":
                EvBtnStagePressed( 1, GameSettings.EStageType.NORMAL );
                break;
            case "btnstage_3":
                EvBtnStagePressed( 2, GameSettings.EStageType.NORMAL );
                break;
            case "btnstage_4":
                EvBtnStagePressed( 3, GameSettings.EStageType.NORMAL );
                break;
            case "btnstage_5":
                EvBtnStagePressed( 4, GameSettings.EStageType.NORMAL );
                break;
            case "btnstage_6":
                EvBtnStagePressed( 5, GameSettings.EStageType.NORMAL );
                break;
            case "btnstage_7":
                EvBtnStagePressed( 6, GameSettings.EStageType.NORMAL );
                break;
            case "btnstage_8":
                EvBtnStagePressed( 7, GameSettings.EStageType.NORMAL );
                break;
			case "btnstage_9":
                EvBtnStagePressed( 8, GameSettings.EStageType.NORMAL );
				break;
            case "btnstage_b1":
                EvBtnStagePressed( 0, GameSettings.EStageType.BONUS );
                break;
            case "btnstage_tournament":
                EvBtnStagePressed( 0, GameSettings.EStageType.TOURNAMENT );
                break;
			case "BtnTournamentLogIn":
				EvBtnTournamentLogIn();
				break;
			case "BtnTournamentAddFriend":
				EvBtnTournamentAddFriend();
				break;
			case "BtnOptions":
                EvBtnBackPressed();
                break;
            case "BtnSHOP":
                EvBtnShopPressed();
                break;
            case "BtnGO":
                // Coop mode is set before the shared start handler so the stage reads the right
                // mode.
                GameSettings.CooperativeMode = false;
                EvBtnStartGamePressed();
                break;
            case "BtnCoopGO":
                GameSettings.CooperativeMode = true;
                EvBtnStartGamePressed();
                break;
            case "BtnDificulty_L":
                EvBtnPrevDifficultyPressed();
                break;
            case "BtnDificulty_R":
                EvBtnNextDifficultyPressed();
                break;
            case "BtnSpeedUpHangar":
                EvBtnSpeedUpPressed();
                break;
            case "BtnGCTournaments":
                EvBtnGameCenterTournamentPressed();
                break;
            case "BtnGameCenter":
                EvBtnGameCenterPressed();
                break;
            case "BtnAdsCancel":
            case "BtnAdsThanks":
            case "BtnAdsNA":
                EvBtnFullscreenAdsBack();
                break;
            case "BtnAdsShow":
                EvBtnFullscreenAdsShow();
                break;
			case "BtnAdsForShip":
				EvBtnAdsForShipPressed();
				break;
			case "BtnAdsForShipNA":
				EvBtnAdsForShipNAPressed();
				break;
			case "BtnPollVoteYES":
				EvBtnPollVoteYESPressed();
				break;
			
			// wersja mobile
            case "Dot_1":
                // Each dot jumps the difficulty mover straight to its page, 0 to 3.
                _PopUpStageDetails._DifficultyMover.MoveTo( 0 );
                break;
            case "Dot_2":
                _PopUpStageDetails._DifficultyMover.MoveTo( 1 );
                break;
            case "Dot_3":
                _PopUpStageDetails._DifficultyMover.MoveTo( 2 );
                break;
			case "Dot_4":
                _PopUpStageDetails._DifficultyMover.MoveTo( 3 );
                break;
            case "BtnQuitGameCancel":
                EvQuitGameCancel();
                break;
            case "BtnQuitGameOk":
                EvQuitGameOk();
                break;
			case "BtnCloudSyncCancel":
				EvCloudSyncCancel();
				break;
			case "BtnCloudSyncOk":
				EvCloudSyncOk();
				break;
            case "BtnBestiary":
                EvBtnBestiaryPressed();
                break;
            case "BtnNightmareUnlocked":
                EvBtnNightmarePressed();
                break;
        }
    }

    #endregion

    #region custom events
    public override void EvGamePadButtonPressed( GameInput.EGamePadButton eButton )
    {
        // Adds nothing beyond the base handling.
        base.EvGamePadButtonPressed( eButton );
    }
    private void EvBtnNightmarePressed()
    {
        _DialogNightmareUnlocked.Visible = false;
        m_bLockShowingMissionDetails = false;

        // The stages are rebuilt before the details are shown, so unlock state is current.
        InitStages();

        ShowStageDetails();

        EnableNavigationButtons( true );

        // Forced to ACTIVE; while the hangar is not full, Update recomputes it from the plane
        // count.
        SetStartStageButtonState( ButtonStartGame.EState.ACTIVE );

        FXManager.SetFxEnabled( true, m_GOBestaryFxPressBtn );
        FXManager.SetFxEnabled( true, m_GOAdsFxPressBtn );
    }

    private void EvBtnTournamentLogIn()
    {
		// Gamepad focus moves to the difficulty switcher before the platform login starts.
		GamePadSetFocus( _GamePadDiffSwitcher );
		IDGameCenterWrapper.singleton.PlatformLogIn();
    }

    private void EvBtnTournamentAddFriend()
    {
		// The fade ends in EvEndFadingToAddFriendFromTournament, which hides this dialog and
		// passes it to listeners.
		FadeScreen.EventEndShowing -= EvEndFadingToAddFriendFromTournament;
		FadeScreen.EventEndShowing += EvEndFadingToAddFriendFromTournament;
		FadeScreen.singleton.Visible = true;

		if( EventBtnAddFriendPressed != null )
			EventBtnAddFriendPressed();		
    }

    private void EvEndFadingToAddFriendFromTournament()
    {
		FadeScreen.EventEndShowing -= EvEndFadingToAddFriendFromTournament;
		
        HideDialog();
		
		if( EventEndFadingToAddFriendFromTournament != null )
				 EventEndFadingToAddFriendFromTournament(this);
    }
	
	private void EvBtnBestiaryPressed()
    {
        // Leaving from a locked stage: a locked bonus or tournament selection is dropped back to
        // NORMAL, and the selected stage becomes the unlocked count, so 4 unlocked stages store
        // stage 4, index 3; the shop, options and Game Center handlers follow the same rule.
        if( !GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Unlocked )
        {
            if( GameSettings.SelectedStageType != GameSettings.EStageType.NORMAL )
            {
                GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = false;
                GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
            }

            GameSettings.SelectedStage = m_nUnlockedStages;
        }
        else
            GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
		
		m_bBackFromUpgradeShop = false;
		
        FadeScreen.EventEndShowing += EvEndFadingToBestary;
        FadeScreen.singleton.Visible = true;
        
        // The counter and Update stop while the scene fades.
        Hangar.singleton.EnableCounter = false;
        enabled = false;
		
		if( EventBtnMainMenuPressed != null )
            EventBtnMainMenuPressed();
		
		if(m_GOBestaryFxPressBtn != null)
		{
			FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
			m_GOBestaryFxPressBtn = null;
		}
		
		// Recording the press keeps EvEndShowingNavigationButtons from creating the bestiary hint
		// again.
		PlayerPrefsWrapper.SetInt("BtnBestiaryPressed", 1);
    }

    #region tutorial
	private void EvFxStageJustUnlockedDestroyed()
	{
	    // Called when a just-unlocked light effect ends; see ShowStageJustUnlocked.
	    ShowStageJustUnlocked();
	}

	private IEnumerator DelayedFade()
    {
        // The fade starts 0.5 s after the start press, and EvEndFadingToStage runs when it
        // completes.
        yield return new WaitForSeconds( 0.5f );
        FadeScreen.singleton.Visible = true;
    }
	#endregion
	
	private StageData GetStage( int idx, GameSettings.EStageType eStageType )
	{
		// Picks the array from the stage type; an unknown type logs an error and falls back to the
		// normal stages. The index is not range-checked.
		switch(eStageType)
		{
			case GameSettings.EStageType.BONUS:
				return _BonusStages[ idx ];
			case GameSettings.EStageType.NORMAL:
				return _Stages[ idx ];
			case GameSettings.EStageType.TOURNAMENT:
				return _TournamentStages[ idx ];
			default:
				Debug.LogError( "DialogSelectStage -> GetStage -> Nieznany Typ! Uzupelnic!" );
				return _Stages[ idx ];
		}
	}
	
	private void HideStageDetails()
    {
        // Hiding details also records the selection as one-based GameSettings.SelectedStage.
        GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
        _PopUpStageDetails.Hide();
        _PopUpStageDetails.DotsVisible = false;
    }

	private bool IsStageCompleted(int nStageIndex, GameSettings.EStageType eStageType)
	{
        // A negative index counts as completed, so stage index 0 has no predecessor requirement:
        // IsStageCompleted(-1) is true.
        if( nStageIndex >= 0 )
		    return GetStage( nStageIndex, eStageType ).Completed;
        return true;
	}
	
	private void SetStartCoopButtonState( ButtonStartGame.EState eState )
	{
	}

	/// <summary>
	/// Chooses the popup type: unlocked stages get STAGE_DETAILS with dots; locked non-poll stages
	/// get UNLOCK_PREV_STAGE; a poll stage with a completed predecessor and enough medals gets
	/// COMMING_SOON once votes suffice, otherwise POLL; other locked stages get UNLOCK_PREV_STAGE.
	/// </summary>
	private void ShowStageDetails()
    {
        if (GameSettings.IsSelectedTournamentStage == false)
        {
            if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
            {
                _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.STAGE_DETAILS);
                _PopUpStageDetails.DotsVisible = true;
            }
            else
            {
                _PopUpStageDetails.DotsVisible = false;
                if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).IsUnlockedByPoll)
                {
                    _BonusStageLockedName.text = GetStageName(GameSettings.SelectedStageType, m_nSelectedStageIndex);
                    _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
                }
                else if (IsStageCompleted(m_nSelectedStageIndex - 1, GameSettings.SelectedStageType) && NumTotalMedals >= GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumMedalsToUnlock)
                {
                    if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).SufficientNumVotes)
                    {
                        _DialogCommingSonneStageName.text = LocalizationManager.singleton.GetText(_StageLocalizationID) + " " + (m_nSelectedStageIndex + 1).ToString("D2");
                        _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.COMMING_SOON);
                    }
                    else
                    {
                        _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.POLL);
                        InitPollBar(m_nSelectedStageIndex, GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumVotesToUnlock);
                    }
                }
                else
                {
                    _BonusStageLockedName.text = GetStageName(GameSettings.SelectedStageType, m_nSelectedStageIndex);
                    _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
                }
            }
        }
        else
        {
            // The tournament always uses its own popup type, without difficulty dots.
            _PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.TOURNAMENT);
			_PopUpStageDetails.DotsVisible = false;
        }
    }
	
	/// <summary>
	/// Same choice as ShowStageDetails, but it sets the popup with SetVisible and tests
	/// CanStartStage instead of Unlocked; it also sets the start button: plane-based when
	/// startable, otherwise NOT_AVAILABLE.
	/// </summary>
	private void ShowStageDetailsNow() {
		if(GameSettings.IsSelectedTournamentStage == false) {
			if(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).CanStartStage) {
				_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.STAGE_DETAILS);
				SetStartStageButtonState(Hangar.singleton.NumPlanesInHangar > 0 ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED);
			}
			else {
				SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
				if(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).IsUnlockedByPoll == false) {
					_BonusStageLockedName.text = GetStageName(GameSettings.SelectedStageType, m_nSelectedStageIndex);
					_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
				}
				else if(IsStageCompleted(m_nSelectedStageIndex - 1, GameSettings.SelectedStageType) && NumTotalMedals >= GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumMedalsToUnlock) {
					if(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).SufficientNumVotes) {
						_DialogCommingSonneStageName.text = LocalizationManager.singleton.GetText(_StageLocalizationID) + " " + (m_nSelectedStageIndex + 1).ToString("D2");
						_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.COMMING_SOON);
					}
					else {
						InitPollBar(m_nSelectedStageIndex, GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumVotesToUnlock);
						_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.POLL);
					}
				}
				else {
					_BonusStageLockedName.text = GetStageName(GameSettings.SelectedStageType, m_nSelectedStageIndex);
					_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
				}
			}
		}
		else {
			_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.TOURNAMENT);
		}
	}
	
	private string GetStageName( GameSettings.EStageType eType, int nStageIndex )
	{
		// A bonus stage index 0 gives the bonus text followed by " 01"; other types use the normal
		// stage text.
		if( eType == GameSettings.EStageType.BONUS )
			return LocalizationManager.singleton.GetText(_BonusStageLocalizationID) + " " + ( nStageIndex + 1 ).ToString("D2");
		else
			return LocalizationManager.singleton.GetText(_StageLocalizationID) + " " + ( nStageIndex + 1 ).ToString("D2");
	}

	private void EnableNavigationButtons( bool bEnabled )
    {
		_BtnOptions.Enabled = bEnabled;
		_BtnBestiary.Enabled = bEnabled;
		_BtnUpgradeShop.Enabled = bEnabled;
		_BtnLeaderboards.Enabled = bEnabled;
		// Speed-up is enabled only when enabling and the stars cover the cost.
		_BtnSpeedUpHangar.Enabled = bEnabled && !(SaveGame.CurrentNumCollectedStars < Hangar.singleton.SpeedUpCost);
    }
	
	#region private button events
    private void EvBtnStartGamePressed()
    {
		// The guard makes repeated presses during the fade do nothing.
		if(!m_bStartMission)
		{
			m_bStartMission = true;
			
			// The shop ad is dropped before leaving for the stage.
			IDAdsManager.DestroyAd("UpgradeShop");

	        if(_SfxMissionBegins != null)
			{
	            SfxManager.singleton.Play( _SfxMissionBegins );
			}
			
			GameSettings.SelectedStage = m_nSelectedStageIndex + 1;

	        m_bBackFromUpgradeShop = false;

	        // statistics
	        ++GameStatistics.GameSessions;
			++GameStatistics.GameSessionsAfterTutorial;
	        
	        // EvEndFadingToStage runs after the delayed fade to hide this dialog and show the news
	        // without its next button.
	        FadeScreen.EventEndShowing += EvEndFadingToStage;
	        StartCoroutine(DelayedFade());
	
	        Hangar.singleton.EnableCounter = false;
	        enabled = false;

			if( EventBtnStartStagePressed != null )
	            EventBtnStartStagePressed();
			
			// Update is off from here, so the label is refreshed by hand to show the plane taken
			// on touch down.
			_Ships.text = Hangar.singleton.NumPlanesInHangar.ToString("D2") + "/" + Hangar.singleton.MaxNumPlanesInHangar;
			
			// Prepares the next statistics record when that component exists.
			if(HerokuStatistics.singleton != null)
				HerokuStatistics.singleton.PrepareNextStatistics();
		}
    }

    private void EvBtnNextDifficultyPressed()
    {
        _PopUpStageDetails._DifficultyMover.MoveToNextPage();
    }

    private void EvBtnPrevDifficultyPressed()
    {
        _PopUpStageDetails._DifficultyMover.MoveToPrevPage();
    }

    private void EvBtnShopPressed()
    {
        // Cleared first; EvDialogUpgradeShopEndHiding sets it again when the shop closes.
        m_bBackFromUpgradeShop = false;
        if( !GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Unlocked )
        {
            if( GameSettings.SelectedStageType != GameSettings.EStageType.NORMAL )
            {
                GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = false;
                GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
            }

            GameSettings.SelectedStage = m_nUnlockedStages;
        }
        else
            GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
			
		// The shop's close event is what brings this dialog back, so it is subscribed before
		// leaving.
		DialogUpgradeShop.EventEndHidingToStage -= EvDialogUpgradeShopEndHiding;
		DialogUpgradeShop.EventEndHidingToStage += EvDialogUpgradeShopEndHiding;
		
		FadeScreen.EventEndShowing += EvEndFadingToShop;
        FadeScreen.singleton.Visible = true;
		// The tutorial hint is switched off once the shop is entered.
		FXManager.SetFxEnabled(false, m_GOTutorialFxPressBtn);

        GameStatistics.ShopVisited();

		if( EventBtnUpgradeShopPressed != null )
            EventBtnUpgradeShopPressed();
    }

    private void EvBtnBackPressed()
    {
        if( !GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Unlocked )
        {
            if( GameSettings.SelectedStageType != GameSettings.EStageType.NORMAL )
            {
                GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = false;
                GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
            }

            GameSettings.SelectedStage = m_nUnlockedStages;
        }
        else
            GameSettings.SelectedStage = m_nSelectedStageIndex + 1;

        m_bBackFromUpgradeShop = false;
        
        // EvEndFadingToMainMenu clears just-unlocked marks and loads the MainMenu scene.
        FadeScreen.EventEndShowing += EvEndFadingToMainMenu;
        FadeScreen.singleton.Visible = true;

        Hangar.singleton.EnableCounter = false;
        enabled = false;
		
		if( EventBtnMainMenuPressed != null )
            EventBtnMainMenuPressed();
    }

    private void EvEndShowingDetails()
    {
        // The first details popup to finish after a show only sets the flag; while it is already
        // set, each finished popup is forwarded to PopUpStageDetails. Once set,
        // AnimationShowStageDetails stays inactive for later shows.
        if( m_bBackFromUpgradeShop )
            _PopUpStageDetails.EvEndShowingDetails( GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ) );

        m_bBackFromUpgradeShop = true;
    }

    private void EvBtnSpeedUpPressed()
    {
        // Stars are checked, then reduced by the cost and the hangar is sped up; 30 stars with a
        // cost of 20 leave 10.
        int nCost = Hangar.singleton.SpeedUpCost;
        if( SaveGame.CurrentNumCollectedStars >= Hangar.singleton.SpeedUpCost )
        {
            GameStatistics.ActionAfterShipsLost(GameStatistics.eShipLostAction.Stars);
            
			SaveGame.CurrentNumCollectedStars -= nCost;

            Hangar.singleton.SpeedUp();
        }
    }
	
	private void EvBtnStartGameDown(bool bPerformAction)
	{
		// A plane leaves the hangar on press, which shows the launch before it is confirmed; after
		// a mission has started, it is taken only when the press performs the action.
		if(!m_bStartMission || bPerformAction)
		{
			Hangar.singleton.NumPlanesInHangar--;
		}
		Hangar.singleton.EnableCounter = true;
		_DialogSelectStageAnimation._BtnCaptureInputFromStages.Visible = true;
		
		// Swaps the selected stage button to its pressed look.
		GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType )._Button._GameObjectOnTouchDown.SetActive( true );
		GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType )._Button._GameObjectOnTouchUp.SetActive( false );
	}
	
	private void EvBtnStartGameUp(bool bPerformAction)
	{
		// Released without launching: the plane goes back and input capture is removed, so 3
		// planes go to 2 on press and back to 3.
		if(!bPerformAction)
		{
			Hangar.singleton.NumPlanesInHangar++;
			_DialogSelectStageAnimation._BtnCaptureInputFromStages.Visible = false;
		}
		GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType )._Button._GameObjectOnTouchDown.SetActive( false );
		GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType )._Button._GameObjectOnTouchUp.SetActive( true );
	}

    private void EvBtnGameCenterPressed()
    {
        if( !GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Unlocked )
        {
            if( GameSettings.SelectedStageType != GameSettings.EStageType.NORMAL )
            {
                GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = false;
                GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
            }

            GameSettings.SelectedStage = m_nUnlockedStages;
        }
        else
            GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
		
		// A logged-in player goes to Game Center, otherwise to the ID-retrieval dialog; removing
		// before adding keeps one subscription each.
		if( IDServiceGameCenter.singleton.IsLoggedIn)
		{
	        FadeScreen.EventEndShowing -= EvEndFadingToGameCenter;
	        FadeScreen.EventEndShowing += EvEndFadingToGameCenter;
		}
		else // retrieve id service id
		{
			FadeScreen.EventEndShowing -= EvEndFadingToRetrieveIDServiceID;
	        FadeScreen.EventEndShowing += EvEndFadingToRetrieveIDServiceID;
		}
        FadeScreen.singleton.Visible = true;
        // Set so the return from these dialogs shows details at once.
        m_bBackFromUpgradeShop = true;
		
		if( EventBtnGameCenterPressed != null )
            EventBtnGameCenterPressed();
    }

    private void EvBtnGameCenterTournamentPressed()
    {
        if( !GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Unlocked )
        {
            if( GameSettings.SelectedStageType != GameSettings.EStageType.NORMAL )
            {
                GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = false;
                GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
            }

            GameSettings.SelectedStage = m_nUnlockedStages;
        }
        else
            GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
		
		// Logged in, the fade ends in EvEndFadingToGameCenterTournament, which opens
		// DialogTournamentGC.
		if( IDServiceGameCenter.singleton.IsLoggedIn)
		{
            FadeScreen.EventEndShowing -= EvEndFadingToGameCenterTournament;
			FadeScreen.EventEndShowing += EvEndFadingToGameCenterTournament;
		}
		else // retrieve id service id
		{
			FadeScreen.EventEndShowing -= EvEndFadingToRetrieveIDServiceID;
	        FadeScreen.EventEndShowing += EvEndFadingToRetrieveIDServiceID;
		}
        m_bBackFromUpgradeShop = true;
        
		FadeScreen.singleton.Visible = true;
		
		if( EventBtnGameCenterPressed != null )
            EventBtnGameCenterPressed();
    }
	
	private void EvBtnTournamentGCPressed()
	{
		// Same fallback as the other exits, but it goes to EvEndFadingToGameCenter without
		// checking login.
		if( !GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Unlocked )
        {
            if( GameSettings.SelectedStageType != GameSettings.EStageType.NORMAL )
            {
                GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = false;
                GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
            }

            GameSettings.SelectedStage = m_nUnlockedStages;
        }
        else
            GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
        
        FadeScreen.EventEndShowing += EvEndFadingToGameCenter;
        FadeScreen.singleton.Visible = true;
        m_bBackFromUpgradeShop = true;

		if( EventBtnGameCenterPressed != null )
            EventBtnGameCenterPressed();
	}

    private void EvBtnStagePressed( int nStage, GameSettings.EStageType eStageType )
    {
        // Gamepad focus moves to the stage switcher first; stage types other than the three listed
        // select nothing.
        GamePadSetFocus( _GamePadStageSwitcher );
		
		switch( eStageType )
		{
			case GameSettings.EStageType.BONUS:
				SelectBonusStage(nStage);
				break;
			case GameSettings.EStageType.NORMAL:
				SelectStage(nStage);
				break;
			case GameSettings.EStageType.TOURNAMENT:
				SelectTournament(nStage);
				break;
		}
    }
	
	void SelectStage( int nStage )
	{
        // Selecting a normal stage switches back to the normal leaderboard button.
        if( _BtnTournamentLeaderboards.Visible )
        {
            _BtnTournamentLeaderboards.Visible = false;
            _BtnLeaderboards.Visible = true;
        }
	
        if( !_Stages[nStage].Unlocked )
        {
            // remove exclamation mark
            if( nStage > 0 && _Stages[ nStage - 1 ].Completed )
            {
                PlayerPrefsWrapper.SetInt("CheckedWLS" + nStage, 1);
				
				if(m_eEnumeratorBlinking != null)
				{
					StopCoroutine(m_eEnumeratorBlinking);
					m_eEnumeratorBlinking = null;
					_Stages[nStage].StopBlinking();
				}
            }
			
			// With too few medals the message gives the shortfall, for example 12 needed and 9
			// owned gives 3; ID_M_028 is used when the previous stage is completed, ID_M_029
			// otherwise. With enough medals ID_M_090 is used.
			if (_Stages[nStage]._MedalsToUnlock > NumTotalMedals)
			{
				if(IsStageCompleted(nStage - 1, GameSettings.EStageType.NORMAL))
					m_strTextNotAvailable = string.Format(LocalizationManager.singleton.GetText("ID_M_028"), _Stages[nStage]._MedalsToUnlock - NumTotalMedals);
				else
					m_strTextNotAvailable = string.Format(LocalizationManager.singleton.GetText("ID_M_029"), _Stages[nStage]._MedalsToUnlock - NumTotalMedals);
			}
			else
				m_strTextNotAvailable = LocalizationManager.singleton.GetText("ID_M_090");
			
			GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = false;
			m_nSelectedStageIndex = nStage;
			GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
			GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = true;

            // Hiding starts the popup cycle; EvEndHidingDetails then applies the message and shows
            // details for the new selection.
            HideStageDetails();
            
			SetStartStageButtonState( ButtonStartGame.EState.NOT_AVAILABLE );
        }
        else if(nStage < m_nUnlockedStages)
        {
            m_bStagePressed = true;

            if (_Stages[nStage].ExclamationMarkVisible)
			{
                _Stages[nStage].ExclamationMarkVisible = false;
				
				// Visiting a stage with an exclamation mark also plays the hide clip of the
				// unlocked popup.
				PopUpJustUnlockedVisible = false;
			}

            GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = false;
            m_nSelectedStageIndex = nStage;
            GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
            GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = true;

            HideStageDetails();
            SetStartStageButtonState( Hangar.singleton.NumPlanesInHangar > 0 ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED );
			
			if(EventStageSelected != null)
				EventStageSelected();
        }
        
		// Moves to the selected stage, which is the old one if nothing changed.
		_StagesMover.MoveTo( GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType )._Root.localPosition );
	}
	
	void SelectBonusStage( int nStage )
	{
        if( _BtnTournamentLeaderboards.Visible )
        {
            _BtnTournamentLeaderboards.Visible = false;
            _BtnLeaderboards.Visible = true;
        }
	
		// Same rules as SelectStage without the blinking handling; a locked bonus stage also hides
		// the new-item mark.
		if(!_BonusStages[nStage].Unlocked)
		{
			if (_BonusStages[nStage]._MedalsToUnlock > NumTotalMedals)
			{
				if(IsStageCompleted(nStage - 1, GameSettings.EStageType.BONUS))
					m_strTextNotAvailable = string.Format(LocalizationManager.singleton.GetText("ID_M_028"), _BonusStages[nStage]._MedalsToUnlock - NumTotalMedals);
				else
					m_strTextNotAvailable = string.Format(LocalizationManager.singleton.GetText("ID_M_029"), _BonusStages[nStage]._MedalsToUnlock - NumTotalMedals);
			}
			else
				m_strTextNotAvailable = LocalizationManager.singleton.GetText("ID_M_090");
			
			GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = false;
			m_nSelectedStageIndex = nStage;
			GameSettings.SelectedStageType = GameSettings.EStageType.BONUS;
			GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = true;

            HideStageDetails();
			
			SetStartStageButtonState( ButtonStartGame.EState.NOT_AVAILABLE );
			
			EnableNewItemIndication( false );
		}
		else if(nStage < m_nUnlockedBonusStages)
        {
            m_bStagePressed = true;

            if (_BonusStages[nStage].ExclamationMarkVisible)
                _BonusStages[nStage].ExclamationMarkVisible = false;

            GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = false;
            m_nSelectedStageIndex = nStage;
            GameSettings.SelectedStageType = GameSettings.EStageType.BONUS;
            GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = true;

            HideStageDetails();
            SetStartStageButtonState( Hangar.singleton.NumPlanesInHangar > 0 ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED );

            if (EventStageSelected != null)
                EventStageSelected();
        }
        
		_StagesMover.MoveTo( GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType )._Root.localPosition );
    }
    
	void SelectTournament( int nStage)
	{
        // The tournament swaps in its own leaderboard button.
        _BtnTournamentLeaderboards.Visible = true;
        _BtnLeaderboards.Visible = false;
        GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = false;
        GameSettings.SelectedStageType = GameSettings.EStageType.TOURNAMENT;
        // For the tournament, SelectedStage holds the tournament level id and the index is fixed
        // at 0.
        GameSettings.SelectedStage = Tournament.singleton.LevelID();
        m_nSelectedStageIndex = 0; // zawsze 0
        GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ).Selected = true;

        // The popup is shown directly, without the hide and show cycle the other stage types use.
        _PopUpStageDetails.Show( GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ), PopUpStageDetails.EPopUpType.TOURNAMENT );
        GameSettings.SelectedDifficulty = EGameDifficulty.Default;
        TournamentStageData coStageData = GetStage( m_nSelectedStageIndex, GameSettings.SelectedStageType ) as TournamentStageData;

        _StagesMover.MoveTo( coStageData._Root.localPosition );
		
		_PopUpStageDetails.DotsVisible = false;
		
		// A newer store version opens the new-version dialog when the tournament is picked.
		if(SystemVersion.singleton.IsNewVersionInAppStore)
		{
			SystemVersion.singleton.ShowDialogNewGameVersion = true;
			DialogManager.singleton.ShowDialog("DialogNewVersion");
		}
		
        // Unlocked and active gives a plane-based state, unlocked but inactive gives
        // NOT_AVAILABLE, and locked gives DISABLED.
        if (coStageData.Unlocked)
        {
            if (coStageData.IsTournamentActive)
                SetStartStageButtonState( Hangar.singleton.NumPlanesInHangar > 0 ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED );
            else
                SetStartStageButtonState( ButtonStartGame.EState.NOT_AVAILABLE );
        }
        else
            SetStartStageButtonState( ButtonStartGame.EState.DISABLED );
	}
	
	private void EvEndShowingNavigationButtons()
	{
		// Removes itself, so it runs once per subscription made in InitTutorialComponents.
		_NavigationButtons._EvEndShowing -= EvEndShowingNavigationButtons;

        // The bestiary hint needs the button shown, the template set, no earlier bestiary press
        // and no hint already present.
        if (_BtnBestiary.Visible && _FxTutorialPressBtn != null && PlayerPrefsWrapper.GetInt("BtnBestiaryPressed", 0) == 0 && m_GOBestaryFxPressBtn == null)
		{
            m_GOBestaryFxPressBtn = Instantiate(_FxTutorialPressBtn, _BtnBestiary.transform.position, _FxTutorialPressBtn.transform.rotation) as GameObject;
            m_GOBestaryFxPressBtn.transform.parent = _BtnBestiary.transform;
		}

        // The new-version dialog takes priority; otherwise the nightmare popup appears once, after
        // stage index 7 is completed, because its pref is set to 0 here.
        if (SystemVersion.singleton.ShowDialogNewGameVersion || SystemVersion.singleton.ShowDialogNewNewsVersion)
            DialogManager.singleton.ShowDialog("DialogNewVersion");
        else if (_Stages[7].Completed && PlayerPrefsWrapper.GetInt("ShowNightmareUnlocked", 1) == 1)
        {
            EnableNavigationButtons(false);
            m_bLockShowingMissionDetails = true;
            HideStageDetails();
            PlayerPrefsWrapper.SetInt("ShowNightmareUnlocked", 0);
            _DialogNightmareUnlocked.Visible = true;
            SetStartStageButtonState(ButtonStartGame.EState.DISABLED);
            FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
            FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
            _BtnShowAds.Visible = false;
        }
	}
	
	private void EvTutorialEndShowingNavigationButtons()
	{
        // Turns input back on, which was blocked in the hangar-waiting tutorial mode, and removes
        // this one-shot handler.
        GameInput.IsActive = true;
		_NavigationButtons._EvEndShowing -= EvTutorialEndShowingNavigationButtons;
		
		// tutorial stuff start
		if(_FxTutorialPressBtn)
		{
			// The hint is created at the shop button's position; EvBtnShopPressed switches it off.
			m_GOTutorialFxPressBtn = Instantiate (_FxTutorialPressBtn, _BtnUpgradeShop.transform.position, _FxTutorialPressBtn.transform.rotation) as GameObject;
		}
		EnableNewItemIndication(true);
	}
	#endregion
	
    #region fade screen events
	private void EvEndFadingReinit()
	{
		FadeScreen.EventEndShowing -= EvEndFadingReinit;
		
		// Makes the next Start show this dialog directly, then the loading screen takes over.
		PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
		
		LevelLoadingScreen.singleton.Visible = true;
	}
	
    private void EvEndFadingToStage()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToStage;

        HideDialog();
        // The news dialog opens without its next button on the way into the stage, then the fade
        // clears.
        m_CODialogNews._BtnNext.SetActive( false );
        TSingleton<DialogManager>.singleton.ShowDialog( "DialogNews" );
        TSingleton<FadeScreen>.singleton.Visible = false;
    }
	
	private void EvEndFadingToShop()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToShop;

        TSingleton<DialogManager>.singleton.ShowDialog("DialogUpgradeShop");
		
		// The shop ad appears only outside the tutorial.
		if(m_nShowTutorial == (int)TutorialMode.Normal)
			IDAdsManager.ShowAd( "UpgradeShop" );

        HideDialog();
		// The details popup is reset so a later ShowDialog starts from NONE.
		_PopUpStageDetails.SetVisible( PopUpStageDetails.EPopUpType.NONE );
        TSingleton<FadeScreen>.singleton.Visible = false;
	}

    public void EvEndFadingToMainMenu()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToMainMenu;

        // remove exclamation mark
        for (int i = 0; i < 9; ++i)
        {
            if (_Stages[i].JustUnlocked)
            {
                _Stages[i].JustUnlocked = false;
                _Stages[i].HideExclamationMark();
				_Stages[i].HideJustUnlockedFx();
            }
        }

        // remove exclamation mark
        for (int i = 0; i < 1; ++i)
        {
            if (_BonusStages[i].JustUnlocked)
            {
                _BonusStages[i].JustUnlocked = false;
                _BonusStages[i].HideExclamationMark();
				_BonusStages[i].HideJustUnlockedFx();
            }
        }

        Application.LoadLevel("MainMenu");
    }

    public void EvEndFadingToBestary()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToBestary;

        // remove exclamation mark
        for (int i = 0; i < 9; ++i)
        {
            if (_Stages[i].JustUnlocked)
            {
                _Stages[i].JustUnlocked = false;
                _Stages[i].HideExclamationMark();
				_Stages[i].HideJustUnlockedFx();
            }
        }

        // remove exclamation mark
        for (int i = 0; i < 1; ++i)
        {
            if (_BonusStages[i].JustUnlocked)
            {
                _BonusStages[i].JustUnlocked = false;
                _BonusStages[i].HideExclamationMark();
				_BonusStages[i].HideJustUnlockedFx();
            }
        }
        // The scene name is "Bestiary" plus the platform file extension from GameSettings.
        string sBestiary = "Bestiary" + GameSettings.FileNameExtension;
        Application.LoadLevel(sBestiary);
    }
    #endregion

	
    private void EvDialogUpgradeShopEndHiding()
    {
        // Marks the return from the shop and asks DialogManager to show this dialog by its
        // GameObject name, so ShowDialog and Init run again.
        m_bBackFromUpgradeShop = true;
        TSingleton<DialogManager>.singleton.ShowDialog( name );
    }

    private void EvFadeScreenEndHiding()
    {
        // One-shot: ShowDialog re-adds it each time.
        FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;

        // On a return, unlock effects and details appear once the fade has cleared.
        if( m_bBackFromUpgradeShop )
        {
            ShowStageJustUnlocked();
            ShowStageDetailsNow();
        }

        if (EventDialogActivated != null)
            EventDialogActivated();
    }

    private void EvEndHidingDetails()
    {
		// The pending message is applied once and emptied, so the next hide does not repeat it.
		if(!string.IsNullOrEmpty(m_strTextNotAvailable))
		{
			_BonusStageLockedText.text = m_strTextNotAvailable;
			m_strTextNotAvailable = string.Empty;
		}
		
        // Reloads the stored difficulty for the new selection before the popup shows.
        UpdateDetails( m_nSelectedStageIndex );

        // dzwiek najeznia
        if( m_bStagePressed )
            _SfxDetailsFadeIn.Play();

        // Details stay hidden while an overlay holds the lock.
        if( !m_bLockShowingMissionDetails )
            ShowStageDetails();
    }

    private void EvEndFadingToRetrieveIDServiceID()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToRetrieveIDServiceID;
        // Hides this dialog before passing it to listeners.
        HideDialog();

		if( EventEndFadingToRetrieveIDServiceId != null )
			EventEndFadingToRetrieveIDServiceId(this);			
    }
	
	private void EvEndFadingToGameCenter()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToGameCenter;

        HideDialog();

		if( EventEndFadingToGameCenter != null )
			EventEndFadingToGameCenter(this);			
	}
	
	private void EvEndFadingToGameCenterTournament()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToGameCenterTournament;

        HideDialog();
        // The tournament dialog opens and the fade clears here, after listeners are told.
        TSingleton<DialogManager>.singleton.ShowDialog( "DialogTournamentGC" );
		
		if( EventEndFadingToGameCenterTournament != null )
			EventEndFadingToGameCenterTournament(this);			

        TSingleton<FadeScreen>.singleton.Visible = false;
	}
	
    private IEnumerator DelayStartStage()
    {
        // Waits one frame, hides, makes the fade fully visible at once and then fades it out over
        // _FadeTimeToStage (0.2 s by default).
        yield return null;
        
		HideDialog();

        TSingleton<FadeScreen>.singleton.SetVisble( true );

        if( EventStartStage != null )
            EventStartStage();

        TSingleton<FadeScreen>.singleton.SetFadeTime( _FadeTimeToStage );
        TSingleton<FadeScreen>.singleton.Visible = false;
    }
	
	private void EvBtnAdsForShipPressed()
	{
		GameStatistics.ActionAfterShipsLost(GameStatistics.eShipLostAction.Ad);
		
		// With the remove-ads purchase the ad call runs and the reward event fires at once, with
		// no panel shown.
		if(BillingManager.IAPRemoveAds)
		{
			IDAdsManager.ShowAd("AdsForShip");
			if(EventNewPlaneFromAd != null)
				EventNewPlaneFromAd("AdsForShip", true);
		}
		else
		{
			bool bIsAdvertAvailable = IDAdsManager.IsAdvertAvailable("AdsForShip");
			Debug.Log("AdForShip available: " + bIsAdvertAvailable);
			
			// Offline shows NoInternet; online without an ad shows NA; online with an ad shows
			// Watch.
			_FullScreenAdsNoInternet.SetActive(!SystemManager.IsInternetConnection);
			_FullScreenAdsNA.SetActive(!bIsAdvertAvailable && SystemManager.IsInternetConnection);
			_FullScreenAdsWatch.SetActive(bIsAdvertAvailable && SystemManager.IsInternetConnection);
			_FullScreenAdsThanks.SetActive(false);
			
			EnableNavigationButtons(false);
			
            _DialogFullScreenAds.Visible = true;
            m_bLockShowingMissionDetails = true;
			
            HideStageDetails();
			
			FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
			FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
            _BtnShowAds.Visible = false;
			
			if(EventBtnShipsForAdsPressed != null)
				EventBtnShipsForAdsPressed();
		}
	}
	
	
	private void EvBtnAdsForShipNAPressed()
	{
		// The NA button opens the same overlay: NoInternet offline, NA otherwise.
		_FullScreenAdsNoInternet.SetActive(!SystemManager.IsInternetConnection);
		_FullScreenAdsNA.SetActive(SystemManager.IsInternetConnection);
		_FullScreenAdsWatch.SetActive(false);
		_FullScreenAdsThanks.SetActive(false);
		
		EnableNavigationButtons(false);
		
        _DialogFullScreenAds.Visible = true;
        m_bLockShowingMissionDetails = true;
		
        HideStageDetails();
		
		FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
		FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
        _BtnShowAds.Visible = false;
	}
	
	private void EvBtnPollVoteYESPressed()
	{
		// Each stage accepts one vote per device, kept in the "_voted" pref.
		if(PlayerPrefsWrapper.GetInt("poll_level" + m_nPollSelectedStage + "_voted", 0) == 1)
			return;
		
		PlayerPrefsWrapper.SetInt("poll_level" + m_nPollSelectedStage + "_voted", 1);
		HerokuStatistics.CounterInc("counter:poll_level" + m_nPollSelectedStage);
		
		int nVotes = 0;
		// The local vote count defaults to "1" and is increased by one, so "4" becomes "5"; an
		// unparsable value stays as it is.
		if(int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + m_nPollSelectedStage, "1"), out nVotes))
		{
			nVotes++;
			PlayerPrefsWrapper.SetString("poll_level" + m_nPollSelectedStage, nVotes.ToString());
		}
		
		// m_nPollSelectedStage is one-based, so minus one is the same stage's index; the bar is
		// redrawn and the unlocked marker hidden.
		InitPollBar(m_nPollSelectedStage - 1, GetStage( m_nPollSelectedStage - 1, GameSettings.SelectedStageType ).NumVotesToUnlock);
		GetStage( m_nPollSelectedStage - 1, GameSettings.SelectedStageType ).SetMarkerUnlockedVisible( false, _FxStageUnlocked );
		
		// If the vote reaches the target, the stage counts as unlocked and its entry is
		// re-initialised.
		if(TryUnlockStage(m_nPollSelectedStage))
		{
			++m_nUnlockedStages;
			GetStage( m_nPollSelectedStage - 1, GameSettings.SelectedStageType ).Init( m_nPollSelectedStage, this, GameSettings.EStageType.NORMAL );
		}
	}
	
	private void EvNewPlaneFromAd(string strLocation, bool bSuccess)
	{
		// Only a successful AdsForShip video hides all panels and the overlay at once, then shows
		// thanks a frame later.
		if(strLocation == "AdsForShip" && bSuccess)
		{
			_FullScreenAdsNoInternet.SetActive(false);
			_FullScreenAdsNA.SetActive(false);
			_FullScreenAdsWatch.SetActive(false);
			_FullScreenAdsThanks.SetActive(false);
			
			EnableNavigationButtons(false);
			_DialogFullScreenAds.SetVisible(false);
			
			StartCoroutine(DelayShowAdThanks());			
		}
	}
	
	IEnumerator DelayShowAdThanks()
	{
		// Waits one frame after SetVisible(false) before showing the thanks panel again.
		yield return null;

        _FullScreenAdsThanks.SetActive(true);
        m_bLockShowingMissionDetails = true;

        HideStageDetails();
        _DialogFullScreenAds.Visible = true;
		
		// The start button is held at NOT_AVAILABLE while thanks is shown.
		SetStartStageButtonState( ButtonStartGame.EState.NOT_AVAILABLE );
		FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
		FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
        _BtnShowAds.Visible = false;
		
	}	
	
	private void EvBtnFullscreenAdsBack()
	{
        // Undoes an ads overlay; reselecting the current stage rebuilds the start button and ads
        // state.
        m_bLockShowingMissionDetails = false;
        
		EnableNavigationButtons( true );
		EnableNewItemIndication(IndicatorVisible);
        _DialogFullScreenAds.Visible = false;
		
		EvBtnStagePressed( m_nSelectedStageIndex, GameSettings.SelectedStageType );
        ShowStageDetails();
		
		FXManager.SetFxEnabled(true, m_GOBestaryFxPressBtn);
		FXManager.SetFxEnabled(true, m_GOAdsFxPressBtn);
	}
	
	private void EvBtnFullscreenAdsShow()
	{
        // Stops every coroutine on this component, including the blinking one, before the music
        // fades and the overlay closes.
        StopAllCoroutines();
        
        MainMenuMusicManager.singleton.FadeOut();

        EvBtnFullscreenAdsBack();

        StartCoroutine( DelayShowAdForShip() );
	}
	
	private IEnumerator DelayShowAdForShip()
    {
	    // The launch flag blocks a second ad until the app resumes.
	    if (!m_bFullScreenAdsLaunched)
	    {
	        GameInput.IsActive = false;
	        // Waits 1 s before the ad unless remove-ads was bought.
	        if (!BillingManager.IAPRemoveAds)
	            yield return new WaitForSeconds(1.0f);
	
	        m_bFullScreenAdsLaunched = true;
	
            if( EventBtnShowAdsPressed != null )
                EventBtnShowAdsPressed();

            _DialogFullScreenAds.SetVisible( false );

	        // Input comes back after the frame ends, then the ad is shown; with remove-ads the
	        // reward event fires directly.
	        yield return new WaitForEndOfFrame();
	        GameInput.IsActive = true;

	        if (IDAdsManager.singleton)
	        {
	            IDAdsManager.ShowAd("AdsForShip");
				
				if(BillingManager.IAPRemoveAds)
				{
					if(EventNewPlaneFromAd != null)
						EventNewPlaneFromAd("AdsForShip", true);
				}
	        }
        }
	    yield return 0;
    }

	private IEnumerator ShowCloudSyncPopup()
	{
	    // Input is blocked 0.8 s before the popup and 0.5 s after it appears.
	    GameInput.IsActive = false;
	
	    yield return new WaitForSeconds(0.8f);
		
		_DialogCloudSync.Visible = true;
		
		EnableNavigationButtons( false );
		m_bLockShowingMissionDetails = true;
		HideStageDetails();
		// The start button is set directly here, without SetStartStageButtonState and its ads
		// rules.
		_BtnStartStage.State = ButtonStartGame.EState.NOT_AVAILABLE;
		SetStartCoopButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
		_BtnShowAds.Visible = false;

		FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
		
    	yield return new WaitForSeconds(0.5f);
		
		GameInput.IsActive = true;
	}
	
	private void InitVIPs()
	{
		// All markers go off, then only the promotion's VIP stage is marked: stage 3 lights
		// m_Vips[2].
		for(int i=0; i<m_Vips.Length; i++)
		{
			m_Vips[i].SetActive(false);
		}
		if( Promocje.singleton && Promocje.singleton.isVipAvailable() ) {
			int nStage = Promocje.singleton.getVipStage() - 1;
			if( nStage >= 0 && nStage < m_Vips.Length ) {
				m_Vips[nStage].SetActive( true );
			}
		}
	}
	
	private void InitStages()
	{
		// The counters restart at zero because each Init re-counts from stage data.
		m_nUnlockedStages = 0;
        m_nUnlockedBonusStages = 0;
		
        for (int i = 0; i < _Stages.Length; ++i)
        {
            // Stage numbers passed to Init are one-based.
            _Stages[i].Init(i + 1, this, GameSettings.EStageType.NORMAL);

            if (_Stages[i].Unlocked)
                ++m_nUnlockedStages;
            
            // Any stage showing an exclamation mark replays the unlocked popup, and the last such
            // stage sets its text.
            if( _Stages[i].ExclamationMarkVisible )
            {
                _TextAnimPopUpStageJustUnlocked.text = string.Format(LocalizationManager.singleton.GetText("ID_STAGE_UNLOCKED"), (i + 1).ToString("D2"));
                PopUpJustUnlockedVisible = true;
            }
        }

        // Handles only the first locked stage whose predecessor is completed, then breaks: at most
        // one medal unlock per Init.
        for (int i = 1; i < _Stages.Length; ++i)
        {
            if (!_Stages[i].Unlocked && _Stages[i - 1].Completed)
			{
				// czy mozna odblokowac przez pkt - _Stages[i]._MedalsToUnlock
                if( NumTotalMedals >= _Stages[i]._MedalsToUnlock && !_Stages[i].IsUnlockedByPoll && !_Stages[i]._CommingSoon )
                {
                    // Medal unlocking skips poll and coming-soon stages; those blink instead
                    // unless the player has already pressed them.
                    _Stages[i].SetJustUnlocked();
                    ++m_nUnlockedStages;
                }
                else
                {
                    // migajacy znaczek
					if( PlayerPrefsWrapper.GetInt(  "CheckedWLS" + i, 0 ) == 0 )
					{
						if(m_eEnumeratorBlinking != null)
							StopCoroutine( m_eEnumeratorBlinking );

						// The enumerator is stored as the coroutine starts, so it can be stopped
						// later.
						StartCoroutine(m_eEnumeratorBlinking = _Stages[i].StartBlinking( 1.5f ) );
					}
                }

                break;
            }
        }
		
		for (int i = 0; i < _Stages.Length; ++i)
		{
			// Each poll stage still locked and not coming soon is offered to TryUnlockStage, which
			// may unlock it from stored votes.
			if(_Stages[i].IsUnlockedByPoll && !_Stages[i].Unlocked && !_Stages[i]._CommingSoon)
			{
				if(TryUnlockStage(i+1))
				{
					++m_nUnlockedStages;
				}
			}
		}

		for (int i = 0; i < _Stages.Length; ++i)
		{
			// Coming-soon poll stages only have their vote progress updated.
			if(_Stages[i].IsUnlockedByPoll && _Stages[i]._CommingSoon)
				UpdateCommingSoonStageIcon(i+1);
		}

        for( int i = 0; i < _BonusStages.Length; ++i )
        {
            _BonusStages[i].Init( i+1, this, GameSettings.EStageType.BONUS );

            if( _BonusStages[i].Unlocked )
                ++m_nUnlockedBonusStages;
        }

        // Only the first locked bonus stage is checked: it unlocks when medals suffice, with no
        // predecessor rule.
        for (int i = 0; i < _BonusStages.Length; ++i)
        {
            if (!_BonusStages[i].Unlocked)
            {
                if( NumTotalMedals >= _BonusStages[i]._MedalsToUnlock )
				{
                    _BonusStages[i].SetJustUnlocked();
                    ++m_nUnlockedBonusStages;
				}
                break;
            }
        }
		
		for( int i = 0; i < _TournamentStages.Length; ++i )
        {
			_TournamentStages[i].Init( i+1, this, GameSettings.EStageType.TOURNAMENT );
			
            // Remove-then-add keeps one state-change subscription per Init.
            _TournamentStages[i].EventTournamentChangedState -= EvTournamentStateChanged;
            _TournamentStages[i].EventTournamentChangedState += EvTournamentStateChanged;
		}
		
		// Server data and friend lists re-check tournament unlocks; both subscriptions are removed
		// in OnDestroy.
		Tournament.EventServerDataCompleted -= EvTournamentServerDataCompleted;
        Tournament.EventServerDataCompleted += EvTournamentServerDataCompleted;

        FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvRefreshTournamentUnlocked;
        FriendsManager.EventRetrieveAllAppFriendsCompleted += EvRefreshTournamentUnlocked;
    }
	
	/// <summary>
	/// Retries the poll unlock for stages 6 and 7 and counts each success.
	/// </summary>
	public void TryUnlockStages()
	{
		if(TryUnlockStage(6))
			++m_nUnlockedStages;
		if(TryUnlockStage(7))
			++m_nUnlockedStages;
    }
	
	private bool TryUnlockStage(int nStageNr)
	{
		// nStageNr is one-based, so the pref key uses the previous stage while GetStage(nStageNr -
		// 1) is the stage itself. The previous stage must have status 2 and the medal requirement
		// must be met.
		if(PlayerPrefsWrapper.GetInt("Stage"+(nStageNr-1)+"Status", 0) == 2 && GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumMedalsToUnlock <= MissionsManager.singleton.GetMissionsCompletedNum())
		{			
			// A stage already at status 2 counts as unlocked with no vote check.
			if(PlayerPrefsWrapper.GetInt("Stage"+nStageNr+"Status", 0) != 2)
			{
				int nVotes = 0;
				// Votes default to "1"; an unparsable value returns false.
				if(int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + nStageNr, "1"), out nVotes))
				{
					// Reaching the target marks the stage voted, hides its progress, and sets
					// just-unlocked only if its status is still 0.
					if(nVotes >= GetStage (nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock)
					{
						PlayerPrefsWrapper.SetInt("poll_level" + nStageNr + "_voted", 1);
						GetStage( nStageNr - 1, GameSettings.EStageType.NORMAL ).SetProgressUnlockVisible( false, 0.0f );
						if(PlayerPrefsWrapper.GetInt("Stage"+nStageNr+"Status", 0) == 0)
						{
                            GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetJustUnlocked();
						}
						return true;
					}
					else
					{
						// Short of the target, progress shows votes over target, for example 3 of
						// 10 gives 0.3, and the status key is deleted.
						GetStage( nStageNr - 1, GameSettings.EStageType.NORMAL ).SetProgressUnlockVisible( true, (float)nVotes / (float)GetStage (nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock );
						PlayerPrefsWrapper.DeleteKey("Stage"+nStageNr+"Status");
						return false;
					}
				}
				else
					return false;
				
			}
			else
				return true;
		}
		else
		{
			// When the conditions are not met, the progress display is hidden.
			GetStage( nStageNr - 1, GameSettings.EStageType.NORMAL ).SetProgressUnlockVisible( false, 0.0f );
			return false;
		}		
	}
	
	/// <summary>
	/// Same checks as TryUnlockStage, but nothing is unlocked: enough votes show full progress.
	/// </summary>
	private bool UpdateCommingSoonStageIcon(int nStageNr)
	{
		if(PlayerPrefsWrapper.GetInt("Stage"+(nStageNr-1)+"Status", 0) == 2 && GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumMedalsToUnlock <= MissionsManager.singleton.GetMissionsCompletedNum())
		{			
			if(PlayerPrefsWrapper.GetInt("Stage"+nStageNr+"Status", 0) != 2)
			{
				int nVotes = 0;
				if(int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + nStageNr, "1"), out nVotes))
				{
					if(nVotes >= GetStage (nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock)
					{
						PlayerPrefsWrapper.SetInt("poll_level" + nStageNr + "_voted", 1);
						GetStage( nStageNr - 1, GameSettings.EStageType.NORMAL ).SetProgressUnlockVisible( true, 1.0f );
						return true;
					}
					else
					{
						GetStage( nStageNr - 1, GameSettings.EStageType.NORMAL ).SetProgressUnlockVisible( true, (float)nVotes / (float)GetStage (nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock );
						PlayerPrefsWrapper.DeleteKey("Stage"+nStageNr+"Status");
						return false;
					}
				}
				else
					return false;
				
			}
			else
				return true;
		}
		else
		{
			GetStage( nStageNr - 1, GameSettings.EStageType.NORMAL ).SetProgressUnlockVisible( false, 0.0f );
			return false;
		}		
	}
	
	private void InitPollBar(int nStageIndex, int nNumVotesToUnlock)
	{
		// Votes default to "1"; the same target fills the bar and drives the text.
		int nNumVotes = nNumVotesToUnlock;
		int nVotesDone = 0;
		m_nPollSelectedStage = nStageIndex + 1;
		
		int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + m_nPollSelectedStage, "1"), out nVotesDone);
		
		// The fill is clamped to the range 0.15 to 1: 10 of 100 votes gives 0.1, shown as 0.15.
		float nFillAmount = Mathf.Max(0.01f, Mathf.InverseLerp(0, nNumVotes, Mathf.Min (nVotesDone, nNumVotesToUnlock)));
		nFillAmount = Mathf.Clamp(nFillAmount, 0.15f, 1.0f);
		m_PollBar.transform.localScale = new Vector3(1.0f, nFillAmount, 1.0f);
		
		// The displayed votes stop 3 short of the target: 100 of 100 shows 97, "97%" and 3 to go.
		nVotesDone = Mathf.Clamp (nVotesDone, 0, nNumVotes - 3);

		m_PollResultText.text = Mathf.FloorToInt(Mathf.InverseLerp(0, nNumVotes, nVotesDone) * 100) + "%  ";
		// The percentage sits at the bar's right edge, offset by -1 on z.
		m_PollResultText.transform.position = m_PollBar.renderer.bounds.center + Vector3.right * m_PollBar.renderer.bounds.size.x * 0.5f + new Vector3(0, 0, -1);
		
		// The stored ids are reformatted with the sector number and colored counts.
		m_PollSectorText.text = string.Format(LocalizationManager.singleton.GetText(m_orgPollSectorText), (nStageIndex+1));
		m_PollPilotsText.text = string.Format(LocalizationManager.singleton.GetText(m_orgPilotsText), "<color=#f7ca4d>" + nVotesDone + "</color>");
		m_PollToGoText.text = string.Format(LocalizationManager.singleton.GetText(m_orgToGoText), "<color=#b0fbef>" + (nNumVotes - nVotesDone) + "</color>");
	}
	
	#region popup
	bool PopUpJustUnlockedVisible
    {
		// Reports whether a clip is playing, not which one, so it is true during the hide clip as
		// well.
		get { return _AnimPopUpStageJustUnlocked.isPlaying; }
        set
        {
            string strAnimName = value ? _AnimClipPopUpStageJustUnlockedShow.name : _AnimClipPopUpStageJustUnlockedHide.name;

            // Rewinding first replays the clip from the start even if it is already playing.
            _AnimPopUpStageJustUnlocked.Rewind(strAnimName);
            _AnimPopUpStageJustUnlocked.Play(strAnimName);
        }
    }
	#endregion
	
	public void AskForReview()
	{
		StartCoroutine(DelayedAskForReview());
	}

	IEnumerator DelayedAskForReview()
	{
		// After 1 s the prompt appears only at value 2, and the value is then set to 1, so it
		// appears once.
		yield return new WaitForSeconds(1.0f);
		if(AskForReviewActivated > 0)
		{
			string strTitle = LocalizationManager.singleton.GetText("ID_M_091");
			string strMessage = LocalizationManager.singleton.GetText("ID_M_092");
			if(AskForReviewActivated == 2)
				IDEtceteraWrapper.AskForReview(0, 0.0f, 24.0f, strTitle, strMessage, "YOUR_APP_STORE_ID", false);
			AskForReviewActivated = 1;
		}
	}

    void EvTournamentStateChanged( TournamentStageData coStageData )
    {
        // Only changes the button while the tournament is selected, with the same three-way rule
        // as SelectTournament.
        if( GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT )
        {
            if( coStageData.Unlocked )
            {
                if( coStageData.IsTournamentActive )
                    SetStartStageButtonState( Hangar.singleton.NumPlanesInHangar > 0 ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED );
                else
                    SetStartStageButtonState( ButtonStartGame.EState.NOT_AVAILABLE );
            }
            else
                SetStartStageButtonState( ButtonStartGame.EState.DISABLED );
        }
    }
	
	void EvTournamentServerDataCompleted()
    {
        // Re-checks the unlock state of each tournament entry when server data arrives.
        for( int i = 0; i < _TournamentStages.Length; ++i )
            _TournamentStages[i].CheckUnlocked();
    }

    void EvRefreshTournamentUnlocked(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
    {
        for( int i = 0; i < _TournamentStages.Length; ++i )
            _TournamentStages[i].CheckUnlocked();

        // After friends load, a selected tournament gets its start button refreshed with the same
        // rule.
        if (GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT)
        {
            TournamentStageData coStageData = GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType) as TournamentStageData;
            if (coStageData.Unlocked)
            {
                if (coStageData.IsTournamentActive)
                    SetStartStageButtonState(Hangar.singleton.NumPlanesInHangar > 0 ? ButtonStartGame.EState.ACTIVE : ButtonStartGame.EState.DISABLED);
                else
                    SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
            }
            else
                SetStartStageButtonState(ButtonStartGame.EState.DISABLED);
        }
    }

    void EvGamePadDifficultySwitch( bool bNextDiff )
    {
        if( bNextDiff )
            EvBtnNextDifficultyPressed();
        else
            EvBtnPrevDifficultyPressed();
    }

    void EvGamePadStageSwitch( TDialogComponent coDialogComponent )
    {
        // Reuses the click dispatch with touch id -1 and no camera.
        if( coDialogComponent != null )
            ButtonPressed( coDialogComponent, -1, null );
    }

    void EvDialogRetrieveIDServiceIdEndFadingToSelectStage()
    {
        // Each return handler calls ShowDialog, which runs Init again, before clearing the fade.
        ShowDialog();
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    void EvDialogAddFriendEndFadingToSelectStage()
    {
        ShowDialog();
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    void EvDialogGameCenterEndFadingToSelectStage()
    {
        ShowDialog();
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    void EvDialogStageFriendsToBeatEndFadingToSelectStage()
    {
        ShowDialog();
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    void EvDialogTournamentGCEndFadingToSelectStage()
    {
        ShowDialog();
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

	private bool IndicatorVisible
    {
        get {
			bool bHasAnyDiscountAvailable = Promocje.singleton ? Promocje.singleton.IsAnyDiscountAvailable : false;
			// Needs m_CODialogUpgradeShop, which Start sets; true for an affordable new item, a
			// discount or a gift ready to collect.
			return m_CODialogUpgradeShop.IsNewThingToBuy( SaveGame.CurrentNumCollectedStars ) || bHasAnyDiscountAvailable || ( GiftsManager.singleton.Unlocked && GiftsManager.singleton.IsReadyToCollectGift );
		}
    }

    public void EnableNewItemIndication(bool bEnabled)
    {
        // Skipped when no mark object is assigned.
        if(_NewItemExclamationMark != null)
            _NewItemExclamationMark.SetActive(bEnabled);
    }
	
	[ContextMenu("MoveItems")]
	public void MoveItems()
	{
		// Editor menu action that rotates _Components right by one: [A,B,C] becomes [C,A,B]; an
		// empty array cannot be rotated.
		List<TDialogComponent> components = new List<TDialogComponent>(_Components);
		components.RemoveAt(components.Count - 1);
		components.Insert(0, _Components[_Components.Length - 1]);
		_Components = components.ToArray();
	}

    /// <summary>
    /// Calls are compiled only when DEBUG_DIALOG_SELECT_STAGE is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_DIALOG_SELECT_STAGE")]
    private void Log( string strLog )
    {
        Debug.Log( GetType().Name + " -> " + strLog );
    }
    #endregion
    #endregion
}
