/*
 * Runs the in-stage HUD overlay as a set of event handlers. Awake subscribes to stage, player,
 * weapon, bonus, save-game and dialog events, and OnDestroy removes them, so almost everything
 * reacts to those events rather than to Update. Slow motion is the central state: EnableSlowMotion
 * shows _FadePause and one power-up button set beside the ship, Update blends time scale, physics
 * step and volume by the fade's progress, and DisableSlowMotion hides them again. The
 * CanShowSlowMotion flag is cleared by pause, screenshot, outro and the timed
 * EnableCanShowSlowMotion coroutine. A screenshot freezes time, hides the HUD, captures several
 * cameras, and resumes only after both the flash and the save have finished.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touch presses on child buttons arrive in ButtonPressed keyed by GameObject name. A touch that no
/// button takes falls through to EvMouseButtonDown.
/// </summary>
public class			DialogGamePanel
	:	TDialog
{
	#region Data

	/// <summary>
	/// Stays hidden during play. EvGameCompleted and EvGameOver show it and give it gamepad focus,
	/// and EvBtnCollectPressed disables it after one press.
	/// </summary>
	[HeaderAttribute("Buttons")]
	public TButton		_BtnNext;
	public TButton		_BtnPause;
	public TButton		_BtnScreenshot;
	/// <summary>
	/// Width in GUI-camera world units that UpdateBtnsPowerUpPosition keeps between the button set
	/// and the screen edge. The full width is used when the mega bomb button is on that side, and
	/// half of it when only the laser is.
	/// </summary>
	public float		_BtnPowerUpWidth					= 5.0f;

	public GameObject	_RootCollectedStars;
	/// <summary>
	/// Enabled in EvMouseButtonDown for a touch no button consumed, and only while
	/// m_bCanShowJoystick is set. The game-end handlers disable it.
	/// </summary>
	public EasyJoystick _Joystick;
	public TextMesh		_PornoLevel;
	public TextMesh		_TextNumStarsCollected;
	/// <summary>
	/// Idle and active tints for the icon and circle renderers. SetPowerUpLaserColor and
	/// SetPowerUpShieldColor copy only their RGB; each renderer keeps its current alpha so a
	/// running fade is not overridden.
	/// </summary>
	public Color		_ColorLaserNotActive;
	public Color		_ColorLaserActive;
	public Color		_ColorMegabombNotActive;
	public Color		_ColorEnergyShieldNotActive;
	public Color		_ColorEnergyShieldActive;
	public Color		_ColorCircleNotActive;
	public Color		_ColorCircleActive;
	public Color		_ColorLineNotActive;
	public Color		_ColorLineActive;
	/// <summary>
	/// Its quad width is scaled from the width captured in Awake, so a fill fraction of 0.5 draws
	/// half the authored bar.
	/// </summary>
	public IDT_MeshQuad	_PornoPointsProgressBar;
	/// <summary>
	/// Lerp factor per second used in Update. At 10 and 60 frames per second, each frame closes
	/// about 0.17 of the remaining gap between current and destination fill.
	/// </summary>
	public float		_PornoPointsProgressBarSpeed		= 10.0f;
	public float		_PointsSpeed						= 10.0f;
	/// <summary>
	/// While this animation plays, Update stops easing the bar, which holds it at its current fill.
	/// </summary>
	public Animation	_PornoPointsCompleted;
	public GameObject	_PornoBar;
	/// <summary>
	/// These materials are swapped onto the charge-slot renderers by the Init*Slots methods. Active
	/// slots get the active material and the rest get the not-active one.
	/// </summary>
	public Material		_LaserSlotNotActive;
	public Material		_LaserSlotActive;
	public Material		_EnergyShieldSlotNotActive;
	public Material		_EnergyShieldSlotActive;
	public Material		_MegaBombSlotNotActive;
	public Material		_MegaBombSlotActive;

	/// <summary>
	/// Shown only on bonus stages once the ship has flown in. EvTimeBombUpdated drives both its
	/// fill and the countdown text.
	/// </summary>
	public IDT_MeshQuad	_TimeBombProgressBar;
	public GameObject	_TimeBombBar;
	public TextMesh		_TimeBombCounter;

	public TextMesh		_CollectedStars;
	public Transform	_StarCollectedPivot;


	[HeaderAttribute("Faders")]
	public DialogFadeInOut			_FadePause;

	/// <summary>
	/// Fire-rate indicator fade. EnableSlowMotion sets its CurrentActiveTime to float.MaxValue so
	/// it stays up, and DisableSlowMotion resets it to _ActiveTime.
	/// </summary>
	public DialogFadeInOutActiveTime _FadeFirerate ;

	/// <summary>
	/// While this flash is visible, or while _ScreenShot is saving, Update returns before any
	/// time-scale or bar work.
	/// </summary>
	public DialogFadeInOut			_PhotoFlash;

	public FirerateData[]			_FireRateSlots;

	/// <summary>
	/// Seconds before slow motion may show again after each power-up is used, passed to
	/// EnableCanShowSlowMotion. WaitForSeconds counts scaled time, so slow or frozen time stretches
	/// the wait.
	/// </summary>
	public float					_DisableSlowMotionAfterLaserPressed 		= 5.5f;
	public float					_DisableSlowMotionAfterMegaBombPressed 		= 5.5f;
	public float					_DisableSlowMotionAfterEnergyShieldPressed 	= 5.5f;

	/// <summary>
	/// AudioListener volume reached when the pause fade is complete. With 0.5, a half-finished fade
	/// gives 0.75.
	/// </summary>
	public float					_SlowMotionVolume = 0.5f;

	/// <summary>
	/// Alternative button layouts, only one active at a time. UpdateBtnsPowerUpOrientation picks
	/// index 0 or 1, so at least two entries are required.
	/// </summary>
	public PowerUpBtnsSet[]			_PowerUpBtnsSet;
	/// <summary>
	/// The x and y fields are the left and right screen-width fractions, and z and w the bottom and
	/// top screen-height fractions. UpdateBtnsPowerUpOrientation tests the ship's screen position
	/// against them.
	/// </summary>
	public Vector4					_MinMaxWidthHeightBtnsSet	= new Vector4(0.1f, 0.9f, 0.1f, 0.9f);

	public GameObject				SfxCollectStars;


	public GameObject				_CoinsMultiplierX2;

	/// <summary>
	/// When its animation ends, the x2 multiplier badge is shown if the stars IAP multiplier is
	/// owned.
	/// </summary>
	public AnimControl				_AnimBtnCollect;

	[HeaderAttribute("ScreenShot")]
	public ScreenShot				_ScreenShot;

	/// <summary>
	/// Backing field for CanShowSlowMotion. Writes should go through the property so game
	/// completion is respected.
	/// </summary>
	bool							m_bCanShowSlowMotion 		= true;
	bool							m_bCanShowJoystick;
	bool							m_bOutroStarted;
	/// <summary>
	/// Touch ID currently holding the laser, or -1 when none does. Gamepad presses pass -1, so they
	/// never latch it, and Update's release poll only runs for real touch IDs.
	/// </summary>
	int								m_nLaserTouchID				= -1;
	/// <summary>
	/// Last values from EvWeaponsActivated. When weapons are off, all power-up buttons are hidden
	/// except the shield, which stays if the cause was an EMP hit.
	/// </summary>
	bool							m_bWeaponActivated;
	bool							m_bHitByEMP;
	bool							m_bEnergyShieldActivated;
	bool							m_bLaserActivated;
	bool							m_bFromMainMenu;
	/// <summary>
	/// Index into _PowerUpBtnsSet used by almost every button method. EvBtnStartStagePressed walks
	/// it through every set and then resets it to 0.
	/// </summary>
	int								m_nSelectedSetBtnsPowerUp   = 0;

	int								m_nEnergyShieldTouchID		= -1;

	/// <summary>
	/// Authored quad widths, captured in Awake before any fill changes them.
	/// </summary>
	float							m_fBarInitSizeX				= 1.0f;
	float							m_fTimeBombBarInitSizeX		= 1.0f;

	/// <summary>
	/// Displayed and target fill fractions of the progress bar, normally 0 to 1. Once the target
	/// reaches 1.0, EvPornoPointsChanged stops moving it until EvAnimPornoPointsCompletedEnded
	/// recomputes it.
	/// </summary>
	float							m_fPPCurentPercent;
	float							m_fPPDestPercent;
	/// <summary>
	/// Time scale reached at full pause fade. It is 0.1 during slow motion and 0 while the pause
	/// dialog or a permission request is up.
	/// </summary>
	float							m_fPauseTimeScale			= 0.1f;


	/// <summary>
	/// Set while the storage permission request is pending, so an application pause during it does
	/// not open the pause dialog.
	/// </summary>
	bool							m_bWaitForPermission		= false;
	/// <summary>
	/// Holds the min, current and max points from the last EvPornoPointsChanged in x, y and z, so
	/// the fill can be recomputed after the completion animation.
	/// </summary>
	Vector3							m_fPPValues;
	Camera							m_COGUICamera;

	/// <summary>
	/// The setter ANDs with the stage's completion state, so once the game is completed, assigning
	/// true still stores false.
	/// </summary>
	bool							CanShowSlowMotion			{ get { return m_bCanShowSlowMotion; } set { m_bCanShowSlowMotion = value && !Stage.singleton.isGameCompleted(); } }
	/// <summary>
	/// Each collected star raises the target by 0.5, capped at level 10, so the target never
	/// exceeds 5.0.
	/// </summary>
	RK4								star_integrator				= new RK4();
	int								star_anim_level				= 0;

	/// <summary>
	/// Static events raised for the game logic. The int is the touch ID, or -1 for a gamepad press,
	/// and the Player is the ship the press belongs to.
	/// </summary>
	public static event Action<int, Player>	EventBtnLaserPressed;
	public static event Action<Player>		EventBtnLaserUp;

	public static event Action				EventBtnPausePressed;
	public static event Action<int, Player>	EventBtnMegaBombPressed;
	public static event Action<int, Player>	EventBtnEnergyShieldPressed;
	public static event Action<Player>		EventBtnEnergyShieldUp;
	public static event Action				EventBtnNextPressed;
	public static event Action<bool>		EventPauseFadeVisible;

	#endregion
	#region Framework

	/// <summary>
	/// Resets every button set to its idle tints and subscribes to the game's static events. The
	/// quad widths must be read here, before the first SetPornoPointsBar call in Start rescales
	/// them.
	/// </summary>
	public override void	Awake()
	{
		base.Awake();

		m_fBarInitSizeX						= _PornoPointsProgressBar._QuadSize.x;
		m_fTimeBombBarInitSizeX				= _TimeBombProgressBar._QuadSize.x;

		for (int i = 0; i < _PowerUpBtnsSet.Length; ++i)
		{
			_PowerUpBtnsSet[i]._RendererBtnMegaBomb.material.color				= _ColorMegabombNotActive;
			_PowerUpBtnsSet[i]._RendererBtnMegaBombCircle.material.color		= _ColorCircleNotActive;
			SetPowerUpLaserColor(i, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
			SetPowerUpShieldColor(i, _ColorEnergyShieldNotActive, _ColorCircleNotActive, _ColorLineNotActive);
		}

		// The "ShowStageSelector" preference defaults to 1, so a missing key counts as coming from
		// the main menu, and Start then hides the dialog.
		m_bFromMainMenu = PlayerPrefsWrapper.GetInt("ShowStageSelector", 1) == 1;

		// Every subscription here has a matching removal in OnDestroy. Player.EventHealthChanged
		// is attached later by EnableSlowMotion, and gamepad events are attached in EvGotFocus.
		Stage.EventPornoPointsChanged			+= EvPornoPointsChanged;

		Stage.EventGameOver						+= EvGameOver;
		Stage.EventGameCompleted				+= EvGameCompleted;
		Stage.EventDelayedGameCompletedStarted	+= EvDelayedGameCompletedStarted;

		SaveGame.EventNumLaserChanged			+= EvLaserNumSlotsChanaged;
		Weapon_Laser.EventLaserStopped			+= EvLaserStopped;
		Weapon_MegaBomb.EventMegaBombActivated	+= EvMegaBombActivated;

		Player.EventEndAnimFlyIntoStage			+= EvEndAnimFlyIntoStage;
		Player.EventStarCollected				+= EvCollectedStar;
		Player.EventWeaponsActivated			+= EvWeaponsActivated;
		Player.EventFireRateChanged				+= EvFireRateChanged;

		BonusMegaBomb.EventMegaBombCollected	+= EvCollectedMegaBomb;
		BonusEnergyShield.EventEnergyShieldCollected	+= EvCollectedEnergyShield;
		BonusLaser.EventLaserCollected			+= EvCollectedLaser;

		ShipEquipment_EnergyShield.EventDeactivated += EvEnergyShieldDeactivated;
		SaveGame.EventNumEnergyShieldChanged	+= EvEnergyShieldNumSlotsChanged;
		ShipEquipment_EnergyShield.EventActivated	+= EvEnergyShieldActivated;

		DialogSelectStage.EventStartStage		+= EvBtnStartStagePressed;
		DialogEquipShip.EventStartStagePressed	+= EvBtnStartStagePressed;

		DialogQuitStage.EventBtnResumePressed	+= EvDialogPauseBtnResumePressed;
		DialogQuitStage.EventQuitStage			+= EvQuitStage;
		
		Weapon_Laser.EventLaserReused			+= EvLaserReused;
		ShipEquipment_EnergyShield.EventShieldReused	+= EvEnergyShieldReused;

		CardsManager.EventStartShowingCollectedCard		+= EvStartShowingCollectedCard;
		CardsManager.EventShowingCollectedCardCompleted	+= EvShowingCollectedCardCompleted;
		
		TimeBomb.EventTimeUpdated				+= EvTimeBombUpdated;

		OutroSequence.EventOutroStarted			+= EvOutroStarted;

		_AnimBtnCollect.EventEndAnimation		+= EvEndAnimBtnCollect;

		// At the end of a fade these snap time scale, physics step and volume to fixed values.
		// SaveScreenShot detaches them so a fade ending during capture cannot restart time.
		_FadePause._EvEndHiding					+= EvEndHidingPause;
		_FadePause._EvEndShowing				+= EvEndShowingPause;
	}
	
	/// <summary>
	/// The events are static and keep a delegate to this instance, so removing them stops calls
	/// into a destroyed dialog. Removing a handler that was never added is a no-op for C# events,
	/// which covers EvPlayerHealthChanged and the gamepad handlers.
	/// </summary>
	public override void OnDestroy () 
	{
		base.OnDestroy();

		Stage.EventPornoPointsChanged		-= EvPornoPointsChanged;

		Stage.EventGameOver					-= EvGameOver;
		Stage.EventGameCompleted			-= EvGameCompleted;
		Stage.EventDelayedGameCompletedStarted	-= EvDelayedGameCompletedStarted;

		SaveGame.EventNumLaserChanged		-= EvLaserNumSlotsChanaged;
		Weapon_Laser.EventLaserStopped		-= EvLaserStopped;
		Weapon_MegaBomb.EventMegaBombActivated	-= EvMegaBombActivated;

		Player.EventEndAnimFlyIntoStage		-= EvEndAnimFlyIntoStage;
		Player.EventStarCollected			-= EvCollectedStar;
		Player.EventWeaponsActivated		-= EvWeaponsActivated;
		Player.EventFireRateChanged			-= EvFireRateChanged;
		Player.EventHealthChanged			-= EvPlayerHealthChanged;

		BonusMegaBomb.EventMegaBombCollected	-= EvCollectedMegaBomb;
		BonusEnergyShield.EventEnergyShieldCollected	-= EvCollectedEnergyShield;
		BonusLaser.EventLaserCollected		-= EvCollectedLaser;

		ShipEquipment_EnergyShield.EventDeactivated -= EvEnergyShieldDeactivated;
		SaveGame.EventNumEnergyShieldChanged -= EvEnergyShieldNumSlotsChanged;
		ShipEquipment_EnergyShield.EventActivated	-= EvEnergyShieldActivated;

		DialogSelectStage.EventStartStage	-= EvBtnStartStagePressed;
		DialogEquipShip.EventStartStagePressed -= EvBtnStartStagePressed;
		
		DialogQuitStage.EventBtnResumePressed	-= EvDialogPauseBtnResumePressed;
		DialogQuitStage.EventQuitStage		-= EvQuitStage;

		Weapon_Laser.EventLaserReused		-= EvLaserReused;
		ShipEquipment_EnergyShield.EventShieldReused	-= EvEnergyShieldReused;
		
		CardsManager.EventStartShowingCollectedCard		-= EvStartShowingCollectedCard;
		CardsManager.EventShowingCollectedCardCompleted	-= EvShowingCollectedCardCompleted;

		TimeBomb.EventTimeUpdated			-= EvTimeBombUpdated;

		GameInput.EventGamePad1AxisUpdated		-= EvAxisUpdated;
		GameInput.EventGamePad2AxisUpdated		-= EvAxisUpdated;
		GameInput.EventGamePadConnected			-= EvGamePadConnected;
		GameInput.EventGamePadDisconnected		-= EvGamePadDisconnected;
		GameInput.EventGamePadActivated			-= EvGamePadActivated;
		GameInput.EventGamePadDeactivated		-= EvGamePadDeactivated;
		
		OutroSequence.EventOutroStarted		-= EvOutroStarted;
	}
	

	
	/// <summary>
	/// Both bars are switched on or off for the stage type only to reset the progress bar, then
	/// both are turned off. EvEndAnimFlyIntoStage turns the right one back on after the ship
	/// arrives.
	/// </summary>
	protected override void Start() 
	{ 
		base.Start(); 

		m_COGUICamera						= TSingleton<GUICamera>.singleton._GUICamera;

		_TimeBombBar.SetActive(GameSettings.IsSelectedBonusStage);
		_PornoBar.SetActive(!GameSettings.IsSelectedBonusStage);
		SetPornoPointsBar(0.0f);

		_PornoBar.SetActive(false);
		_TimeBombBar.SetActive(false);

		// Stage 0 shows no collected-stars counter.
		_RootCollectedStars.SetActive(GameSettings.SelectedStage != 0);

		
		_FadeFirerate.SetVisible(false);
		_BtnPause.SetVisible(false);
		_BtnScreenshot.SetVisible(false);
		_PhotoFlash.GetComponent<MeshRenderer>().enabled = true;

		if (m_bFromMainMenu)
		{
			HideDialog();
		}
	}

	/// <summary>
	/// Dispatch depends on exact child object names, including "BtnMagaBomb", and "BtnQuit" opens
	/// pause. The "Joystick" case is matched but does nothing here.
	/// </summary>
	protected override void	ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch (coDialogComponent.name)
		{
			case "BtnScreenShot"		: EvBtnScreenshotPressed(); 			break;
			case "BtnQuit"				: EvBtnPausePressed();					break;
			case "BtnLaser"				: EvBtnLaserPressed(nTouchID, Player.singleton);	break;
			case "BtnMagaBomb"			: EvBtnMegaBombPressed(nTouchID, Player.singleton);	break;
			case "BtnEnergyShield"		: EvBtnEnergyShieldPressed(nTouchID, Player.singleton); break;
			case "Joystick"				:	break;
			case "BtnCollect"			: EvBtnCollectPressed();				break;
		}
	}

	/// <summary>
	/// Returns true only when a button or the joystick took the touch. Any touch that misses every
	/// button also dismisses slow motion, with all power-up buttons hidden.
	/// </summary>
	public override bool	EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
	{
		bool					bRes		= CheckMouseBtnDown(nID, vPos, coCamera);
		if (!bRes)
		{
			if (m_bCanShowJoystick)
			{
				_Joystick.Enable(nID);
				bRes						= true;
			}
			DisableSlowMotion(false, false);
		}
		return bRes;
	}

	/// <summary>
	/// Slow motion returns only when the last finger lifts. With two fingers down, lifting one
	/// leaves NumTouchPressed at 1 and nothing changes. Joystick control never re-enters slow
	/// motion this way.
	/// </summary>
	protected override bool CheckMouseBtnUp(int nID, Vector3 vPos, Camera coCamera)
	{
		bool bRes		= base.CheckMouseBtnUp(nID, vPos, coCamera);

		if (GameInput.NumTouchPressed == 0)
		{
			if (PlayerCanShowSlowMotion() && GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
			{
				EnableSlowMotion();
			}
		}

		return bRes;
	}

	/// <summary>
	/// Opens pause only when this is the sole open dialog and a player exists. That avoids stacking
	/// the pause dialog over another dialog or firing during a permission prompt.
	/// </summary>
	void								OnApplicationPause(bool bPause)
	{
		if (bPause && TSingleton<DialogManager>.singleton.NumOpenedDialogs == 1 && Player.singleton != null)
		{
			if (PlayerCanShowSlowMotion() && !m_bWaitForPermission)
			{
				EvBtnPausePressed();
			}
		}
	}

	void								Update()
	{
		// During the flash or the save, the pause fade mirrors the flash inversely, and everything
		// else waits. SaveScreenShot has already set time scale to 0.
		if (_PhotoFlash.Visible || _ScreenShot.IsSaving)
		{
			_FadePause.FadeTime				= 1.0f - _PhotoFlash.FadeTime;
			return;
		}

		// Eases the displayed fill toward the target and snaps when it is within 0.01, so the Lerp
		// cannot creep forever.
		if (m_fPPCurentPercent != m_fPPDestPercent && false == _PornoPointsCompleted.isPlaying)
		{
			m_fPPCurentPercent				= Mathf.Lerp(m_fPPCurentPercent, m_fPPDestPercent, _PornoPointsProgressBarSpeed * Time.deltaTime);
			if (Mathf.Abs(m_fPPCurentPercent - m_fPPDestPercent) < 0.01f)
			{
				m_fPPCurentPercent			= m_fPPDestPercent;

				if (m_fPPDestPercent == 1.0f)
				{
				}
			}
			SetPornoPointsBar(m_fPPCurentPercent);
		}

		// Runs while the pause fade is up or a laser or shield button is still shown, so the
		// buttons follow the ship. With m_fPauseTimeScale 0.1 and fade progress 0.5, time scale is
		// 0.55, the physics step 0.011 and volume 0.75 at the default 0.5.
		if (_FadePause.Visible || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible)
		{
			UpdateBtnsPowerUpPosition();

			Time.timeScale					= Mathf.Lerp(1.0f, m_fPauseTimeScale, _FadePause.CurrentTime);
			Time.fixedDeltaTime				= Mathf.Lerp(0.02f, 0.02f * m_fPauseTimeScale, _FadePause.CurrentTime);
			AudioListener.volume			= Mathf.Lerp(1.0f, _SlowMotionVolume, _FadePause.CurrentTime);
		}

		// Releases the laser when its touch is neither held, pressed nor released this frame. This
		// catches a touch that ended without EventTouchUp reaching EvBtnLaserUp.
		if (m_nLaserTouchID != -1 && !GameInput.GetMouseButton(m_nLaserTouchID)
			&& !GameInput.GetMouseButtonDown(m_nLaserTouchID) && !GameInput.GetMouseButtonUp(m_nLaserTouchID))
		{
			EvBtnLaserUp(m_nLaserTouchID);
		}
	}


	//************************************************************************************************
	
	void								InitLaserSlots(int nActiveSlots)
	{
		// Clamps the count to the slots that exist: 7 charges on 5 slots lights all 5, and a
		// negative count lights none. Each alpha is multiplied by the fade's current alpha so the
		// slots match a fade already in progress. SetMaxAlpha records each slot's full-fade
		// ceiling.
		nActiveSlots					= Mathf.Clamp(nActiveSlots, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots.Length);
		Color colorActive				= _LaserSlotActive.color;
		colorActive.a					*= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.Alpha;
		for (int i = 0; i < nActiveSlots; ++i)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[i].material			= _LaserSlotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[i].material.color	= colorActive;
			
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.SetMaxAlpha(i, _LaserSlotActive.color.a);
		}
		
		Color colorNotActive			= _LaserSlotNotActive.color;
		colorNotActive.a				*= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.Alpha;
		for (int i = nActiveSlots; i < _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots.Length; ++i)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[i].material			= _LaserSlotNotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[i].material.color	= colorNotActive;
			
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.SetMaxAlpha(i, _LaserSlotNotActive.color.a);
		}
	}
	
	/// <summary>
	/// Follows the same pattern as InitLaserSlots, for mega bomb slots of the selected set and its
	/// _FadeMegaBomb.
	/// </summary>
	void								InitMegaBombSlots(int nActiveSlots)
	{
		nActiveSlots					= Mathf.Clamp(nActiveSlots, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots.Length);
		Color colorActive				= _MegaBombSlotActive.color;
		colorActive.a					*= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.Alpha;
		
		for (int i = 0; i < nActiveSlots; ++i)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[i].material		= _MegaBombSlotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[i].material.color	= colorActive;
			
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.SetMaxAlpha(i, _MegaBombSlotActive.color.a);
		}
		
		Color colorNotActive			= _MegaBombSlotNotActive.color;
		colorNotActive.a				*= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.Alpha;
		
		for (int i = nActiveSlots; i < _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots.Length; ++i)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[i].material		= _MegaBombSlotNotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[i].material.color	= colorNotActive;
			
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.SetMaxAlpha(i, _MegaBombSlotNotActive.color.a);
		}
	}
	
	/// <summary>
	/// Follows the same pattern as InitLaserSlots, for energy shield slots of the selected set and
	/// its _FadeEnergyShield.
	/// </summary>
	void								InitEnergyShieldSlots(int nActiveSlots)
	{
		nActiveSlots					= Mathf.Clamp(nActiveSlots, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots.Length);
		Color colorActive				= _EnergyShieldSlotActive.color;
		colorActive.a					*= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.Alpha;
		
		for (int i = 0; i < nActiveSlots; ++i)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[i].material			= _EnergyShieldSlotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[i].material.color		= colorActive;
			
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.SetMaxAlpha(i, _EnergyShieldSlotActive.color.a);
		}
		
		Color colorNotActive			= _EnergyShieldSlotNotActive.color;
		colorNotActive.a				*= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.Alpha;
		
		for (int i = nActiveSlots; i < _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots.Length; ++i)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[i].material			= _EnergyShieldSlotNotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[i].material.color		= colorNotActive;
			
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.SetMaxAlpha(i, _EnergyShieldSlotNotActive.color.a);
		}
	}
	
	/// <summary>
	/// Tints the first nActiveSlots slots active and the rest not active, with alpha scaled by the
	/// fire-rate fade. For the same nActiveSlots, colours and ceilings always come out the same.
	/// </summary>
	void								InitFireRateSlots(int nActiveSlots)
	{
		nActiveSlots					= Mathf.Clamp(nActiveSlots, 0, _FireRateSlots.Length);
		
		for (int i = 0; i < nActiveSlots; ++i)
		{
			_FadeFirerate.SetMaxAlpha(i, _FireRateSlots[i]._ColorActive.a);
			_FireRateSlots[i]._Renderer.material.color		= new Color(_FireRateSlots[i]._ColorActive.r, _FireRateSlots[i]._ColorActive.g, 
																_FireRateSlots[i]._ColorActive.b, _FadeFirerate.Alpha * _FireRateSlots[i]._ColorActive.a);
		}
		
		for (int i = nActiveSlots; i < _FireRateSlots.Length; ++i)
		{
			_FadeFirerate.SetMaxAlpha(i, _FireRateSlots[i]._ColorNotActive.a);
			_FireRateSlots[i]._Renderer.material.color		= new Color(_FireRateSlots[i]._ColorNotActive.r, _FireRateSlots[i]._ColorNotActive.g, 
																_FireRateSlots[i]._ColorNotActive.b, _FadeFirerate.Alpha * _FireRateSlots[i]._ColorNotActive.a);
		}

		// Only the newest active slot starts blinking. With 3 active slots, slot 2 blinks, and if
		// slot 1 is already blinking it copies slot 1's timer, phase and delay so the two blink in
		// step. With 0 active slots no blink starts.
		if (nActiveSlots > 0)
		{
			if (nActiveSlots > 1)
			{
				if (!_FireRateSlots[nActiveSlots - 2]._BlinkRenderer.IsBlinking)
				{
					_FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(_FireRateSlots[nActiveSlots - 1]._ColorActive, _FireRateSlots[nActiveSlots - 1]._ColorNotActive);
				}
				else
				{
					_FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(_FireRateSlots[nActiveSlots - 2]._BlinkRenderer.Timer, _FireRateSlots[nActiveSlots - 2]._BlinkRenderer.IsActiveBlink, _FireRateSlots[nActiveSlots - 1]._ColorActive, _FireRateSlots[nActiveSlots - 1]._ColorNotActive, _FireRateSlots[nActiveSlots - 2]._BlinkRenderer.CurrentDelay);
				}
			}
			else
			{
				_FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(_FireRateSlots[nActiveSlots - 1]._ColorActive, _FireRateSlots[nActiveSlots - 1]._ColorNotActive);
			}
		}
	}

	public override void	EvKeyESCPressed()
	{
		EvKeyStartPressed();
	}
	
	/// <summary>
	/// The Start and Escape keys pause while the player can enter slow motion. Otherwise they press
	/// the collect button if it is showing.
	/// </summary>
	void					EvKeyStartPressed()
	{
		if (PlayerCanShowSlowMotion())
		{
			EvBtnPausePressed();
		}
		else if (_BtnNext.Visible)
		{
			EvBtnCollectPressed();
		}
	}

	/// <summary>
	/// Slow motion is shown first, so the game slows under the pause dialog, and a GC pass runs
	/// while play is halted. Setting m_fPauseTimeScale to 0 then lets Update blend time to a full
	/// stop. CanShowSlowMotion stays false until EvDialogPauseBtnResumePressed.
	/// </summary>
	void					EvBtnPausePressed()
	{
		if (PlayerCanShowSlowMotion())
		{
			EnableSlowMotion();
			System.GC.Collect();
		}

		ShowPause(false);

		CanShowSlowMotion			= false;
		if (EventBtnPausePressed != null) 
		{
			EventBtnPausePressed();
		}

		m_fPauseTimeScale			= 0.0f;

		TSingleton<DialogManager>.singleton.ShowDialog("DialogQuitGame");
	}
	/// <summary>
	/// Without write-storage permission, a request is made and time freezes until
	/// EvPermissionChanged. Removing before adding keeps exactly one subscription if the button is
	/// pressed twice.
	/// </summary>
	void					EvBtnScreenshotPressed()
	{
		if (!IDPermissionsManager.CheckSelfPermission("android.permission.WRITE_EXTERNAL_STORAGE"))
		{
			IDPermissionsManager.EventPermissionChanged		-= EvPermissionChanged;
			IDPermissionsManager.EventPermissionChanged		+= EvPermissionChanged;

			m_bWaitForPermission							= true;
			m_fPauseTimeScale								= 0.0f;

			string strTitle									= TSingleton<LocalizationManager>.singleton.GetText("ID_PERM_STORAGE_TITLE");
			string strDescription							= TSingleton<LocalizationManager>.singleton.GetText("ID_PERM_SSHOT_DESC");

			IDPermissionsManager.RequestPermission("android.permission.WRITE_EXTERNAL_STORAGE", strTitle, strDescription, false);
		}
		else
		{
			StartCoroutine(SaveScreenShot());
		}
	}

	/// <summary>
	/// A one-shot handler that removes itself on the first result. The screenshot starts only if
	/// this permission was granted, and the pause scale returns to 0.1 either way.
	/// </summary>
	void							EvPermissionChanged(string strPermission, bool bResult)
	{
		IDPermissionsManager.EventPermissionChanged		-= EvPermissionChanged;

		if (strPermission == "android.permission.WRITE_EXTERNAL_STORAGE" && bResult)
		{
			StartCoroutine(SaveScreenShot());
		}

		m_fPauseTimeScale								= 0.1f;
		m_bWaitForPermission							= false;
	}

	/// <summary>
	/// Freezes time, detaches the pause-fade handlers and hides every HUD element that must not
	/// appear in the image. Each capture takes the next index from the "ScreenShotIdx" preference,
	/// zero-padded to five digits: 4 becomes SF_00004.jpg.
	/// </summary>
	IEnumerator				SaveScreenShot()
	{
		Time.timeScale						= 0.0f;
		_FadePause._EvEndHiding				-= EvEndHidingPause;
		_FadePause._EvEndShowing			-= EvEndShowingPause;
		{
			for (int i = 0; i < _PowerUpBtnsSet.Length; ++i)
			{
				_PowerUpBtnsSet[i]._PowerUpBtnsRoot.gameObject.SetActive(false);
			}
		}
		CanShowSlowMotion					= false;
		_FadePause.gameObject.SetActive(false);
		
		_BtnPause.SetVisible(false);
		_BtnScreenshot.SetVisible(false);
		
		int prevScreenShotIdx				= PlayerPrefs.GetInt("ScreenShotIdx", 0);
		int screenShotIdx					= prevScreenShotIdx + 1;
		PlayerPrefs.SetInt("ScreenShotIdx", screenShotIdx);
		
		string fileName						= string.Format("SF_{0}.jpg", screenShotIdx.ToString("D5"));
		
		// Waiting for the end of the frame lets the frame render with the HUD already hidden
		// before the cameras are captured.
		yield return new WaitForEndOfFrame();
		
		Camera[] cameras					= {GameCamera.singleton.MainCamera, GameCamera.singleton._BulletsCamera , GameCamera.singleton._CubeFontsCamera, TSingleton<GUICamera>.singleton._GUICamera};
		Texture2D screenShotTexture			= MineTra.UtilEtcetera.GetScreenShot(cameras, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight, 16);
		
		{
			// Restores only the selected button set; the others stay inactive as before.
			for (int i = 0; i < _PowerUpBtnsSet.Length; ++i)
			{
				_PowerUpBtnsSet[i]._PowerUpBtnsRoot.gameObject.SetActive(i == m_nSelectedSetBtnsPowerUp);
			}
		}
		_FadePause.gameObject.SetActive(true);
		
		_PhotoFlash.SetVisible(true);
		
		// The texture is passed to _ScreenShot one frame after the flash starts, so the flash is
		// on screen before saving begins.
		yield return new WaitForEndOfFrame();
		
		_ScreenShot.EventScreenshotFinished -= EvScreenshotFinished;
		_ScreenShot.EventScreenshotFinished += EvScreenshotFinished;
		_ScreenShot.TakeScreenShot(fileName, screenShotTexture);

		yield return new WaitForEndOfFrame();
		
		// Starts hiding the flash. When it has finished hiding, EvFlashFinished decides whether to
		// wait for the save or resume at once.
		_PhotoFlash.Visible					= false;
		_PhotoFlash._EvEndHiding -= EvFlashFinished;
		_PhotoFlash._EvEndHiding += EvFlashFinished;
		
		// Deletes the previous index's file from the persistent data folder, if it exists. After
		// saving SF_00004.jpg, SF_00003.jpg is removed.
		fileName							= string.Format("SF_{0}.jpg", prevScreenShotIdx.ToString("D5"));
		string filePath						= Path.Combine(Application.persistentDataPath, fileName);
		if (File.Exists(filePath))
		{
			File.Delete(filePath);
		}
	}
	
	/// <summary>
	/// One of two completion signals. If the save is still running, an activity view with input
	/// blocked is shown. Otherwise play resumes now.
	/// </summary>
	void					EvFlashFinished()
	{
		_PhotoFlash._EvEndHiding -= EvFlashFinished;
		if (_ScreenShot.IsSaving)
		{
			ShowActivityView(true);
		}
		else
		{
			ResumeAfterScreenshot();
		}
	}
	
	/// <summary>
	/// The other completion signal. Resumes only if the flash has already gone; if the flash is
	/// still visible, EvFlashFinished resumes later. The activity view is hidden in either case.
	/// </summary>
	void					EvScreenshotFinished()
	{
		_ScreenShot.EventScreenshotFinished -= EvScreenshotFinished;
		if (!_PhotoFlash.Visible)
		{
			ResumeAfterScreenshot();
		}
		ShowActivityView(false);
	}

	/// <summary>
	/// Both completion handlers are detached here, so whichever signal arrives second cannot resume
	/// a second time. Time is left at 0, and the CanShowSlowMotion setter still yields false if the
	/// game has completed meanwhile.
	/// </summary>
	void					ResumeAfterScreenshot()
	{
		_PhotoFlash._EvEndHiding -= EvFlashFinished;
		_ScreenShot.EventScreenshotFinished -= EvScreenshotFinished;

		_FadePause._EvEndHiding				+= EvEndHidingPause;
		_FadePause._EvEndShowing			+= EvEndShowingPause;
	
		_BtnPause.Visible		= true;
		_BtnScreenshot.Visible	= true;
		CanShowSlowMotion		= true;
		enabled					= true;
		
		Time.timeScale						= 0.0f;
	}

	/// <summary>
	/// Falls back to "Please wait..." when the localized text is empty. GameInput is switched off
	/// while the view shows and back on when it hides. Immersive mode is requested in both cases.
	/// </summary>
	void					ShowActivityView(bool bShow)
	{
		if (bShow)
		{
			string strMessage				= TSingleton<LocalizationManager>.singleton.GetText("ID_GM_082");
			if (string.IsNullOrEmpty(strMessage))
			{
				strMessage					= "Please wait...";
			}
			IDEtceteraWrapper.ShowActivityView(strMessage, string.Empty);
			
			Prime31.EtceteraAndroid.enableImmersiveMode(true);
			GameInput.IsActive				= false;
		}
		else
		{
			IDEtceteraWrapper.HideActivityView();
			
			Prime31.EtceteraAndroid.enableImmersiveMode(true);
			GameInput.IsActive				= true;
		}
	}

	/// <summary>
	/// Only the first touch latches the laser; a second finger on the button is ignored until the
	/// first is released. In touch mode, slow motion is dismissed, keeping the laser button visible
	/// while charges remain, and cannot return for _DisableSlowMotionAfterLaserPressed seconds.
	/// </summary>
	void				EvBtnLaserPressed(int nTouchID, Player player)
	{
		if (m_nLaserTouchID == -1)
		{
			m_nLaserTouchID					= nTouchID;
			
			if (EventBtnLaserPressed != null) 
			{
				EventBtnLaserPressed(nTouchID, player);
			}
			
			m_bLaserActivated				= true;
			SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserActive, _ColorCircleActive, _ColorLineActive);

			if (GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
			{
				GameInput.EventTouchUp				+= EvBtnLaserUp;
				DisableSlowMotion((SaveGame.CollectedNumLaser > 0), false);
				StartCoroutine(EnableCanShowSlowMotion(_DisableSlowMotionAfterLaserPressed));
			}
		}
	}

	/// <summary>
	/// Adapts GameInput.EventTouchUp's single-argument signature to the overload below, using the
	/// first player.
	/// </summary>
	void				EvBtnLaserUp(int nTouchID)
	{
		EvBtnLaserUp(nTouchID, Player.singleton);
	}

	/// <summary>
	/// Acts only for the latching touch. A gamepad release passes -1, which matches whenever no
	/// touch is latched. The laser button hides at once unless slow motion is showing.
	/// </summary>
	void				EvBtnLaserUp(int nTouchID, Player player)
	{
		if (nTouchID == m_nLaserTouchID)
		{
			GameInput.EventTouchUp				-= EvBtnLaserUp;

			if (EventBtnLaserUp != null) 
			{
				EventBtnLaserUp(player);
			}
			
			m_nLaserTouchID						= -1;
			
			if (!_FadePause.Visible)
			{
				_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible	= false;
			}
		}
	}

	/// <summary>
	/// Called when the weapon stops by itself, such as when it runs out. Releases any touch still
	/// holding the button so the latch does not stay set.
	/// </summary>
	void				EvLaserStopped(Weapon_Laser coLaser)
	{
		SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
		m_bLaserActivated							= false;

		if (m_nLaserTouchID != -1)
		{
			EvBtnLaserUp(m_nLaserTouchID);
		}
	}
	
	/// <summary>
	/// Copies only the RGB of the given tints and keeps each renderer's current alpha, so fades
	/// keep control of transparency.
	/// </summary>
	void				SetPowerUpLaserColor(int nSetIndex, Color vColorPowerUp, Color vColorCircle, Color vColorLine)
	{
		vColorPowerUp.a				= _PowerUpBtnsSet[nSetIndex]._RendererBtnLaser.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnLaser.material.color			= vColorPowerUp;

		vColorCircle.a				= _PowerUpBtnsSet[nSetIndex]._RendererBtnLaserCircle.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnLaserCircle.material.color	= vColorCircle;
	}
	
	/// <summary>
	/// The argument is ignored and SaveGame.CollectedNumLaser is read instead. At zero, a held
	/// laser is released. Otherwise, idle tints are restored when not held, and the button
	/// reappears if slow motion is already showing.
	/// </summary>
	void				EvLaserNumSlotsChanaged(int nNumLaser)
	{
		if (SaveGame.CollectedNumLaser == 0)
		{
			if (m_nLaserTouchID != -1)
			{
				EvBtnLaserUp(m_nLaserTouchID);
			}
		}
		else
		{
			if (m_nLaserTouchID == -1)
			{
				SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
			}
			if (_FadePause.Visible && !_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible)
			{
				_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible			= true;
			}
		}

		InitLaserSlots(SaveGame.CollectedNumLaser);
	}

	void				EvBtnJoystickPressed(int nTouchID)
	{
		_Joystick.Enable(nTouchID);
	}

	/// <summary>
	/// Fixed values applied when the pause fade finishes showing. While the fade stays visible,
	/// Update overrides them every frame.
	/// </summary>
	void				EvEndShowingPause()
	{
		Time.timeScale						= 0.3f;
		Time.fixedDeltaTime					= 0.006f;
		AudioListener.volume				= _SlowMotionVolume;
	}

	/// <summary>
	/// Restores normal speed, Unity's default 0.02-second physics step and full volume once the
	/// pause fade has fully hidden.
	/// </summary>
	void				EvEndHidingPause()
	{
		Time.timeScale						= 1.0f;
		Time.fixedDeltaTime					= 0.02f;
		AudioListener.volume				= 1.0f;

	}
	
	/// <summary>
	/// The target fill is (cur − min) / (max − min − 1); for min 100, current 150, max 201 that is
	/// 50 / 100 = 0.5. When current equals max it is 1.0. When max equals min + 1, the divisor is
	/// zero and float division gives infinity or NaN rather than an exception.
	/// </summary>
	void				EvPornoPointsChanged(int nMinVal, int nCurrVal, int nMaxVal, int level)
	{
		m_fPPValues.x						= nMinVal;
		m_fPPValues.y						= nCurrVal;
		m_fPPValues.z						= nMaxVal;

		if (m_fPPDestPercent != 1.0f)
		{
			if (nCurrVal != nMaxVal)
			{
				m_fPPDestPercent				= (float)(nCurrVal - nMinVal) / (float)(nMaxVal - nMinVal - 1);
			}
			else
			{
				m_fPPDestPercent				= 1.0f;
			}
		}

		SetPornoPointsBar((float)(nCurrVal - nMinVal) / (float)(nMaxVal - nMinVal - 1));

		_PornoLevel.text					= Stage.singleton.getPornoName(level);
	}

	/// <summary>
	/// Quad width is clamped to 0–1 of the authored width, while the UV width takes the raw
	/// fraction. With an authored width of 8, 0.25 gives a quad 2 units wide. GenerateQuad rebuilds
	/// the mesh so the change shows.
	/// </summary>
	void				SetPornoPointsBar(float fPercent)
	{
		_PornoPointsProgressBar._QuadSize.x		= m_fBarInitSizeX * Mathf.Clamp01(fPercent);
		_PornoPointsProgressBar._UVs.width		= fPercent;

		_PornoPointsProgressBar.GenerateQuad();
	}

	/// <summary>
	/// Formats the remaining time as minutes and seconds: 125.4 rounds to 125, giving 125 / 60 = 2
	/// and 125 % 60 = 5, shown as "02:05". When bShow is false the counter is blank but the bar still
	/// updates.
	/// </summary>
	void				EvTimeBombUpdated(float fPercent, float fTime, Color color, bool bShow)
	{
		_TimeBombProgressBar._QuadSize.x		= m_fTimeBombBarInitSizeX * Mathf.Clamp01(fPercent);
		_TimeBombProgressBar._UVs.width			= fPercent;

		_TimeBombProgressBar.GenerateQuad();

		_TimeBombCounter.color					= color;
		if (bShow)
		{
			_TimeBombCounter.text					= (Mathf.RoundToInt(fTime) / 60).ToString("00") + ":" + (Mathf.RoundToInt(fTime) % 60).ToString("00");
		}
		else
		{
			_TimeBombCounter.text					= string.Empty;
		}
	}

	/// <summary>
	/// Refills from empty after the completion animation, using the values stored in m_fPPValues.
	/// Because the target is no longer 1.0, EvPornoPointsChanged can move it again.
	/// </summary>
	void				EvAnimPornoPointsCompletedEnded()
	{
		m_fPPCurentPercent			= 0.0f;
		m_fPPDestPercent			= (m_fPPValues.y - m_fPPValues.x) / (m_fPPValues.z - m_fPPValues.x - 1.0f);

		SetPornoPointsBar(m_fPPCurentPercent);
	}

	/// <summary>
	/// The pause button appears without the screenshot button once the ship has arrived. The time
	/// bomb bar or the progress bar is then enabled for the stage type.
	/// </summary>
	void				EvEndAnimFlyIntoStage()
	{
		ShowPause(true, false);

		_TimeBombBar.SetActive(GameSettings.IsSelectedBonusStage);
		_PornoBar.SetActive(!GameSettings.IsSelectedBonusStage);
	}

	/// <summary>
	/// Star count text plus a step of the star animation target. EvBtnStartStagePressed calls this
	/// with a null bonus to show the saved count.
	/// </summary>
	void				EvCollectedStar(Bonus coBonus, int nCollectedStars)
	{
		_CollectedStars.text = "" + nCollectedStars;

		star_anim_level = Mathf.Clamp(star_anim_level + 1, 0, 10);
		star_integrator.setTarget(star_anim_level * 0.5f);
		star_integrator.b = 9.0f;
	}

	/// <summary>
	/// Only single-shot fire-rate changes update the slots; other weapon types are ignored.
	/// </summary>
	void				EvFireRateChanged(eWeaponType weapon)
	{
		if (weapon == eWeaponType.SingleShot)
		{
			InitFireRateSlots(Player.singleton.GetSingleShotFireRate());
			_FadeFirerate.Visible							= true;
		}
	}

	/// <summary>
	/// Only forwards the press; there is no touch latch. The HUD reaction comes later through
	/// EvMegaBombActivated.
	/// </summary>
	void				EvBtnMegaBombPressed(int nTouchID, Player player)
	{
		if (EventBtnMegaBombPressed != null)
		{
			EventBtnMegaBombPressed(nTouchID, player);
		}
	}
	
	/// <summary>
	/// Latches the first touch as EvBtnLaserPressed does. Tint and slow-motion changes wait for
	/// EvEnergyShieldActivated, which fires only if the shield really starts.
	/// </summary>
	void				EvBtnEnergyShieldPressed(int nTouchID, Player player)
	{
		if (m_nEnergyShieldTouchID == -1)
		{
			m_nEnergyShieldTouchID			= nTouchID;
		
			if (EventBtnEnergyShieldPressed != null)
			{
				EventBtnEnergyShieldPressed(nTouchID, player);
			}

			if (GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
			{
				GameInput.EventTouchUp				+= EvBtnEnergyShieldUp;
			}
		}
	}
	
	void				EvBtnEnergyShieldUp(int nTouchID)
	{
		EvBtnEnergyShieldUp(nTouchID, Player.singleton);
	}
	
	/// <summary>
	/// Raises the release event only for the latched touch, or for -1 when nothing is latched, then
	/// frees the latch.
	/// </summary>
	void				EvBtnEnergyShieldUp(int nTouchID, Player player)
	{
		if (m_nEnergyShieldTouchID == nTouchID)
		{
			if (EventBtnEnergyShieldUp != null)
			{
				EventBtnEnergyShieldUp(player);
			}
	
			GameInput.EventTouchUp				-= EvBtnEnergyShieldUp;
	
			m_nEnergyShieldTouchID				= -1;
		}
	}
	
	/// <summary>
	/// In touch mode, slow motion is dismissed, keeping the shield button while charges remain, and
	/// blocked for _DisableSlowMotionAfterEnergyShieldPressed seconds.
	/// </summary>
	void				EvEnergyShieldActivated()
	{
		SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldActive, _ColorCircleActive, _ColorLineActive);
		if (GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
		{
			DisableSlowMotion(false, (SaveGame.CollectedNumEnergyShield > 0));
			StartCoroutine(EnableCanShowSlowMotion(_DisableSlowMotionAfterEnergyShieldPressed));
		}
		
		m_bEnergyShieldActivated			= true;
	}
	
	void				EvEnergyShieldDeactivated()
	{
		m_bEnergyShieldActivated			= false;
		SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldNotActive, _ColorCircleNotActive, _ColorLineNotActive);
	}
	
	void				SetPowerUpShieldColor(int nSetIndex, Color vColorPowerUp, Color vColorCircle, Color vColorLine)
	{
		vColorPowerUp.a				= _PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShield.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShield.material.color			= vColorPowerUp;

		vColorCircle.a				= _PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShieldCircle.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShieldCircle.material.color	= vColorCircle;
	}
	
	/// <summary>
	/// At zero charges the button hides and any held touch is released. Otherwise, calling
	/// EvEnergyShieldDeactivated when no touch holds it both restores idle tints and clears
	/// m_bEnergyShieldActivated.
	/// </summary>
	void				EvEnergyShieldNumSlotsChanged(int nUpgradeLevel)
	{		
		if (SaveGame.CollectedNumEnergyShield == 0)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible						= false;

			if (m_nEnergyShieldTouchID != -1)
			{
				EvBtnEnergyShieldUp(m_nEnergyShieldTouchID);
			}
		}
		else
		{
			if (m_nEnergyShieldTouchID == -1)
			{
				EvEnergyShieldDeactivated();
			}
			if (_FadePause.Visible && !_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible)
			{
				_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible					= true;
			}
		}

		InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
	}

	/// <summary>
	/// Zero or fewer bombs left hides the button. Slow motion is dismissed in every control mode,
	/// but the re-show delay starts only in touch mode.
	/// </summary>
	void				EvMegaBombActivated(int nNumBombsLeft)
	{
		if (nNumBombsLeft <= 0)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible	= false;
		}

		InitMegaBombSlots(nNumBombsLeft);
		DisableSlowMotion(false, false);

		if (GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
		{
			StartCoroutine(EnableCanShowSlowMotion(_DisableSlowMotionAfterMegaBombPressed));
		}
	}

	/// <summary>
	/// Switching weapons off hides the power-up buttons. The shield button stays when the cause was
	/// an EMP hit.
	/// </summary>
	void				EvWeaponsActivated(bool activated, bool emp) 
	{
		m_bWeaponActivated					= activated;
		m_bHitByEMP							= emp;
		
		if (!m_bWeaponActivated)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible		= false;
			
			if (!m_bHitByEMP)
			{
				_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible		= false;
			}

			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible				= false;
		}
	}

	void				EvCollectedMegaBomb(BonusMegaBomb coBonus)
	{
		InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);


	}

	void				EvCollectedEnergyShield(BonusEnergyShield coBonus)
	{
		InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
	}

	/// <summary>
	/// The laser slots refresh only if the player has a laser equipped.
	/// </summary>
	void				EvCollectedLaser(BonusLaser coBonus)
	{
		if (Player.singleton.EquippedLaser())
		{
			InitLaserSlots(SaveGame.CollectedNumLaser);
		}
	}

	/// <summary>
	/// Clearing _GameObjectDisabled and disabling the button makes it accept a single press.
	/// Tournament stages report the stage score here. Once the outro has started, the button also
	/// hides.
	/// </summary>
	void				EvBtnCollectPressed()
	{
		if (EventBtnNextPressed != null)
		{
			EventBtnNextPressed();
		}

		_BtnNext._GameObjectDisabled		= null;
		_BtnNext.Enabled					= false;

		TSingleton<SfxManager>.singleton.Play(SfxCollectStars);

		if (GameSettings.IsSelectedTournamentStage)
		{
			TSingleton<IDServiceGameCenter>.singleton.ReportTournamentScore(Stage.singleton.Points, 0);
		}

		if (m_bOutroStarted)
		{
			_BtnNext.Visible		= false;
		}
	}

	/// <summary>
	/// StopAllCoroutines cancels pending slow-motion re-enable timers and any screenshot coroutine.
	/// After completion the CanShowSlowMotion setter always stores false.
	/// </summary>
	void				EvGameCompleted()
	{
		StopAllCoroutines();
		DisableSlowMotion(false, false);
		_BtnNext.Visible						= true;
		GamePadSetFocus(_BtnNext);
		_TextNumStarsCollected.text				= "" + Stage.singleton._Stats_StarsCollected;
		if (m_bCanShowJoystick)
		{
			_Joystick.Disable();
			m_bCanShowJoystick = false;
		}

		TSingleton<FadeScreen>.singleton.SetFadeTime(TSingleton<FadeScreen>.singleton.DefaultFadeTime);
	}

	/// <summary>
	/// Same teardown as EvGameCompleted, plus emptying all fire-rate slots.
	/// </summary>
	void				EvGameOver()
	{
		StopAllCoroutines();
		DisableSlowMotion(false, false);
		_BtnNext.Visible						= true;
		GamePadSetFocus(_BtnNext);
		_TextNumStarsCollected.text				= "" + Stage.singleton._Stats_StarsCollected;
		if (m_bCanShowJoystick)
		{
			_Joystick.Disable();
			m_bCanShowJoystick = false;
		}
		InitFireRateSlots(0);
		TSingleton<FadeScreen>.singleton.SetFadeTime(TSingleton<FadeScreen>.singleton.DefaultFadeTime);
	}

	/// <summary>
	/// Shows twice the stage's star count when the IAP stars multiplier is owned; otherwise the
	/// text is left unchanged.
	/// </summary>
	void				UpdateTxtCollectedStars()
	{
		if (BillingManager.IAPStarsMultiplier)
		{
			_TextNumStarsCollected.text			= "" + (2 * Stage.singleton._Stats_StarsCollected);
		}
	}

	void				EvEndAnimBtnCollect()
	{
		_CoinsMultiplierX2.SetActive(BillingManager.IAPStarsMultiplier);
	}

	/// <summary>
	/// Restores the 0.1 slow-motion scale and allows slow motion again. In joystick mode it is
	/// dismissed at once, since CheckMouseBtnUp never re-enables it in that mode.
	/// </summary>
	void				EvDialogPauseBtnResumePressed()
	{
		m_fPauseTimeScale							= 0.1f;
		CanShowSlowMotion							= true;
		ShowPause(true);

		if (GameSettings.ControlType == GameSettings.EControlType.JOYSTICK)
		{
			DisableSlowMotion(false, false);
		}
	}

	void				EvDelayedGameCompletedStarted()
	{
		DisableSlowMotion(false, false);
		CanShowSlowMotion								= false;
	}

	/// <summary>
	/// The Init*Slots methods only touch the selected set, so the loop briefly selects each set to
	/// fill all of them. Selection is then reset to 0.
	/// </summary>
	void				EvBtnStartStagePressed()
	{
		ShowDialog();
		EvCollectedStar(null, SaveGame.CurrentNumCollectedStars);
		for (int i = 0; i < _PowerUpBtnsSet.Length; ++i)
		{
			m_nSelectedSetBtnsPowerUp = i;
			InitLaserSlots(SaveGame.CollectedNumLaser);
			InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
			InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);
		}
		InitFireRateSlots(TSingleton<CardsManager>.singleton.NumExtraFirerates);
		m_nSelectedSetBtnsPowerUp = 0;
	}

	/// <summary>
	/// Projects the ship through the main camera to screen space, then into GUI-camera world space.
	/// On the right half, x is clamped so the set stays inside the right edge; with the edge at x =
	/// 20 and width 5 and a mega bomb, x is at most 15. The left half is mirrored for the shield. Z
	/// is kept.
	/// </summary>
	void				UpdateBtnsPowerUpPosition()
	{
		Vector3 currScreenPos								= Camera.main.WorldToScreenPoint(Player.singleton.Position);		
		Vector3 newWorldPos									= m_COGUICamera.ScreenToWorldPoint(currScreenPos);

		if (currScreenPos.x >= ScreenManager.Width / 2)
		{
			if (SaveGame.CollectedNumMegaBomb > 0 || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible)
			{
				float fMaxWidthPowerUpSet					= m_COGUICamera.ScreenToWorldPoint(new Vector3(ScreenManager.Width, 0, m_COGUICamera.nearClipPlane)).x;
				fMaxWidthPowerUpSet							-= _BtnPowerUpWidth;
				if (newWorldPos.x > fMaxWidthPowerUpSet)
				{
					newWorldPos.x							= fMaxWidthPowerUpSet;
				}
			}
			else if (SaveGame.CollectedNumLaser > 0 || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible)
			{
				float fMaxWidthPowerUpSet					= m_COGUICamera.ScreenToWorldPoint(new Vector3(ScreenManager.Width, 0, m_COGUICamera.nearClipPlane)).x;
				fMaxWidthPowerUpSet							-= _BtnPowerUpWidth / 2.0f;
				if (newWorldPos.x > fMaxWidthPowerUpSet)
				{
					newWorldPos.x							= fMaxWidthPowerUpSet;
				}
			}
		}
		else
		{
			if (SaveGame.CollectedNumEnergyShield > 0 || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible)
			{
				float fMaxWidthPowerUpSet					= m_COGUICamera.ScreenToWorldPoint(new Vector3(0, 0, m_COGUICamera.nearClipPlane)).x;
				fMaxWidthPowerUpSet							+= _BtnPowerUpWidth;
				if (newWorldPos.x < fMaxWidthPowerUpSet)
				{
					newWorldPos.x							= fMaxWidthPowerUpSet;
				}
			}
			else if (SaveGame.CollectedNumLaser > 0 || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible)
			{
				float fMaxWidthPowerUpSet					= m_COGUICamera.ScreenToWorldPoint(new Vector3(0, 0, m_COGUICamera.nearClipPlane)).x;
				fMaxWidthPowerUpSet							+= _BtnPowerUpWidth / 2.0f;
				if (newWorldPos.x < fMaxWidthPowerUpSet)
				{
					newWorldPos.x							= fMaxWidthPowerUpSet;
				}
			}
		}

		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._PowerUpBtnsRoot.position						= new Vector3(newWorldPos.x, newWorldPos.y, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._PowerUpBtnsRoot.position.z);
	}

	/// <summary>
	/// Chooses set 1 when the ship is near the left edge, or near the top anywhere; otherwise set
	/// 0. With the default thresholds, a ship at (0.05, 0.5) of the screen gives 1, at (0.95, 0.5)
	/// gives 0, and at (0.5, 0.95) gives 1. Only the chosen set's root stays active.
	/// </summary>
	void				UpdateBtnsPowerUpOrientation()
	{
		Vector3 currScreenPos											= Camera.main.WorldToScreenPoint(Player.singleton.Position);		
		float fCurrScreenWidthAsPercent									= currScreenPos.x / ScreenManager.Width;
		float fCurrScreenHeightAsPercent								= currScreenPos.y / ScreenManager.Height;
		
		if (fCurrScreenWidthAsPercent <= _MinMaxWidthHeightBtnsSet.x)
		{
			if (fCurrScreenHeightAsPercent <= _MinMaxWidthHeightBtnsSet.z)
			{
				m_nSelectedSetBtnsPowerUp									= 1;
			}
			else if (fCurrScreenHeightAsPercent >= _MinMaxWidthHeightBtnsSet.w)
			{
				m_nSelectedSetBtnsPowerUp									= 1;
			}
			else
			{
				m_nSelectedSetBtnsPowerUp									= 1;
			}
		}
		else if (fCurrScreenWidthAsPercent >= _MinMaxWidthHeightBtnsSet.y)
		{
			if (fCurrScreenHeightAsPercent <= _MinMaxWidthHeightBtnsSet.z)
			{
				m_nSelectedSetBtnsPowerUp									= 0;
			}
			else if (fCurrScreenHeightAsPercent >= _MinMaxWidthHeightBtnsSet.w)
			{
				m_nSelectedSetBtnsPowerUp									= 1;
			}
			else
			{
				m_nSelectedSetBtnsPowerUp									= 0;
			}
		}
		else
		{
			if (fCurrScreenHeightAsPercent <= _MinMaxWidthHeightBtnsSet.z)
			{
				m_nSelectedSetBtnsPowerUp									= 0;
			}
			else if (fCurrScreenHeightAsPercent >= _MinMaxWidthHeightBtnsSet.w)
			{
				m_nSelectedSetBtnsPowerUp									= 1;
			}
			else
			{
				m_nSelectedSetBtnsPowerUp									= 0;
			}
		}

		for (int i = 0; i < _PowerUpBtnsSet.Length; ++i)
		{
			_PowerUpBtnsSet[i]._PowerUpBtnsRoot.gameObject.SetActive(i == m_nSelectedSetBtnsPowerUp);
		}
	}

	/// <summary>
	/// With the Conditional attribute, calls to this method are left out of builds where
	/// UNITY_EDITOR is not defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void				DebugUpdate()
	{
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = true;
		}
	}

	/// <summary>
	/// The screenshot button can show only together with the pause button.
	/// </summary>
	void				ShowPause(bool bShow, bool bShowScreenShot = true)
	{
		_BtnPause.Visible = bShow;
		_BtnScreenshot.Visible = bShowScreenShot && bShow;
	}

	/// <summary>
	/// If slow motion was showing and an AudioSource exists, its clip plays with negative pitch,
	/// restarting at 1 second when it has passed that point or stopped. The parameters choose
	/// whether the laser and shield buttons stay visible. Fire-rate blinking stops and its fade
	/// timer resets.
	/// </summary>
	void				DisableSlowMotion(bool bBtnLaserVisible, bool bBtnEnergyShieldVisible)
	{
		if (_FadePause.Visible && GetComponent<AudioSource>())
		{
			GetComponent<AudioSource>().pitch	= -Mathf.Abs(GetComponent<AudioSource>().pitch);
			if (GetComponent<AudioSource>().time >= 1.0f || GetComponent<AudioSource>().isPlaying == false)
			{
				GetComponent<AudioSource>().Play();
				GetComponent<AudioSource>().time = 1.0f;
			}
		}

		_FadePause.Visible					= false;
		if (EventPauseFadeVisible != null)
		{
			EventPauseFadeVisible(false);
		}
		ShowPause(false);
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible		= false;
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible		= bBtnLaserVisible;
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible	= bBtnEnergyShieldVisible;
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible			= false;
		
		_FadeFirerate.CurrentActiveTime		= _FadeFirerate._ActiveTime;
		for (int i = 0; i < _FireRateSlots.Length; ++i)
		{
			_FireRateSlots[i]._BlinkRenderer.Stop();
		}
		_FadeFirerate.Visible				= false;
	}

	/// <summary>
	/// Does nothing while CanShowSlowMotion is false. Orientation must run before positioning
	/// because positioning uses the set it selects. Slots and health are refreshed before the set
	/// fades in, and removing before adding keeps one health subscription across repeated calls.
	/// </summary>
	void				EnableSlowMotion()
	{
		if (!CanShowSlowMotion)
		{
			return;
		}
		
		if (!_FadePause.Visible && GetComponent<AudioSource>())
		{
			GetComponent<AudioSource>().pitch	= Mathf.Abs(GetComponent<AudioSource>().pitch);
			GetComponent<AudioSource>().Play();
			GetComponent<AudioSource>().time = 0.0f;
		}
		UpdateBtnsPowerUpOrientation();
		UpdateBtnsPowerUpPosition();

		InitLaserSlots(SaveGame.CollectedNumLaser);
		InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
		InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);
		
		EvPlayerHealthChanged(Player.singleton.Shield01(), Player.singleton);
		Player.EventHealthChanged			-= EvPlayerHealthChanged;
		Player.EventHealthChanged			+= EvPlayerHealthChanged;

		_FadePause.Visible					= true;
		if (EventPauseFadeVisible != null)
		{
			EventPauseFadeVisible(true);
		}
		ShowPause(true);

		// float.MaxValue keeps the fire-rate indicator up for as long as slow motion lasts.
		_FadeFirerate.CurrentActiveTime		= float.MaxValue;
		_FadeFirerate.Visible				= true;
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible			= true;
		// With weapons active, each button shows only when it has charges, and the tints reflect
		// whether the laser or shield is running. With weapons off, all buttons hide except the
		// shield after an EMP hit.
		if (m_bWeaponActivated)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible		= SaveGame.CollectedNumMegaBomb > 0;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible	= SaveGame.CollectedNumEnergyShield > 0;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible		= SaveGame.CollectedNumLaser > 0;

			if (SaveGame.CollectedNumEnergyShield > 0)
			{
				if (!m_bEnergyShieldActivated)
				{
					SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldNotActive, _ColorCircleNotActive, _ColorLineNotActive);
				}
				else
				{
					SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldActive, _ColorCircleActive, _ColorLineActive);
				}
			}

			if (SaveGame.CollectedNumLaser > 0)
			{
				if (m_bLaserActivated)
				{
					SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserActive, _ColorCircleActive, _ColorLineActive);
				}
				else
				{
					SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
				}
			}
		}
		else
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible						= false;

			if (!m_bHitByEMP)
			{
				_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible				= false;
			}

			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible						= false;
		}
	}

	/// <summary>
	/// Rounds up, so 0.241 shows "25%". At or below 0.25 the text takes the (255,0,0) colour, and
	/// above it (255,255,255), always keeping its alpha.
	/// </summary>
	void				EvPlayerHealthChanged(float fPercent, Player player)
	{
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.text				= Mathf.CeilToInt(fPercent * 100.0f) + "%";
		if (fPercent <= 0.25)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color			= new Color(255, 0, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color.a);
		}
		else
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color			= new Color(255, 255, 255, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color.a);
		}
	}

	/// <summary>
	/// Disabling the component stops Update, so time scale and button positions are no longer
	/// touched after quitting.
	/// </summary>
	void				EvQuitStage()
	{
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible						= false;

		enabled				= false;
	}
	
	/// <summary>
	/// Hides the laser button once reusing the laser has spent the last charge.
	/// </summary>
	void				EvLaserReused(Weapon_Laser coLaser)
	{
		if (SaveGame.CollectedNumLaser == 0)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible				= false;
		}
	}
	
	void				EvEnergyShieldReused()
	{
		if (SaveGame.CollectedNumEnergyShield == 0)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible			= false;
		}
	}
	
	/// <summary>
	/// Gamepad events are received only while this dialog has focus, so they stop while the pause
	/// dialog is on top. EvLostFocus removes exactly the same set.
	/// </summary>
	public override void	EvGotFocus()
	{
		base.EvGotFocus();
		
		GameInput.EventGamePad1AxisUpdated		+= EvAxisUpdated;
		GameInput.EventGamePad2AxisUpdated		+= EvAxisUpdated;
		GameInput.EventGamePadConnected			+= EvGamePadConnected;
		GameInput.EventGamePadDisconnected		+= EvGamePadDisconnected;
		GameInput.EventGamePadActivated			+= EvGamePadActivated;
		GameInput.EventGamePadDeactivated		+= EvGamePadDeactivated;
	}
	
	public override void	EvLostFocus()
	{
		base.EvLostFocus();
		
		GameInput.EventGamePad1AxisUpdated		-= EvAxisUpdated;
		GameInput.EventGamePad2AxisUpdated		-= EvAxisUpdated;
		GameInput.EventGamePadConnected			-= EvGamePadConnected;
		GameInput.EventGamePadDisconnected		-= EvGamePadDisconnected;
		GameInput.EventGamePadActivated			-= EvGamePadActivated;
		GameInput.EventGamePadDeactivated		-= EvGamePadDeactivated;
	}

	/// <summary>
	/// Moving a stick dismisses slow motion only while it is allowed, so it cannot end the pause or
	/// screenshot states.
	/// </summary>
	void				EvAxisUpdated(float fHorizontal, float fVertical, bool bMoved)
	{
		if (CanShowSlowMotion && bMoved)
		{
			DisableSlowMotion(false, false);
		}
	}
	
	void				EvGamePadConnected()
	{
		Prime31.EtceteraAndroid.showToast("GamePad Connected!", true);
	}
	
	void				EvGamePadDisconnected()
	{
		Prime31.EtceteraAndroid.showToast("GamePad Disconnected!", true);
	}
	
	/// <summary>
	/// If A is already held when the pad becomes active, player 1 starts firing without waiting for
	/// a new press.
	/// </summary>
	void				EvGamePadActivated()
	{
		DisableSlowMotion(false, false);
		
		if (GameInput.GetGamePadKey(GameInput.EGamePadButton.ButtonA))
		{
			FirePrimaryWeapons(true, 1);
		}
	}
	
	void				EvGamePadDeactivated()
	{
	}
	
	/// <summary>
	/// Buttons act only while the player can enter slow motion. Pad 2 buttons target
	/// Player.secondPlayer, and shoulder buttons speed up camera scrolling.
	/// </summary>
	public override void	EvGamePadButtonPressed(GameInput.EGamePadButton eButton)
	{
		base.EvGamePadButtonPressed(eButton);
	
		if (PlayerCanShowSlowMotion())
		{
			switch (eButton)
			{
			case GameInput.EGamePadButton.ButtonA:
			case GameInput.EGamePadButton.ButtonR2: FirePrimaryWeapons(true, 1); break;
			case GameInput.EGamePadButton.Pad2ButtonA:
			case GameInput.EGamePadButton.Pad2ButtonR2: FirePrimaryWeapons(true, 2); break;
                    
			case GameInput.EGamePadButton.ButtonX: EvBtnEnergyShieldPressed(-1, Player.singleton); break;
			case GameInput.EGamePadButton.Pad2ButtonX: EvBtnEnergyShieldPressed(-1, Player.secondPlayer); break;

			case GameInput.EGamePadButton.ButtonY: EvBtnLaserPressed(-1, Player.singleton); break;
			case GameInput.EGamePadButton.Pad2ButtonY: EvBtnLaserPressed(-1, Player.secondPlayer); break;
					
			case GameInput.EGamePadButton.ButtonB: EventBtnMegaBombPressed(-1, Player.singleton); break;
			case GameInput.EGamePadButton.Pad2ButtonB: EventBtnMegaBombPressed(-1, Player.secondPlayer); break;
				
			case GameInput.EGamePadButton.ButtonStart: EvKeyStartPressed(); break;
				
			case GameInput.EGamePadButton.ButtonL1:
			case GameInput.EGamePadButton.ButtonR1:
			case GameInput.EGamePadButton.Pad2ButtonL1:
			case GameInput.EGamePadButton.Pad2ButtonR1: GameCamera.singleton.ScrollSpeedUp = 0.75f; break;
			}
		}
	}

	/// <summary>
	/// Primary fire stops only when both fire buttons of that pad are up, so releasing A while R2
	/// is held keeps firing. Scroll speed resets only after all four shoulder buttons are released.
	/// </summary>
	public override void	EvGamePadButtonReleased(GameInput.EGamePadButton eButton)
	{
		if (PlayerCanShowSlowMotion())
		{
			switch (eButton)
			{
			case GameInput.EGamePadButton.Pad2ButtonL2:
				break;
		
				case GameInput.EGamePadButton.ButtonA:
				case GameInput.EGamePadButton.ButtonR2:		
					if (!GameInput.GetGamePadKey(GameInput.EGamePadButton.ButtonA) && !GameInput.GetGamePadKey(GameInput.EGamePadButton.ButtonR2))
					{
						FirePrimaryWeapons(false, 1); break;
					}
					break;
				case GameInput.EGamePadButton.Pad2ButtonA:
				case GameInput.EGamePadButton.Pad2ButtonR2:		
					if (!GameInput.GetGamePadKey(GameInput.EGamePadButton.Pad2ButtonA) && !GameInput.GetGamePadKey(GameInput.EGamePadButton.Pad2ButtonR2))
					{
						FirePrimaryWeapons(false, 2); break;
					}
					break;
				
				case GameInput.EGamePadButton.ButtonX: EvBtnEnergyShieldUp(-1, Player.singleton); break;
				case GameInput.EGamePadButton.Pad2ButtonX:	EvBtnEnergyShieldUp(-1, Player.secondPlayer); break;

				case GameInput.EGamePadButton.ButtonY: EvBtnLaserUp(-1, Player.singleton); break;
				case GameInput.EGamePadButton.Pad2ButtonY: EvBtnLaserUp(-1, Player.secondPlayer); break;
					
				case GameInput.EGamePadButton.ButtonB:
				case GameInput.EGamePadButton.Pad2ButtonB: break;

				case GameInput.EGamePadButton.ButtonL1:
				case GameInput.EGamePadButton.ButtonR1:
				case GameInput.EGamePadButton.Pad2ButtonL1:
				case GameInput.EGamePadButton.Pad2ButtonR1:
					if (!GameInput.GetGamePadKey(GameInput.EGamePadButton.ButtonR1) &&
					    !GameInput.GetGamePadKey(GameInput.EGamePadButton.Pad2ButtonR1) &&
					    !GameInput.GetGamePadKey(GameInput.EGamePadButton.ButtonL1) &&
					    !GameInput.GetGamePadKey(GameInput.EGamePadButton.Pad2ButtonL1))
					{
						GameCamera.singleton.ScrollSpeedUp = 0.0f;
					} break;
			}
		}
	}

	bool				PlayerCanShowSlowMotion()
	{
		return Player.singleton.CanShowSlowMotion();
	}

	/// <summary>
	/// Blocks slow motion for fDelay scaled seconds, then allows it again. The setter keeps it
	/// false if the game has completed. It shows at once if no finger is down.
	/// </summary>
	IEnumerator			EnableCanShowSlowMotion(float fDelay)
	{
		CanShowSlowMotion								= false;
		yield return new WaitForSeconds(fDelay);
		CanShowSlowMotion								= true;

		if (GameInput.NumTouchPressed == 0&& PlayerCanShowSlowMotion())
		{
			EnableSlowMotion();
		}
	}

	/// <summary>
	/// A player number of 0 targets both ships, 1 the first and 2 the second.
	/// </summary>
	void				FirePrimaryWeapons(bool bFire, int nPlayer = 0)
	{
		if (nPlayer == 0 || nPlayer == 1)
		{
			Player.singleton.EnablePrimaryWeapons(bFire);
		}
		if (nPlayer == 0 || nPlayer == 2 && Player.secondPlayer != null)
		{
			Player.secondPlayer.EnablePrimaryWeapons(bFire);
		}
	}

	/// <summary>
	/// The collect button is disabled while a collected card is shown and enabled again when
	/// showing completes.
	/// </summary>
	void				EvStartShowingCollectedCard()
	{
		_BtnNext.Enabled					= false;
	}
	
	void				EvShowingCollectedCardCompleted()
	{
		_BtnNext.Enabled					= true;
	}
	
	/// <summary>
	/// Removes itself after the first outro. It hides the gameplay HUD, blocks slow motion for good
	/// and marks the outro so the collect button hides after its press.
	/// </summary>
	void				EvOutroStarted()
	{
		OutroSequence.EventOutroStarted		-= EvOutroStarted;

		_FadeFirerate.SetVisible(false);
		_PornoBar.SetActive(false);
		_BtnPause.SetVisible(false);
		_BtnScreenshot.SetVisible(false);

		CanShowSlowMotion					= false;

		m_bOutroStarted						= true;
	}

	/// <summary>
	/// Run from the inspector context menu to fill each set's references from child names. Slot
	/// arrays are sized by the "bar" child count, and the children must be named lbar_0, sbar_0 or
	/// bbar_0 up to count − 1.
	/// </summary>
	[ContextMenu("Init PowerUps Btns")]
	public void			InitPowerUpBtnsSet()
	{
		for (int i = 0; i < _PowerUpBtnsSet.Length; ++i)
		{
			_PowerUpBtnsSet[i]._BtnLaser			= _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("BtnLaser").GetComponent<TButton>();
			_PowerUpBtnsSet[i]._RendererBtnLaserCircle	= _PowerUpBtnsSet[i]._BtnLaser.transform.FindChild("Circle").renderer;
			_PowerUpBtnsSet[i]._RendererBtnLaser	= _PowerUpBtnsSet[i]._BtnLaser.transform.FindChild("Icon").renderer;

			_PowerUpBtnsSet[i]._BtnMegaBomb			= _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("BtnMagaBomb").GetComponent<TButton>();
			_PowerUpBtnsSet[i]._RendererBtnMegaBombCircle= _PowerUpBtnsSet[i]._BtnMegaBomb.transform.FindChild("Circle").renderer;
			_PowerUpBtnsSet[i]._RendererBtnMegaBomb	= _PowerUpBtnsSet[i]._BtnMegaBomb.transform.FindChild("Icon").renderer;

			_PowerUpBtnsSet[i]._BtnEnergyShield		= _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("BtnEnergyShield").GetComponent<TButton>();
			_PowerUpBtnsSet[i]._RendererBtnEnergyShieldCircle= _PowerUpBtnsSet[i]._BtnEnergyShield.transform.FindChild("Circle").renderer;
			_PowerUpBtnsSet[i]._RendererBtnEnergyShield= _PowerUpBtnsSet[i]._BtnEnergyShield.transform.FindChild("Icon").renderer;

			_PowerUpBtnsSet[i]._ShipInfo			= _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("ShipInfo").GetComponent<DialogFadeInOut>();
			_PowerUpBtnsSet[i]._ShipInfoHealthPercent= _PowerUpBtnsSet[i]._ShipInfo.transform.FindChild("HealthPercent").GetComponent<TextMesh>();

			Transform coLaserSlotRoot				= _PowerUpBtnsSet[i]._BtnLaser.transform.FindChild("bar");
			_PowerUpBtnsSet[i]._LaserSlots			= new Renderer[coLaserSlotRoot.childCount];
			for (int j = 0; j < coLaserSlotRoot.childCount; ++j)
			{
				_PowerUpBtnsSet[i]._LaserSlots[j]	= coLaserSlotRoot.FindChild("lbar_" + j).renderer;
			}

			coLaserSlotRoot							= _PowerUpBtnsSet[i]._BtnEnergyShield.transform.FindChild("bar");
			_PowerUpBtnsSet[i]._EnergyShieldSlots	= new Renderer[coLaserSlotRoot.childCount];
			for (int j = 0; j < coLaserSlotRoot.childCount; ++j)
			{
				_PowerUpBtnsSet[i]._EnergyShieldSlots[j]	= coLaserSlotRoot.FindChild("sbar_" + j).renderer;
			}

			coLaserSlotRoot							= _PowerUpBtnsSet[i]._BtnMegaBomb.transform.FindChild("bar");
			_PowerUpBtnsSet[i]._MegaBombSlots		= new Renderer[coLaserSlotRoot.childCount];
			for (int j = 0; j < coLaserSlotRoot.childCount; ++j)
			{
				_PowerUpBtnsSet[i]._MegaBombSlots[j]	= coLaserSlotRoot.FindChild("bbar_" + j).renderer;
			}
		}
	}

	#endregion
	#region Project
	#endregion

	#region Structures

	/// <summary>
	/// One fire-rate slot: its renderer, the tints for lit and unlit, and the blinker that
	/// InitFireRateSlots starts on the newest lit slot.
	/// </summary>
	[Serializable]
	public class			FirerateData
	{
		public Renderer					_Renderer;
		public Color					_ColorActive;
		public Color					_ColorNotActive;

		public BlinkRenderer			_BlinkRenderer;
	}

	/// <summary>
	/// One complete layout of laser, mega bomb and shield buttons with their fades, ship health
	/// info and charge-slot renderers. InitPowerUpBtnsSet can fill it from the hierarchy.
	/// </summary>
	[Serializable]
	public class			PowerUpBtnsSet
	{
		public Transform				_PowerUpBtnsRoot;

		public Renderer					_RendererBtnLaserCircle;
		public Renderer					_RendererBtnLaser;
		public TButton					_BtnLaser;
		public DialogFadeInOut			_FadeLaser;

		public Renderer					_RendererBtnMegaBombCircle;
		public Renderer					_RendererBtnMegaBomb;
		public TButton					_BtnMegaBomb;
		public DialogFadeInOut			_FadeMegaBomb;

		public Renderer					_RendererBtnEnergyShieldCircle;
		public Renderer					_RendererBtnEnergyShield;
		public TButton					_BtnEnergyShield;
		public DialogFadeInOut			_FadeEnergyShield;

		public DialogFadeInOut			_ShipInfo;
		public TextMesh					_ShipInfoHealthPercent;
		
		public Renderer[]				_LaserSlots;
		public Renderer[]				_EnergyShieldSlots;
		public Renderer[]				_MegaBombSlots;
	}

	#endregion
}
