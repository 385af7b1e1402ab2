/*
 * Drives one player ship: its movement, damage, weapons and the input that steers it. Update
 * dispatches on m_eState to a per-state routine. Each routine eases the transform toward
 * m_vMoveTarget plus m_vMoveTargetOffset, and rolls ShipModel by the clamped output of a spring
 * integrator. Touch and joystick handlers, subscribed by RegisterInput according to the control
 * type, only rewrite the move target. Damage goes through TakeDamage into the Shield setter, which
 * raises EventHealthChanged and swaps the damage material; at zero the ship is destroyed, drops
 * bonuses and leaves _Players. Lifecycle order: Awake/Init builds the weapons and subscribes to
 * static events, Start applies save data, and the stage start event moves the ship through
 * FLYING_START into FLYING one second apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

#pragma warning disable 0168
#pragma warning restore 0219

public class Player : MonoBehaviour {


	/// <summary>
	/// Set in Awake, so it holds the most recently awakened Player; CleanupCollectedUpgrades acts
	/// on it rather than on a specific instance.
	/// </summary>
	public static Player							singleton;
	public static Player							secondPlayer;
	/// <summary>
	/// Filled in Start only if not already present. Emptied of an instance both when it is
	/// destroyed in play (EvShipDestroyed) and in OnDestroy.
	/// </summary>
	public static List<Player>						_Players = new List<Player>();
	
	/// <summary>
	/// Argument is the shield fraction current/max in the range 0..1, raised on every Shield
	/// assignment even if the value did not change.
	/// </summary>
	public static event Action<float,Player>		EventHealthChanged;
	public static event Action<Player>				EventPlayerDestroyed;
	/// <summary>
	/// Raised after the shield is reduced but before the zero-shield destruction check, so
	/// listeners may see a ship that is about to be destroyed.
	/// </summary>
	public static event Action<Player>				EventShipTookDamage;
	public static event Action<BonusStar,int>		EventStarCollected;
	public static event Action						EventEndAnimFlyIntoStage;
	/// <summary>
	/// Receives the requested enable flag and the emp flag before the stage-level weapon mask is
	/// applied.
	/// </summary>
	public static event Action<bool,bool>			EventWeaponsActivated;

	/// <summary>
	/// Raised whenever the energy shield is up and a positive hit arrives, even when the
	/// penetration factor still lets part of the damage through.
	/// </summary>
	public static event Action<ShipEquipment_EnergyShield, Vector3>		EventEnergyShieldPreventedDamage;
	public static event Action<eWeaponType>							EventFireRateChanged;
	
	/// <summary>
	/// Forced off outside the editor in Init, then forced back on if GameSettings.GodMode is set,
	/// so that setting works on devices too.
	/// </summary>
	public bool									god_mode;
	public Transform							ShipModel;
	public Transform							AnimHelper;
	public WeaponPlayer 						DefaultWeapon;
	public int									DefaultWeaponLevel;
	
	[System.Serializable]
	public class PlayerWeaponSlot
	{
		public WeaponPlayer	_WeaponPrefab;
		public Transform	_Pivot;
	}
	/// <summary>
	/// Init adds one weapon per slot to a dictionary keyed by weapon type. Two slots with the same
	/// type make Dictionary.Add throw. The Laser, SingleShot, DoubleShot, Missile and MegaBomb
	/// types must all be present, because later lookups index the dictionary directly.
	/// </summary>
	public PlayerWeaponSlot[]					WeaponSlots;
	
	public GameObject							KillPrefab;
	public GameObject							MalfunctionFX;
	public ParticleSystem						EngineFx;
	
	/// <summary>
	/// Smooth time passed to Vector3.SmoothDamp in the touch-driven and fly-out states.
	/// </summary>
	public float								AccelerationTime = 0.2f;
	public float								_BaseShield;	
	public float								_BaseSpeed;
	public float								_JoystickSpeed = 1.0f;
	/// <summary>
	/// Scaled at runtime in Init by the screen-size factor into m_fSpaceshipTouchOffset, which
	/// TOUCH mode applies along z to the move target.
	/// </summary>
	public float								_SpaceshipTouchOffset = 0.4f;
	public float								_UWScreenCloudsIdleOffsetZ = -1.0f;
	public SphereCollider						_ShipCollider;
	public GameObject							_MagnetPrefab;
	public GameObject							_EnergyShieldPrefab;
	public GameObject							_ShieldPrefab;
	public GameObject							_MegaBombPrefab;

	/// <summary>
	/// The inspector array is replaced in InitWeaponsAndShield by four materials loaded from
	/// Resources; SetDamageMaterial picks one of them by damage phase.
	/// </summary>
	public Renderer								_DamageRenderer;
	public Material[]							_DamageMaterials;
	
	// hideships
	private float								m_fHideShipMargin = 0.25f;
	
	//setting from dialog
	[HideInInspector]
	public bool							_BezStrzelania;	
	
	/// <summary>
	/// Counted down by UpdateReviving; when it reaches zero the state returns to FLYING.
	/// </summary>
	[HideInInspector]
	public float							m_fReviveTimer;
	
	/// <summary>
	/// -1 means no touch is steering. Touch-down handlers only claim a touch while this is -1, and
	/// Update releases the touch when no touch or mouse button remains.
	/// </summary>
	protected int								m_nSteerTouchID = -1;
	/// <summary>
	/// Both shield values are overwritten from the shield equipment's Energy in InitShipEquipment
	/// when a shield prefab is set.
	/// </summary>
	protected float 						m_fCurrentMaxShield = 11;
	protected float 						m_fCurrentShield = 11;
	protected float 						m_fCurrentSpeed = 6;
	private float							m_fSpaceshipTouchOffset;
	protected float 						m_fCloudsIdleOffsetZ;
	/// <summary>
	/// Captured whenever an energy shield is created, and restored to the collider when the energy
	/// shield deactivates.
	/// </summary>
	protected float 						m_fInitSphereColliderRadius = 0.32f;
	/// <summary>
	/// Expressed relative to the camera pivot rather than in world space; the touch handlers
	/// subtract GameCamera.singleton.PivotPosition before storing it.
	/// </summary>
	protected Vector3						m_vMoveTarget;
	protected Vector3						m_vMoveTargetOffset = new Vector3(0,0,0);
	/// <summary>
	/// Last joystick vector; UpdateFlying uses its x to set the roll target in joystick mode.
	/// </summary>
	protected Vector3						m_vLastJoystickInput = Vector3.zero;
	protected Transform						m_COTransform;
	protected Animation						m_COAnimation;
	protected ShipEquipment_Magnet			m_COMagnet;
	protected ShipEquipment_EnergyShield	m_COEnergyShield;
	protected ShipEquipment_Shield			m_COShield;
	protected Camera						m_CameraMain;
	/// <summary>
	/// Refreshed at the end of every Update, in every state, so other code can read a current
	/// world-space collision sphere.
	/// </summary>
	private Vector3							m_vColliderPosition;
	private float							m_fColliderRadius;
	/// <summary>
	/// Master weapon flag. EnablePrimaryWeapons combines it with m_bPrimaryWeaponsEnabled, so
	/// primaries fire only when both are true.
	/// </summary>
	private bool							m_bWeaponsEnabled;
	private bool							m_bPrimaryWeaponsEnabled;
	/// <summary>
	/// Latches on the first damaging hit, so the vibration plays once per object lifetime.
	/// </summary>
	private bool							m_bFirstHit;
	private	bool							slowmo_active;
	private bool							m_bEnergyShieldEnabled;
	protected EState						m_eState;
	protected int							m_nStartStageNumStars;
	/// <summary>
	/// Added to the fly-in target. Init sets z to -1, and x is written through FlyingIntoOffsetX.
	/// </summary>
	protected Vector3						m_vFlyingIntoOffset;
	
	/// <summary>
	/// Update has a case for every value except FLYING_INTO_EXIT. FLYING_START runs
	/// UpdateFlyingIntoExit, and NOT_ACTIVE, PAUSE and DESTROYED move nothing.
	/// </summary>
	public enum EState
	{
		NOT_ACTIVE = 0,
		FLYING_INTO,
		FLYING_START,
		FLYING,
		REVIVING,
		DESTROYED,
		FLAYING_OUT,
		DEBUG_MODE,
		PAUSE,
		FLYING_INTO_EXIT
	}
	
	private bool								invincibility = false;
	
	private int									enemy_layer = 0;
	
	/// <summary>
	/// Output of the integrator each frame. It is clamped to ±50 degrees and used as the roll of
	/// ShipModel about the forward axis.
	/// </summary>
	private float 								przechyl;
	
	private Vector3 							debug = new Vector3(0,0,0);

	/// <summary>
	/// Velocity reference shared by every SmoothDamp call, so it carries over between states. Its z
	/// also drives the engine particle speed.
	/// </summary>
	protected Vector3 							current_velocity;
	
	/// <summary>
	/// The dictionary and the list hold the same weapon instances: the dictionary for lookup by
	/// type, the list for enabling all of them at once.
	/// </summary>
	protected Dictionary<eWeaponType, WeaponPlayer> weapons_dictionary;
	private List<WeaponPlayer> 					weapons_list;
	
	/// <summary>
	/// Required; Init logs the object name and pauses the editor if the ship has no FlashHit.
	/// </summary>
	private FlashHit 							flash;

	/// <summary>
	/// Gain from lateral velocity to roll target in the touch modes. Init computes it right after
	/// setting m_fCurrentSpeed = _BaseSpeed, so the speed ratio is 1: InverseLerp(0.1,1.2,1)=0.818,
	/// then Lerp(2,28,0.182)≈6.73. It is not recomputed when Start changes the speed.
	/// </summary>
	private float								ratio;
	private Vector3 							bullet_hit_force, bullet_hit_force_target;
	private RK4 								integrator = new RK4();
	
	private Weapon_Laser			weapon_laser;
	
	public int StartStageNumStars { get { return m_nStartStageNumStars; } }
	
	/// <summary>
	/// Assignments are clamped to [0, max]. Each assignment raises the health event and sets the
	/// damage phase to 1 - fraction. Example: max 11, set to 5.5, gives fraction 0.5 and phase 0.5;
	/// with four materials the index is RoundToInt(3*0.5)=2.
	/// </summary>
	public float Shield
	{
		get 
		{
			return m_fCurrentShield;
		}
		set 
		{
			m_fCurrentShield = Mathf.Clamp(value,0,m_fCurrentMaxShield);
			if(null != EventHealthChanged) EventHealthChanged(m_fCurrentShield / m_fCurrentMaxShield, this);
			SetDamageMaterial(1.0f - Shield01());
		}
	}
	
	/// <summary>
	/// Assumes a nonzero max shield; the value is only a meaningful fraction while max is above
	/// zero.
	/// </summary>
	public float Shield01()
	{
		return m_fCurrentShield / m_fCurrentMaxShield;
	}
	
	public Vector3 MoveTarget { get { return m_vMoveTarget;} }
	public Vector3 MoveTargetOffset { get { return m_vMoveTargetOffset;} }
	public Vector3 Position { get { return m_COTransform.position;} }
	public Vector3 ColliderPosition { get { return m_vColliderPosition;} }
	public float ColliderRadius { get { return m_fColliderRadius;} }
	/// <summary>
	/// Maps height to progress: 1 at y=0 and 0 at |y|≥5, which is the baseline height of the fly-in
	/// target. Example: y=2.5 gives 0.5.
	/// </summary>
	public float FlyingIntoNormalizedTime { get { return 1 - Mathf.Clamp01( Mathf.Abs(Position.y) / 5.0f); } }
	public float FlyingIntoOffsetX { set { m_vFlyingIntoOffset.x = value;}}
	
	public bool IsFlying { get{ return m_eState == EState.FLYING; } }
	public bool IsFlyingInto { get{ return m_eState == EState.FLYING_INTO; } }
	public bool IsFlyingIntoExit { get{ return m_eState == EState.FLYING_INTO_EXIT; } }
	/// <summary>
	/// REVIVING counts as destroyed here even though the ship is visible and moving during that
	/// state.
	/// </summary>
	public bool IsDestroyed { get{ return m_eState == EState.DESTROYED || m_eState == EState.REVIVING; } }
	public bool IsInvincible { get {return invincibility;} }
	public float CurrentMaxShield { get { return m_fCurrentMaxShield; }}
	public bool WeaponsEnabled { get {return m_bWeaponsEnabled;} }
	public EState FlyingStage { get { return m_eState;}}
	
	/// <summary>
	/// GameInput stays inactive until BeginFlying. The star count is snapshotted before any stars
	/// from this stage are collected.
	/// </summary>
	virtual protected void Awake()
	{		
		singleton = this;
		GameInput.IsActive = false;
		Init();
		m_nStartStageNumStars = SaveGame.CurrentNumCollectedStars;
	}
	
	/// <summary>
	/// Caches components, derives the touch offsets from screen geometry, and builds the weapons
	/// from the slots. It also subscribes to the static events and leaves the ship in FLYING_INTO.
	/// The Stage singleton must already exist, because EnableWeapons reads it.
	/// </summary>
	protected void Init()
	{
		m_fCloudsIdleOffsetZ = SafeArea.UltraWideScreen ? _UWScreenCloudsIdleOffsetZ : 0;
		m_COAnimation = animation;
		m_COTransform = transform;
		m_CameraMain = Camera.main;
		
		//calcualte offset for ship touch - we need to calulate it at runtime since we can teleport it to 
		//different positions for dev purproses
		const float PHYSICAL_DISTANCE_INCH 	= 0.75f;
        float aRes = ScreenManager.ScreenWidth;
        float bRes = ScreenManager.ScreenHeight;
        float fPixelsPerInch = PHYSICAL_DISTANCE_INCH;
		
		// Divides 0.75 by the aspect ratio: height/width in landscape mode, width/height
		// otherwise.
		fPixelsPerInch /= GameSettings.LandscapeMode ? (bRes / aRes) : (aRes / bRes);

		float dpi = ScreenManager.ScreenDPI;
		if (dpi <= 0)
		{
			// Reset DPI to some standard value
			dpi = 94.34f;
		}
		
		// Worked example, not in landscape: width 1920, height 1080, fallback DPI. The diagonal is
		// 2202.9 px / 94.34 = 23.35, and 9.7/23.35 = 0.415. Dividing 0.415 by 0.75/1.778 = 0.422
		// gives a factor of 0.985.
		float fDiagonal = Mathf.Sqrt(aRes * aRes + bRes * bRes) / dpi;
		float fUnitsPerInch = 9.7f / fDiagonal;
		fPixelsPerInch = fUnitsPerInch / fPixelsPerInch;
		
        // The margin is capped at a quarter of the screen height. With the 0.985 factor above, the
        // margin stays 0.25 and the touch offset becomes 0.4*0.985 ≈ 0.39.
        m_fHideShipMargin = Mathf.Min(0.25f, 0.25f/fPixelsPerInch);
		m_fSpaceshipTouchOffset = _SpaceshipTouchOffset * fPixelsPerInch;		
		
		weapons_dictionary = new Dictionary<eWeaponType, WeaponPlayer>();
		weapons_list = new List<WeaponPlayer>();
		
		WeaponPlayer weaponSlot;
		// Each weapon is spawned at its pivot, parented to it and registered under its type. It
		// then starts inactive and disabled until InitWeaponsAndShield and EnableWeapons decide
		// otherwise.
		for (int i=0; i < WeaponSlots.Length; i ++)
		{
			weaponSlot = (WeaponPlayer)Instantiate(WeaponSlots[i]._WeaponPrefab, WeaponSlots[i]._Pivot.position, WeaponSlots[i]._Pivot.rotation);
			weaponSlot._Player = this;
			weaponSlot.transform.parent = WeaponSlots[i]._Pivot;
			weapons_dictionary.Add(weaponSlot.type, weaponSlot);
			weapons_list.Add(weaponSlot);
			weaponSlot.gameObject.SetActive(false);
			weaponSlot.enabled = false;
		}
		
		// The Laser slot's prefab must be a Weapon_Laser or this cast throws. Its fire events hide
		// and restore the primary guns.
		weapon_laser = (Weapon_Laser)weapons_dictionary[eWeaponType.Laser];
		weapon_laser.EventFireStarted += EvLaserStarted;
		weapon_laser.EventFireStopped += EvLaserStopped;
		weapon_laser.gameObject.SetActive(true);
		
		m_fCurrentSpeed = _BaseSpeed;
		enemy_layer = GameSettings.EnemyLayer;
		
		flash = GetComponent<FlashHit>();
		if(!flash) 
		{
			Debug.Log("pojazd "+name+" nie ma flasha!!");
			Debug.Break();
		}
		
		// These static subscriptions are mirrored in OnDestroy. Static events keep a reference to
		// this object until they are removed.
		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameCompleted;
		Stage.EventStartGame += EvStartGame;
		Stage.EventQuitGame += EvQuitGame;
		ShipEquipment_EnergyShield.EventActivated += EvEnergyShieldActivated;
		ShipEquipment_EnergyShield.EventDeactivated += EvEnergyShieldDeactivated;
		BonusStar.EventStarCollected += EvCollectedStar;
		BonusSingleShot.EventSingleShotCollected += EvSingleShotCollected;		
		BonusMissile.EventMissileCollected += EvMissileCollected;
		Bonus.EventCollected += EvCollectedBonus;
		BonusShield.EventShieldCollected += EvCollectedShield;
		DialogGamePanel.EventBtnEnergyShieldPressed += EvBtnEnergyShieldPressed;
		DialogGamePanel.EventBtnLaserPressed += EvBtnlaserPressed;
		GameSettings.EventControlTypeChanged += EvControlTypeChanged;
		GameInput.EventGamePadConnected += EvGamePadConnected;
		GameInput.EventGamePadDisconnected += EvGamePadDisconnected;
		GameInput.EventGamePadActivated += EvGamePadActivated;
		GameInput.EventGamePadDeactivated += EvGamePadDeactivated;
		
		ratio = Mathf.InverseLerp(0.1f,1.2f,m_fCurrentSpeed / _BaseSpeed);
		ratio = Mathf.Lerp(2.0f,28.0f,1.0f-ratio);
		
		// Starts with all weapons off. This also raises EventWeaponsActivated(false,false) during
		// Awake.
		EnableWeapons(false, false);
		
		integrator.k = (50); // stiffness
        
		if( !Application.isEditor ) god_mode = false;
		if( GameSettings.GodMode )
			god_mode = true;
		
		// Every ship starts in the fly-in hover, offset one unit back in z.
		m_eState = EState.FLYING_INTO;
		m_vFlyingIntoOffset.z = -1;
	}
	
	private void OnEnable()
	{
		LoadCollectedUpgrades();
	}
	
	/// <summary>
	/// Persists the current fire-rate levels. On death, LooseWeapons has already reset them to -1
	/// before gameObject.SetActive(false) triggers this, so -1 is what gets stored.
	/// </summary>
	private void OnDisable()
	{
		StoreCollectedUpgrades();
	}

	/// <summary>
	/// Removes every subscription made in Init and releases the steering touch, so static events
	/// stop referencing this destroyed object.
	/// </summary>
	virtual protected void OnDestroy()
	{
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameCompleted;
		Stage.EventStartGame -= EvStartGame;
		Stage.EventQuitGame -= EvQuitGame;

		if(weapon_laser != null)
		{
			weapon_laser.EventFireStarted -= EvLaserStarted;
			weapon_laser.EventFireStopped -= EvLaserStopped;
		}

		ShipEquipment_EnergyShield.EventActivated -= EvEnergyShieldActivated;
		ShipEquipment_EnergyShield.EventDeactivated -= EvEnergyShieldDeactivated;
		BonusStar.EventStarCollected -= EvCollectedStar;
		BonusSingleShot.EventSingleShotCollected -= EvSingleShotCollected;
		BonusMissile.EventMissileCollected -= EvMissileCollected;
		Bonus.EventCollected -= EvCollectedBonus;
		BonusShield.EventShieldCollected -= EvCollectedShield;
		BonusEnergyShield.EventEnergyShieldCollected -= EvCollectedEnergyShield;
		DialogGamePanel.EventBtnEnergyShieldPressed -= EvBtnEnergyShieldPressed;
		DialogGamePanel.EventBtnLaserPressed -= EvBtnlaserPressed;
		GameSettings.EventControlTypeChanged -= EvControlTypeChanged;
		GameInput.EventGamePadConnected -= EvGamePadConnected;
		GameInput.EventGamePadDisconnected -= EvGamePadDisconnected;
		GameInput.EventGamePadActivated -= EvGamePadActivated;
		GameInput.EventGamePadDeactivated -= EvGamePadDeactivated;
		m_nSteerTouchID = -1;
		UnregisterInput();
		
		_Players.Remove(this);
	}
	
	/// <summary>
	/// Runs after every Awake, so the GlobalGameData and CardsManager singletons used by
	/// InitWeaponsAndShield are expected to exist by then.
	/// </summary>
	void Start()
	{ 
		InitWeaponsAndShield();
		if(!_Players.Contains(this))
		{
			_Players.Add(this);
		}
	}

	virtual protected void Update()
	{
		// Releases a steering touch whose touch-up never arrived: no touches remain and the mouse
		// button is up.
		if(Input.touchCount == 0 && m_nSteerTouchID >= 0 && 
							!Input.GetMouseButton(0))
		{
			m_nSteerTouchID = -1;
		}
		
		switch(m_eState)
		{
		case EState.NOT_ACTIVE:	
			break;
		case EState.FLYING_INTO:
			UpdateFlyingInto();
			break;
		case EState.FLYING_START:
			UpdateFlyingIntoExit();
			break;
		case EState.FLYING:
			UpdateFlying();
			break;
		case EState.PAUSE:
			break;
		case EState.REVIVING:
			UpdateReviving();
			break;
		case EState.DESTROYED:
			UpdateDestroyed();
			break;
		case EState.FLAYING_OUT:
			UpdateFlyingOut();
			break;
		case EState.DEBUG_MODE:
			UpdateFlyingDebug();
			break;
		}
		
		// Rotates the collider's local centre into world space. Example: centre (0,0,0.2) with no
		// rotation lies 0.2 units ahead of the transform.
		m_vColliderPosition = m_COTransform.position + m_COTransform.rotation * _ShipCollider.center;
		m_fColliderRadius   = _ShipCollider.radius;
	}
	
	void UpdateFlyingDebug()
	{
		// x ping-pongs between -3.5 and 3.5 at two units per second, on a fixed line at y 0 and z
		// -1.
		m_COTransform.localPosition = new Vector3( Mathf.PingPong(Time.time * 2.0f, 7.0f) - 3.5f, 0, -1);
	}
	
	/// <summary>
	/// Hover before the stage starts. The x target stays within ±0.36, because
	/// (0.6+0.4)*(0.2+1)*0.3 = 0.36. The z target stays within ±0.06 around the clouds offset, and
	/// y within 5±0.15. The position lerps toward the target at 2*dt per frame.
	/// </summary>
	void UpdateFlyingInto()
	{
		float t = Time.time * 0.9f;
		
		m_vMoveTarget.x = 	(Mathf.Sin(1 + t*0.3f)*0.6f + Mathf.Sin(5 + t*1.4f)*0.4f) * (0.2f+Mathf.Sin(t*0.1f)) * 0.3f;
		m_vMoveTarget.z	= 	(Mathf.Sin(3 + t*1.3f)*0.3f + Mathf.Sin(2 + t*0.7568f)*0.3f) * 0.1f + m_fCloudsIdleOffsetZ;
		m_vMoveTarget.y = 	5 + Mathf.Sin(1+ t*0.3f)*0.5f*0.3f;
		
		m_vMoveTarget += m_vFlyingIntoOffset;
		
		// The roll is read before the integrator steps, so it lags the target by one frame.
		przechyl = integrator.getValue();
		
		// Seeds the shared SmoothDamp velocity from the roll, so the transition into FLYING_START
		// begins with this lateral motion.
		current_velocity.x = -przechyl;
		
		Vector3 new_pos			= Vector3.Lerp(m_COTransform.localPosition, m_vMoveTarget + m_vMoveTargetOffset, 2.0f * Time.deltaTime);
		// The roll target grows with lateral error. Example: 0.05 units behind the target gives 20
		// degrees, and anything beyond 0.125 units is clipped by the ±50 clamp.
		integrator.setTarget( (m_COTransform.localPosition.x - m_vMoveTarget.x) * 400);
		integrator.b = 5;
		integrator.Update(Time.deltaTime);
		
		Quaternion new_rot	= Quaternion.AngleAxis(Mathf.Clamp(przechyl,-50,50), Vector3.forward);
		
		m_COTransform.localPosition = new_pos;
		ShipModel.localRotation = new_rot;
	}
	
	/// <summary>
	/// Used for FLYING_START. The roll springs back to level while the ship SmoothDamps onto the
	/// clamped move target. The max speed m_fCurrentSpeed*60*dt equals m_fCurrentSpeed at 60 fps
	/// and scales with frame time.
	/// </summary>
	void UpdateFlyingIntoExit()
	{
		integrator.b = 5;
		integrator.setTarget(0);
		integrator.Update(Time.deltaTime);
		przechyl = integrator.getValue();
		
		Quaternion new_rot = Quaternion.AngleAxis( Mathf.Clamp(przechyl, -50, 50), Vector3.forward);
		
		m_COTransform.localPosition = Vector3.SmoothDamp( m_COTransform.localPosition, ClampScenePosition(m_vMoveTarget + m_vMoveTargetOffset), ref current_velocity, AccelerationTime, m_fCurrentSpeed * 60 * Time.deltaTime);
		ShipModel.localRotation = new_rot;
	}
	
	/// <summary>
	/// In the touch modes, the roll follows SmoothDamp velocity times ratio. Example: lateral
	/// velocity 3 with ratio 6.73 gives a 20-degree target. In joystick mode the position jumps
	/// straight to the clamped target, because EvInputVectorChanged already advances it by speed*dt
	/// each event.
	/// </summary>
	void UpdateFlying()
	{
		Vector3 new_pos;
		
		if(GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
		{
			integrator.b = 5;
			integrator.setTarget(current_velocity.x*ratio);
			integrator.Update(Time.deltaTime);
			przechyl = integrator.getValue();
			new_pos = Vector3.SmoothDamp(m_COTransform.localPosition, ClampScenePosition(m_vMoveTarget + m_vMoveTargetOffset), ref current_velocity, AccelerationTime, m_fCurrentSpeed * 60 * Time.deltaTime);
		}
		else
		{
			integrator.b = 5;
			integrator.setTarget(m_vLastJoystickInput.x * (m_fCurrentSpeed/_BaseSpeed) * 50 + bullet_hit_force.x*1.0f);
			integrator.Update(Time.deltaTime);
			przechyl = integrator.getValue();
			Vector3 desired_pos = m_vMoveTarget;
			new_pos = ClampScenePosition(desired_pos);
		}
		
		// Negated here and in fly-out, unlike the fly-in states, which use the roll with its sign
		// unchanged.
		Quaternion new_rot	= Quaternion.AngleAxis(Mathf.Clamp(-przechyl, -50, 50), Vector3.forward);


		// Forward z velocity of -1 or less gives particle speed -1.5. Zero gives -1.0, and +1 or
		// more gives -0.5.
		float normalized_speed = Mathf.InverseLerp(-1,1,-current_velocity.z);
		EngineFx.startSpeed = Mathf.Lerp(-1.5f, -0.5f, normalized_speed);
		
		m_COTransform.localPosition = new_pos;
		ShipModel.localRotation = new_rot;
	}
	
	/// <summary>
	/// Moves exactly like FLYING, but TakeDamage ignores hits because the state is not FLYING, so
	/// the ship is untouchable until the timer runs out.
	/// </summary>
	void UpdateReviving()
	{
		m_fReviveTimer -= Time.deltaTime;
		if(m_fReviveTimer <= 0.0f)
		{
			m_eState = EState.FLYING;
		}
		UpdateFlying();
	}
	
	void UpdateDestroyed()
	{
	}
	
	/// <summary>
	/// The target is not clamped to the screen, so the 20 units that EvGameCompleted adds to z can
	/// carry the ship out of view. Perlin noise varies the integrator's b between 3.5 and 6.5, with
	/// time wrapped into 0..10.
	/// </summary>
	void UpdateFlyingOut()
	{
		float t = Mathf.Repeat(Time.time * 0.5f,10);
		
		integrator.b = 5 + (Mathf.PerlinNoise(t,t)-0.5f) * 3;
		integrator.setTarget(0);
		integrator.Update(Time.deltaTime);
		przechyl = integrator.getValue();
		
		Vector3 new_pos = Vector3.SmoothDamp( m_COTransform.localPosition, (m_vMoveTarget + m_vMoveTargetOffset),
			ref current_velocity, AccelerationTime, m_fCurrentSpeed * 60 * Time.deltaTime);
		Quaternion new_rot = Quaternion.AngleAxis( Mathf.Clamp(-przechyl, -50, 50), Vector3.forward);
		
		float normalized_speed = Mathf.InverseLerp(-1,1,-current_velocity.z);
		EngineFx.startSpeed = Mathf.Lerp(-1.5f, -0.5f, normalized_speed);
		
		m_COTransform.localPosition = new_pos;
		ShipModel.localRotation = new_rot;
	}
	
	void OnDrawGizmos()
	{
	}
	
	/// <summary>
	/// Non-positive damage does nothing. Positive damage always flashes the ship, even in god mode.
	/// An active energy shield raises its event and multiplies damage by the penetration factor.
	/// The default of 0 absorbs everything, while a factor of 0.25 turns 10 damage into 2.5.
	/// </summary>
	public void TakeDamage(float dmg, Vector3 vDamagePos, float fEnergyShieldPenetration = 0.0f)
	{
		if(dmg > 0.0f)
		{
			flash.FlashOnce(0.1f);
	        if(m_bEnergyShieldEnabled)
			{
				// energy shield triggered...
				if(null != EventEnergyShieldPreventedDamage) EventEnergyShieldPreventedDamage(m_COEnergyShield, vDamagePos);
				dmg *= fEnergyShieldPenetration;
				
				if(dmg <= 0.001f) return;
			}
			
			//BUG: w grze IsDestroyed zaraz po smierci bo ustawiany jest flag isdestroyed brak opoznienia z update kolizji
			//kolizja pojdzie i wywola TakeDamage jeszcze raz ale juz bêdzie EState == Destroyed i nie bedzie wielokrotnie wywo³ywane
			//dodalem m_eState != EState.FLYING
			if( god_mode || invincibility || m_eState != EState.FLYING) return;
			
			// Only the first hit that actually reaches the shield vibrates; hits blocked by god
			// mode, invincibility or state never set the flag.
			if (!m_bFirstHit)
			{
				m_bFirstHit = true;

				Vibration.Vibrate(0.1f);
			}
			
			// The setter clamps at zero, so the check below fires exactly when the shield is
			// emptied. The object is deactivated right after destruction, which also runs
			// OnDisable.
			Shield -= dmg;
			if(null != EventShipTookDamage) EventShipTookDamage(this);
			if(Shield <= 0)
			{
				EvShipDestroyed();
				gameObject.SetActive(false);
			}			
		}
		else
		{
		}
	}
	
	/// <summary>
	/// Null bullets are ignored. Bullets pass no penetration factor, so an active energy shield
	/// absorbs them fully.
	/// </summary>
	public void TakeBulletDamage(Bullet bullet)
	{
		if(null != bullet)
			TakeDamage(bullet.Damage, bullet.RealPosition);
	}

	/// <summary>
	/// Maps phase 0..1 onto the material array. Phase 0 picks the first material and phase 1 the
	/// last; the array must not be empty when a renderer is set.
	/// </summary>
	private void SetDamageMaterial(float phase)
	{
		if(_DamageRenderer)
		{
			_DamageRenderer.material = _DamageMaterials[Mathf.RoundToInt((_DamageMaterials.Length - 1) * phase)];
		}
	}
	
	/// <summary>
	/// Coroutine. The state becomes REVIVING immediately, so damage is ignored during the delay.
	/// The model, collider and primary guns return only after the delay. Restoring Shield through
	/// the setter also resets the health event and the damage material. It does not add the ship
	/// back to _Players.
	/// </summary>
	public IEnumerator ReviveShip(float fDelayTime, float fReviveTime)
	{
		m_fReviveTimer = fReviveTime;
		m_eState = EState.REVIVING;
		
		if(fDelayTime>0)
			yield return new WaitForSeconds(fDelayTime);
		
		flash.FlashPeriod(0.1f,2);
		ShipModel.gameObject.SetActive(true);
		_ShipCollider.enabled = true;
		
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(true);	

		Shield = m_fCurrentMaxShield;
	}
	
	/// <summary>
	/// Order matters. The state goes to DESTROYED first so later collision calls are ignored. The
	/// laser is stopped before bonuses drop, and LooseWeapons reads the fire-rate levels before
	/// CleanupCollectedUpgrades resets them. Listeners of EventPlayerDestroyed still see the ship
	/// in _Players.
	/// </summary>
	private void EvShipDestroyed()
	{
		Stage.singleton._Stats_ShipTookDamage = true;
		
		m_eState = EState.DESTROYED;
		
		ShipModel.gameObject.SetActive(false);
		
		_ShipCollider.enabled = false;
		
		CameraFX.Shake(CameraFX.ShakeType.Big, Position);
		
		if(weapon_laser.IsFiring)
		{
			weapon_laser.Stop();
		}
		
		Instantiate(KillPrefab, m_COTransform.position, Quaternion.identity);
	
		LooseWeapons();
		
		if(null != EventPlayerDestroyed) EventPlayerDestroyed(this);
		
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(false);
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(false);
		_Players.Remove(this);
	}
	
	/// <summary>
	/// Both primary guns are upgraded together, whether or not the double shot is equipped.
	/// </summary>
	private void UpgradeWeaponPrimary()
	{
		weapons_dictionary[eWeaponType.DoubleShot].UpgradeFireRate();
		weapons_dictionary[eWeaponType.SingleShot].UpgradeFireRate();
	}
	
	/// <summary>
	/// Missile upgrades are discarded while the missile launcher is inactive, that is, not
	/// equipped.
	/// </summary>
	private void UpgradeWeaponMissile()
	{
		WeaponPlayer w = weapons_dictionary[eWeaponType.Missile] as WeaponPlayer;
		if(w.gameObject.activeSelf)
			w.UpgradeFireRate();
	}
	
	/// <summary>
	/// Throws KeyNotFoundException for a type with no slot.
	/// </summary>
	public WeaponPlayer GetWeaponOfType(eWeaponType type)
	{
		return weapons_dictionary[type];
	}
	
	public void DisableInvincibilty()
	{
		invincibility = false;
	}
	
	public void EnableInvincibilty()
	{
		invincibility = true;
	}

	public void DisableWeapons()
	{
		EnableWeapons(false, false);
	}
	
	public void EnableWeapons()
	{
		EnableWeapons(true, false);
	}
	
	/// <summary>
	/// Affects only SingleShot, DoubleShot and Missile. Each one is enabled only when the master
	/// flag is also on.
	/// </summary>
	public void EnablePrimaryWeapons(bool bEnable)
	{
		m_bPrimaryWeaponsEnabled = bEnable;
		weapons_dictionary[eWeaponType.SingleShot].enabled = m_bWeaponsEnabled && bEnable;
		weapons_dictionary[eWeaponType.DoubleShot].enabled = m_bWeaponsEnabled && bEnable;
		weapons_dictionary[eWeaponType.Missile].enabled = m_bWeaponsEnabled && bEnable;
	}
	
	/// <summary>
	/// When _BezStrzelania is set, the method clears the master flag and returns without raising
	/// the event or touching the components. Otherwise the event sees the requested value, and the
	/// stage's _EnableWeapons then masks which components actually run.
	/// </summary>
	public void EnableWeapons(bool enable, bool emp = false )
	{	
		if (_BezStrzelania)
		{
			m_bWeaponsEnabled = false;
			return;
		}
	
		m_bWeaponsEnabled = enable;
		
		if(null != EventWeaponsActivated) EventWeaponsActivated(enable, emp);
		
		enable &= Stage.singleton._EnableWeapons;		
		
		if( !enable && weapon_laser.IsFiring )
		{
			weapon_laser.Stop();
		}
		
		// Switches every weapon, laser included. The primary weapons are then re-evaluated below.
		for(int i = 0; i < weapons_list.Count; i ++ )	
		{
			Weapon w = weapons_list[i];
			w.enabled = enable;
		}

		// With an active gamepad, the remembered primary flag is kept; otherwise primaries follow
		// the master flag.
		if(GameInput.GamePadActive)
			EnablePrimaryWeapons(m_bPrimaryWeaponsEnabled);	
		else
			EnablePrimaryWeapons(true);
		
		if(MalfunctionFX) MalfunctionFX.SetActive(emp);
		
		if(emp) 
			RadioAvatarManager.singleton.ShowAvatar(16);
	}
	
	/// <summary>
	/// Drops one bonus per fire-rate level plus one. Example: single shot at level 2 and double
	/// shot at 0 drop three single-shot bonuses, and a missile level of -1 drops none. Owned
	/// equipment drops one bonus each, and a collected card is dropped and hidden.
	/// </summary>
	private void LooseWeapons()
	{
		int SSFLevel = weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel;
		int DSFLevel = weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel;
		int max = Mathf.Max(SSFLevel, DSFLevel);

		for ( int i = 0; i < max + 1; i ++)
		{
			BonusManager.singleton.putBonus(eBonusType.WeaponSingleShoot, Position, true, 0.1f);
		}
		
		max = weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel;
		for ( int i = 0; i < max + 1; i ++)
		{
			BonusManager.singleton.putBonus(eBonusType.WeaponMissile, Position, true, 0.1f);
		}
		
		if(SaveGame.CollectedNumEnergyShield > 0)
			BonusManager.singleton.putBonus(eBonusType.EnergyShield, Position, true, 0.1f);
		
		if(SaveGame.CollectedNumLaser > 0)
			BonusManager.singleton.putBonus(eBonusType.WeaponLaser, Position, true, 0.1f);
		
		if(SaveGame.CollectedNumMegaBomb > 0)
			BonusManager.singleton.putBonus(eBonusType.MegaBomb, Position, true, 0.1f);
		
		if (CardsManager.singleton.IsCardCollected)
		{
			BonusManager.singleton.putBonus(eBonusType.Card, Position, true, 0.1f);
			CardsManager.singleton.ShowCard(false);
		}
		
		CleanupCollectedUpgrades();
	}
	
	/// <summary>
	/// Runs every physics frame of contact, so damage is scaled by deltaTime. The player takes
	/// enemy.damage*30 per second and the enemy takes 90 per second, or 10000 with the energy
	/// shield up. Example: enemy damage 1 drains an 11-point shield in about 0.37 s. The player's
	/// hit is applied first, so the energy shield can absorb it.
	/// </summary>
	public void OnTriggerStay(Collider other)
	{
		if(other.gameObject.layer == enemy_layer)
		{
			if(other.attachedRigidbody)
			{
				Enemy enemy = other.attachedRigidbody.gameObject.GetComponent<Enemy>();



				if(null != enemy)
				{
					this.TakeDamage(enemy.damage*30*Time.deltaTime, enemy.Position);
					
					float dmg = (m_bEnergyShieldEnabled ? 10000 : 90) * Time.deltaTime;

					enemy.TakeDamage (dmg);
	
					if(enemy.IsDestroyed && m_bEnergyShieldEnabled)
					{
						enemy.IsDestroyedByEnergyShield = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Stops the ship, disables the weapons and input, and deactivates the object. The control-type
	/// subscription is dropped so later setting changes do not re-register input.
	/// </summary>
	virtual protected void EvGameOver()
	{
		m_eState = EState.NOT_ACTIVE;
		EnableWeapons(false, false);
		
		gameObject.SetActive(false);
		UnregisterInput();
		GameSettings.EventControlTypeChanged -= EvControlTypeChanged;
		m_nSteerTouchID = -1;
	}
	
	/// <summary>
	/// The ship becomes invincible with its collider off. It then flies out: the FLAYING_OUT state
	/// steers it 20 units forward without clamping.
	/// </summary>
	virtual protected void EvGameCompleted()
	{
		EnableInvincibilty();
		_ShipCollider.enabled = false;
		
		m_eState = EState.FLAYING_OUT;
		EnableWeapons(false, false);
		m_vMoveTarget += Vector3.forward * 20;
		
		UnregisterInput();
		GameSettings.EventControlTypeChanged -= EvControlTypeChanged;
		m_nSteerTouchID = -1;
	}
	
	/// <summary>
	/// Registers input at once, except in RELATIVE_TOUCH, which waits for _DelayedFlyingStart.
	/// Timeline from this call: 1 s later FLYING_START, 2 s later FLYING.
	/// </summary>
	virtual protected void EvStartGame()
	{
		weapons_dictionary[eWeaponType.Laser].setPower(((float)SaveGame.UpgradeLevelLaserEnergy / (float)GlobalGameData.singleton._MaxUpgradeVal));
		InitShipEquipment();
		
		if(GameSettings.ControlType != GameSettings.EControlType.RELATIVE_TOUCH)
		{
			RegisterInput();
		}
		
		enabled = true;
		current_velocity = Vector3.zero;
		Invoke("_DelayedFlyingStart", 1.0f);
		
		// Fire rate cards
		int extraFirerates = CardsManager.singleton.NumExtraFirerates;
		// N fire-rate cards set both primary guns to level N-1. Example: 2 cards give level 1,
		// which GetSingleShotFireRate reports as 2.
		if(extraFirerates > 0)
		{
			weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel = extraFirerates - 1;
			weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel = extraFirerates - 1;
		}
	}
	
	private void _DelayedFlyingStart()
	{
		if(GameSettings.ControlType == GameSettings.EControlType.RELATIVE_TOUCH)
		{
			RegisterInput();
		}
		
		m_eState = EState.FLYING_START;
		
		Invoke("BeginFlying", 1.0f);
	}
	
	/// <summary>
	/// Weapons stay off on stage 0, whether it is selected by number or loaded by name. Global
	/// input is activated only now, and listeners learn that the fly-in animation has ended.
	/// </summary>
	private void BeginFlying()
	{
		m_eState = EState.FLYING;
		if (GameSettings.SelectedStage != 0 && Application.loadedLevelName != "Stage_0")
		{
			EnableWeapons(true);
		}
		GameInput.IsActive = true;
		if(null != EventEndAnimFlyIntoStage) EventEndAnimFlyIntoStage();
	}
	private void _BeginFlyingEnabelWeapons()
	{
		EnableWeapons(true);
	}
	
	/// <summary>
	/// Drops input and the control-type subscription, releases the steering touch and deactivates
	/// the ship.
	/// </summary>
	virtual protected void EvQuitGame()
	{
		UnregisterInput();
		GameSettings.EventControlTypeChanged -= EvControlTypeChanged;
		m_nSteerTouchID = -1;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Converts the pivot-relative point into world space, lets the camera clamp it to the screen,
	/// then converts it back. The returned y is always -pivot.y, whatever the input y was.
	/// </summary>
	Vector3 ClampScenePosition(Vector3 vScenePosition)
	{
		Vector3 pivot_position = GameCamera.singleton.PivotPosition;
		Vector3 clamped_position = GameCamera.singleton.ClampScreenPosition(
			GameCamera.singleton.Rotation * vScenePosition + pivot_position,
			0);
		clamped_position = GameCamera.singleton.InverseRotation * (clamped_position - pivot_position);
		
		clamped_position.y = -pivot_position.y;

		return clamped_position;
	}
	
	/// <summary>
	/// Intersects the touch ray with the plane y=0 at distance -origin.y/dir.y. Example: origin y
	/// 10 and direction y -0.5 give a distance of 20. The method always returns true. In TOUCH mode
	/// the z offset shrinks near the top and bottom margins. Example: height 1000, margin 0.25,
	/// touch at y=100 gives ratio 100/250 = 0.4, so 40% of the offset.
	/// </summary>
	bool GetMainPlanePosition(Vector2 vScreenPosition, out Vector3 vScenePosition)
	{
		Ray ray = m_CameraMain.ScreenPointToRay(vScreenPosition);
		
		// Get current hide ship animation ratio
		float slow_down_ratio = 1.0f;
		float viewport_height = Screen.height;
		if (vScreenPosition.y < viewport_height * m_fHideShipMargin)
		{
			slow_down_ratio = vScreenPosition.y / (viewport_height * m_fHideShipMargin);
		}
		else if (vScreenPosition.y > viewport_height * (1-m_fHideShipMargin))
		{
			slow_down_ratio = (viewport_height - vScreenPosition.y) / (viewport_height * m_fHideShipMargin);
		}

		if (GameSettings.ControlType == GameSettings.EControlType.TOUCH)
		{
			m_vMoveTargetOffset.z = Mathf.Lerp(0, m_fSpaceshipTouchOffset, slow_down_ratio);
		}
			
		Vector3 dir = ray.direction;
		Vector3 pos = ray.origin;
		
		float cx = -pos.y / dir.y;
		vScenePosition = pos + dir * cx;
		
		return true;
	}
	
	/// <summary>
	/// Claims the touch for steering only when none is held. The target is set to the plane point
	/// relative to the pivot.
	/// </summary>
	private void EvTouchDown(int nTouchID)
	{
		if (m_nSteerTouchID == -1)
		{
				// One touch mode
				Vector3 scene_position;
				bool valid_pos = GetMainPlanePosition(GameInput.GetPosition(nTouchID), out scene_position);
				if (valid_pos)
				{
					m_vMoveTarget = scene_position - GameCamera.singleton.PivotPosition;
				}
			
			m_nSteerTouchID = nTouchID;
		}
	}
	
	/// <summary>
	/// Keeps the ship's current distance from the finger as an offset rotated into camera space,
	/// with height dropped. Dragging then moves the ship relative to where it already was.
	/// </summary>
	private void EvTouchDownBonusRelative(int nTouchID)
	{
		if (m_nSteerTouchID == -1)
		{
			// Relative touch mode
			Vector3 scene_position;
			bool valid_pos = GetMainPlanePosition(GameInput.GetPosition(nTouchID), out scene_position);
			if (valid_pos)
			{
				m_vMoveTargetOffset = GameCamera.singleton.InverseRotation * (Position - GameCamera.singleton.PivotPosition - (scene_position - GameCamera.singleton.PivotPosition));
				m_vMoveTargetOffset.y = 0;
				m_vMoveTarget = scene_position - GameCamera.singleton.PivotPosition;
			}
			
			m_nSteerTouchID = nTouchID;
		}
	}
	
	/// <summary>
	/// Same as the bonus-stage variant, but the offset is not rotated by the camera's inverse
	/// rotation.
	/// </summary>
	private void EvTouchDownRelative(int nTouchID)
	{
		if (m_nSteerTouchID == -1)
		{
			
			Vector3 scene_position;
			bool valid_pos = GetMainPlanePosition(GameInput.GetPosition(nTouchID), out scene_position);
			if (valid_pos)
			{
				m_vMoveTargetOffset = Position - GameCamera.singleton.PivotPosition - (scene_position - GameCamera.singleton.PivotPosition);
				m_vMoveTargetOffset.y = 0;
				m_vMoveTarget = scene_position - GameCamera.singleton.PivotPosition;
			}
			m_nSteerTouchID = nTouchID;
		}
	}
	
	/// <summary>
	/// Only the claimed steering touch moves the target. Other touches, such as button presses, are
	/// ignored.
	/// </summary>
	private void EvTouchPressed(int nTouchID)
	{
		Vector3 scene_position;
		if (nTouchID == m_nSteerTouchID &&
			GetMainPlanePosition(GameInput.GetPosition(nTouchID), out scene_position))
		{
			m_vMoveTarget = GameCamera.singleton.InverseRotation * (scene_position - GameCamera.singleton.PivotPosition);
		}
	}
	
	/// <summary>
	/// If other touches remain, steering passes to the first one. The target becomes the current
	/// position minus the offset, clamped, so the ship stops where it is instead of jumping.
	/// </summary>
	private void EvTouchUp(int nTouchID)
	{
		if (nTouchID == m_nSteerTouchID)
		{
			m_nSteerTouchID = -1;
			if (GameInput.touchCount > 1)
			{
				m_nSteerTouchID = GameInput.GetTouchID(0);
			}
			
			m_vMoveTarget = ClampScenePosition(m_COTransform.localPosition - m_vMoveTargetOffset);
		}
	}
	
	/// <summary>
	/// Reorders the axes. The first argument feeds y of the vector, which becomes z movement; the
	/// second feeds x.
	/// </summary>
	private void EvInputVectorChanged(float fHorizontal, float fVertical, bool bMoved)
	{
		EvInputVectorChanged(new Vector3(fVertical, fHorizontal, 0));
	}
	
	/// <summary>
	/// Steps the target one frame ahead of the current position. Example: input x 1, speed 6,
	/// _JoystickSpeed 1 at 60 fps moves it 0.1 units.
	/// </summary>
	private void EvInputVectorChanged(Vector3 vInputVector)
	{
		m_vMoveTarget = m_COTransform.localPosition + new Vector3(vInputVector.x * m_fCurrentSpeed * _JoystickSpeed * Time.deltaTime, 0, vInputVector.y * _JoystickSpeed * m_fCurrentSpeed * Time.deltaTime);
		m_vLastJoystickInput = vInputVector;
	}
	
	private void EvAxisUpdated(float fVertical, float fHorizontal)
	{		
		Vector3 movement = new Vector3(fHorizontal, 0, fVertical);
		movement = movement.normalized * m_fCurrentSpeed;
		
		m_vMoveTarget = m_COTransform.localPosition + new Vector3(movement.x * Time.deltaTime, 0, movement.z * Time.deltaTime);
	}
	
	/// <summary>
	/// Unsubscribes first, so repeated calls never add a handler twice. If a finger is already
	/// down, a touch-down is replayed so steering starts without lifting.
	/// </summary>
	virtual protected void RegisterInput()
	{
		UnregisterInput();

		switch(GameSettings.ControlType)
		{
		case GameSettings.EControlType.TOUCH:
			GameInput.EventTouchDown += EvTouchDown;
			GameInput.EventTouchPressed += EvTouchPressed;
			GameInput.EventTouchUp += EvTouchUp;
			break;
		case GameSettings.EControlType.RELATIVE_TOUCH:
			if(GameSettings.IsSelectedBonusStage)
				GameInput.EventTouchDown += EvTouchDownBonusRelative;
			else
				GameInput.EventTouchDown += EvTouchDownRelative;
			
			GameInput.EventTouchPressed += EvTouchPressed;
			GameInput.EventTouchUp += EvTouchUp;
			break;
		case GameSettings.EControlType.JOYSTICK:
			GameInput.EventGamePad1AxisUpdated += EvInputVectorChanged;
			break;
		}
		
		if(GameInput.touchCount > 0)
		{
			switch(GameSettings.ControlType)
			{
			case GameSettings.EControlType.TOUCH:
				EvTouchDown(GameInput.GetTouchID(0));
				break;
			case GameSettings.EControlType.RELATIVE_TOUCH:
				if(GameSettings.IsSelectedBonusStage)
					EvTouchDownBonusRelative(GameInput.GetTouchID(0));
				else
					EvTouchDownRelative(GameInput.GetTouchID(0));
				break;
			}
		}
	}
	
	/// <summary>
	/// Removes every handler variant regardless of control type. Removing a handler that was never
	/// added does nothing.
	/// </summary>
	virtual protected void UnregisterInput()
	{
		GameInput.EventTouchDown -= EvTouchDown;
		GameInput.EventTouchDown -= EvTouchDownRelative;
		GameInput.EventTouchDown -= EvTouchDownBonusRelative;
		GameInput.EventTouchPressed -= EvTouchPressed;
		GameInput.EventTouchUp -= EvTouchUp;
		
		GameInput.EventGamePad1AxisUpdated -= EvInputVectorChanged;
	}
	
	protected void LaunchStarCollectedEvent(BonusStar coStar, int nCollectedStars)
	{
		if(null != EventStarCollected) EventStarCollected(coStar, nCollectedStars);
	}
	
	#region events
	
	/// <summary>
	/// Clears the relative-touch offset so the new scheme does not start from a stale one.
	/// </summary>
	private void EvControlTypeChanged(GameSettings.EControlType eControlType)
	{
		m_vMoveTargetOffset = Vector3.zero;
		RegisterInput();
	}
	
	private void EvGamePadConnected()
	{
	}
	
	private void EvGamePadDisconnected()
	{
	}
	
	/// <summary>
	/// While a gamepad is active the primary weapons are switched off; deactivation turns them back
	/// on.
	/// </summary>
	private void EvGamePadActivated()
	{
		EnablePrimaryWeapons(false);
	}
	
	private void EvGamePadDeactivated()
	{
		EnablePrimaryWeapons(true);
	}
	
	/// <summary>
	/// The collider grows to the energy shield's sphere, so OnTriggerStay touches enemies at that
	/// radius.
	/// </summary>
	private void EvEnergyShieldActivated()
	{
		m_bEnergyShieldEnabled = true;
		_ShipCollider.radius = m_COEnergyShield.SphereRadius;
	}
	
	private void EvEnergyShieldDeactivated()
	{
		_ShipCollider.radius = m_fInitSphereColliderRadius;
		m_bEnergyShieldEnabled = false;
	}
	
	/// <summary>
	/// Primary guns are hidden while the laser fires. On stop, single shot always returns and
	/// double shot only if equipped; missiles are untouched.
	/// </summary>
	private void EvLaserStarted()
	{
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(false);
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(false);
	}
	
	private void EvLaserStopped()
	{
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(true);
	}
	
	/// <summary>
	/// A plain star adds 1, or 2 with the IAP multiplier; a Star2x adds 5, or 10. Any other type
	/// adds nothing but still raises the event with the saved total.
	/// </summary>
	virtual protected void EvCollectedStar(BonusStar coStar)
	{
		int n = 0;
		if(coStar.Type == eBonusType.Star)
		{
			n = BillingManager.IAPStarsMultiplier ? 2 : 1;
			SaveGame.CurrentNumCollectedStarsNotSafe += n;
			GameStatistics.StarsTotalCollected += n;
		}
		if(coStar.Type == eBonusType.Star2x)
		{
			n = BillingManager.IAPStarsMultiplier ? 10 : 5;
			SaveGame.CurrentNumCollectedStarsNotSafe += n;
			GameStatistics.StarsTotalCollected += n;
		}
		LaunchStarCollectedEvent(coStar, SaveGame.CurrentNumCollectedStars);
	}
	
	private void EvSingleShotCollected(BonusSingleShot coSingleShot)
	{
		UpgradeWeaponPrimary();
		if(null != EventFireRateChanged) EventFireRateChanged(eWeaponType.SingleShot);
	}
	
	private void EvMissileCollected(BonusMissile coMissile)
	{
		UpgradeWeaponMissile();
		if(null != EventFireRateChanged) EventFireRateChanged(eWeaponType.Missile);
	}
	
	/// <summary>
	/// Only the collecting player gains the bonus, and the setter clamps the result to the maximum.
	/// </summary>
	private void EvCollectedShield(BonusShield coBonus, Player player)
	{
		if(player == this)
			Shield += coBonus.Shields;
	}
	
	private void EvCollectedBonus(Bonus coBonus)
	{
	}
	
	/// <summary>
	/// Creates the energy shield on first pickup and records the collider radius to restore later.
	/// Later pickups only refresh its upgrade level and count.
	/// </summary>
	private void EvCollectedEnergyShield(BonusEnergyShield coBonus)
	{
		if(_EnergyShieldPrefab)
		{
			if(!m_COEnergyShield)
			{
				m_COEnergyShield = (Instantiate(_EnergyShieldPrefab) as GameObject).GetComponent<ShipEquipment_EnergyShield>();
				m_COEnergyShield.transform.parent = m_COTransform;
				m_COEnergyShield.transform.localPosition = Vector3.zero;
				m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);
				m_fInitSphereColliderRadius = _ShipCollider.radius;
			}
			else
			{
				m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);
			}
		}
	}

	/// <summary>
	/// A button press with a valid touch ID on this player is treated as a steering touch-down,
	/// which takes effect only if no touch is steering yet.
	/// </summary>
	private void EvBtnEnergyShieldPressed(int nTouchID, Player player)
	{
		if(nTouchID >= 0 && player == this)
		{
			EvTouchDown(nTouchID);
		}
	}
	
	private void EvBtnlaserPressed(int nTouchID, Player player)
	{
		if(nTouchID >= 0 && player == this)
		{
			EvTouchDown(nTouchID);
		}
	}
	#endregion
	
	/// <summary>
	/// Ignores types with no slot instead of throwing.
	/// </summary>
	protected void UpdateWeapon(eWeaponType weaponType, float fPower)
	{
		if(weapons_dictionary.ContainsKey(weaponType))
		{
			weapons_dictionary[weaponType].setPower(fPower);
		}
	}

	
	/// <summary>
	/// Speed = base speed × the y of the min/max multiplier × the card modifier. Example: 6 × 1.5 ×
	/// 1.1 = 9.9. Each weapon is active when its save level is 0 or more. Power = level / max
	/// level, e.g. 3/5 = 0.6.
	/// </summary>
	virtual protected void InitWeaponsAndShield()
	{
		m_fCurrentSpeed = _BaseSpeed * GlobalGameData.singleton._MinMaxSpeedMultipier.y;
		m_fCurrentSpeed *= CardsManager.singleton.ShipSpeedModificator;
		
		weapons_dictionary[eWeaponType.Missile].gameObject.SetActive(EquippedMissile());
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(EquippedSingleShot());
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
		weapons_dictionary[eWeaponType.MegaBomb].gameObject.SetActive(EquippedMegaBomb());

		weapons_dictionary[eWeaponType.SingleShot].setPower(((float)SaveGame.UpgradeLevelSingleShotFrequency/ (float)GlobalGameData.singleton._MaxUpgradeVal));		
		weapons_dictionary[eWeaponType.DoubleShot].setPower(((float)SaveGame.UpgradeLevelDoubleShotFrequency/ (float)GlobalGameData.singleton._MaxUpgradeVal));
		weapons_dictionary[eWeaponType.Missile].setPower(((float)SaveGame.UpgradeLevelMissileShotFrequency/ (float)GlobalGameData.singleton._MaxUpgradeVal));
		weapons_dictionary[eWeaponType.Laser].setPower(((float)SaveGame.UpgradeLevelLaserEnergy/ (float)GlobalGameData.singleton._MaxUpgradeVal));
		weapons_dictionary[eWeaponType.MegaBomb].setPower(((float)SaveGame.UpgradeLevelMegaBomb/ (float)GlobalGameData.singleton._MaxUpgradeVal));

		if(CardsManager.singleton.HasHealthRegen)
			(gameObject.AddComponent<ShipEquipment_HealthRegen>() as ShipEquipment_HealthRegen).Init(this, CardsManager.singleton.HealthRegenSpeed);
		
		// ship extra textures
		if(!CardsManager.singleton.HasShipExtraTexture)
		{
			_DamageMaterials = new Material[4];
			for(int i = 0 ; i < 4 ; ++i)
			{
				_DamageMaterials[i] = Resources.Load("PlayerShips/PlayerNormal_Damage"+i) as Material;
			}
			SetDamageMaterial(0);
		}
		else
		{
			_DamageMaterials = new Material[4];
			for(int i = 0 ; i < 4 ; ++i)
			{
				_DamageMaterials[i] = Resources.Load("PlayerShips/PlayerNormalBLACK_Damage"+i) as Material;
			}
			SetDamageMaterial(0);
		}
	}
	
	/// <summary>
	/// Magnet and energy shield are destroyed and recreated on each start so they pick up current
	/// upgrade levels. The shield object is created once and only re-levelled. Its Energy is
	/// written to the shield fields directly, bypassing the setter, so no health event or material
	/// update happens.
	/// </summary>
	virtual protected void InitShipEquipment()
	{
		if(EquippedMagnet() && _MagnetPrefab)
		{
			if(m_COMagnet)
			{
				Destroy(m_COMagnet.gameObject);
			}
			
			m_COMagnet = (Instantiate(_MagnetPrefab) as GameObject).GetComponent<ShipEquipment_Magnet>();
			m_COMagnet.transform.parent = m_COTransform;
			m_COMagnet.transform.localPosition = Vector3.zero;
			m_COMagnet.SetUpgradeLvl(SaveGame.UpgradeLevelMagnet);
			m_COMagnet.Activate();
		}
		
		if(EquippedEnergyShield() && _EnergyShieldPrefab)
		{	
			if(m_COEnergyShield)
			{
				Destroy(m_COEnergyShield.gameObject);
			}

			m_COEnergyShield = (Instantiate(_EnergyShieldPrefab) as GameObject).GetComponent<ShipEquipment_EnergyShield>();
			m_COEnergyShield._Player = this;
			m_COEnergyShield.transform.parent = m_COTransform;
			m_COEnergyShield.transform.localPosition = Vector3.zero;
			m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);
			m_fInitSphereColliderRadius = _ShipCollider.radius;
		}
		
		if(_ShieldPrefab)
		{
			if(!m_COShield)
			{
				m_COShield = (Instantiate(_ShieldPrefab) as GameObject).GetComponent<ShipEquipment_Shield>();
			}
			
			m_COShield.SetUpgradeLvl(SaveGame.UpgradeLevelShield);
			m_fCurrentShield = m_fCurrentMaxShield = m_COShield.Energy;
		}
	}
	
	/// <summary>
	/// Static. Resets the stored and live single-shot and missile levels to -1, which means no
	/// extra fire rate. The live reset is skipped when no singleton or dictionary exists yet.
	/// </summary>
	static public void CleanupCollectedUpgrades()
	{
		PlayerPrefsWrapper.SetIntSecure("CollectedSSF", -1);
		PlayerPrefsWrapper.SetIntSecure("CollectedMSF", -1);
		
		if(singleton && singleton.weapons_dictionary != null)
		{
			if( singleton.weapons_dictionary.ContainsKey(eWeaponType.SingleShot) )
				singleton.weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel = -1;
			if( singleton.weapons_dictionary.ContainsKey(eWeaponType.Missile) )
				singleton.weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel = -1;
		}
	}
	
	void StoreCollectedUpgrades()
	{
		PlayerPrefsWrapper.SetIntSecure("CollectedSSF", weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel);
		PlayerPrefsWrapper.SetIntSecure("CollectedMSF", weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel);
	}
	
	void LoadCollectedUpgrades()
	{
	}
	
	/// <summary>
	/// Adds one so the stored -1 reads as 0.
	/// </summary>
	public int GetSingleShotFireRate()
	{
		return weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel + 1;
	}
	
	public int GetMissilesFireRate()
	{
		return weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel + 1;
	}
	
	/// <summary>
	/// Every Equipped check treats a save level of 0 or more as owned and a negative level as not
	/// owned.
	/// </summary>
	private bool EquippedSingleShot()
	{
		return SaveGame.UpgradeLevelSingleShotFrequency >= 0;
	}
	
	public bool EquippedDoubleShot()
	{
		return SaveGame.UpgradeLevelDoubleShotFrequency >= 0;
	}
	
	public bool EquippedMissile()
	{
		return SaveGame.UpgradeLevelMissileShotFrequency >= 0;
	}
	
	public bool EquippedLaser()
	{
		return SaveGame.UpgradeLevelLaserEnergy >= 0;
	}
	
	public bool EquippedEnergyShield()
	{
		return SaveGame.UpgradeLevelEnergyShield >= 0;
	}
	
	public bool EquippedMagnet()
	{
		return SaveGame.UpgradeLevelMagnet >= 0;
	}
	
	public bool EquippedMegaBomb()
	{
		return SaveGame.UpgradeLevelMegaBomb >= 0;
	}
	
	public bool CanShowSlowMotion()
	{
		return m_eState == EState.FLYING;
	}
	
	/// <summary>
	/// Replays a touch-down for a finger already on screen, as RegisterInput does; joystick mode
	/// does nothing here.
	/// </summary>
	public void SetTouchDown()
	{
		if(GameInput.touchCount > 0)
		{
			switch(GameSettings.ControlType)
			{
			case GameSettings.EControlType.TOUCH:
				EvTouchDown(GameInput.GetTouchID(0));
				break;
			case GameSettings.EControlType.RELATIVE_TOUCH:
				if(GameSettings.IsSelectedBonusStage)
					EvTouchDownBonusRelative(GameInput.GetTouchID(0));
				else
					EvTouchDownRelative(GameInput.GetTouchID(0));
				break;
			}
		}
	}
}
