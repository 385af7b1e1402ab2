// Enemy: every hostile unit of a stage (planes, ships, towers, crates, bosses).
//
// A Wave instantiates the unit, registers itself and its Trajektoria, and the unit then flies along
// the path at Speed (world units a second), banked by the wave's Przechyl curve and lifted by its
// Wysokosc curve, both read at the travelled part of the path (0..1). A glued wave (Wave.
// PrzyklejonaDoEkranu) moves the whole path with the camera (Wave.getTrajectoryDelta). A unit
// placed in the scene without a path stays where it is.
//
// Health is the inspector value times the stage's durability multiplier. A hit that takes it to
// zero marks the unit destroyed at once (IsDestroyed); the death itself (onDestroyed: effects,
// wreck, carried bonus, wave and Stage notices, onKilledEvent) runs in the unit's LateUpdate of the
// same frame, so that the hitter can still flag it (IsDestroyedByEnergyShield) before the notices.
// Stage adds the points and counts the kill, BonusManager shows the points and emits the stars
// (GetStartNo, bonusStarsSpread), both through onKilledEvent.
using System;
using UnityEngine;

public class Enemy : MonoBehaviour
{
	// One gun of the unit and how the unit drives it.
	[Serializable]
	public class WeaponSlot
	{
		public WeaponHostile weapon;
		public Transform[] firePivots;				// empty: the weapon's own transform
		public float fireRate = 1.0f;				// seconds between shots
		public float aggressiveFireRateScale = 0.5f;	// fireRate factor at full aggressivity (WaveLooper)
		public float delay = 0.0f;					// seconds before the first shot
		public bool inheritRotation = true;
		public bool inheritScrollSpeed = false;
		public GameObject animOnFire;
		public IDT_FxSequencer fireFxSequence;
	}

	public static event Action<Enemy> onKilledEvent;
	public static event Action<Enemy> onSpawnedEvent;
	public event Action EventEnemyDestroyed;

	public float health = 10.0f;
	public int points = 10;
	public float damage = 1.0f;					// damage a second of contact with the player's ship (scaled by the ship)
	public int bonusStars = 0;
	public float bonusStarsSpread = 1.0f;
	public float Speed = 5.0f;
	public Transform Model;						// the visible model, banked; null: the unit itself
	public Transform colliderTransform;			// what missiles aim at; null: the first collider found
	public GameObject onDestroyFx;
	public GameObject wreckObject;
	public GameObject onWreckedFx;				// effect attached to the wreck
	public WeaponSlot[] weaponSlots = new WeaponSlot[0];
	public bool lockByMissiles = true;
	public int _LockByMissilesPriority = 0;
	public bool ignoreStats = false;

	// Set by the Wave that spawns the unit.
	[HideInInspector]
	public float BlokadaRuchPoSciezce = 0.0f;	// seconds the unit holds at the path's start
	[HideInInspector]
	public bool BlokujRotacje = false;			// keep the rotation: no heading, no bank of the unit itself
	[HideInInspector]
	public Trajektoria.eTrajectoryWrapMode trajectoryWrapMode = Trajektoria.eTrajectoryWrapMode.Once;

	protected Wave parent_wave;
	protected Trajektoria trajektoria;

	// Inspector health before the durability multiplier, kept for copies of a started unit.
	[SerializeField, HideInInspector]
	private float m_fBaseHealth = -1.0f;

	private const float HEADING_STEP = 0.25f;	// world units between the points that give the heading
	private const float VISIBILITY_RADIUS = 0.5f;

	private Transform m_COTransform;
	private Quaternion m_qModelRotation = Quaternion.identity;
	private Quaternion m_qHeading = Quaternion.identity;
	private AnimationCurve m_Przechyl;
	private AnimationCurve m_Wysokosc;
	private float m_fMaxHealth;
	private float m_fDistance;
	private float m_fHoldTimer;
	private float m_fCurrentSpeed;
	private bool m_bAtEnd;
	private bool m_bActive = true;
	private bool m_bDestroyed;
	private bool m_bDestroyedByEnergyShield;
	private bool m_bDeathPending;
	private bool m_bRemoved;
	private Vector3 m_vDeathFxPos;
	private bool m_bHasBonus;
	private eBonusType m_eBonusType;

	public float Health
	{
		get { return health; }
	}

	public float MaxHealth
	{
		get { return m_fMaxHealth; }
	}

	public bool IsDestroyed
	{
		get { return m_bDestroyed; }
	}

	public bool IsDestroyedByEnergyShield
	{
		get { return m_bDestroyedByEnergyShield; }
		set { m_bDestroyedByEnergyShield = value; }
	}

	public Vector3 Position
	{
		get { return CoTransform.position; }
	}

	// Alive, active and inside the camera's view.
	public bool isVisible
	{
		get
		{
			if (m_bDestroyed || !m_bActive || GameCamera.singleton == null)
			{
				return false;
			}
			return GameCamera.singleton.IsInsideFrustrum(getRealPos(), VISIBILITY_RADIUS);
		}
	}

	private Transform CoTransform
	{
		get
		{
			if (m_COTransform == null)
			{
				m_COTransform = transform;
			}
			return m_COTransform;
		}
	}

	// Travelled part of the path, 0..1.
	private float Progress
	{
		get
		{
			if (trajektoria == null)
			{
				return 0.0f;
			}
			float fMax = trajektoria.GetMaxDistance();
			return fMax > 0.0f ? Mathf.Clamp01(m_fDistance / fMax) : 0.0f;
		}
	}

	protected virtual void Awake()
	{
		m_COTransform = transform;

		if (Model != null)
		{
			m_qModelRotation = Model.localRotation;
		}

		if (colliderTransform == null)
		{
			Collider co = GetComponentInChildren<Collider>();
			if (co != null)
			{
				colliderTransform = co.transform;
			}
		}

		// The weapons read their pivots in their own Start.
		if (weaponSlots != null)
		{
			foreach (WeaponSlot slot in weaponSlots)
			{
				ApplyWeaponPivots(slot);
			}
		}
	}

	public virtual void Start()
	{
		if (m_fBaseHealth < 0.0f)
		{
			m_fBaseHealth = health;
		}
		m_fMaxHealth = m_fBaseHealth * GetDurabilityMultiplier();
		health = m_fMaxHealth;

		if (parent_wave != null && parent_wave.KorektaPredkosciTrajektori)
		{
			DifficultyLevel dl = GetDifficultyLevel();
			if (dl != null)
			{
				Speed *= dl.scrollMultiplier;
			}
		}

		if (weaponSlots != null)
		{
			foreach (WeaponSlot slot in weaponSlots)
			{
				ApplyWeaponSlot(slot);
			}
		}
		WaveLooper.FireRateChangedEvent += EvFireRateChanged;

		if (trajektoria != null)
		{
			PlaceOnTrajectory();
		}

		if (onSpawnedEvent != null && !IsListedByStage())
		{
			onSpawnedEvent(this);
		}
	}

	public virtual void OnEnable()
	{
		m_COTransform = transform;

		// A unit switched on again goes back onto its (possibly moved) path.
		if (trajektoria != null && !m_bRemoved)
		{
			PlaceOnTrajectory();
		}
	}

	protected virtual void OnDestroy()
	{
		WaveLooper.FireRateChangedEvent -= EvFireRateChanged;
	}

	public virtual void Update()
	{
		if (m_bDestroyed || m_bRemoved)
		{
			return;
		}

		if (trajektoria != null)
		{
			MoveAlongTrajectory(Time.deltaTime);
		}
	}

	void LateUpdate()
	{
		if (m_bDeathPending)
		{
			m_bDeathPending = false;
			onDestroyed(m_vDeathFxPos, true);
		}
	}

	// Called when the unit reaches the end of its path; a unit that leaves its path escaped.
	public virtual void onWaveTrajectoryComplete()
	{
		if (trajectoryWrapMode != Trajektoria.eTrajectoryWrapMode.Once)
		{
			return;
		}

		m_bRemoved = true;
		if (parent_wave != null)
		{
			parent_wave.onUnitEscaped();
		}
		PoolManager.Remove(this);
	}

	// The death: effects at fxPos, wreck, carried bonus; playerHit counts it as a kill (points,
	// stars, wave and Stage notices, onKilledEvent). Then the unit is removed.
	public virtual void onDestroyed(Vector3 fxPos, bool playerHit)
	{
		if (m_bRemoved)
		{
			return;
		}
		m_bRemoved = true;
		m_bDestroyed = true;
		m_bDeathPending = false;
		health = 0.0f;

		Vector3 vPos = getRealPos();

		if (weaponSlots != null)
		{
			foreach (WeaponSlot slot in weaponSlots)
			{
				if (slot != null && slot.weapon != null)
				{
					slot.weapon.Detonate();
				}
			}
		}

		if (onDestroyFx != null)
		{
			Instantiate(onDestroyFx, fxPos, Quaternion.identity);
		}

		if (wreckObject != null)
		{
			SpawnWreck();
		}

		if (m_bHasBonus && BonusManager.singleton != null)
		{
			m_bHasBonus = false;
			BonusManager.singleton.putBonus(m_eBonusType, vPos, false, 1.0f, true);
		}

		if (playerHit)
		{
			points = Mathf.RoundToInt(points * GetScoreMultiplier());

			if (parent_wave != null)
			{
				parent_wave.onUnitDestroyedByPlayer(this, vPos);
			}
			if (onKilledEvent != null)
			{
				onKilledEvent(this);
			}
		}

		if (EventEnemyDestroyed != null)
		{
			EventEnemyDestroyed();
		}

		PoolManager.Remove(this);
	}

	public virtual void TakeDamage(float dmg)
	{
		ApplyDamage(dmg, getRealPos());
	}

	public virtual void TakeDamage(float dmg, Vector3 pos)
	{
		ApplyDamage(dmg, pos);
	}

	// Turns the unit's weapons on or off; a unit switched off takes no damage.
	public void Activate(bool bActive)
	{
		m_bActive = bActive;

		if (weaponSlots != null)
		{
			foreach (WeaponSlot slot in weaponSlots)
			{
				if (slot != null && slot.weapon != null)
				{
					if (bActive)
					{
						ApplyWeaponSlot(slot);
					}
					slot.weapon.enabled = bActive;
				}
			}
		}
	}

	public void RegisterParentWave(Wave wave)
	{
		parent_wave = wave;
	}

	public void RegisterTrajectory(Trajektoria traj)
	{
		trajektoria = traj;
		m_fDistance = 0.0f;
		m_bAtEnd = false;
		m_fHoldTimer = BlokadaRuchPoSciezce;
		PlaceOnTrajectory();
	}

	public void SetPrzechyl(AnimationCurve przechyl)
	{
		m_Przechyl = przechyl;
	}

	public void SetWysokosc(AnimationCurve wysokosc)
	{
		m_Wysokosc = wysokosc;
	}

	// The unit carries a bonus that it drops when it dies.
	public void SetBonus(eBonusType bonus)
	{
		m_bHasBonus = true;
		m_eBonusType = bonus;
	}

	public Vector3 getRealPos()
	{
		return Model != null ? Model.position : CoTransform.position;
	}

	// Point of the path fAhead (part of the path, 0..1) past the unit, with height and wave offset.
	public Vector3 getCurrentTrajectoryPoint(float fAhead)
	{
		if (trajektoria == null)
		{
			return CoTransform.position;
		}

		float t = Mathf.Clamp01(Progress + fAhead);
		Vector3 vPos = trajektoria.GetPosition(t);
		if (m_Wysokosc != null)
		{
			vPos.y += m_Wysokosc.Evaluate(t);
		}
		if (parent_wave != null)
		{
			vPos.z += parent_wave.getTrajectoryDelta();
		}
		return vPos;
	}

	// Stars the unit leaves, after the difficulty's multiplier.
	public int GetStartNo()
	{
		DifficultyLevel dl = GetDifficultyLevel();
		return Mathf.FloorToInt(bonusStars * (dl != null ? dl.starsMultiplier : 1.0f));
	}

	// Missiles prefer the toughest target.
	public float GetDurabilityForMissiles()
	{
		return health;
	}

	private void ApplyDamage(float fDamage, Vector3 vFxPos)
	{
		if (m_bDestroyed || !m_bActive || fDamage <= 0.0f)
		{
			return;
		}

		health -= fDamage;
		if (health <= 0.0f)
		{
			health = 0.0f;
			m_bDestroyed = true;
			m_vDeathFxPos = vFxPos;

			if (enabled && gameObject.activeInHierarchy)
			{
				m_bDeathPending = true;
			}
			else
			{
				onDestroyed(vFxPos, true);
			}
		}
	}

	private void MoveAlongTrajectory(float fDeltaTime)
	{
		float fMax = trajektoria.GetMaxDistance();
		m_fCurrentSpeed = 0.0f;

		if (m_fHoldTimer > 0.0f)
		{
			m_fHoldTimer -= fDeltaTime;
		}
		else if (fMax > 0.0f && !m_bAtEnd)
		{
			m_fDistance += Speed * fDeltaTime;
			m_fCurrentSpeed = Speed;

			if (m_fDistance >= fMax)
			{
				switch (trajectoryWrapMode)
				{
				case Trajektoria.eTrajectoryWrapMode.Loop:
					m_fDistance = Mathf.Repeat(m_fDistance, fMax);
					onWaveTrajectoryComplete();
					break;

				case Trajektoria.eTrajectoryWrapMode.Clamp:
					m_fDistance = fMax;
					m_bAtEnd = true;
					onWaveTrajectoryComplete();
					break;

				default:
					m_fDistance = fMax;
					onWaveTrajectoryComplete();
					if (m_bRemoved)
					{
						return;
					}
					// Still here (a Boss got a new path): start it from its first point.
					m_fDistance = 0.0f;
					break;
				}
			}
		}

		PlaceOnTrajectory();
	}

	private void PlaceOnTrajectory()
	{
		Vector3 vPos = getCurrentTrajectoryPoint(0.0f);
		CoTransform.position = vPos;

		float t = Progress;
		float fBank = m_Przechyl != null ? m_Przechyl.Evaluate(t) : 0.0f;

		if (!BlokujRotacje)
		{
			float fMax = trajektoria.GetMaxDistance();
			if (fMax > 0.0f)
			{
				float fStep = HEADING_STEP / fMax;
				float t1 = Mathf.Min(t + fStep, 1.0f);
				float t0 = Mathf.Max(t1 - fStep, 0.0f);
				Vector3 vDir = trajektoria.GetPosition(t1) - trajektoria.GetPosition(t0);
				vDir.y = 0.0f;
				if (vDir.sqrMagnitude > 0.000001f)
				{
					m_qHeading = Quaternion.LookRotation(vDir);
				}
			}

			if (Model != null)
			{
				CoTransform.rotation = m_qHeading;
			}
			else
			{
				CoTransform.rotation = m_qHeading * Quaternion.AngleAxis(fBank, Vector3.forward);
			}
		}

		if (Model != null)
		{
			Model.localRotation = m_qModelRotation * Quaternion.AngleAxis(fBank, Vector3.forward);
		}
	}

	private void SpawnWreck()
	{
		Transform tr = Model != null ? Model : CoTransform;
		GameObject goWreck = (GameObject)Instantiate(wreckObject, tr.position, tr.rotation);

		Wrecked wrecked = goWreck.GetComponent<Wrecked>();
		if (wrecked != null)
		{
			wrecked.speed = m_fCurrentSpeed;
		}

		if (onWreckedFx != null)
		{
			GameObject goFx = (GameObject)Instantiate(onWreckedFx, goWreck.transform.position, goWreck.transform.rotation);
			goFx.transform.parent = goWreck.transform;
		}
	}

	private void ApplyWeaponPivots(WeaponSlot slot)
	{
		if (slot == null || slot.weapon == null)
		{
			return;
		}

		if (slot.firePivots != null && slot.firePivots.Length > 0)
		{
			slot.weapon._FirePivots = slot.firePivots;
		}
		else
		{
			slot.weapon._FirePivots = new Transform[] { slot.weapon.transform };
		}
	}

	private void ApplyWeaponSlot(WeaponSlot slot)
	{
		if (slot == null || slot.weapon == null)
		{
			return;
		}

		WeaponHostile weapon = slot.weapon;
		ApplyWeaponPivots(slot);
		weapon.inheritRotation = slot.inheritRotation;
		weapon.inheritScrollSpeed = slot.inheritScrollSpeed;
		if (slot.animOnFire != null)
		{
			weapon.animOnFire = slot.animOnFire;
		}
		if (slot.fireFxSequence != null)
		{
			weapon._FireFxSequence = slot.fireFxSequence;
		}

		DifficultyLevel dl = GetDifficultyLevel();
		weapon.DamageMultiplier = dl != null ? dl.damageMultiplier : 1.0f;
		weapon.SetFireRate(GetFireRate(slot, WaveLooper._FireRateLerp));
		weapon.SetDelay(slot.delay);
	}

	private float GetFireRate(WeaponSlot slot, float fAggressivity)
	{
		return slot.fireRate * Mathf.Lerp(1.0f, slot.aggressiveFireRateScale, Mathf.Clamp01(fAggressivity));
	}

	private bool IsListedByStage()
	{
		// Stage lists the units it finds under its "Wave" holder itself.
		if (Stage.singleton == null || Stage.singleton.GetEnemyUnitsList() == null)
		{
			return false;
		}
		return Stage.singleton.GetEnemyUnitsList().Contains(this);
	}

	private float GetDurabilityMultiplier()
	{
		float f = Stage.singleton != null ? Stage.singleton.DurabitiltyMultiplier : 1.0f;
		return f > 0.0f ? f : 1.0f;
	}

	private float GetScoreMultiplier()
	{
		GlobalGameData data = TSingleton<GlobalGameData>.singleton;
		return data != null ? data.GetScoreMultiplier(GameSettings.SelectedDifficulty) : 1.0f;
	}

	private DifficultyLevel GetDifficultyLevel()
	{
		GlobalGameData data = TSingleton<GlobalGameData>.singleton;
		return data != null ? data.GetDifficultyLevel(GameSettings.SelectedDifficulty) : null;
	}

	void EvFireRateChanged(float fAggressivity)
	{
		if (weaponSlots == null)
		{
			return;
		}

		foreach (WeaponSlot slot in weaponSlots)
		{
			if (slot != null && slot.weapon != null)
			{
				slot.weapon.SetFireRate(GetFireRate(slot, fAggressivity));
			}
		}
	}
}
