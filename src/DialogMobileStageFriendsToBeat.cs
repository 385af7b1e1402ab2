using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Klasa wywietlajaca dialog, z tablic najlepszych wynikow dla danego levelu.
/// Zajmuje sie wywietlnaiem najlepszych 10 wynikow oraz wywietlaniem pozycji
/// gracza za kadym razem gdy pobije kilka innych postaci.
/// </summary>
public class DialogMobileStageFriendsToBeat : TDialog
{
	#region Prefabs
	[Header("Dialog Friends To Beat")]
	public AnimationCurve	_AnimTimeFocus;

	public PanelMobileSocialsAndroid _PanelSocialsAndroid;

	[Header("Prefabs")]
	public GameObject	_TutorialHarvestStar;
	public GameObject	_FriendPrefab;

	[Header("Scroll Settings")]
	public Transform		_AllItems;
	public float 			_AnimScrollSpeed = -82.0f;
	// Wraz z dialogiem do ktorego wchodzimy wybierajac leiderboardzie
	public DialogCOScrollerOpt _Scroll;

	[Header("Times")]

	// czas oczekiwania na moment ukazania sie slotu z ktorym 
	// nastapi zamiana
	public float			_TimeWaitBeforeRefreshScore		= 0.5f;

	// czas oczekiwania na powrt dialogu na pozycj wyjciow
	// po odnowieniu punktacji slotu z ktorym nastapi zamiana
	public float 			_TimeWaitAfterRefreshScore		= 0.5f;

	// czas poruszanai slotu gracza
	public float 			_TimeMovingPlayer				= 0.5f;

	// czas oczekiwania na przesunicie reszty slotu
	// ktory nasteuje po przesunieciu slotu gracza
	public float			_TimeWaitAfterMovingPlayer		= 0.5f;

	// czas przesuwania listy slotow
	public float			_TimeMovingFocus				= 0.5f;
	
	// text ktry widoczny jest podczas pobierania listy przyjaci od GC
	[Header("Dialog Status")]
	public GameObject		_TextUpdating;

	// text ktry widoczny jest w przypadku wystpienia bdw
	public GameObject		_TextError;

	// opis bdu ktory wywietla bd
	public TextMesh			_TextErrorDescription;

	// kolor jaki call dla nazwy gracza,wyniku oraz indeksu dla slotu reprezentujcego gracza
	[Header("Colors")]
	public SOColor			_SOPlayerNameColor;

	// kolor jaki call dla nazwy gracza,wyniku oraz indeksu dla slotu reprezentujcego gracza po zmianie jego pozycji
	public Color			_PlayerChangedColor;

	// tekst z bdem w przypadku braku internetu
	[LocalizationID]
	[Header("Localization")]
	public string			_LIDErrorNoInternet			= "ID_M_083";

	// bd nieznany
	[LocalizationID]
	public string			_LIDErrorUnknown			= "ID_M_077";

	// bd wywietlajcy 
	[LocalizationID]
	public string			_LIDErrorNoEntries			= "ID_M_078";

	// blad podczas pobierania listy przyjaci
	[LocalizationID]
	public string			_LIDErrorRetrievingFriends	= "ID_M_074";

	// blad podczas logowania do game center
	[LocalizationID]
	public string			_LIDErrorReportingScore		= "ID_M_076";

	[Header("Switchers")]
	public SliderHorizontal _AndroidSwitcherGPlus;

	#endregion

	#region Members

	private EAnimState		m_eAnimState;
	protected bool			m_bError;
	protected bool			m_bReportScoreCompleted;
	protected bool			m_bSkipSlotAnimation;
	protected int			m_nPlayerIndex;
	protected int			m_nNumPlayersBeatedMe;
	protected float			m_fUpdateMovingTimer;
	protected float			m_fUpdateWaitToRefreshTimer;
	protected float			m_fUpdateWaitAfterRefreshTimer;
	protected float			m_fUpdateWaitAfterMovingPlayerTimer;
	protected float			m_fDeltaFocusAlign;
	protected float			m_fDeltaFocusAll;
	protected float			m_fDeltaFocusSelected;
	protected float			m_fPrevDeltaFocusAlign;
	protected float			m_fPrevDeltaFocusAll;
	protected float			m_fPrevDeltaFocusSelected;
	protected bool			m_bShowHarvestTutorial;
	protected GameObject	m_GOTutorialHarvestStars;
	protected AudioSource	m_COAudio;
	protected TDialogComponent[] m_tBaseComponents;

	protected int			m_nEndAnimIndex				= -1;
	protected int			m_nStartAnimIndex			= -1;
	protected bool			m_bShowCollectCoins			= true;
	protected int			m_nTutorialHarvestIndex		= -1;

	protected List<GUIFriend>							m_vFriendsSlot				= new List<GUIFriend>();
	protected Dictionary<string, GUIFriend>				m_vFriendsSlotDictionary	= new Dictionary<string, GUIFriend>();
	protected List<IDGameCenterWrapper.GCFriend>		m_vCashedFriendsList		= new List<IDGameCenterWrapper.GCFriend>();
	protected List<IDGameCenterWrapper.GCFriend>		m_vCurrentFriendsList		= new List<IDGameCenterWrapper.GCFriend>();
	protected Dictionary<string, IDGameCenterWrapper.GCFriend>	m_vCachedFriendsDictionary	= new Dictionary<string, IDGameCenterWrapper.GCFriend>();
	protected Dictionary<string, IDGameCenterWrapper.GCFriend>	m_vCurrentFriendsDictionary	= new Dictionary<string, IDGameCenterWrapper.GCFriend>();

	public bool IsError
	{
		get
		{
			return m_bError;
		}
	}

	#endregion

	#region Dialog methods 

	/// <summary>
	/// Wywietla dialog.
	/// </summary>
	public override void ShowDialog()
	{
		base.ShowDialog();

		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
		FadeScreen.EventEndHiding += EvFadeScreenEndHiding;

		_Scroll.ScrollEnabled = false;

		InitDialog();
	}

	/// <summary>
	/// Ukrywa dialog.
	/// </summary>
	public override void HideDialog()
	{
		base.HideDialog();

		UnregisterEventsForGameCenter();
	}

	private bool IsPlayer(int nPlayerIndex)
	{
		return nPlayerIndex != -1 && m_nPlayerIndex == nPlayerIndex;
	}

	private bool IsAnimActive
	{
		get
		{
			return m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1;
		}
	}

	#endregion

	#region Enums
	/// <summary>
	/// Typ wyliczeniowy animacji.
	/// </summary>
	private enum EAnimState
	{
		NOT_ACTIVE = 0,
		
		// przesuwanie gracza
		MOVING_PLAYER,
		
		// czekanie po przesunieciu gracza
		WAIT_AFTER_MOVING_PLAYER,

		// przesuwanie slotow
		MOVING_FOCUS,
		
		// czekanie na aktualizacje wyniku gracza
		WAIT_TO_REFRESH_SCORE,

		// czekanie przed zamiana slotow z gracz po odswiezeniu wyniku gracza
		WAIT_AFTER_REFRESH_SCORE,
		
		// aktualizacja wynikow 
		UPDATING_SCORES
	};
	#endregion

	#region Initialization methods 

	/// <summary>
	/// Zdarzenie wyzwalane przy wywietlniu dialogawybierania leiderboardu.
	/// </summary>
	public static event Action 							EventDialogActivated;
	public static event Action<List<IDGameCenterWrapper.GCFriend>>	EventBeatedFriends;
	public static event Action 							EventEndFadingToSelectStage;
	public static event Action<string, string>			EventPlayerSelectedToCompare;
	public static event Action							EventEndFadingToDialogCompareFriends;

	protected bool	m_bWasInternetBeforePause	= true;


	/// <summary>
	/// Inicjalizuje dialog.
	/// </summary>
	protected virtual void InitDialog()
	{
		if (!TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn
		    || (!SystemManager.IsInternetConnection && TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends == 0))
		{			 
			if (!SystemManager.IsInternetConnection && TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends == 0)
			{
				ShowError (TSingleton<LocalizationManager>.singleton.GetText (_LIDErrorNoInternet));
			}
			else
			{
				DialogSocialsVisible = true;
			}
		}
		else
		{
			TextUpdatingVisible = true;

			if (m_vFriendsSlot.Count == 0)
			{
				DialogSocialsVisible = false;
			}

			enabled = false;

			if(m_nEndAnimIndex != -1 && m_nStartAnimIndex != -1 || m_vCurrentFriendsList.Count > 0)
			{
				TextUpdatingVisible = false;
			}

			// brac tylko wtedy kiedy ju faktycznie co odebralismy wczesniej
			// jezlei na zewnatrz tego nie ma to ju lecimy odrazu po request
			// przed zobaczeniem okienka!
			if (!SystemManager.IsInternetConnection && TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends > 0)
			{
				EvAllAppFriendsLoaded(TSingleton<FriendsManager>.singleton.GetAllAppFriends());
			}
		}

	}

	// Pokazuje lub ukrywa tekst pobierania danych
	protected bool TextUpdatingVisible
	{
		set
		{
		  _TextUpdating.SetActive(value);
			if(value){TextErrorVisible = false;_PanelSocialsAndroid.Hide();}
		}
	}

	// Pokazuje lub ukrywa tekst bledu
	protected bool TextErrorVisible
	{
		set
		{
			_TextError.SetActive(value);
			if(value){TextUpdatingVisible = false;_PanelSocialsAndroid.Hide();}
		}
	}

	protected bool DialogSocialsVisible
	{
		set
		{
			if(value)
			{
				_PanelSocialsAndroid.Show(GlobalGameData.GlobalHiScore);
				_AndroidSwitcherGPlus.Value = TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn ? 1f : 0f;
				_AndroidSwitcherGPlus.PrevValue = _AndroidSwitcherGPlus.Value;
				TextUpdatingVisible = false;
				TextErrorVisible = false;
			}
			else
			{
				_PanelSocialsAndroid.Hide();
			}
		}
	}

	#endregion

	#region Unity methods 

	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		
		m_tBaseComponents = _Components;
		

		Stage.EventStartGame += EvStartGame;

		RegisterEventsForScore();

		m_COAudio = GetComponent<AudioSource>();

		_AndroidSwitcherGPlus.EventBtnUp += EvSwitcherGPlusUp;
		_AndroidSwitcherGPlus.EventBtnClick += EvSwitcherGPlusClick;

		_Scroll.EventClicked += EvScrollerClicked;
	}

	/// <summary>
	/// Ons the destroy.
	/// </summary>
	public override void OnDestroy()
	{
		Stage.EventStartGame -= EvStartGame;
		UnregisterEventsForScore();
		UnregisterEventsForGameCenter();

		IDAdsManager.EventInterstitialDidFinish -= EvInterstitialDidFinish;

		FadeScreen.EventEndShowing -= EvEndFadingToDialogComparePlayers;	
		FadeScreen.EventEndShowing -= EvEndFadingToDialogSelectStage;
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;

		IDServiceGameCenter.EventLogInSuccess -= EvLoggedToIDServiceSuccess;
		IDGameCenterWrapper.EventPlatformLogInFailed -= EvLoggedToGCFailed;

		base.OnDestroy();
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{ 
		base.Start();

		_PanelSocialsAndroid.Hide();
		TextUpdatingVisible = true;
		HideDialog();

		enabled = false;
	}
		
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		switch(m_eAnimState)
		{
		case EAnimState.NOT_ACTIVE:
			enabled = false;
			break;
		case EAnimState.MOVING_FOCUS:
			UpdateMovingFocus();
			break;
		case EAnimState.MOVING_PLAYER:
			UpdateMovingPlayer();
			break;
		case EAnimState.WAIT_TO_REFRESH_SCORE:
			UpdateWaitToRefreshScore();
			break;
		case EAnimState.WAIT_AFTER_MOVING_PLAYER:
			UpdateWaitAfterMovingPlayer();
			break;
		case EAnimState.WAIT_AFTER_REFRESH_SCORE:
			UpdateWaitAfterRefreshScore ();
			break;
		}
	}

	private void OnApplicationPause (bool bPause)
	{
		if(bPause)
		{
			m_bWasInternetBeforePause = SystemManager.IsInternetConnection;
		}
		else
		{
			if(!m_bWasInternetBeforePause && SystemManager.IsInternetConnection && Visible)
			{
				InitDialog();
						 
				if(TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn)
				{
					HideAllSlots ();

					TextUpdatingVisible = true;
				   
					RegisterEventsForGameCenter();
				   
					TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS_SF");
				}
			}
		}
	}

	#endregion 

	#region Animation methods 
	/// <summary>
	/// Metoda wywolywan co klatk podczas czekania po ruszeniu slota gracza.
	/// Po uplywie czasu (lub od razu przy pominieciu animacji) konczy ruch slota gracza.
	/// </summary>
	private void UpdateWaitAfterMovingPlayer ()
	{
		if(!m_bSkipSlotAnimation)
		{
			m_fUpdateWaitAfterMovingPlayerTimer += Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitAfterMovingPlayerTimer = _TimeWaitAfterMovingPlayer;
		}

		if(m_fUpdateWaitAfterMovingPlayerTimer >= _TimeWaitAfterMovingPlayer)
		{	
			m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;						
			EvEndMovingPlayer();	  
		}
	}

	/// <summary>
	/// Metoda wywolywan co klatk podczas ruszeni slota gracza.
	/// Przesuwa sloty zgodnie z krzywa animacji, a przy pominieciu animacji od razu na pozycje koncowa.
	/// </summary>
	private void UpdateMovingPlayer ()
	{
		if(!m_bSkipSlotAnimation)
		{
			m_fUpdateMovingTimer += Time.deltaTime;
		}
		else
		{
			m_fUpdateMovingTimer = _TimeMovingPlayer;
		}

		if(m_fUpdateMovingTimer >= _TimeMovingPlayer)
		{
			m_fUpdateMovingTimer = _TimeMovingPlayer;
		}

		float	fDelta = 0.0f;
		float	fSpeed = 0.0f;

		fSpeed = _AnimTimeFocus.Evaluate(m_fUpdateMovingTimer / _TimeMovingPlayer) * m_fDeltaFocusAlign;
		fDelta =  fSpeed - m_fPrevDeltaFocusAlign;

		m_fPrevDeltaFocusAlign += fDelta;

		_Scroll.MoveItems(fDelta, m_nEndAnimIndex + 1, m_nStartAnimIndex);

		float	fDeltaAlign = fDelta;

		fSpeed = _AnimTimeFocus.Evaluate(m_fUpdateMovingTimer / _TimeMovingPlayer) * m_fDeltaFocusSelected;
		fDelta =  fSpeed - m_fPrevDeltaFocusSelected;

		m_fPrevDeltaFocusSelected += fDelta;

		_Scroll.MoveItems(fDelta, m_nEndAnimIndex, m_nEndAnimIndex);

		if (IsPlayer (m_nEndAnimIndex))
		{
			fSpeed = _AnimTimeFocus.Evaluate(m_fUpdateMovingTimer / _TimeMovingPlayer) * m_fDeltaFocusAll;
			fDelta =  fSpeed - m_fPrevDeltaFocusAll;

			m_fPrevDeltaFocusAll += fDelta;

			_Scroll.MoveItems(fDelta, 0, _Scroll._Items.Length-1);

		}
		else if (m_nEndAnimIndex < m_nPlayerIndex && m_nStartAnimIndex >= m_nPlayerIndex && m_nPlayerIndex >= 7 && m_nNumPlayersBeatedMe < 0 && _Scroll.CanMoveUp(-fDeltaAlign))
		{
			_Scroll.MoveItems(-fDeltaAlign, 0, _Scroll._Items.Length-1);
		}

		if(m_fUpdateMovingTimer >= _TimeMovingPlayer)
		{
			m_fUpdateMovingTimer = 0.0f;
			m_eAnimState = EAnimState.WAIT_AFTER_MOVING_PLAYER;
		}
	}

	private void UpdateAfterMovingPlayer ()
	{
		if(!m_bSkipSlotAnimation)
		{
			m_fUpdateWaitAfterMovingPlayerTimer += Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitAfterMovingPlayerTimer = _TimeWaitAfterMovingPlayer;
		}

		if(m_fUpdateWaitAfterMovingPlayerTimer >= _TimeWaitAfterMovingPlayer)
		{	
			m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;						
			m_eAnimState = EAnimState.MOVING_FOCUS;
		}

	}

	/// <summary>
	/// Kod wykonywany co klatk animujacy focus dialogu.
	/// </summary>
	private void UpdateMovingFocus() 
	{
		m_eAnimState = EAnimState.WAIT_TO_REFRESH_SCORE;

		SelectPlayer(m_nEndAnimIndex);
	}
	
	
	/// <summary>
	/// Kod wykonujacy sie podczas czekania przed odswieeniem punktacji slota.
	/// </summary>
	private void UpdateWaitToRefreshScore()
	{
		if(!m_bSkipSlotAnimation)
		{
			m_fUpdateWaitToRefreshTimer += Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitToRefreshTimer = _TimeWaitBeforeRefreshScore;
		}

		if(m_fUpdateWaitToRefreshTimer >= _TimeWaitBeforeRefreshScore)
		{	// reset timera
			m_fUpdateWaitAfterRefreshTimer = 0.0f;					
			// reset timera
			m_fUpdateWaitToRefreshTimer = 0.0f;						
			// reset timera animacji
			m_fUpdateMovingTimer = 0.0f;
			// reset 
			m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;
			// zmien stan dialogu
			m_eAnimState = EAnimState.WAIT_AFTER_REFRESH_SCORE;

			m_vCashedFriendsList [m_nEndAnimIndex]._Value = m_vCurrentFriendsList [m_nEndAnimIndex]._Value;
			m_vFriendsSlot[m_nEndAnimIndex].SetFriendScore ((int)m_vCashedFriendsList [m_nEndAnimIndex]._Value);
		}
	}
	
	/// <summary>
	/// Metoda wywylywana co klatk podczas czekania na pojawienie sie slota i oddpowiednik w ranklist
	/// czyli gracz ktory wyprzedzil nasz wynik.
	/// </summary>
	private void UpdateWaitAfterRefreshScore()
	{
		if(!m_bSkipSlotAnimation)
		{
			m_fUpdateWaitAfterRefreshTimer += Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitAfterRefreshTimer = _TimeWaitAfterRefreshScore;
		}

		if(m_fUpdateWaitAfterRefreshTimer >= _TimeWaitAfterRefreshScore)
		{
			m_fUpdateWaitAfterRefreshTimer = 0.0f;						
			m_fUpdateWaitToRefreshTimer = 0.0f;
			m_fUpdateMovingTimer = 0.0f;
			m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;

			m_fPrevDeltaFocusAlign = 0.0f;
			m_fPrevDeltaFocusAll = 0.0f;
			m_fPrevDeltaFocusSelected = 0.0f;

			m_eAnimState = EAnimState.MOVING_PLAYER;


			m_fDeltaFocusAlign = -_Scroll._ItemExt.y;
			m_fDeltaFocusSelected = _Scroll._ItemExt.y* (m_nStartAnimIndex - m_nEndAnimIndex);

			//If the player is going to be at the bottom of the list, we must move the list up
			if (_Scroll._Items[m_nEndAnimIndex].localPosition.y + m_nStartAnimIndex *_Scroll._ItemExt.y - (_Scroll._ScrollHeight / 2f - _Scroll._ItemExt.y / 2f) < m_fDeltaFocusSelected)
			{
				m_fDeltaFocusAll = - (_Scroll._Items[m_nEndAnimIndex].localPosition.y + m_nStartAnimIndex *_Scroll._ItemExt.y - (_Scroll._ScrollHeight / 2f - _Scroll._ItemExt.y / 2f));
			}
			else
			{
				m_fDeltaFocusAll = -m_fDeltaFocusSelected;
			}

			//If the player was selected and he has more players above him we must change that
			if (m_nEndAnimIndex == m_nPlayerIndex && m_nPlayerIndex >= 7)
			{
				if (_Scroll._Items[m_nEndAnimIndex].localPosition.y + m_fDeltaFocusSelected > - (_Scroll._ScrollHeight * 0.5f - 3.5f * _Scroll._ItemExt.y))
				{
					m_fDeltaFocusAll = - (_Scroll._ScrollHeight * 0.5f - 3.5f * _Scroll._ItemExt.y) - (_Scroll._Items[m_nEndAnimIndex].localPosition.y + m_fDeltaFocusSelected);
				}
			}

			//move the player and his depth forward
			_Scroll._Items[m_nEndAnimIndex].localPosition += new Vector3(0f, 0f, -4f);

			//If selected the player is number 1, we have take take care of line in another manner
			if (m_nEndAnimIndex == 0)
			{
				m_vFriendsSlot[0].BgrLineVisile = false;
				if (m_vFriendsSlot.Count > 1)
				{
					m_vFriendsSlot[1].BgrLineVisile = true;
				}
			}
		}

	}

	/// <summary>
	/// Metoda wywolywana po ruszeniu sie slota z player.
	/// Ustwia wartosci na odpowienich objektach oraz zamienia miajscami indexy z odpowiednimi slotami
	/// </summary>
	private void EvEndMovingPlayer()
	{
		m_vFriendsSlot[m_nEndAnimIndex].SetBgrColor(0);

		if(m_nEndAnimIndex < m_vFriendsSlot.Count)
		{
			m_vFriendsSlot[m_nEndAnimIndex].FriendIndex = m_vCurrentFriendsList [m_nEndAnimIndex]._Rank.ToString ("D2");
		}
		else
		{
			Debug.LogError ("DialogStageFriendsToBeat -> EvEndMovingPlayer -> Nie powinien tu wejsc !");
		}

		SetPositionNr (m_nEndAnimIndex, m_nStartAnimIndex);

		_Scroll._Items[m_nEndAnimIndex].localPosition += new Vector3(0, 0, 4);

		enabled = StartAnim(false);

		_Scroll.ScrollEnabled = false;

		if(enabled)
		{
			m_eAnimState = EAnimState.MOVING_FOCUS;
			return;
		}
		else
		{
			m_eAnimState = EAnimState.NOT_ACTIVE;
		}

		EvAnimationCompleted(false);	
	}
	#endregion

	#region Input methods 


	/// <summary>
	/// Metoda wywolywana w przypadku wcisniecia przycisku na dialogu gry.
	/// </summary>
	/// <param name="coDialogComponent">Button component.</param>
	/// <param name="nTouchID">Touch ID.</param>
	/// <param name="coCamera">Camera object.</param>
	protected override void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch(coDialogComponent.name)
		{
		case "BtnNext":
			EvBtnNextPressed();
			break;
		case "BtnLogInG+":
			EvBtnLoginToGCPressed();
			break;
		default:
			int nButtonID = -1;

			// jezeli jestemy w stanie przekonwertowac
			// nazwe buttona na liczbe
			if(int.TryParse(coDialogComponent.name, out nButtonID))
			{
				int nNumFriends = m_vFriendsSlot.Count;
				for(int i = 0; i != nNumFriends; i++)
				{
					// jezeli indeks buttona jest racej rowny z przycisku
					// "usuwamy" ten przycisk i znikajaca ikonke
					if(m_vFriendsSlot[i].GetIndex() == nButtonID)
					{
						// usuwamy z dialogu przycisk i mowimy zeby ikonka znikla
						m_vFriendsSlot[i].HarvestStars();

						if(m_bShowHarvestTutorial)
						{
							// uzyskalismy stars w tym miejscu wiec nie musimy
							// ju pokazywac tutoriala do pozbierania star
							PlayerPrefsWrapper.SetInt("ShowHarestStarTutorial", 0);

							if(nButtonID == m_nTutorialHarvestIndex)
							{
								if(m_GOTutorialHarvestStars)
								{
									Destroy(m_GOTutorialHarvestStars);
									m_nTutorialHarvestIndex = -1;
								}
							}
						}
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Zdarzenie wywolywane przy nacisnieciu przycisku back na dialogu wyboru levelu
	/// </summary>
	public void EvBtnNextPressed()
	{
		StopAllCoroutines();
		m_eAnimState = EAnimState.NOT_ACTIVE;
	
		FadeScreen.EventEndShowing -= EvEndFadingToDialogSelectStage;
		FadeScreen.EventEndShowing += EvEndFadingToDialogSelectStage;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	/// <summary>
	/// Zdarzenie wywolywane przy nacisnieciu przycisku logowania
	/// </summary>
	protected virtual void EvBtnLoginToGCPressed()
	{
		if(!TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn)
		{
			StopCoroutine("DelayedInit");
			_AndroidSwitcherGPlus.Value = 1f;
			_AndroidSwitcherGPlus.PrevValue = 1f;
			_PanelSocialsAndroid.Hide();
			
			HideAllSlots();
			
			TextUpdatingVisible = true;
			
			DialogSocialsVisible = false;
			
			m_eAnimState = EAnimState.NOT_ACTIVE;
			m_nStartAnimIndex = -1;
			m_nEndAnimIndex = -1;
			m_fUpdateMovingTimer = 0.0f;
			enabled = false;
			
			IDServiceGameCenter.EventLogInSuccess -= EvLoggedToIDServiceSuccess;
			IDGameCenterWrapper.EventPlatformLogInFailed -= EvLoggedToGCFailed;
			IDServiceGameCenter.EventLogInSuccess += EvLoggedToIDServiceSuccess;
			IDGameCenterWrapper.EventPlatformLogInFailed += EvLoggedToGCFailed;
			
			TSingleton<IDGameCenterWrapper>.singleton.PlatformLogIn();
		}
	}
	
	#endregion

	#region GameCenter callbacks 

	/// <summary>
	/// Evs the logged to game center success.
	/// </summary>
	private void EvLoggedToIDServiceSuccess()
	{
		m_eAnimState = EAnimState.UPDATING_SCORES;

		RegisterEventsForGameCenter();

		TSingleton<IDGameCenterWrapper>.singleton.ReportScore(GlobalGameData.GlobalHiScore, "GlobalHS", true);	
		TSingleton<IDServiceGameCenter>.singleton.ReportScore("GlobalHS_SF", GlobalGameData.GlobalHiScore);

		IDServiceGameCenter.EventLogInSuccess -= EvLoggedToIDServiceSuccess;
		IDGameCenterWrapper.EventPlatformLogInFailed -= EvLoggedToGCFailed; 			
	}
	
	/// <summary>
	/// Evs the logged to game center failed.
	/// </summary>
	private void EvLoggedToGCFailed(string strError)
	{

		IDServiceGameCenter.EventLogInSuccess -= EvLoggedToIDServiceSuccess;
		IDGameCenterWrapper.EventPlatformLogInFailed -= EvLoggedToGCFailed; 

		StopCoroutine("DelayedInit");

		StartCoroutine(DelayedInit());
	}

	/// <summary>
	/// Delayeds the init.
	/// </summary>
	private IEnumerator DelayedInit()
	{
		yield return null;
		
		InitDialog();	
	}

	
	/// <summary>
	/// Rejestracja do nasluchu eventow do rapourtowania wyniku do game center	
	/// </summary>
	protected virtual void RegisterEventsForScore()
	{
		UnregisterEventsForScore();
		
		IDServiceGameCenter.EventReportScoreSuccess += EvReportScoreFinished;			
		IDServiceGameCenter.EventReportScoreFailed += EvReportScoreFailed;
	}
	
	/// <summary>
	/// Wyrejestrowanie sie z nasluchu eventow do rapourtowania wyniku do game center
	/// </summary>
	protected virtual void UnregisterEventsForScore()
	{
		IDServiceGameCenter.EventReportScoreSuccess -= EvReportScoreFinished;			
		IDServiceGameCenter.EventReportScoreFailed -= EvReportScoreFailed;
	}

	/// <summary>
	/// Uregister for receiving events from ID game center.
	/// </summary>
	private void UnregisterEventsForGameCenter()
	{
		FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvAllAppFriendsLoaded;
	}

	/// <summary>
	/// Register for receiving events from ID game center.
	/// </summary>
	private void RegisterEventsForGameCenter()
	{
		UnregisterEventsForGameCenter();

		FriendsManager.EventRetrieveAllAppFriendsCompleted += EvAllAppFriendsLoaded;
	}

	#endregion
	
	#region Input events

	/// <summary>
	/// Obsluga wcisniecia klawisza ESC.
	/// </summary>
	public override void EvKeyESCPressed()
	{	
		EvBtnNextPressed();
		base.EvKeyESCPressed();
	}

	#endregion
	
	#region StageDialog events 

	/// <summary>
	/// Zdarzenie jest wywolywane po zakoczeniu ladowania 
	/// dialogu z Leiderboardow
	/// </summary>
	public void EvEndFadingToDialogSelectStage()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToDialogSelectStage;
	
		if (IDAdsManager.IsAdvertAvailable ("StageSelector"))
		{
			IDAdsManager.EventInterstitialDidFinish -= EvInterstitialDidFinish;
			IDAdsManager.EventInterstitialDidFinish += EvInterstitialDidFinish;
			IDAdsManager.ShowAd("StageSelector");
		}
		else
		{
			ShowDialogSelectStage();
		}
	}

	private void EvInterstitialDidFinish()
	{
		IDAdsManager.EventInterstitialDidFinish -= EvInterstitialDidFinish;

		StartCoroutine(ShowSelectStageC());
	}

	private IEnumerator ShowSelectStageC()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Time.timeScale = 1.0f;
		Time.fixedDeltaTime = 0.02f;

		ShowDialogSelectStage();			
	}

	private void ShowDialogSelectStage()
	{
		HideDialog();

		if (EventEndFadingToSelectStage != null)
		{
			EventEndFadingToSelectStage();
		}
	}

	#endregion

	#region Slots management methods 

	/// <summary>
	/// Inicjalizuje sloty
	/// </summary>
	/// <param name="vAllAppFriends">lista graczy do wyswietlenia</param>
	/// <param name="vFriendsWithStars">Lista zawierajaca playerow dla ktorych 
	/// jest do zwrotu Harvest Star</param>
	private void InitSlots(List<IDGameCenterWrapper.GCFriend> vAllAppFriends, Dictionary<string,IDGameCenterWrapper.GCFriend> vFriendsWithStars)
	{
		// numer pozycji gracza
		m_nPlayerIndex = -1;
		m_nNumPlayersBeatedMe = 0;

		if(vAllAppFriends.Count > 0)
		{
			m_vFriendsSlotDictionary.Clear();

			for(int i = 0; i < m_vFriendsSlot.Count; i++)
			{
				Destroy(m_vFriendsSlot[i].gameObject);
			}

			m_vFriendsSlot.Clear ();

			for(int i = 0; i < vAllAppFriends.Count; i++)
			{	
				CreateSlot();				
				InitSlot(i, m_vFriendsSlot[i], vAllAppFriends[i]);
			}

			_Components = m_tBaseComponents;

			Transform[]	voTransforms = new Transform[m_vFriendsSlot.Count];

			for(int i = 0; i < voTransforms.Length; i++)
			{
				voTransforms[i] = m_vFriendsSlot[i].COTransform;
			}

			_Scroll.SetItems(voTransforms, 0f);
			_Scroll.ScrollEnabled = false;

			CalcNumPlayersBeatedMe(m_nPlayerIndex);
		}
		else
		{
			HideAllSlots ();
		}
	}

	/// <summary>
	/// Metoda tworzy jeden slot.
	/// </summary>
	private void CreateSlot()
	{
		Vector3 voPos = Vector3.zero;

		if(m_vFriendsSlot.Count > 0)
		{
			voPos = m_vFriendsSlot[m_vFriendsSlot.Count-1].LocalPosition - Vector3.up * _Scroll._ItemExt.y;
		}
		else
		{
			voPos = _FriendPrefab.transform.localPosition;
		}

		GUIFriend coSlot = ((GameObject)Instantiate(_FriendPrefab)).GetComponent<GUIFriend>();
		m_vFriendsSlot.Add(coSlot);
		coSlot.Parent = _AllItems;
		coSlot.LocalPosition = voPos;
	}
	
	/// <summary>
	/// Inicjalizacja slotu.
	/// UWAGA !!! kazdy slot znajduje sie w odpowiedniej kolejnosci
	/// index(i) = indeks slotu slota
	/// coSlot = slot sceny
	/// gcFriend = dane dla wyswietlacza
	/// </summary>
	/// <param name="nIndex">Index.</param>
	/// <param name="coSlot">Slot for init.</param>
	/// <param name="gcFriend">Player data.</param>
	private void InitSlot(int nIndex, GUIFriend coSlot,IDGameCenterWrapper.GCFriend gcFriend)
	{
		// aktywujemy player slot 
		coSlot.gameObject.SetActive(true);

		int nStarToHarvest = PlayerPrefsWrapper.GetInt("harvest_" + gcFriend._Id, 0);

		// gwiazdki do zebrania pokazujemy tylko u prawdziwych przyjaciol,
		// nie u samego gracza i tylko gdy zbieranie jest wlaczone
		if(!m_bShowCollectCoins || TSingleton<FriendsManager>.singleton.IsPlayerID(gcFriend._Id) || !gcFriend._IsFriend)
		{
			nStarToHarvest = 0;
		}

		// dodajemy w dictionary element (id, slot)
		// gcFriend._Id = jest to player id
		m_vFriendsSlotDictionary.Add(gcFriend._Id, m_vFriendsSlot[m_vFriendsSlot.Count-1]);
		
		coSlot.InitForGC(gcFriend._Rank,gcFriend._Alias,(int)gcFriend._Value,0,nStarToHarvest, gcFriend._Id);
		coSlot.IsRealFriend = gcFriend._IsFriend;

		if(nStarToHarvest > 0)
		{
			coSlot.SetFriendID(gcFriend._Id, nIndex);
			coSlot._HarvestButton.name = nIndex.ToString();
		}

		coSlot.SetAvatar(TSingleton<AvatarsManager>.singleton.GetAvatarPrefab(gcFriend._AvatarId),true);

		if(coSlot.GetAvatar() == null)
		{
			coSlot.SetAvatar(TSingleton<AvatarsManager>.singleton.GetAvatarPrefab(0),true);
		}

		// wplyamy kolorek dla playerka
		if(TSingleton<FriendsManager>.singleton.IsPlayerID(gcFriend._Id))
		{		
			// gracz powinien zawsze widziec sie
			coSlot.AvatarBgrVisible = true;
			
			// zmieniamy kolor dla nazwy gracza, wyniku i index gracza
			coSlot.FriendNameColor = _SOPlayerNameColor._Color;
			coSlot.FriendScoreColor = _SOPlayerNameColor._Color;
			coSlot.IndexColor = _SOPlayerNameColor._Color;

			// zapisujemy index dla player-a
			m_nPlayerIndex = nIndex;
		}
		else
		{
			// jezeli nie player to nie wyswietlam mu avatar_off
			m_vFriendsSlot[m_vFriendsSlot.Count-1].AvatarBgrVisible = false;
		}
	}

	/// <summary>
	/// Metoda wywolywana w przypadku nieuzyskania danych
	/// metoda ukrywa wszystkie GO w celu lepszej prezentacji okna dialogowego
	/// </summary>
	private void HideAllSlots()
	{
		for (int i = 0; i < m_vFriendsSlot.Count; i++)
		{
			m_vFriendsSlot[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Liczy ilu graczy, ktorzy byli ponizej gracza, przeskoczylo go
	/// (wynik ograniczony do przedzialu 0-6)
	/// </summary>
	/// <param name="nCurrentPlayerPos">Index current player.</param>
	private void CalcNumPlayersBeatedMe(int nCurrentPlayerPos)
	{
		if(nCurrentPlayerPos > -1) 
		{
			int nMyPositionDuringLastCheck = -1;
			// zdobycie pozycji 
			for(int j=0; j<m_vCurrentFriendsList.Count; j++)
			{
				if(TSingleton<FriendsManager>.singleton.IsPlayerID(m_vCurrentFriendsList[j]._Id))
				{
					nMyPositionDuringLastCheck=j;
					break;
				}
			}
			
			for(int i = 0; i < m_vCurrentFriendsList.Count; i++)
			{
				{
					if(m_vCurrentFriendsList[i]._Id != m_vCashedFriendsList[i]._Id || // poprostu ma inne zwiazki miedzy soba
					   (m_vCurrentFriendsList[i]._Id == m_vCashedFriendsList[i]._Id && // jezeli jest podobna sytuacja wtedy zwiekszamy ilosc kolekto
				     m_vCurrentFriendsList[i]._Value != m_vCashedFriendsList[i]._Value)) // jezeli dodatkowo wynik jest rozny (wygral z kims) to zwiekszamy kolektor
					{
						for(int j = m_vCashedFriendsList.Count-1; j >= 0; j--)
						{
							// mamy pare do ktorej "wskoczylismy"
							if(m_vCurrentFriendsList[i]._Id == m_vCashedFriendsList[j]._Id &&
							   i < (nMyPositionDuringLastCheck) && j > nCurrentPlayerPos) 
							{
								m_nNumPlayersBeatedMe ++;
								break;
							}
						}
					}
				}
			}

			m_nNumPlayersBeatedMe = Mathf.Clamp(m_nNumPlayersBeatedMe,0,6);
		}
	}
	#endregion

	#region Animation events 

	/// <summary>
	/// Zachodzi w sytuacji gdy fade screen zniknie juz z przedu i dialog dostanie widocznosc
	/// </summary>
	private void EvFadeScreenEndHiding()
	{
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;

		if(EventDialogActivated != null)
		{
			EventDialogActivated();
		}

		if(m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1)
		{
			_Scroll.ScrollEnabled = false;

			enabled = true;

			m_eAnimState = EAnimState.WAIT_TO_REFRESH_SCORE;

			TextUpdatingVisible = false;

			StartCoroutine(DelayedShowSlots());
		}
		else if(m_vFriendsSlot.Count == 0)
		{
			_Scroll.ScrollEnabled = false;

			m_eAnimState = EAnimState.UPDATING_SCORES;

			enabled = false;
		}
	}

	/// <summary>
	/// Event wywolywany w sytuacji pobicia przyjaciela w tablicy wynikow
	/// </summary>
	/// <param name="vCachedSortedFriends">V cached sorted friends.</param>
	/// <param name="vCurrentSortedFriends">V current sorted friends.</param>
	public void EvBeatenFriend(List<IDGameCenterWrapper.GCFriend> vCachedSortedFriends, List<IDGameCenterWrapper.GCFriend> vCurrentSortedFriends)
	{
		m_bShowCollectCoins = SaveGame.ShowTutorial == 0;
		m_bShowHarvestTutorial = PlayerPrefsWrapper.GetInt("ShowHarestStarTutorial", 1) == 1;

		m_vCashedFriendsList = vCachedSortedFriends;
		m_vCurrentFriendsList = vCurrentSortedFriends;

		m_vCachedFriendsDictionary.Clear ();
		m_vCurrentFriendsDictionary.Clear ();

		// Stworz dictionary id - friend
		for(int i = 0; i < vCachedSortedFriends.Count; i++)
		{
			if(!string.IsNullOrEmpty(vCachedSortedFriends[i]._Id))
			{
				m_vCachedFriendsDictionary.Add(vCachedSortedFriends[i]._Id, vCachedSortedFriends[i]);
			}
		}

		for(int i = 0; i < vCurrentSortedFriends.Count; i++)
		{
			if(!string.IsNullOrEmpty(vCurrentSortedFriends[i]._Id))
			{
				m_vCurrentFriendsDictionary.Add(vCurrentSortedFriends[i]._Id, vCurrentSortedFriends[i]);
			}
		}

		// Usuwanie friendow ktorzy nie ma w current friends,
		// ale sa jeszcze w sasved data.
		if(m_vCurrentFriendsDictionary.Count > 0)
		{
			List<IDGameCenterWrapper.GCFriend> vListToDelete = new List<IDGameCenterWrapper.GCFriend>();

			// checking if without friends from cashed list
			foreach(KeyValuePair<string, IDGameCenterWrapper.GCFriend> kcKVP in m_vCachedFriendsDictionary)
			{
				if(!m_vCurrentFriendsDictionary.ContainsKey(kcKVP.Key))
				{
					// usuwamy go
					vListToDelete.Add(kcKVP.Value);
				}
			}

			for(int i = 0; i < vListToDelete.Count; i++)
			{
				m_vCashedFriendsList.Remove(vListToDelete[i]);
				m_vCachedFriendsDictionary.Remove(vListToDelete[i]._Id);
			}
		}
		else if(m_vCachedFriendsDictionary.Count > 0)
		{
			// brak aktualnych danych - jako current
			// przyjmujemy dane zaczytane z pliku zapisu
			m_vCurrentFriendsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vCachedFriendsDictionary);
			m_vCurrentFriendsList.AddRange(m_vCashedFriendsList);
		}

		if(m_vCashedFriendsList.Count > 0)
		{
			// zdobywamy najwyzszy rank od cached
			int nStartRank = m_vCashedFriendsList[0]._Rank;
			
			List<IDGameCenterWrapper.GCFriend> vAddAtStart = new List<IDGameCenterWrapper.GCFriend>();
			List<IDGameCenterWrapper.GCFriend> vAddAtEnd = new List<IDGameCenterWrapper.GCFriend>();

			// porownywanie current ze cached
			for(int i = 0; i < m_vCurrentFriendsList.Count; i++)
			{		
				// jezli element z current wystepuje w cached
				// to nic z nim nie robimy,nastepny test dla
				// weszyskich friendsow pomiedzy tymi w pliku sev
				if(!m_vCachedFriendsDictionary.ContainsKey(m_vCurrentFriendsList[i]._Id))
				{
					// jezeli current item ma wyzszy ranking od najwyzszego z cached
					// przypisujemy go na poczatek listy
					if(m_vCurrentFriendsList[i]._Rank < nStartRank)
					{
						vAddAtStart.Add(m_vCurrentFriendsList[i]);
					}
					// w pozostalych przypadkach na koniec listy
					else
					{
						vAddAtEnd.Add(m_vCurrentFriendsList[i]);
					}
				}
			}

			// dodajemy do cached elementy/pozycje ktore nie wystepuja w tablicy wynikow
			// wypelniajac tym samym tablice rankingu players
			for(int i = vAddAtStart.Count-1; i >= 0; i--)
			{
				m_vCashedFriendsList.Insert(0, new IDGameCenterWrapper.GCFriend(vAddAtStart[i]));
				m_vCachedFriendsDictionary.Add(vAddAtStart[i]._Id, m_vCashedFriendsList[0]);
			}

			for(int i = 0; i < vAddAtEnd.Count; i++)
			{
				m_vCashedFriendsList.Add(new IDGameCenterWrapper.GCFriend(vAddAtEnd[i]));
				m_vCachedFriendsDictionary.Add(vAddAtEnd[i]._Id, m_vCashedFriendsList[m_vCashedFriendsList.Count-1]);	

				if(m_vCashedFriendsList.Count-2 >= 0)
				{
					m_vCashedFriendsList[m_vCashedFriendsList.Count-1]._Rank = m_vCashedFriendsList[m_vCashedFriendsList.Count-2]._Rank+1;
				}			
			}
		}
		else
		{
			// jezeli nie ma zadnych sav danych to inicjalizujemy od nowa
			for(int i = 0; i < m_vCurrentFriendsList.Count; i++)
			{
				m_vCashedFriendsList.Add(new IDGameCenterWrapper.GCFriend(m_vCurrentFriendsList[i]));
				m_vCachedFriendsDictionary.Add(m_vCurrentFriendsList[i]._Id, m_vCashedFriendsList[m_vCashedFriendsList.Count-1]);	
			}
		}

		// Najpierw zdobywamy placement aktualnego gracza
		Dictionary<string, IDGameCenterWrapper.GCFriend> vFriendsWithStars = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

		int nPlayerPlacement = -1;

		for(int i = 0; i < m_vCurrentFriendsList.Count; i++)
		{
			if(TSingleton<FriendsManager>.singleton.IsPlayerID(m_vCurrentFriendsList[i]._Id))
			{
				nPlayerPlacement = i;
				break;
			}
		}

		// Jezeli znalezlismy gracza, zbieramy graczy z zakresu wokol jego pozycji
		if(nPlayerPlacement > -1) 
		{
			int nStartCachedIndex;
			int nEndCachedIndex;

			// dodajemy graczy ktorzy znajduja sie w poblizu naszego placement
			GetStartEndIndex(nPlayerPlacement,m_vCashedFriendsList.Count,out nStartCachedIndex, out nEndCachedIndex);

			for(int i = nStartCachedIndex; i <= nEndCachedIndex; i++)
			{
				vFriendsWithStars.Add(m_vCurrentFriendsList[i]._Id,m_vCurrentFriendsList[i]);
			}
		}

		InitSlots(m_vCashedFriendsList, vFriendsWithStars);

		_Scroll.SetFocusOnItem(m_nPlayerIndex - 1 + m_nNumPlayersBeatedMe);

		if(m_vFriendsSlot.Count > 0)
		{
			m_vFriendsSlot[0].BgrLineVisile = false;
		}

		if(StartAnim(true))
		{
			SelectPlayer(m_nEndAnimIndex);

			if(m_eAnimState == EAnimState.UPDATING_SCORES)
			{
				m_eAnimState = EAnimState.WAIT_TO_REFRESH_SCORE;
				enabled = true;
			}
		}
		else
		{
			EvAnimationCompleted(true);
		}
	}

	/// <summary>
	/// Zamienia miejscami odpowiednie slotu
	/// </summary>
	/// <param name="nSlot1">Slot 1.</param>
	/// <param name="nSlot2">Slot 2.</param>
	private void SwitchSlots(int nSlot1, int nSlot2)
	{
		// nazwy
		string strName1 = m_vFriendsSlot[nSlot1].FriendName;
		string strName2 = m_vFriendsSlot[nSlot2].FriendName;

		m_vFriendsSlot[nSlot1].FriendName = strName2;
		m_vFriendsSlot[nSlot2].FriendName = strName1;

		// score's
		string strScore1 = m_vFriendsSlot[nSlot1].FriendScore;
		string strScore2 = m_vFriendsSlot[nSlot2].FriendScore;

		m_vFriendsSlot[nSlot1].FriendScore = strScore2;
		m_vFriendsSlot[nSlot2].FriendScore = strScore1;

		// avatary
		GameObject coGOAvatar1 = m_vFriendsSlot[nSlot1].GetAvatar();
		GameObject coGOAvatar2 = m_vFriendsSlot[nSlot2].GetAvatar();

		m_vFriendsSlot[nSlot1].SetAvatar(coGOAvatar2, false);
		m_vFriendsSlot[nSlot2].SetAvatar(coGOAvatar1, false);

		// dodatkowa tabliczke za playera
		bool bActive1 = m_vFriendsSlot[nSlot1].AvatarBgrVisible;
		bool bActive2 = m_vFriendsSlot[nSlot2].AvatarBgrVisible;

		m_vFriendsSlot[nSlot1].AvatarBgrVisible = bActive2;
		m_vFriendsSlot[nSlot2].AvatarBgrVisible = bActive1;

		Color coSlotColor1 = m_vFriendsSlot[nSlot1].FriendNameColor;
		Color coSlotColor2 = m_vFriendsSlot[nSlot2].FriendNameColor;

		m_vFriendsSlot[nSlot1].FriendNameColor = coSlotColor2;
		m_vFriendsSlot[nSlot2].FriendNameColor = coSlotColor1;

		// score's colors
		Color coScoreColor1 = m_vFriendsSlot[nSlot1].FriendScoreColor;
		Color coScoreColor2 = m_vFriendsSlot[nSlot2].FriendScoreColor;

		m_vFriendsSlot[nSlot1].FriendScoreColor = coScoreColor2;
		m_vFriendsSlot[nSlot2].FriendScoreColor = coScoreColor1;

		// indexy
		Color coIndexColor1 = m_vFriendsSlot[nSlot1].IndexColor;
		Color coIndexColor2 = m_vFriendsSlot[nSlot2].IndexColor;

		m_vFriendsSlot[nSlot1].IndexColor = coIndexColor2;
		m_vFriendsSlot[nSlot2].IndexColor = coIndexColor1;

		if(m_COAudio)
		{
			m_COAudio.Play();
		}
	}

	/// <summary>
	/// ustawiamy odpowiednie miejsca od odpowierdniego slotu
	/// </summary>
	/// <param name="nStartPositionIndex">Start position index last player pos5.</param>
	/// <param name="nEndPositionIndex">End position index current player pos1.</param>
	private void SetPositionNr(int nStartPositionIndex, int nEndPositionIndex)
	{
		// current 10,6,7,8,9,5,1
		// cashed 10,5,6,7,8,9,1
		// w celu prawilowej aktualizarji pozycji slotow nalezy zdac sobie sprawe 
		// na ktorej(i) pozycji jest ostatnyio pobrany player(5)
		// oraz na ktorej pozycji koncowej(i+1) znalazl sie player(5)
		for(int i = nStartPositionIndex+1; i <= nEndPositionIndex; i++)
		{	
			if(i < m_vCashedFriendsList.Count)
			{
				// liczymy ranking dla odpowiedniego slota jaki posiada player
				m_vCashedFriendsList[i]._Rank++;

				// ustawiamy ten odpowiedni ranking
				m_vFriendsSlot[i].SetFriendIndex(m_vCashedFriendsList[i]._Rank);
			}
		}
	}

	/// <summary>
	/// Metoda porownujaca wyniki dwoch graczy (malejaco)
	/// </summary>
	/// <returns>The friends by value.</returns>
	/// <param name="cFr1">C fr1.</param>
	/// <param name="cFr2">C fr2.</param>
	private int SortFriendsByValue(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
	{
		if (cFr1._Value < cFr2._Value)
		{
			return 1;
		}
		else
		{
			if (cFr1._Value > cFr2._Value)
			{
				return -1;
			}
		}
		
		return 0;
	}

	/// <summary>
	/// Zapdaje animacje,wywoluje odpowiedno move oraz zamienia miejscami odpowiednie sloty
	/// </summary>
	/// <returns><c>true</c>, if anim was started, <c>false</c> otherwise.</returns>
	/// <param name="bSetFocus">If set to <c>true</c> b set focus.</param>
	public bool StartAnim(bool bSetFocus)
	{
		// kasujemy odpowiedni indeksy animacji
		m_nStartAnimIndex = -1;
		m_nEndAnimIndex = -1;
		m_fUpdateMovingTimer = 0.0f;

		// zdobywanie end&start index animacji
		for(int i = 0; i < m_vCurrentFriendsList.Count; i++)
		{
			if(m_vCurrentFriendsList[i]._Id != m_vCashedFriendsList[i]._Id || // poprostu ma inne zwiazki miedzy soba
				(m_vCurrentFriendsList[i]._Id == m_vCashedFriendsList[i]._Id && // jezeli jest podobna sytuacja wtedy zwiekszamy ilosc kolekto
				 m_vCurrentFriendsList[i]._Value != m_vCashedFriendsList[i]._Value)) // jezeli dodatkowo wynik jest rozny (wygral z kims) to zwiekszamy kolektor
			{
				m_nEndAnimIndex = i;
				break;
			}
		}

		if(m_nEndAnimIndex != -1)
		{
			for(int i = m_vCashedFriendsList.Count-1; i >= 0; i--)
			{
				if(m_vCurrentFriendsList[m_nEndAnimIndex]._Id == m_vCashedFriendsList[i]._Id)
				{
					m_nStartAnimIndex = i;
					break;
				}
			}
		}

		// jezeli odpowiednie indexy sa rowne -1 to zwracamy false
		// jezeli dwa indexy sa ustawione ukazujemy animaciee		
		if(m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1)
		{
			// jezeli player jest na pierwszej pozycji
			if(m_nEndAnimIndex == 0)
			{
				// ukrywamy linie tla pierwszego slota
				m_vFriendsSlot[m_nEndAnimIndex].BgrLineVisile = false;
			}

			if(m_nStartAnimIndex == m_nPlayerIndex)
			{
				m_nPlayerIndex = m_nEndAnimIndex;

				int nOldPlayerID = m_vCashedFriendsList[m_nStartAnimIndex]._Rank;
				int nNewPlayerID = m_vCurrentFriendsList[m_nEndAnimIndex]._Rank;

				List<IDGameCenterWrapper.GCFriend> vDataToSendNotification = new List<IDGameCenterWrapper.GCFriend>();

				// If we are the bater we send push notification to all of BeatenFriends
				for(int i = 0; i < m_vCurrentFriendsList.Count; i++)
				{
					if(m_vCurrentFriendsList[i]._Rank > nNewPlayerID && m_vCurrentFriendsList[i]._Rank <= nOldPlayerID)
					{
						vDataToSendNotification.Add(m_vCurrentFriendsList[i]);
					}
				}

				if(vDataToSendNotification.Count > 0 && PushNotifications.singleton != null)
				{
					for(int i = 0; i != vDataToSendNotification.Count;i++)
					{
						PushNotifications.singleton.SendPushMessage(vDataToSendNotification[i]._Id, TSingleton<IDServiceGameCenter>.singleton.PlayerAlias,"ID_PUSH_SCORE");
					}
				}													
			}
			else if(m_nEndAnimIndex <= m_nPlayerIndex && m_nStartAnimIndex > m_nPlayerIndex)
			{
				// przesunelismy sie w dol a inny przyjaciel sie przesunal w gore
				m_nPlayerIndex = m_nPlayerIndex + 1;
				m_bSkipSlotAnimation = !_Scroll.ItemsVisible(m_nStartAnimIndex, m_nEndAnimIndex, m_nPlayerIndex, m_nNumPlayersBeatedMe);
				m_nNumPlayersBeatedMe = m_nNumPlayersBeatedMe - 1;
			}
			else
			{
				m_bSkipSlotAnimation = !_Scroll.ItemsVisible(m_nStartAnimIndex, m_nEndAnimIndex, m_nPlayerIndex, m_nNumPlayersBeatedMe);
			}


			// zdobyceni wyniku gracza
			IDGameCenterWrapper.GCFriend coFriend = m_vCashedFriendsList[m_nStartAnimIndex];
			// usniecie z cached miejsca indexu playera
			m_vCashedFriendsList.RemoveAt(m_nStartAnimIndex);
			// wstawienie playera do cached na miesce indexu ktory zostal pobity
			m_vCashedFriendsList.Insert(m_nEndAnimIndex, coFriend);

			// ruszamy element
			_Scroll.MoveItem(m_nStartAnimIndex, m_nEndAnimIndex);
			// zamieniamy elemnety
			SwitchFriendSlots(m_nStartAnimIndex, m_nEndAnimIndex);
		}
		else
		{
			// ustawiamy sloty w odwiednia kolejnosc wyswietlajac playerow
			for(int i = 0; i < m_vCurrentFriendsList.Count; i++)
			{
				m_vFriendsSlot[i].SetFriendIndex(m_vCurrentFriendsList[i]._Rank);
			}
		}
		
		return m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1;
	}

	/// <summary>
	/// Wrapper ktory zamienia o odpowiedni indeksach od i do obiekty GUIFriends
	/// </summary>
	/// <param name="nFrom">Element, ktory  znajdzie sie na koncu, nowego index</param>
	/// <param name="nTo">Element, ktory znajdzie sie na miajscu indexu od, stary index</param>
	private void SwitchFriendSlots(int nFrom, int nTo)
	{
		GUIFriend coPair = m_vFriendsSlot[nFrom];
		m_vFriendsSlot.RemoveAt(nFrom);
		m_vFriendsSlot.Insert(nTo, coPair);
	}
	
	/// <summary>
	/// Ustawia kolory i tlo slota w zaleznosci od tego, czy jest to slot gracza czy przyjaciela,
	/// a nastepnie zaznacza slot.
	/// </summary>
	/// <param name="nPlayerIndex">Index player.</param>
	private void SelectPlayer(int nPlayerIndex)
	{
		// sprawdzenie czy nie iterujemy po graczu
		if(m_vCurrentFriendsList[nPlayerIndex]._Id == TSingleton<IDServiceGameCenter>.singleton.PlayerId)
		{
			// avatar bgr jest widoczny
			m_vFriendsSlot[nPlayerIndex].AvatarBgrVisible = true;
			
			// nazwy score index w kolorze gracza
			m_vFriendsSlot[nPlayerIndex].FriendNameColor = _SOPlayerNameColor._Color;
			m_vFriendsSlot[nPlayerIndex].FriendScoreColor = _SOPlayerNameColor._Color;
			m_vFriendsSlot[nPlayerIndex].IndexColor = _SOPlayerNameColor._Color;

		}
		else
		{
			// przechodzimy z playera na przyjaciela,nie posiada bgr
			m_vFriendsSlot[nPlayerIndex].AvatarBgrVisible = false;
			
			// zmieniamy kolor name, score i index
			m_vFriendsSlot[nPlayerIndex].FriendNameColor = _PlayerChangedColor;
			m_vFriendsSlot[nPlayerIndex].FriendScoreColor = _PlayerChangedColor;
			m_vFriendsSlot[nPlayerIndex].IndexColor = _PlayerChangedColor;
		}

		m_vFriendsSlot[nPlayerIndex].SetBgrColor(1);
	}
	#endregion

	#region Check methods 

	/// <summary>
	/// Wywoluje odpowiednio plansze wywolujaca blad podczas pobierania danych przyjaciol
	/// </summary>
	/// <param name="strError">String error.</param>
	protected virtual void ShowError(string strError)
	{
		m_bError = true;

		if(!TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn)
		{
			if (!SystemManager.IsInternetConnection)
			{
				_TextErrorDescription.text = TSingleton<LocalizationManager>.singleton.GetText(_LIDErrorNoInternet);
				TextErrorVisible = true;

			}
			else
			{
				DialogSocialsVisible = true;
			}
		}
		else if(!SystemManager.IsInternetConnection)
		{
			_TextErrorDescription.text = TSingleton<LocalizationManager>.singleton.GetText(_LIDErrorNoInternet);
			TextErrorVisible = true;		
		}
		else
		{
			_TextErrorDescription.text = strError;
			TextErrorVisible = true;
		}
	}

	/// <summary>
	/// Metoda sprawdzajaca czy data do dialogu zostaly odebrane
	/// </summary>
	/// <returns><c>true</c>, if data was checked, <c>false</c> otherwise.</returns>
	private bool CheckCorrectData()
	{
		if( TSingleton<FriendsManager>.singleton.NumAllAppFriends > 0)
		{
			TSingleton<FriendsManager>.singleton.SetPlayerHiScore(GlobalGameData.GlobalHiScore);
			
			return true;
		}
		else if(TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends > 0)
		{
			TSingleton<FriendsManager>.singleton.SetPlayerHiScoreInCache(GlobalGameData.GlobalHiScore);
			return true;
		}

		return false;
	}

	#endregion

	#region Test methods 

	/// <summary>
	/// Delayeds the show slots.
	/// </summary>
	protected IEnumerator DelayedShowSlots()
	{
		yield return null;

		for(int i = 0; i < m_vFriendsSlot.Count; i++)
		{
			GameObject goSlot = m_vFriendsSlot[i].gameObject;

			if(goSlot.activeSelf)
			{
				goSlot.SetActive(false);
				goSlot.SetActive(true);
			}
		}
	}

	private IEnumerator StartAnimShowingMedals(int nStartIndex, int nEndIndex)
	{
		int nCurrentIndex = nStartIndex;

		while(nCurrentIndex <= nEndIndex)
		{		
			yield return new WaitForSeconds(0.1f);

			while(nCurrentIndex <= nEndIndex && !m_vFriendsSlot[nCurrentIndex].HasStarsToHarvest)
			{
				nCurrentIndex++;
			}

			if(nCurrentIndex <= nEndIndex)
			{
				m_vFriendsSlot[nCurrentIndex].ShowStarsToharvest();

				if(m_bShowHarvestTutorial)
				{
					if(nCurrentIndex == m_nTutorialHarvestIndex)
					{
						m_GOTutorialHarvestStars = (GameObject)Instantiate(_TutorialHarvestStar);
						m_GOTutorialHarvestStars.transform.parent = m_vFriendsSlot[nCurrentIndex]._HarvestButton.transform;
						m_GOTutorialHarvestStars.transform.localPosition = _TutorialHarvestStar.transform.position;
					}
				}
			}

			nCurrentIndex++;
		}
	}

	/// <summary>
	/// Wyznacza zakres slotow wokol podanego indeksu:
	/// 6 slotow powyzej i 3 ponizej, przesuniety tak, aby miescil sie
	/// w dostepnej liczbie slotow.
	/// </summary>
	/// <param name="nIndex">Index.</param>
	/// <param name="nNumSlots">Number slots.</param>
	/// <param name="nStartIndex">Minimum index.</param>
	/// <param name="nEndIndex">Max index.</param>
	private void GetStartEndIndex(int nIndex, int nNumSlots, out int nStartIndex, out int nEndIndex)
	{
		nStartIndex = nIndex - 6;
		nEndIndex = nIndex + 3;

		if(nStartIndex < 0)
		{
			nEndIndex = nEndIndex + Mathf.Abs(nStartIndex);
			nStartIndex = 0;
		}

		if(nEndIndex >= nNumSlots)
		{
			nStartIndex = nStartIndex - (nEndIndex - nNumSlots + 1);

			if(nStartIndex < 0)
			{
				nStartIndex = 0;
			}

			nEndIndex = nNumSlots - 1;
		}
	}
	#endregion

	#region Notifications and close dialogs

	private void EvAnimationCompleted (bool bShowNowHarvestStars)
	{
		if(m_nPlayerIndex >= 0 && m_nPlayerIndex < m_vFriendsSlot.Count)
		{
			{
				m_nStartAnimIndex = -1;
				
				m_nEndAnimIndex = -1;

				int nFirstSlotWithStars = 0;
				int nLastSlotWithStars  = 0;

				GetStartEndIndex(m_nPlayerIndex, m_vFriendsSlot.Count, out nFirstSlotWithStars, out nLastSlotWithStars);

				if(m_bShowHarvestTutorial && _TutorialHarvestStar)
				{
					m_nTutorialHarvestIndex = -1;

					// start index to sloty powyzej current playera
					for(int i = m_nPlayerIndex; i >= nFirstSlotWithStars; i--)
					{					
						if(m_vFriendsSlot[i].HasStarsToHarvest)
						{					
							m_nTutorialHarvestIndex = i;
							break;
						}
					}

					if(m_nTutorialHarvestIndex == -1)
					{
						for(int i = m_nPlayerIndex; i <= nLastSlotWithStars; i++)
						{					
							if(m_vFriendsSlot[i].HasStarsToHarvest)
							{					
								m_nTutorialHarvestIndex = i;
								break;
							}
						}
					}

					if(m_nTutorialHarvestIndex > -1 && m_vFriendsSlot[m_nTutorialHarvestIndex].HasStarsToHarvest)
					{
						m_GOTutorialHarvestStars = (GameObject)Instantiate(_TutorialHarvestStar);
						m_GOTutorialHarvestStars.transform.parent = m_vFriendsSlot[m_nTutorialHarvestIndex]._HarvestButton.transform;
						m_GOTutorialHarvestStars.transform.localPosition = _TutorialHarvestStar.transform.position;
					}
				}

				// kasujemy zbedne sloty
				if(m_vFriendsSlot.Count > _Scroll._NumVisibleSlots)
				{
					for(int i = m_vFriendsSlot.Count-1; i > nLastSlotWithStars; i--)
					{
						m_vFriendsSlotDictionary.Remove(m_vFriendsSlot[i].FriendID);
						Destroy (m_vFriendsSlot[i].gameObject);
						m_vFriendsSlot.RemoveAt(i);
					}

					for(int i = nFirstSlotWithStars-1; i >= 0; i--)
					{
						m_vFriendsSlotDictionary.Remove(m_vFriendsSlot[i].FriendID);
						Destroy (m_vFriendsSlot[i].gameObject);
						m_vFriendsSlot.RemoveAt(i);
					}
				}

				// dodajemy przyciski zbierania gwiazdek do komponentow dialogu
				if(m_bShowCollectCoins)
				{
					// pobieramy przyciski slotow z gwiazdkami do zebrania
					List<TDialogComponent> vComponents = new List<TDialogComponent>();

					for(int i = 0; i < m_vFriendsSlot.Count; i++)
					{
						if(m_vFriendsSlot[i].HasStarsToHarvest)
						{
							vComponents.Add(m_vFriendsSlot[i]._HarvestButton);
						}
					}

					// przepisujemy
					List<TDialogComponent> voComponents = new List<TDialogComponent>(vComponents);
					voComponents.AddRange(m_tBaseComponents);
					// dodajemy przyciski 
					_Components = voComponents.ToArray();
				}

				Transform[]	voTransforms = new Transform[m_vFriendsSlot.Count];

				for(int i = 0; i < voTransforms.Length; i++)
				{
					voTransforms[i] = m_vFriendsSlot[i].COTransform;
				}

				_Scroll.SetItems(voTransforms, 0f);

				if(bShowNowHarvestStars)
				{
					for(int i = 0; i < m_vFriendsSlot.Count; i++)
					{
						m_vFriendsSlot[i].ShowStarsToharvest();
					}			
				}
			}

			if(m_vFriendsSlot.Count > 0)
			{
				m_vFriendsSlot[0].BgrLineVisile = false;
			}
		}
	}
	#endregion

	#region GC - reporting 

	private void EvStartGame()
	{
		m_bReportScoreCompleted = false;
	}

	/// <summary>
	/// Evs the report score finished.
	/// </summary>
	protected void EvReportScoreFinished(string strCategory)
	{
		if(strCategory == "GlobalHS_SF")
		{
			m_bReportScoreCompleted = true;
			RegisterEventsForGameCenter();
			TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS_SF");
		}
	}
	
	/// <summary>
	/// Evs the report score failed.
	/// </summary>
	/// <param name="strLeaderboard">String leaderboard.</param>
	/// <param name="strError">String error.</param>
	private void EvReportScoreFailed(string strLeaderboard, string strError)
	{
		if(TSingleton<FriendsManager>.singleton.NumAllAppFriends > 1 || TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends > 0)
		{
			EvAllAppFriendsLoaded(TSingleton<FriendsManager>.singleton.GetAllAppFriends());	
		}
		else
		{
			ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_076"));
		}
	}

	/// <summary>
	/// Evs the retrieve all app friends complete.
	/// </summary>
	/// <param name="vAllAppFriends">List with all app friends</param>
	protected void EvAllAppFriendsLoaded(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
	{
		UnregisterEventsForGameCenter();

		if(CheckCorrectData())
		{				
			EvBeatenFriend(TSingleton<FriendsManager>.singleton.CachedSortedAllAppFriends, new List<IDGameCenterWrapper.GCFriend>(TSingleton<FriendsManager>.singleton.GetSortedAllAppFriends()));

			// jezeli brak obu sortedow oznaczac to moze tyle co bledniee oddany request
			if(m_vCashedFriendsList.Count + m_vCurrentFriendsList.Count == 0)
			{
				ShowError(TSingleton<LocalizationManager>.singleton.GetText(_LIDErrorUnknown));
			}
			else
			{
				TextUpdatingVisible = false;
				TextErrorVisible = false;
			}

			if(Visible)
			{
				StartCoroutine (DelayedShowSlots ());
			}
		}
		else
		{
			ShowError(TSingleton<LocalizationManager>.singleton.GetText(_LIDErrorUnknown));
		}
	}
	#endregion

	#region Switchers

	private void EvSwitcherGPlusUp()
	{
		if (_AndroidSwitcherGPlus.Value != _AndroidSwitcherGPlus.PrevValue)
		{
			_AndroidSwitcherGPlus.Value = _AndroidSwitcherGPlus.Value - _AndroidSwitcherGPlus.PrevValue >= 0 ? 1f : 0f;
		}

		if(_AndroidSwitcherGPlus.Value <= 0.5f)
		{
			EvBtnLogOutFromGPlusPressed();
		}
		else 
		{
			EvBtnLoginToGCPressed();
		}
	}

	private void EvSwitcherGPlusClick()
	{
		if(_AndroidSwitcherGPlus.Value == _AndroidSwitcherGPlus.PrevValue)
		{
			if(_AndroidSwitcherGPlus.Value <= 0.5f)
			{
				_AndroidSwitcherGPlus.Value = 1f;
				_AndroidSwitcherGPlus.PrevValue = 1f;
			}
			else 
			{
				_AndroidSwitcherGPlus.Value = 0f;
				_AndroidSwitcherGPlus.PrevValue = 0f;
			}
		}
	}

	private void EvBtnLogOutFromGPlusPressed()
	{
		if(TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn)
		{
			_AndroidSwitcherGPlus.Value = 0f;
			_AndroidSwitcherGPlus.PrevValue = 0f;
			TSingleton<IDGameCenterWrapper>.singleton.PlatformLogOut();
		}
	}

	#endregion
		
	#region Event for scroller (Compare) dialog 

	protected virtual void EvScrollerClicked(DialogCOScrollerOpt coScroll, int nID, Vector3 vPos, Camera coCamera)
	{
		if (EventPlayerSelectedToCompare != null)
		{
			Ray ray = coCamera.ScreenPointToRay(vPos);
		
			RaycastHit hit;
			
			for(int i = 0; i < m_vFriendsSlot.Count; i++)
			{
				if (m_vFriendsSlot[i].gameObject.activeSelf && m_vFriendsSlot[i]._Collider != null && !TSingleton<FriendsManager>.singleton.IsPlayerID(m_vFriendsSlot[i].FriendID) && m_vFriendsSlot[i]._Collider.Raycast(ray, out hit, Mathf.Infinity))
				{
					EventPlayerSelectedToCompare.Invoke(m_vFriendsSlot[i].FriendID, m_vFriendsSlot[i].FriendName);
								
					FadeScreen.EventEndShowing -= EvEndFadingToDialogComparePlayers;
					FadeScreen.EventEndShowing += EvEndFadingToDialogComparePlayers;
					TSingleton<FadeScreen>.singleton.Visible = true;
								
					return;
				}
			}
		}
	}

	private void EvEndFadingToDialogComparePlayers()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToDialogComparePlayers;
		
		base.HideDialog();

		if (EventEndFadingToDialogCompareFriends != null)
		{
			EventEndFadingToDialogCompareFriends();
		}
	}

	private void EvEndFadingDialogComparePlayersToFriendsToBeat()
	{
		base.ShowDialog();

		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	#endregion

	#region Debug method 

	[System.Diagnostics.Conditional("DEBUG_DIALOG_FTB")]
	protected void Log(string strLog)
	{
		Debug.Log(strLog);
	}

	#endregion
}
