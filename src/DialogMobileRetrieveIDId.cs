/*
 * Gates the leaderboards behind sign-in. When shown, it checks the connection, platform sign-in
 * and service sign-in in that order and shows one of four fade panels: no connection, not signed
 * in, please wait or register. Once the service reports a login, it fades out and hands off to the
 * leaderboard screens. Service and platform events subscribed in RegisterEvents re-run the same
 * check as results arrive, and UnregisterEvents removes them on hide and destroy. Every exit goes
 * through a FadeScreen fade whose end handler hides this dialog and raises one of the static
 * events.
 */
using UnityEngine;

public class DialogMobileRetrieveIDId : TDialog
{
	[Header( "State Please Wait" )]
	public DialogFadeInOut _FadeStatePleaseWait;

	[Header( "State Not Logged In To GC" )]
	public DialogFadeInOut _FadeStateNotLoggedInToGC;
	
	public TextMesh _TxtYourScore;

	[Header( "State Register" )]
	public DialogFadeInOut _FadeStateRegister;

	[Header( "State No Internet Connection" )]
	public DialogFadeInOut _FadeStateNoInternetConnection;


	/// <summary>
	/// Set at the end of Start, so a resume from background re-checks the state only after the
	/// dialog has been set up and hidden.
	/// </summary>
	bool m_bStartPerformed = false;

	/// <summary>
	/// True between ShowDialog and HideDialog.
	/// </summary>
	bool m_bDialogShown = false;


	// EVENT
	public static event System.Action EventEndFadingToDialogSelectStage;
	public static event System.Action EventEndFadingToDialogGameCenter;
	public static event System.Action EventEndFadingToDialogGameCenterTournament;


	// EVENTS

	public override void Awake()
	{
		base.Awake();

		// The stage selection screen opens this dialog through this static event, which is
		// unsubscribed in OnDestroy.
		DialogSelectStage.EventEndFadingToRetrieveIDServiceId += EvDialogSSMBtnGameCenterPressed;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();

		DialogSelectStage.EventEndFadingToRetrieveIDServiceId -= EvDialogSSMBtnGameCenterPressed;
		
		UnregisterEvents();
	}
	
	protected override void Start()
	{
		base.Start();
		
		HideDialogNow();
		base.enabled = false;

		m_bStartPerformed = true;
	}

	void OnApplicationPause( bool bPause )
	{
		// Runs only on resume (bPause false), since the connection or platform sign-in may have
		// changed while the app was in the background.
		if ( !bPause && m_bStartPerformed && m_bDialogShown )
		{
			UpdateDialogState();
		}
	}

	void RegisterEvents()
	{
		// Clearing first keeps one subscription per handler even when ShowDialog runs again while
		// the dialog is already shown.
		UnregisterEvents();

		SystemManager.EventEndRefreshingInternetConnection		+= EvInternetConnectionChanged;

		IDServiceGameCenter.EventLogInSuccess 					+= EvLogInToIDServiceSuccess;
		IDServiceGameCenter.EventLogInFailed					+= EvLogInToIDServiceFailed;
		IDServiceGameCenter.EventStartLoggingIn					+= EvStartLoggingIn;

		IDServiceGameCenter.EventRegisterSuccess				+= EvRegisterToIDServiceSuccess;
		IDServiceGameCenter.EventRegisterFailed					+= EvRegisterToIDServiceFailed;

		IDGameCenterWrapper.EventPlatformLogInCanceled			+= EvEvLogInGCCanceled;
	}

	void UnregisterEvents()
	{
		// Also removes handlers that are subscribed elsewhere (the platform login failure, the
		// register panel and both fade handlers), so after hiding, the end of a fade no longer
		// triggers them.
		SystemManager.EventEndRefreshingInternetConnection		-= EvInternetConnectionChanged;

		IDServiceGameCenter.EventLogInSuccess 					-= EvLogInToIDServiceSuccess;
		IDServiceGameCenter.EventLogInFailed					-= EvLogInToIDServiceFailed;
		IDServiceGameCenter.EventStartLoggingIn					-= EvStartLoggingIn;

		IDServiceGameCenter.EventRegisterSuccess				-= EvRegisterToIDServiceSuccess;
		IDServiceGameCenter.EventRegisterFailed					-= EvRegisterToIDServiceFailed;

		IDGameCenterWrapper.EventPlatformLogInCanceled			-= EvEvLogInGCCanceled;
		IDGameCenterWrapper.EventPlatformLogInFailed			-= EvPlatformLogInToGCFailed;

		_FadeStateRegister._EvEndShowing						-= EvEndShowingStateRegister;

		FadeScreen.EventEndShowing								-= EvEndFadingToLeaderboards;
		FadeScreen.EventEndShowing								-= EvEndFadingToDialoSelectStage;
	}

	void EvStartLoggingIn()
	{
		UpdateDialogState();
	}

	public override void ShowDialog()
	{
		base.ShowDialog();
		m_bDialogShown = true;
		RegisterEvents();

		// All four panels start hidden before the state check picks one of them.
		_FadeStatePleaseWait				.SetVisible( false );
		_FadeStateNotLoggedInToGC			.SetVisible( false );
		_FadeStateRegister					.SetVisible( false );
		_FadeStateNoInternetConnection		.SetVisible( false );
		_FadeStateRegister._EvEndShowing	-= EvEndShowingStateRegister;
		_FadeStateRegister._EvEndShowing	+= EvEndShowingStateRegister;

		UpdateDialogState();
	}

	public override void HideDialog()
	{
		base.HideDialog();
		m_bDialogShown = false;

		HideAllStates();
		UnregisterEvents();

		base.enabled = false;	// no necesitamos las funciones de dialogo
	}

	void HideAllStates()
	{
		_FadeStatePleaseWait.Visible			= false;
		_FadeStateNotLoggedInToGC.Visible		= false;
		_FadeStateRegister.Visible				= false;
		_FadeStateNoInternetConnection.Visible	= false;

		base.enabled = false;	// no necesitamos las funciones de dialogo
	}

	void UpdateDialogState()
	{
		// The order matters: no connection takes priority, then platform sign-in, then a service
		// login in progress. Registration shows only when the platform is signed in and no login
		// is running.
		if ( !TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn )
		{
			if ( !SystemManager.IsInternetConnection )
			{
				ShowStateNoInternetConnection();
			}
			else if ( !TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn )
			{
				ShowStateNotLoggedInToGC();
			}
			else if ( TSingleton<IDServiceGameCenter>.singleton.IsLoggingIn )
			{
				ShowStatePleaseWait();
			}
			else
			{
				ShowStateRegister();
			}
		}
		else
		{
			FadeToDialogLeaderboards();
		}
	}
	
	protected override void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera )
	{
		switch ( coDialogComponent.name )
		{
			case "BtnCancel":
				EvBtnCancelPressed();
				break;

			case "BtnLogInToGC":
				EvBtnLogInPressed();
				break;
		}
	}

	void ShowStateNoInternetConnection()
	{
		HideAllStates();

		_FadeStateNoInternetConnection.Visible = true;
	}

	void ShowStateNotLoggedInToGC()
	{
		HideAllStates();

		_FadeStateNotLoggedInToGC.Visible = true;
		_TxtYourScore.text = MineTra.UtilText.FormatScore(GlobalGameData.GlobalHiScore, "D9", " ", new int[]{3,7});
	}

	void ShowStatePleaseWait()
	{
		HideAllStates();

		_FadeStatePleaseWait.Visible = true;
	}

	void ShowStateRegister()
	{
		HideAllStates();

		_FadeStateRegister.Visible = true;
	}

	void EvEndShowingStateRegister()
	{
		// Only removes itself; ShowDialog adds the handler again on each show.
		_FadeStateRegister._EvEndShowing -= EvEndShowingStateRegister;
	}

	void EvBtnCancelPressed()
	{
		// Same single-subscription pattern as the leaderboard fade; the handler removes itself
		// when the fade ends.
		FadeScreen.EventEndShowing -= EvEndFadingToDialoSelectStage;
		FadeScreen.EventEndShowing += EvEndFadingToDialoSelectStage;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	void FadeToDialogLeaderboards()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToLeaderboards;
		FadeScreen.EventEndShowing += EvEndFadingToLeaderboards;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}
	
	void EvLogInToIDServiceSuccess()
	{
		FadeToDialogLeaderboards();
	}
	
	void EvLogInToIDServiceFailed( string strError )
	{
		// Makes the same decision as UpdateDialogState, applied when a service login reports
		// failure.
		if ( !TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn )
		{
			if ( !SystemManager.IsInternetConnection )
			{
				ShowStateNoInternetConnection();
			}
			else if ( !TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn )
			{
				ShowStateNotLoggedInToGC();
			}
			else if ( TSingleton<IDServiceGameCenter>.singleton.IsLoggingIn )
			{
				ShowStatePleaseWait();
			}
			else
			{
				ShowStateRegister();
			}
		}
		else
		{
			FadeToDialogLeaderboards();
		}
	}

	void EvRegisterToIDServiceSuccess()
	{
		FadeToDialogLeaderboards();
	}
	
	void EvRegisterToIDServiceFailed( string strError )
	{
		if ( !SystemManager.IsInternetConnection )
		{
			ShowStateNoInternetConnection();
		}
		else if ( !TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn )
		{
			ShowStateNotLoggedInToGC();
		}
		else if ( strError == "alias error" )
		{
			ShowStateRegister();
		}
		else
		{
			UpdateDialogState();
		}
	}
	
	void EvLogInToGCSuccess()
	{
		// Swaps to the wait panel only when the not-signed-in panel is the one showing.
		if ( _FadeStateNotLoggedInToGC.Visible )
		{
			_FadeStateNotLoggedInToGC.Visible = false;
			_FadeStatePleaseWait.Visible = true;
		}
	}

	void EvDialogSSMBtnGameCenterPressed( DialogSelectStage coDialog )
	{
		TSingleton<FadeScreen>.singleton.Visible = false;
		ShowDialog();
	}

	void EvEndFadingToLeaderboards()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToLeaderboards;

		HideDialog();
		
		// Tournament stages raise the tournament event and every other stage type raises the
		// normal leaderboard event; both events may have no listeners.
		if ( GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT )
		{
			if ( EventEndFadingToDialogGameCenterTournament != null )
				EventEndFadingToDialogGameCenterTournament();
		}
		else
		{
			if ( EventEndFadingToDialogGameCenter != null )
				EventEndFadingToDialogGameCenter();
		}
	}

	void EvEndFadingToDialoSelectStage()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToDialoSelectStage;

		
		HideDialog();

		if ( EventEndFadingToDialogSelectStage != null )
			EventEndFadingToDialogSelectStage();
	}

	void EvInternetConnectionChanged( bool bEnabled )
	{
		// Reacts only when the no-connection panel is up and the connection has come back; the
		// other panels ignore connection changes.
		if ( _FadeStateNoInternetConnection.Visible && bEnabled )
		{
			UpdateDialogState();
		}
	}

	void EvBtnLogInPressed()
	{
		Debug.Log( "EvBtnLogInPressed -> PlatformCurrentGameWasCancelPressed -> " + TSingleton<IDGameCenterWrapper>.singleton.PlatformCurrentGameWasCancelPressed );

		// When the platform is not signed in, the wait panel is shown and a one-shot failure
		// handler is added before the platform login starts. If the platform is already signed in,
		// the state check moves on directly.
		if ( !TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn )
		{
			ShowStatePleaseWait();
			
			IDGameCenterWrapper.EventPlatformLogInFailed -= EvPlatformLogInToGCFailed;
			IDGameCenterWrapper.EventPlatformLogInFailed += EvPlatformLogInToGCFailed;
			TSingleton<IDGameCenterWrapper>.singleton.PlatformLogIn();
		}
		else
		{
			UpdateDialogState();
		}
	}

	void EvPlatformLogInToGCFailed( string strError )
	{
		// Removes itself so each press adds at most one failure handler, then re-evaluates the
		// state.
		IDGameCenterWrapper.EventPlatformLogInFailed -= EvPlatformLogInToGCFailed;

		UpdateDialogState();
	}

	void EvEvLogInGCCanceled()
	{
	}

	public override void EvKeyESCPressed()
	{
		// ESC runs the base handling first, then behaves like the cancel button.
		base.EvKeyESCPressed();

		EvBtnCancelPressed();
	}
}
