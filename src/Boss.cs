/*
 * Boss extends Enemy with staged tower units and a pool of bonus stars. Each tower slot's Enemy is
 * switched on only while its stageIdx matches the current stage. While any unit of that stage is
 * alive, the boss's own rigidbody ignores collisions. The static onKilledEvent handler removes
 * killed units; once the list empties, the next stage is activated, and when no units are left the
 * boss becomes hittable. A quarter of MaxHealth is set aside as stars, emitted in proportion to
 * lost health, with the rest emitted on destruction. Event handlers are added in Start and removed
 * in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Boss : Enemy
{
	/// <summary>
	/// Links a pivot, whose Enemy component becomes a tower unit, to the boss stage in which that
	/// unit is active.
	/// </summary>
	[Serializable]
	public class TowerSlot
	{
		public Transform pivot;
		public int stageIdx;
	}

	public static event Action<Boss> EventBossEnteredStage;
	public static event Action<Boss> EventBossKilled;
	public float MocSkrecania = 1;
	public bool Skrecaj = false;
	public bool changesMusic = true;
    /// <summary>
    /// When set, destruction with the player's double shot equipped may skip the wreck, with
    /// detonationChance as the probability.
    /// </summary>
    public bool detonateByDoubleshot = false;
    public float detonationChance = 0.5f;
	/// <summary>
	/// Counts down in Update only while positive, so the default -1 means no countdown.
	/// </summary>
	public float lifeTime = -1;
	public TowerSlot[] towerSlots;
	public TextAsset[] TrajektorieRuchu;

	private int currentStage;
	private List<Enemy> bossStageUnits;
	private Vector3 prev_position;
	private float heading;
	/// <summary>
	/// Stars not yet emitted; it only shrinks as health drops and is zeroed on destruction.
	/// </summary>
	private int m_StarBonusHealth;
	private Collider[] m_Colliders;
	private List<BulletWave> m_Megabombs = new List<BulletWave>();

	/// <summary>
	/// Full star pool fixed in Start; TakeDamage scales it by the health fraction to find how many
	/// stars should remain.
	/// </summary>
	private int total_health_stars = 0;

	/// <summary>
	/// Share of MaxHealth paid out as stars, e.g. MaxHealth 200 gives floor(200 * 0.25) = 50 stars.
	/// </summary>
	private static float bonus_stars_weight = 0.25f;

	public override void Start()
	{
		SetInheritScrollSpeed(true);

		base.Start();

		m_StarBonusHealth = Mathf.FloorToInt(MaxHealth * bonus_stars_weight);
		total_health_stars = m_StarBonusHealth;

		bossStageUnits = new List<Enemy>();
		currentStage = 0;
		CreateTowers(currentStage);
		// If no slot has stageIdx 0, the list is empty and the boss can be hit at once.
		rigidbody.detectCollisions = bossStageUnits.Count == 0;
		// The true argument also collects colliders on inactive children.
		m_Colliders = gameObject.GetComponentsInChildren<Collider>(true);

		// These are static events, so the handlers must be removed in OnDestroy or the events keep
		// calling a destroyed boss.
		Enemy.onKilledEvent += EventEnemyKilled;
		BulletWave.EventBulletWaveCreated += EvBulletWaveCreated;
		BulletWave.EventBulletWaveDestroyed += EvBulletWaveDestroyed;

		if (EventBossEnteredStage != null)
			EventBossEnteredStage(this);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Enemy.onKilledEvent -= EventEnemyKilled;
		BulletWave.EventBulletWaveCreated -= EvBulletWaveCreated;
		BulletWave.EventBulletWaveDestroyed -= EvBulletWaveDestroyed;
	}

	public override void OnEnable()
	{
		base.OnEnable();

		if (parent_wave != null)
			parent_wave.UpdateSpawnPosition();
	}

	public override void Update()
	{
		base.Update();

		if (lifeTime > 0)
		{
			lifeTime -= Time.deltaTime;
			if (lifeTime <= float.Epsilon)
			{ }
		}

		if (Skrecaj)
		{
			// Heading eases toward the horizontal gap between the boss and a trajectory point
			// sampled with 0.02f, times 30 and MocSkrecania; e.g. a gap of 0.1 with MocSkrecania 1
			// targets 3 degrees, applied as yaw -3.
			heading = Mathf.Lerp(
				heading, (transform.position.x - getCurrentTrajectoryPoint(0.02f).x) * 30 * MocSkrecania, 2 * Time.deltaTime);

			transform.localRotation = Quaternion.AngleAxis(-heading, Vector3.up);
		}
	}

	public override void onWaveTrajectoryComplete()
	{
		// Random.Range with int bounds excludes the upper bound, so any index is valid; the array
		// needs at least one entry.
		trajektoria.SwapTrajectoryData(
			TrajektorieRuchu[UnityEngine.Random.Range(0, TrajektorieRuchu.Length)].text);
	}

    /// <summary>
    /// Slots without a pivot, without an Enemy or without weapon slots are skipped; only weapon
    /// slot 0 is changed.
    /// </summary>
    void SetInheritScrollSpeed(bool inherit)
    {
        foreach (TowerSlot slot in towerSlots)
        {
            if (slot.pivot)
            {
                Enemy e = slot.pivot.GetComponent<Enemy>();
                if (e && e.weaponSlots.Length > 0)
                    e.weaponSlots[0].inheritScrollSpeed = inherit;
            }
        }
    }

	/// <summary>
	/// The list is cleared first so it holds only this stage's units; each other slot's Enemy is
	/// deactivated and disabled, and a stage with no matching slots leaves the list empty.
	/// </summary>
	public void CreateTowers(int stage)
	{
		bossStageUnits.Clear();
		if (towerSlots != null)
		{
			foreach (TowerSlot slot in towerSlots)
			{
				if (slot.pivot != null)
				{
					Enemy e = slot.pivot.GetComponent<Enemy>();

					if (e != null)
					{
						bool enable = false;
						e.ignoreStats = true;

						if (slot.stageIdx == stage)
						{
							enable = true;
							bossStageUnits.Add(e);
						}

						e.Activate(enable);
						e.enabled = enable;
					}
				}
			}
		}
	}

	/// <summary>
	/// For each tracked bullet wave, physics ignores contacts with every boss collider that is
	/// present, active and enabled; null waves and waves without a collider are skipped.
	/// </summary>
	private void IgnoreMegabombCollision()
	{
		foreach (BulletWave megabomb in m_Megabombs)
		{
			foreach (Collider co in m_Colliders)
			{
				if (!co || !co.gameObject.activeInHierarchy || !co.gameObject.activeSelf
					 || megabomb == null || !megabomb.collider || !co.enabled)
				{ continue; }

				bool wasActive = co.gameObject.activeSelf;

				if (wasActive)
					Physics.IgnoreCollision(co, megabomb.collider);
				else
				{
					co.gameObject.SetActive(true);
					Physics.IgnoreCollision(co, megabomb.collider);
					co.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Runs for every Enemy kill: Remove does nothing for non-tower enemies, but once the list is
	/// empty each further kill advances currentStage again.
	/// </summary>
	private void EventEnemyKilled(Enemy enemy)
	{
		bossStageUnits.Remove(enemy);
		if (bossStageUnits.Count <= 0)
		{
			currentStage++;
			// Megabomb collisions are ignored before the next stage's towers are activated.
			IgnoreMegabombCollision();
			CreateTowers(currentStage);
			if (bossStageUnits.Count == 0)
				rigidbody.detectCollisions = true;
		}
	}

	/// <summary>
	/// Every created BulletWave is tracked, whatever its kind, until its destroyed event removes
	/// it.
	/// </summary>
	private void EvBulletWaveCreated(BulletWave bullet)
	{ m_Megabombs.Add(bullet); }

	private void EvBulletWaveDestroyed(BulletWave bullet)
	{ m_Megabombs.Remove(bullet); }

	public override void onDestroyed(Vector3 fxPos, bool playerHit)
	{
		// Remaining stars are emitted at the boss position clamped to the screen, then zeroed so
		// they are never paid out twice.
		if (m_StarBonusHealth > 0)
		{
			Vector3 pos = GameCamera.singleton.ClampScreenPosition(getRealPos());
			EmitStars(pos, m_StarBonusHealth);
			m_StarBonusHealth = 0;
		}

        // If the roll succeeds, both the wreck effect and the wreck object are dropped; otherwise
        // the wreck effect is used as the destroy effect. In either case onWreckedFx is cleared
        // before base.onDestroyed runs.
        if (detonateByDoubleshot)
        {
            if ((Player.singleton.EquippedDoubleShot() && UnityEngine.Random.value < detonationChance))
            {
                onWreckedFx = null;
                wreckObject = null;
            }
            else
                onDestroyFx = onWreckedFx;

            onWreckedFx = null;
        }

        base.onDestroyed(fxPos, playerHit);

		if (EventBossKilled != null)
			EventBossKilled(this);
	}

	public override void TakeDamage(float dmg)
	{
		base.TakeDamage(dmg);

		Vector3 pos = GameCamera.singleton.ClampScreenPosition(getRealPos());
		// Example: total 50, MaxHealth 200, health falls to 150: t = 0.75, target floor(37.5) =
		// 37, so 13 stars are emitted. If health rises, the target grows but Max(0, ...) emits
		// nothing.
		float t = Mathf.InverseLerp(0, MaxHealth, health);
		int target_stars = Mathf.FloorToInt(Mathf.Lerp(0f, total_health_stars, t));

		if (m_StarBonusHealth != target_stars)
		{
			int stars_to_spawn = Mathf.Max(0, m_StarBonusHealth - target_stars);
			m_StarBonusHealth = target_stars;

			EmitStars(pos, stars_to_spawn);
		}
	}

	/// <summary>
	/// Same star logic as the other overload, but stars appear at the given hit position rather
	/// than at the clamped boss position.
	/// </summary>
	public override void TakeDamage(float dmg, Vector3 pos)
	{
		base.TakeDamage(dmg, pos);

		float t = Mathf.InverseLerp(0, MaxHealth, health);
		int target_stars = Mathf.FloorToInt(Mathf.Lerp(0f, total_health_stars, t));

		if (m_StarBonusHealth != target_stars)
		{
			int stars_to_spawn = Mathf.Max(0, m_StarBonusHealth - target_stars);
			m_StarBonusHealth = target_stars;

			EmitStars(pos, stars_to_spawn);
		}
	}

	void EmitStars(Vector3 pos, int stars)
	{
		if (stars > 0)
		{
			// More than four stars use the bold emitter.
			if (stars > 4)
				BonusManager.singleton.EmitStarsBold(pos, stars, bonusStarsSpread, true);
			else
				BonusManager.singleton.EmitStars(pos, stars, bonusStarsSpread, true);
		}
	}

	/// <summary>
	/// Example: health 100 and a durability multiplier of 2 give floor(100 * 2 * 0.25) = 50.
	/// </summary>
	public int GetHealthStartNo()
	{
		return Mathf.FloorToInt(health * Stage.singleton.DurabitiltyMultiplier * bonus_stars_weight);
	}

	public int DebugGetHealthStartNo(float fDurabilityMultiplier)
	{
		return Mathf.FloorToInt(health * fDurabilityMultiplier * bonus_stars_weight);
	}

	/// <summary>
	/// Draws a red 0.1 sphere and a 0.5 forward line at each tower pivot.
	/// </summary>
	void OnDrawGizmos()
	{
		if (towerSlots != null)
		{
			Gizmos.color = Color.red;

			foreach (var slot in towerSlots)
			{
				if (slot.pivot)
				{
					Gizmos.DrawWireSphere(slot.pivot.position, 0.1f);
					Gizmos.DrawLine(
						slot.pivot.position, slot.pivot.position + slot.pivot.forward * 0.5f);
				}
			}
		}
	}
}
