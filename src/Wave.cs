/*
 * Spawns EnemiesNo copies of EnemyPrefab, one every SpawnTime seconds, once the camera comes close
 * enough to the wave. Each enemy gets the shared Trajektoria, the curves and the wave settings,
 * and is parented under the wave. Enemies report back through onUnitDestroyedByPlayer and
 * onUnitEscaped, which drive points, porno points, the bonus drop and the completion events.
 * getTrajectoryDelta measures from the glued or the normal camera position, and game over or
 * completion switches between them. Start subscribes to the Stage events, so a wave that has not
 * started yet misses any event raised before that.
 */
using UnityEngine;

public class Wave : MonoBehaviour
{
    public float SpawnDistance = 5.0f;
    public GameObject EnemyPrefab;
    public TextAsset Trajectory;
    public int EnemiesNo;
    public float SpawnTime;
    public int points = 100;
    public bool PrzyklejonaDoEkranu = true;
    public bool PrzyklejonaDoEkranuPoSmierci = false;
    public float DelayPrzeklejenia = 0.0f;
    public bool ZostawiaBonus = false;
    public eBonusType BonusType;
	public float BlokadaRuchPoSciezce = 0.0f;
	public bool BlokujRotacje = false;
	public GameObject ActivateOnFirstSpawn = null;
    public AnimationCurve Przechyl;
    public AnimationCurve Wysokosc;
    public bool KorektaDelayPrzyklejania = false;
    public bool KorektaPredkosciTrajektori = false;

    /// <summary>
    /// Static, so one set of subscribers hears about every wave whose units were all destroyed by
    /// the energy shield.
    /// </summary>
    public static event System.Action EventWaveDestroyedByEnergyShield;
    public event System.Action EventWaveAllUnitsDestroyed;
    [Range(0, 1)]
    public float _Podglad = 0.0f;
    public bool _ShowGhostPreview = false;

    bool spawn_active;
    int enemies_to_spawn;
    int enemies_destroyed;
    int m_nNumEnemiesDestroyedByEnergyShield;
    float spawn_timer;
    Vector3 spawn_begin_position;
    /// <summary>
    /// Set on the first escape so that ResetPornoPoints runs at most once until Reset clears it.
    /// </summary>
    private bool wave_no_perfect;
    /// <summary>
    /// Chooses the camera position getTrajectoryDelta measures from. It starts as
    /// PrzyklejonaDoEkranu and becomes PrzyklejonaDoEkranuPoSmierci on game over or completion.
    /// </summary>
    bool m_bGlued;
    /// <summary>
    /// Compared with enemies_to_spawn after the decrement. The range 0 to EnemiesNo-1 therefore
    /// picks one enemy, e.g. with 3 enemies an index of 2 marks the first one spawned.
    /// </summary>
    int m_nBonusIdx;
    float m_fSpawnOffset;

    /// <summary>
    /// True for waves glued to the screen with PrzyklejonaDoEkranuPoSmierci off. Only these scale
    /// the spawn interval and the enemy speed by the global multipliers.
    /// </summary>
    private bool UseGlobalPlaneSpeedMultipier
    {
        get
        {
            return PrzyklejonaDoEkranu && !PrzyklejonaDoEkranuPoSmierci;
        }
    }

    bool wave_spawned;
    float delay_przyklejenia_timer;
    Trajektoria trajektoria;
    public Trajektoria.eTrajectoryWrapMode trajectoryWrapMode;
    Transform m_COTransform;
    /// <summary>
    /// The wave's z in camera fast-position units; Update does nothing while this is more than 32
    /// beyond the camera's.
    /// </summary>
    int fast_pos;

    GameObject m_Ghost;
    Transform m_GhostModel;

    /// <summary>
    /// Invoked with each new enemy after its speed is scaled but before the wave registers itself,
    /// the curves and the trajectory on it.
    /// </summary>
    public System.Action<GameObject> onSpawn;

    private float m_fSpeedMultiplier = 1.0f;
    private Vector3 m_vTrajectoryScale = Vector3.one;

    void Start()
    {
        m_COTransform = transform;
        spawn_active = false;
        enemies_to_spawn = EnemiesNo;
        spawn_timer = 0.5f;

        m_fSpawnOffset = GameCamera.GetFastPosOffset(m_COTransform.position);

        if (PrzyklejonaDoEkranu)
        {
            //scalamy trajektorie o procent z global Settings
            m_vTrajectoryScale = TSingleton<GlobalGameData>.singleton.TrajectoryScale;

            Vector3 traj_pos = m_COTransform.position;
            m_COTransform.position = traj_pos;
        }

        if (Trajectory != null)
        {
            // One instance is shared by every enemy this wave spawns, through RegisterTrajectory.
            trajektoria = new Trajektoria(Trajectory.text, m_COTransform.position, m_vTrajectoryScale);
        }
        else
        {
            trajektoria = null;
        }

        delay_przyklejenia_timer = DelayPrzeklejenia;

        fast_pos = GameCamera.singleton.DistanceToFastPos(m_COTransform.position.z);

        m_bGlued = PrzyklejonaDoEkranu;

        Stage.EventStartGame += EvStartGame;
        Stage.EventGameOver += EvGameOver;
        Stage.EventGameCompleted += EvGameCompleted;

        if (ZostawiaBonus)
        {
            // After this downgrade, a WeaponSingleShoot bonus reaches only the marked enemy,
            // because the completion drop skips that type.
            if (BonusType == eBonusType.WeaponDoubleShoot)
                BonusType = eBonusType.WeaponSingleShoot;

            m_nBonusIdx = Random.Range(0, EnemiesNo);
        }
    }

    /// <summary>
    /// Returns the wave to its pre-spawn state so it can spawn again. It recomputes fast_pos,
    /// rebuilds the trajectory at the current position and destroys every child, which is where
    /// spawned enemies were parented.
    /// </summary>
    public void Reset()
    {
        fast_pos = GameCamera.singleton.DistanceToFastPos(m_COTransform.position.z);
        delay_przyklejenia_timer = DelayPrzeklejenia;
        enemies_to_spawn = EnemiesNo;
        spawn_active = false;
        wave_spawned = false;
        enemies_destroyed = 0;
        m_nNumEnemiesDestroyedByEnergyShield = 0;
        wave_no_perfect = false;
        if (Trajectory != null)
        {
            trajektoria = new Trajektoria(Trajectory.text, transform.position, m_vTrajectoryScale);
        }
        else
        {
            trajektoria = null;
        }
	
		// Destroy takes effect at the end of the frame, so childCount stays fixed and the index
		// visits each child.
		for (int i = 0; i != m_COTransform.childCount; i++)
		{
			Transform tran = m_COTransform.GetChild(i);
			Destroy(tran.gameObject);
		}
    }
    /// <summary>
    /// OnEnable runs before Start, so on the first enable m_COTransform is unset and Start computes
    /// fast_pos. Later enables re-anchor fast_pos and the trajectory root to where the wave now
    /// sits.
    /// </summary>
    void OnEnable()
    {
        if (m_COTransform)
        {
            fast_pos = GameCamera.singleton.DistanceToFastPos(m_COTransform.position.z);
        }

        if (trajektoria != null)
        {
            Vector3 currPos = transform.position;
            trajektoria.setRootPosition(currPos);
        }
    }
    void OnDestroy()
    {
        Stage.EventStartGame -= EvStartGame;
        Stage.EventGameOver -= EvGameOver;
        Stage.EventGameCompleted -= EvGameCompleted;
    }

    void Update()
    {
        //w double size widzimy wszystko
        //statki daleko wstecz nas nie interesują
        int dist_to_cam = fast_pos - GameCamera.singleton.FastPos;
        if (dist_to_cam > 32)
        {
            return;
        }

        //sprawdzamy czy przerzucić w stan spawnowania
        if (spawn_active == false && enemies_to_spawn > 0)
        {
            //sprawdzenie kiedy dystans kamery i statku osiąga SpawnDistance, wtedy zaczynamy spawnować statki
            float spawnDistance = SpawnDistance;
            // On ultra-wide screens, waves not glued to the screen begin spawning from further
            // away.
            if (SafeArea.UltraWideScreen && PrzyklejonaDoEkranu == false)
            {
                spawnDistance *= ScreenManager.AspectMultiplier;
            }

            // Example: a wave at z 20 with SpawnDistance 5 and offset 1 activates once the camera
            // passes z 16.
            if (m_COTransform.position.z - GameCamera.singleton.Position.z < spawnDistance - m_fSpawnOffset)
            {
                spawn_begin_position = GameCamera.singleton.Position;
                spawn_active = true;
                // A negative timer makes the first enemy spawn on this same frame.
                spawn_timer = -1.0f;
            }
        }

        //przyklejanie do kamery nie jest liczone od spawnu lecz od postawienia całej konstrukcji
        if (wave_spawned)
        {
            // The delay runs down at m_fSpeedMultiplier, which EvStartGame may set from the
            // difficulty's scroll multiplier.
            if (delay_przyklejenia_timer >= 0)
                delay_przyklejenia_timer -= Time.deltaTime * m_fSpeedMultiplier;
        }

        if (spawn_active && enemies_to_spawn > 0)
        {
            spawn_timer -= Time.deltaTime;
            if (spawn_timer <= 0.0f)
            {
                // For screen-glued waves the interval is scaled, e.g. SpawnTime 0.4 with a
                // multiplier of 1.5 gives 0.6 seconds.
                spawn_timer = (UseGlobalPlaneSpeedMultipier) ? TSingleton<GlobalGameData>.singleton.PlanesDistanceMultiplier * SpawnTime : SpawnTime;

                enemies_to_spawn --;
                if (enemies_to_spawn <= 0)
                    spawn_active = false;

                if( ActivateOnFirstSpawn )
				{
                    ActivateOnFirstSpawn.SetActive(true);
					// Clearing the reference limits the activation to the first spawn.
					ActivateOnFirstSpawn = null;
				}

                //spawn statku oraz rejestracja do nich danych
                GameObject go = (GameObject)Instantiate(EnemyPrefab);
                Enemy spawned_enemy = go.GetComponent<Enemy>();

                if (UseGlobalPlaneSpeedMultipier)
                {
                    spawned_enemy.Speed *= TSingleton<GlobalGameData>.singleton.PlanesSpeedMultiplier;
                }
                
                if (onSpawn!=null)
                {
                    onSpawn(go);
                }

                spawned_enemy.RegisterParentWave(this);
                spawned_enemy.BlokadaRuchPoSciezce = this.BlokadaRuchPoSciezce;
                spawned_enemy.BlokujRotacje = this.BlokujRotacje;

                spawned_enemy.SetPrzechyl(this.Przechyl);
                spawned_enemy.SetWysokosc(this.Wysokosc);
                spawned_enemy.trajectoryWrapMode = this.trajectoryWrapMode;
			
				if( trajektoria != null )
				{
	                spawned_enemy.RegisterTrajectory(this.trajektoria);
				}
                spawned_enemy.transform.parent = m_COTransform;

                if (BlokujRotacje == false && trajektoria != null)
                {
                    // Unless rotation is locked, the enemy starts facing the trajectory's start
                    // angle about the up axis.
                    spawned_enemy.transform.rotation = Quaternion.AngleAxis(trajektoria.GetStartAngle(), Vector3.up);
                }
                
                if (ZostawiaBonus && m_nBonusIdx == enemies_to_spawn)
                {
                    // If the bonus manager refuses, no enemy carries the bonus, but the drop on
                    // wave completion is still tried.
                    if (BonusManager.singleton.canPutBonus(BonusType))
                    {
                        spawned_enemy.SetBonus(BonusType);
                        GameObject marker = (GameObject)Instantiate(BonusManager.singleton._BonusMarkerPrefab);
                        // The marker sits at the origin of the enemy's model if it has one,
                        // otherwise at the enemy's own origin.
                        marker.transform.parent = spawned_enemy.Model ? spawned_enemy.Model : spawned_enemy.transform;
                        marker.transform.localPosition = Vector3.zero;
                    }
                }

                wave_spawned = true;
            }
        }
    }

    public void UpdateSpawnPosition()
    {
        spawn_begin_position = GameCamera.singleton.Position;
    }

    // z jakim przesunieciem całą trajektorie rysować, zależy od PrzyklejoneDoEkranu patrz funkcja
    public float getTrajectoryDelta()
    {
        // While the wave is unglued or still in its delay, the start point keeps following the
        // camera, so the delta starts from zero when gluing begins instead of jumping.
        if (PrzyklejonaDoEkranu == false || delay_przyklejenia_timer > 0.0f)
        {
            spawn_begin_position = GameCamera.singleton.Position;
            return 0.0f;
        }

        if (m_bGlued)
        {
            // Example: a start z of 100 and a glued camera z of 112 give a delta of 12.
            return (GameCamera.singleton.PositionPrzyklejona.z - spawn_begin_position.z);
        }
        else
        {
            return (GameCamera.singleton.Position.z - spawn_begin_position.z);
        }
    }

    void OnDrawGizmosSelected()
    {
        if (trajektoria != null)
        {
            // When the preview is turned off, any leftover ghost is destroyed before the
            // trajectory is drawn at _Podglad.
            if (_ShowGhostPreview == false && m_Ghost)
            {
                DestroyImmediate(m_Ghost);
                m_Ghost = null;
                m_GhostModel = null;
            }
            trajektoria.DrawGizmosSelected(transform.position, Przechyl, Wysokosc, _Podglad, m_Ghost, m_GhostModel, BlokujRotacje);
        }
    }

    void OnDrawGizmos()
    {
        if (trajektoria == null)
        {
            // If no trajectory exists yet, it is built here and drawn from the next gizmo pass on.
            if (Trajectory != null)
            {
                trajektoria = new Trajektoria(Trajectory.text, transform.position, m_vTrajectoryScale);
            }
        }
        else
        {
            trajektoria.DrawGizmos(transform.position);
        }

        Gizmos.color = Color.gray;
        Gizmos.DrawSphere(transform.position, 0.1f);
        // Marks the unscaled SpawnDistance along -z; in play, the offset and the aspect scaling
        // change the real trigger point.
        Gizmos.DrawLine(transform.position, transform.position - Vector3.forward * SpawnDistance);
        Gizmos.DrawSphere(transform.position - Vector3.forward * SpawnDistance, 0.1f);
    }

    /// <summary>
    /// Each player kill adds one porno point. When the count reaches EnemiesNo, the wave awards its
    /// points, cashes in porno points, may drop the bonus, adds to the wave stats and fires the
    /// events.
    /// </summary>
    public void onUnitDestroyedByPlayer(Enemy coEnemy, Vector3 position)
    {
        enemies_destroyed++;
        if (coEnemy.IsDestroyedByEnergyShield)
            m_nNumEnemiesDestroyedByEnergyShield++;
        Stage.singleton.AddPornoPoints(1);

        if (EnemiesNo == enemies_destroyed)
        {
            Stage.singleton.AddPoints(points);
            Stage.singleton.UsePornoPoints();

            if (ZostawiaBonus && BonusType != eBonusType.WeaponSingleShoot)
                BonusManager.singleton.putBonus(this.BonusType, position, false, 1f, false);

            Stage.singleton._Stats_WavesDestroyed++;

            // Fires only if every kill was by the energy shield, e.g. 4 of 4.
            if (m_nNumEnemiesDestroyedByEnergyShield == EnemiesNo)
            {
                if (EventWaveDestroyedByEnergyShield != null)
                    EventWaveDestroyedByEnergyShield();
            }

            if (EventWaveAllUnitsDestroyed != null)
                EventWaveAllUnitsDestroyed();
        }
    }

    /// <summary>
    /// Only the first escape resets the porno points; later escapes change nothing until Reset.
    /// </summary>
    public void onUnitEscaped()
    {
        if (!wave_no_perfect)
        {
            Stage.singleton.ResetPornoPoints(true);
            wave_no_perfect = true;
        }
    }

    public bool isWaveDestroyed()
    {
        // Only player kills counted by onUnitDestroyedByPlayer count here; escapes do not add to
        // it.
        if (this.EnemiesNo == enemies_destroyed)
            return true;
        else
            return false;
    }

    void EvStartGame()
    {
        DifficultyLevel dl = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty);
        // Only with KorektaDelayPrzyklejania does the difficulty's scrollMultiplier scale the
        // gluing delay countdown.
        if (KorektaDelayPrzyklejania)
            m_fSpeedMultiplier = dl.scrollMultiplier;
    }

    void EvGameOver()
    {
        // Game over and completion both switch getTrajectoryDelta to the after-death gluing
        // choice.
        m_bGlued = PrzyklejonaDoEkranuPoSmierci;
    }

    void EvGameCompleted()
    {
        m_bGlued = PrzyklejonaDoEkranuPoSmierci;
    }

    /// <summary>
    /// Context-menu tool that rebuilds the Przechyl curve from the trajectory's shape. It samples
    /// the path every 2 units, takes 0.7 of the turn between successive directions, signs it and
    /// keys it at the normalized position.
    /// </summary>
    [ContextMenu("Policz Przechyly")]
    void PrecalcPrzechyl()
    {
        Trajektoria trajektoria = new Trajektoria(Trajectory.text, transform.position, m_vTrajectoryScale);
        Przechyl = new AnimationCurve();
        float traj_len = trajektoria.GetMaxDistance();
        // If GetMaxDistance returns 40, STEP is 0.05 and the loop adds about 20 keys.
        float STEP = 2.0f / traj_len; //2 metry w przeciwnym wypadku za dużo korekt
        float current_dist = 0.0f;

        Vector3 pos = trajektoria.GetPosition(0.0f);
        Vector3 next_pos = trajektoria.GetPosition(STEP);
        Vector3 prev = (next_pos - pos).normalized;

        for (float m = 0.0f; m < 1.0f; m += STEP)
        {
            float t1 = Mathf.Clamp01(current_dist + m);
            float t2 = Mathf.Clamp01(current_dist + m + STEP);

            pos = trajektoria.GetPosition(t1);
            next_pos = trajektoria.GetPosition(t2);
            Vector3 wsk = (next_pos - pos).normalized;
            float angle = Vector3.Angle(prev, wsk) * 0.7f;

            Vector3 znak = Vector3.Cross(prev, wsk);
            // Turning from +z toward +x gives a positive cross y, so turns the other way get a
            // negative angle.
            if (znak.y < 0.0f)
                angle = -angle;

            Przechyl.AddKey(new Keyframe(m, angle));
            prev = wsk;
        }
        // Smoothing each key's tangents stops the curve from jumping between samples.
        for (int i = 0; i != Przechyl.keys.Length; ++i)
            Przechyl.SmoothTangents(i, 0.1f);
    }
}
