/*
 * Runs one stage of the game. It spawns the player ship under the game camera and tracks enemies,
 * bonuses, lives, score and per-stage statistics. It also decides when the stage is won or lost.
 * Other components reach it through static events that it subscribes to in Awake and OnEnable, and
 * it reports back through its own static Action fields. State moves from Intro to Game when a
 * start dialog fires, then to GameCompleted or GameOver. Completion is delayed by LevelEnderDelay
 * through Invoke, and a death that empties the lives cancels that pending call. A separate
 * counter, PornoPoints, fills up in tiers that are queued and later turned into score by
 * UsePornoPoints.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
		
public class Stage : MonoBehaviour
{
	/// <summary>
	/// These Action fields are plain public delegates, so any class can replace or invoke them.
	/// Only EventNumDestroyedObjectsChanged is a C# event, which outsiders can only add to or
	/// remove from. Every raise site in this class null-checks first.
	/// </summary>
	public static Action<int, bool> EventPointsChanged;
	public static Action<int> EventLivesChanged;
	public static Action EventGameOver;
	public static Action EventGameCompleted;
	public static Action EventStartGame;
	public static Action EventQuitGame;
	public static Action EventBossDestroyed;
	public static Action EventDelayedGameCompletedStarted;
	public static Action<int> EventAddPoints = null;
	public static event Action<int, int> EventNumDestroyedObjectsChanged;
	public static Action<int, int, int, int> EventPornoPointsChanged;
	public static Action EventEndlessLap;
	
	/// <summary>
	/// Set in Awake and never cleared here, so it points to the most recent Stage that woke. The
	/// popup helpers read _BonusStage through it.
	/// </summary>
	public static Stage singleton;
	
	public Transform _GameCamera;
	public int _DistanceBonusScore = 0;
	/// <summary>
	/// On a bonus stage, destroying _Stats_UnitsTotal units completes the stage. End-of-stage and
	/// tier popups are then parented to the camera pivot instead of the camera.
	/// </summary>
	public bool _BonusStage = false;

	public static bool _IntroStage = false;
		
	/// <summary>
	/// DurabitiltyMultiplier picks one of these four according to GameSettings.SelectedDifficulty.
	/// </summary>
	public float _DurabilityMultiplierNormal = 1.0f;
	public float _DurabilityMultiplierHard = 1.0f;
	public float _DurabilityMultiplierInsane = 1.0f;
	public float _DurabilityMultiplierNightmare = 1.0f;
	public float _BulletsSpeedMultipier = 1.0f;
	public bool _EnableWeapons = true;
	
	public int _Stats_StarsCollected = 0;
	[HideInInspector] public int _Stats_ShotsFired = 0;
	[HideInInspector] public int _Stats_SingleShotBulletsFired = 0;
	[HideInInspector] public int _Stats_ShotsMissed = 0;
	public int _Stats_HumanRescued = 0;
	public int _Stats_UnitsDestroyed = 0;
	[HideInInspector] public int _Stats_WavesDestroyed = 0;
	public float _Stats_GameTime = 0.0f;
	[HideInInspector] public bool _Stats_ShipTookDamage = false;
	
	/// <summary>
	/// CalculateStatistics recomputes these totals at game start from the objects in the scene.
	/// AddExtraStageStars can raise the star total afterwards.
	/// </summary>
	public int _Stats_UnitsTotal = 0;
	public int _Stats_StarsTotal = 0;
	public int _Stats_HumansTotal = 0;
	public int _Stats_WavesTotal = 0;
	
	/// <summary>
	/// Every wave here must be destroyed before Update starts checking for the LevelEnder. Null
	/// entries are ignored.
	/// </summary>
	public Wave[] FinalBossLevelEnder;
	
	public GameObject LevelEnder;
	/// <summary>
	/// Seconds between GameCompleted and _FireDelayedGameCompleted.
	/// </summary>
	public float LevelEnderDelay = 5.0f;
	
	/// <summary>
	/// stage_state starts at Intro, the enum's default value, until EvStartGame or
	/// EvEndAnimFlyIntoStage switches it to Game.
	/// </summary>
	public enum eStageState
	{
		Intro,
		Game,
		Pause,
		GameOver,
		GameCompleted
	}
	
	/// <summary>
	/// Lowest health fraction the player reached this stage, in 0..1. Start resets it to 1,
	/// EvHealthChanged only lowers it, and EvGameOver forces it to 0.
	/// </summary>
	float m_fMinimalShield01 = 1.0f;
	public float MinimalShield01 { get { return m_fMinimalShield01; } }
				
	private int _points = 0;
	/// <summary>
	/// Points and PointsNoAnim share one backing field. They differ only in the bool passed to
	/// EventPointsChanged: true here, false in PointsNoAnim.
	/// </summary>
	public int Points
	{
		get { return _points; }
		set
		{
			_points = value;
			if (EventPointsChanged != null) EventPointsChanged(Points, true);
		}
	}
	public int PointsNoAnim
	{
		get { return _points; }
		set
		{
			_points = value;
			if (EventPointsChanged != null) EventPointsChanged(Points, false);
		}
	}
	
	/// <summary>
	/// Seeded in Awake from the Enemy components under the object named "Wave". The Enemy spawn and
	/// kill events keep it current after that.
	/// </summary>
	private List<Enemy> _hostile_list = null;
	private List<Bonus> _bonus_list = null;
	/// <summary>
	/// Starts at 1, so one player death ends the stage unless a life was collected first.
	/// </summary>
	private int _lifes = 1;
	
	/// <summary>
	/// Total score awarded by UsePornoPoints during this stage.
	/// </summary>
	private int m_nPornoExtraPoints = 0;
	public int CollectedPornoPoints { get { return m_nPornoExtraPoints; } set { m_nPornoExtraPoints = value; } }
	
	private int _porno_points;
	private int PornoPoints { get { return _porno_points; } set { _porno_points = value; } }
	/// <summary>
	/// Index n is the lower bound of tier n and index n+1 its upper bound, so tier 0 covers 0..10
	/// and tier 3 covers 60..100. The counts at which AddPornoPoints queues tiers 1 to 10 match
	/// entries 1 to 10.
	/// </summary>
	private int[] porno_points_levels = { 0, 10, 30, 60, 100, 150, 210, 270, 340, 440, 1000, 10000, 10000000 };
	/// <summary>
	/// Display names indexed by tier and read through getPornoName. Index 0 is the empty string.
	/// </summary>
	private string[] porno_levels_names = { "", "NICE", "GOOD", "GREAT", "EXCELLENT", "WONDERFUL", "SUPERB", "GODLIKE", "FUNKY", "FANTASTIC", "DOMINATING", "EMPTY" };
	
	public GameObject[] PornoPopups;
	public GameObject PixelGameOver;
	public GameObject PixelStageCompleted;
	public GameObject _SfxPornoPointsLost;
	
	private int PornoPointsRangeMin { get { return porno_points_levels[porno_points_level]; } }
	private int PornoPointsRangeMax { get { return porno_points_levels[porno_points_level + 1]; } }
	
	/// <summary>
	/// FIFO of tier numbers that were reached but not yet cashed by UsePornoPoints. Entries are
	/// stored as boxed ints.
	/// </summary>
	private Queue porno_popup_queue = new Queue();
	
	protected eStageState stage_state;
	
	private Vector3 m_vStageStartPosition;
	/// <summary>
	/// Camera travel along z from its start position to LevelEnder. It is the divisor in
	/// DistanceBonusScore.
	/// </summary>
	private float m_fStageDistance;
	
	private int m_nCurrentDistanceBonusScore = 0;
	
	/// <summary>
	/// The last end-of-stage popup, kept so EvHideScene can detach it from the camera.
	/// </summary>
	private GameObject m_PixelMissionEnd;
	
	/// <summary>
	/// Latches true once the final boss waves are gone. After that, Update checks for the
	/// LevelEnder instead.
	/// </summary>
	private bool bossDestroyed = false;
	
	/// <summary>
	/// Share of _DistanceBonusScore earned by how far the camera has moved toward LevelEnder,
	/// clamped to 0..1. Example: start z 0, distance 1000, camera z 250 and _DistanceBonusScore
	/// 2000 give 0.25 × 2000 = 500. Without a LevelEnder the distance is 50,000,000, so the value
	/// stays near 0.
	/// </summary>
	public int DistanceBonusScore
	{
		get
		{
			int nBonusPoints = 0;
			if (m_fStageDistance > 0.0f)
			{
				float fTimeFraction = Mathf.Clamp01((_GameCamera.position.z - m_vStageStartPosition.z) / m_fStageDistance);
				nBonusPoints = Mathf.RoundToInt(fTimeFraction * _DistanceBonusScore);
			}
			return nBonusPoints;
		}
	}
	
	public int Lifes
	{
		get { return _lifes; }
		set { _lifes = value; }
	}
	
	public bool _Endless = false;	
	
	/// <summary>
	/// Any difficulty not listed in the switch yields 0.
	/// </summary>
	public float DurabitiltyMultiplier
	{
		get
		{
			float f = 0.0f;
			switch (GameSettings.SelectedDifficulty)
			{
			case EGameDifficulty.Default:
				f = _DurabilityMultiplierNormal;
				break;
			case EGameDifficulty.Hard:
				f = _DurabilityMultiplierHard;
				break;
			case EGameDifficulty.Insane:
				f = _DurabilityMultiplierInsane;
				break;
			case EGameDifficulty.Nightmare:
				f = _DurabilityMultiplierNightmare;
				break;
			}
			return f;
		}
	}
	
	/// <summary>
	/// The ship index is one-based in the resource path, so SelectedShip 0 loads
	/// PlayerShips/PlayerShip1. The property is virtual, so a subclass can load another prefab.
	/// </summary>
	protected virtual string PlayerShipPrefabName
	{
		get
		{
			return "PlayerShips/PlayerShip" + (GameSettings.SelectedShip + 1).ToString();
		}
	}
	
	protected virtual void Awake()
	{
		singleton = this;
		WaveLooper._FireRateLerp = 0.0f;
		// Caps the frame rate at 60 only when no quality preset has been selected.
		if (QualityManager._Selected == null)
		{
			Application.targetFrameRate = 60;
		}
		
		GameObject shipPrefab = Resources.Load(PlayerShipPrefabName) as GameObject;
		GameObject instance_of_prefab = Instantiate(shipPrefab) as GameObject;
		
		// The ship goes under the camera's pivot when the camera has a GameCamera component,
		// otherwise under the camera transform, so it moves with the view.
		GameCamera gameCam = _GameCamera.gameObject.GetComponent<GameCamera>();
		if (gameCam)
		{
			instance_of_prefab.transform.parent = gameCam._Pivot;
		}else
		{
			instance_of_prefab.transform.parent = _GameCamera;
		}
		
		// Captured before any movement, as the baseline for DistanceBonusScore.
		m_vStageStartPosition = _GameCamera.position;
		if (LevelEnder != null)
		{
			m_fStageDistance = LevelEnder.transform.position.z - m_vStageStartPosition.z;
		}else
		{
			m_fStageDistance = 50000000.0f;
		}
		
		// Instantiate gives the ship the prefab's world placement, and reparenting keeps that
		// world placement. Re-applying the prefab's local values places the ship at the intended
		// offset from its new parent.
		instance_of_prefab.transform.localPosition = shipPrefab.transform.localPosition;
		instance_of_prefab.transform.localRotation = shipPrefab.transform.localRotation;
		
		GameObject wave_holder = GameObject.Find("Wave");
		
		if (wave_holder)
		{
			Enemy[] objs = wave_holder.GetComponentsInChildren<Enemy>();
			_hostile_list = new List<Enemy>(objs);
		}
		else 
		{
			_hostile_list = new List<Enemy>();
		}
		_bonus_list = new List<Bonus>();

		// Each handler added here is removed in OnDestroy. The handlers added in OnEnable are
		// paired with OnDisable instead.
		BonusStar.EventStarCollected += EvCollectedStar;
		BonusLife.EventLifeCollected += EvCollectedLife;
		Enemy.onSpawnedEvent += OnEnemySpawned;
		Enemy.onKilledEvent += OnEnemyKilled;
		Player.EventHealthChanged += EvHealthChanged;
		Player.EventShipTookDamage += EvShipTookDamage;
		Bonus.EventCreated += OnBonusSpawned;
		Bonus.EventDestroyed += OnBonusDestroyed;
		DialogQuitStage.EventQuitStage += EvQuitStage;
		gameObject.AddComponent<GameNews>();
		
		// Warms up the shaders during load so their first use in play does not stall.
		Shader.WarmupAllShaders();
		if (QualityManager.IsSingletonCreated) QualityManager.singleton.CacheShaders();
	}
	
	protected virtual void OnDestroy()
	{
		BonusStar.EventStarCollected -= EvCollectedStar;
		BonusLife.EventLifeCollected -= EvCollectedLife;
		Enemy.onSpawnedEvent -= OnEnemySpawned;
		Enemy.onKilledEvent -= OnEnemyKilled;
		Player.EventHealthChanged -= EvHealthChanged;
		Player.EventShipTookDamage -= EvShipTookDamage;
		Bonus.EventCreated -= OnBonusSpawned;
		Bonus.EventDestroyed -= OnBonusDestroyed;
		DialogQuitStage.EventQuitStage -= EvQuitStage;
	}

	private void Start()
	{
		// Assigning through Points raises EventPointsChanged, so listeners show 0 at the start.
		Points = 0;
		// Sets a static bullet speed factor shared by every Bullet.
		Bullet.speedMultiplier = 0.75f;
		
		m_fMinimalShield01 = 1.0f;
		
		if (GoogleAnalytics.instance != null)
			GoogleAnalytics.instance.LogScreen(GameSettings.SelectedStageName + " " + GameSettings.SelectedDifficulty.ToString());		
	}
	
	private void OnEnemySpawned(Enemy enemy)
	{
		_hostile_list.Add(enemy);
	}

	/// <summary>
	/// Points are added even for enemies with ignoreStats; only the destroyed count skips them.
	/// </summary>
	private void OnEnemyKilled(Enemy enemy)
	{
		_hostile_list.Remove(enemy);
		if (!enemy.ignoreStats)
			++ _Stats_UnitsDestroyed;
		AddPoints(enemy.points);
		if (EventNumDestroyedObjectsChanged != null)
			EventNumDestroyedObjectsChanged(_Stats_UnitsDestroyed, _Stats_UnitsTotal);
		// The state check stops a further kill after the total is reached from scheduling the
		// delayed completion a second time.
		if (_BonusStage && _Stats_UnitsDestroyed >= _Stats_UnitsTotal && stage_state != eStageState.GameCompleted && stage_state != eStageState.GameOver)
			GameCompleted();
	}
	
	private void EvHealthChanged(float fHealth01, Player player)
	{
		// Min keeps the lowest value seen, and Clamp01 keeps it within 0..1.
		m_fMinimalShield01 = Mathf.Clamp01(Mathf.Min(m_fMinimalShield01, fHealth01));
	}
	
	private void EvShipTookDamage(Player player)
	{
		_Stats_ShipTookDamage = true;
		// Unsubscribes after the first hit, so the flag is set once per Stage.
		Player.EventShipTookDamage -= EvShipTookDamage;
	}
	
	/// <summary>
	/// Returns a copy of the list. GetEnemyUnitsList instead hands out the live list that the spawn
	/// and kill events keep changing.
	/// </summary>
	public Enemy[] GetEnemyUnits()
	{
		return _hostile_list.ToArray();
	}
	
	public List<Enemy> GetEnemyUnitsList()
	{
		return _hostile_list;
	}
	
	private void OnBonusSpawned(Bonus bonus)
	{
		_bonus_list.Add(bonus);
	}
		
	private void OnBonusDestroyed(Bonus bonus)
	{
		_bonus_list.Remove(bonus);
	}
	
	/// <summary>
	/// Returns true only when a bonus of that type exists and lies inside the camera frustum with
	/// zero margin. Off-screen bonuses do not count.
	/// </summary>
	public bool IsBonusOnScene(eBonusType type)
	{
		foreach (Bonus entity in _bonus_list)
		{
			if (entity.Type == type)
				if (GameCamera.singleton.IsInsideFrustrum(entity.transform.position, 0.0f, false))
					return true;
		}
		return false;
	}

	private void OnEnable()
	{
		Player.EventPlayerDestroyed += onPlayerDestroyed;
		DialogSelectStage.EventStartStage += EvStartGame;
		DialogEquipShip.EventStartStagePressed += EvStartGame;
		DialogQuitStage.EventQuitStage += ResetPornoPoints;
		DialogQuitStage.EventRestartStage += ResetPornoPoints;
	}
	
	private void OnDisable() {
		Player.EventPlayerDestroyed -= onPlayerDestroyed;
		DialogEquipShip.EventStartStagePressed -= EvStartGame;
		DialogSelectStage.EventStartStage -= EvStartGame;
		DialogQuitStage.EventQuitStage -= ResetPornoPoints;
		DialogQuitStage.EventRestartStage -= ResetPornoPoints;
	}
		
	private void Update()
	{
		// Runs in every state, so distance points keep accruing during the intro and the
		// completion delay as the camera moves.
		if (_DistanceBonusScore > 0)
			UpdateDistanceBonus(DistanceBonusScore);

		if (stage_state == eStageState.Game)
		{
			// Game time counts only in the Game state.
			_Stats_GameTime += Time.deltaTime;
			
			if (!bossDestroyed)
			{
				bool bossDestroyedCheck = false;
				// A null array counts as destroyed at once. An empty array does too, because the
				// AND starts at true.
				if (FinalBossLevelEnder != null)
				{
					bool bCheck = true;
					foreach (Wave wave in FinalBossLevelEnder)
					{
						if (wave != null)
							bCheck &= wave.isWaveDestroyed();
					}
					bossDestroyedCheck = bCheck;
				}
				else
					bossDestroyedCheck = true;

				if (bossDestroyedCheck)
				{
					bossDestroyed = true;
					if (EventBossDestroyed != null)
						EventBossDestroyed();
				}
			}
			else if (LevelEnder != null && LevelEnder.activeInHierarchy)
			{
				// Completes once the camera reaches LevelEnder's z. GameCompleted switches the
				// state away from Game, so this fires only once.
				if (GameCamera.singleton.Position.z >= LevelEnder.transform.position.z)
				{
					GameCompleted();
				}
			}
	 	}
	}
	
	/// <summary>
	/// Pays out the growth of DistanceBonusScore since the last payout, in batches of at least 100,
	/// or at once when nBonusScore reaches the full _DistanceBonusScore. Example: with 450 paid and
	/// 500 now earned, the 50 new points are below 100, so nothing is added. At 550, the 100 are
	/// added and 550 becomes the paid mark. Points go straight into _points, so EventAddPoints is
	/// not raised.
	/// </summary>
	private void UpdateDistanceBonus(int nBonusScore)
	{
		int nNumNewPoints = Mathf.FloorToInt(DistanceBonusScore - m_nCurrentDistanceBonusScore);
		if (nNumNewPoints >= 100 || nBonusScore >= _DistanceBonusScore)
		{
			nBonusScore = Mathf.Max(nBonusScore, _DistanceBonusScore);
			_points += nNumNewPoints;
			if (EventPointsChanged != null)
				EventPointsChanged(_points, false);
			m_nCurrentDistanceBonusScore += nNumNewPoints;
		}
	}
	
	/// <summary>
	/// Adds points without animation and without raising EventAddPoints.
	/// </summary>
	public void UpdateTimePoints(int points)
	{
		_points += points;
		
		if (EventPointsChanged != null)
			EventPointsChanged(_points, false);
	}
		
	/// <summary>
	/// Only the drop to exactly 0 ends the game. Cancelling _FireDelayedGameCompleted turns a death
	/// during the completion delay into a game over.
	/// </summary>
	private void onPlayerDestroyed(Player player)
	{
		Lifes--;
		if (EventLivesChanged != null)
			EventLivesChanged(Lifes);
		
		if (Lifes == 0)
		{
			CancelInvoke("_FireDelayedGameCompleted");
			EvGameOver();
		}
	}
	
	/// <summary>
	/// Totals are counted and missions started before the state changes and EventStartGame fires.
	/// GC.Collect also runs here, before play begins.
	/// </summary>
	private void EvStartGame()
	{
		CalculateStatistics();
		TSingleton<MissionsManager>.singleton.StartAllMissions();
		GC.Collect();
			
		stage_state = eStageState.Game;
		if (EventStartGame != null) EventStartGame();
	}
	
	private void EvQuitStage()
	{
		stage_state = eStageState.GameOver;
		if (EventQuitGame != null) EventQuitGame();
	}
	
	/// <summary>
	/// Runs when the summary dialog finishes showing, and removes itself so it runs once per hook.
	/// </summary>
	private void EvHideScene(string sDialogName)
	{
		TDialog summary = (TDialog)TSingleton<DialogManager>.singleton.GetDialog("DialogSummaryStage");
		summary.EvDialogEndShowing -= EvHideScene;
		if (m_PixelMissionEnd)
			m_PixelMissionEnd.transform.parent = null;
		GameCamera.singleton.EnableCameras(false, true, false);
	}
	
	/// <summary>
	/// ResetPornoPoints is called before stage_state becomes GameOver, because it returns early
	/// outside the Game state. The summary dialog hook at the end lets EvHideScene detach the
	/// game-over popup later.
	/// </summary>
	public virtual void EvGameOver()
	{
		SaveGame.CurrentNumCollectedStars = SaveGame.CurrentNumCollectedStarsNotSafe;
		ResetPornoPoints(false);
		
		m_fMinimalShield01 = 0.0f;
		
		SendStatisticsToHeroku(false);
		
		if(EventGameOver != null) EventGameOver();
		FireGameOver();
		
		stage_state = eStageState.GameOver;
		
		GameStatistics.StagesFailed++;
		
		TDialog summary = (TDialog)TSingleton<DialogManager>.singleton.GetDialog("DialogSummaryStage");
		summary.EvDialogEndShowing += EvHideScene;
	}
	
	/// <summary>
	/// Enters Game without CalculateStatistics and without starting missions, unlike EvStartGame.
	/// </summary>
	private void EvEndAnimFlyIntoStage()
	{
		stage_state = eStageState.Game;
	}
	
	/// <summary>
	/// The state changes at once, so Update stops checking and OnEnemyKilled does not schedule
	/// again. The completion work runs after LevelEnderDelay seconds unless onPlayerDestroyed
	/// cancels it.
	/// </summary>
	private void GameCompleted()
	{
		Invoke("_FireDelayedGameCompleted", LevelEnderDelay);
		stage_state = eStageState.GameCompleted;
		
		if (EventDelayedGameCompletedStarted != null)
			EventDelayedGameCompletedStarted();
	}
	
	/// <summary>
	/// Passing the full _DistanceBonusScore makes UpdateDistanceBonus pay whatever remains, even if
	/// it is under 100 points.
	/// </summary>
	private void _FireDelayedGameCompleted()
	{
		if (_DistanceBonusScore > 0)
			UpdateDistanceBonus(_DistanceBonusScore);
		
		EvGameCompleted();
		TDialog summary = (TDialog)TSingleton<DialogManager>.singleton.GetDialog("DialogSummaryStage");
		summary.EvDialogEndShowing += EvHideScene;
	}
	
	private void EvGameCompleted()
	{
		// Shown code copies the collected stars to the saved value on a win, a game over and an
		// app pause.
		SaveGame.CurrentNumCollectedStars = SaveGame.CurrentNumCollectedStarsNotSafe;
		
		SendStatisticsToHeroku(true);
		
		int i = GameSettings.SelectedStage;
		string prefix = GameSettings.GetStageStatusPrefix(GameSettings.SelectedStageType);
		// Ads are enabled for every stage except index 0.
		IDAdsManager.AdsEnabled = i > 0;
		// Keys are built from the stage-type prefix and the stage index, so stage 3 writes prefix
		// + "3Status" = 2. Only Hard and Insane get a difficulty flag.
		if (GameSettings.IsSelectedNormalStage)
			PlayerPrefsWrapper.SetInt(prefix + i + "Status", 2);
		if (GameSettings.SelectedDifficulty == EGameDifficulty.Hard)
			PlayerPrefsWrapper.SetInt(prefix + i + "HardCompleted", 1);
		else if (GameSettings.SelectedDifficulty == EGameDifficulty.Insane)
			PlayerPrefsWrapper.SetInt(prefix + i + "InsaneCompleted", 1);

		if(EventGameCompleted != null) EventGameCompleted();
		
		FireStageCompleted();
		
		if (WrecksManager.singleton != null)
			WrecksManager.singleton.onLevelCompleted();
		
		// SkipAds is requested only on the first completion, since the check runs before the
		// counter is incremented.
		if (GameStatistics.StagesCompleted < 1)
			IDAdsManager.SkipAds("StageSelector", 1);
		
		++ GameStatistics.StagesCompleted;
	}

	/// <summary>
	/// The animated points change fires first, then EventAddPoints.
	/// </summary>
	public void AddPoints(int new_points)
	{
		Points += new_points;
		if (EventAddPoints != null)
			EventAddPoints(new_points);
	}
	
		
	/// <summary>
	/// Bonus stages attach the popup to the camera pivot and copy the camera rotation; otherwise it
	/// goes under the camera transform. A local position of zero centres it on the parent.
	/// </summary>
	private void FireStageCompleted()
	{
		GameObject ins = (GameObject)Instantiate(PixelStageCompleted);
		Transform tr = ins.transform;
		if (singleton._BonusStage)
		{
			tr.parent = GameCamera.singleton._Pivot;
			tr.rotation = GameCamera.singleton.Rotation;
		}
		else
			tr.parent = GameCamera.singleton.transform;
		tr.localPosition = Vector3.zero;
		
		m_PixelMissionEnd = ins;
	}
	
	private void FireGameOver()
	{
		if (PixelGameOver)
		{
			GameObject ins = (GameObject)Instantiate(PixelGameOver);
			Transform tr = ins.transform;
			if (singleton._BonusStage)
			{
				tr.parent = GameCamera.singleton._Pivot;
				tr.rotation = GameCamera.singleton.Rotation;
			}
			else
				tr.parent = GameCamera.singleton.transform;
			tr.localPosition = Vector3.zero;
			
			m_PixelMissionEnd = ins;
		}
	}
	
	/// <summary>
	/// id is a PornoPopups index, which UsePornoPoints passes as the tier minus one.
	/// </summary>
	private void FirePornoPopup(int id) 
	{
		GameObject ins = (GameObject)Instantiate(PornoPopups[id]);
		Transform tr = ins.transform;
		if (singleton._BonusStage)
		{
			tr.parent = GameCamera.singleton._Pivot;
			tr.rotation = GameCamera.singleton.Rotation;
		}
		else
			tr.parent = GameCamera.singleton.transform;
		tr.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Adds one point at a time, so each threshold crossed queues its tier even when new_points
	/// jumps past several. The range sent to listeners follows porno_points_level, which only
	/// UsePornoPoints changes, so the count is clamped into it. For example, at tier 0 a count of
	/// 12 is reported as 10 within 0..10. Zero or negative input does nothing.
	/// </summary>
	public virtual void AddPornoPoints(int new_points)
	{
		for (; new_points > 0; new_points--)
		{
			PornoPoints ++;
			
			// Exact matches are enough because the counter rises by one per step.
			switch (PornoPoints)
			{
			case 10:
				porno_popup_queue.Enqueue(1);
				break;
			case 30:
				porno_popup_queue.Enqueue(2);
				break;
			case 60:
				porno_popup_queue.Enqueue(3);
				break;
			case 100:
				porno_popup_queue.Enqueue(4);
				break;
			case 150:
				porno_popup_queue.Enqueue(5);
				break;
			case 210:
				porno_popup_queue.Enqueue(6);
				break;
			case 270:
				porno_popup_queue.Enqueue(7);
				break;
			case 340:
				porno_popup_queue.Enqueue(8);
				break;
			case 440:
				porno_popup_queue.Enqueue(9);
				break;
			case 1000:
				porno_popup_queue.Enqueue(10);
				break;
			}
			
			if (EventPornoPointsChanged != null)
				EventPornoPointsChanged(PornoPointsRangeMin, Mathf.Clamp(PornoPoints, PornoPointsRangeMin, PornoPointsRangeMax), PornoPointsRangeMax, porno_points_level);
		}		
	}
	
	/// <summary>
	/// The current cashed tier, 0 to 10. It indexes porno_points_levels, with +1 for the range
	/// maximum.
	/// </summary>
	private int porno_points_level = 0;
	
	/// <summary>
	/// Cashes the oldest queued tier, not the highest: with tiers 1 and 2 queued, the first call
	/// awards tier 1's 100 points. The counter itself is not lowered, and the tier becomes the new
	/// display range. For example, tier 3 gives 1000 points, popup index 2 and the range 60..100.
	/// </summary>
	public void UsePornoPoints()
	{
		if (porno_popup_queue.Count == 0)
			return;
		
		porno_points_level = (int)porno_popup_queue.Dequeue();
		
		int score = 0;
		
		switch (porno_points_level) {
		case 1:
			score = 100;
			FirePornoPopup(0);
			break;
		case 2:
			score = 500;
			FirePornoPopup(1);
			break;
		case 3:
			score = 1000;
			FirePornoPopup(2);
			break;
		case 4:
			score = 2000;
			FirePornoPopup(3);
			break;
		case 5:
			score = 5000;
			FirePornoPopup(4);
			break;
		case 6:
			score = 10000;
			FirePornoPopup(5);
			break;
		case 7:
			score = 20000;
			FirePornoPopup(6);
			break;
		case 8:
			score = 40000;
			FirePornoPopup(7);
			break;
		case 9:
			score = 80000;
			FirePornoPopup(8);
			break;
		case 10:
			score = 160000;
			FirePornoPopup(9);
			break;
		}
		Points += score;
		CollectedPornoPoints += score;
		
		if (EventPornoPointsChanged != null)
			EventPornoPointsChanged(PornoPointsRangeMin, PornoPoints, PornoPointsRangeMax, porno_points_level);
	}
	
	/// <summary>
	/// Parameterless overload used by the quit and restart dialog events. It never plays the sound.
	/// </summary>
	public virtual void ResetPornoPoints()
	{
		ResetPornoPoints(false);
	}
	
	/// <summary>
	/// Does nothing outside the Game state. The loss sound plays only when requested, a tier has
	/// been cashed and the stage index is above 0. The queue is cleared after listeners are told,
	/// so uncashed tiers are dropped.
	/// </summary>
	public virtual void ResetPornoPoints(bool bPlaySfx)
	{
		if (stage_state != eStageState.Game)
			return;
		
		if (bPlaySfx)
			if (porno_points_level > 0)
				if (GameSettings.SelectedStage > 0)
			if (stage_state == eStageState.Game)
				TSingleton<SfxManager>.singleton.Play(_SfxPornoPointsLost);
		
		PornoPoints = 0;
		porno_points_level = 0;
		if (EventPornoPointsChanged != null)
			EventPornoPointsChanged(PornoPointsRangeMin, PornoPoints, PornoPointsRangeMax, porno_points_level);
		porno_popup_queue.Clear();
	}
	
	/// <summary>
	/// The completion delay still counts as started.
	/// </summary>
	public bool isStarted()
	{
		return stage_state == eStageState.Game || stage_state == eStageState.GameCompleted;
	}
	
	public bool isGameCompleted()
	{
		return stage_state == eStageState.GameCompleted;
	}
	
	public bool isGameOver()
	{
		return stage_state == eStageState.GameOver;
	}
	
	/// <summary>
	/// Counts totals from the objects present at call time. Enemies that waves spawn later are
	/// covered by each wave's EnemiesNo.
	/// </summary>
	private void CalculateStatistics()
	{
		Wave[] waves = (Wave[])FindObjectsOfType(typeof(Wave));
		Enemy[] enemies = (Enemy[])FindObjectsOfType(typeof(Enemy));
		Human[] humans = (Human[])FindObjectsOfType(typeof(Human));
		StarsGenerator[] stars = (StarsGenerator[])FindObjectsOfType(typeof(StarsGenerator));

		_Stats_HumansTotal = 0;
		_Stats_UnitsTotal = 0;
		_Stats_StarsTotal = 0;
		_Stats_WavesTotal = 0;
		
		for (int i = 0; i != humans.Length; ++i)
		{
			_Stats_HumansTotal += humans[i].ignoreStats ? 0 : 1;
		}
		for (int i = 0; i != waves.Length; ++i)
		{
			// Each wave adds its enemy count times the prefab's star count. ignoreStats on the
			// prefab excludes its units but not its stars.
			int num_units = waves[i].EnemiesNo;
			Enemy enemy = waves[i].EnemyPrefab.GetComponent<Enemy>();
			if (!enemy.ignoreStats)
				_Stats_UnitsTotal += num_units;
			_Stats_StarsTotal += num_units * enemy.GetStartNo();
			Boss boss = enemy.GetComponent<Boss>();
			// A boss adds its health-based stars plus the stars of every child Enemy part,
			// inactive ones included, except the root enemy already counted.
			if (boss)
			{
				_Stats_StarsTotal += boss.GetHealthStartNo();
				Enemy[] boss_parts = boss.gameObject.GetComponentsInChildren<Enemy>(true);
				for (int j = 0; j != boss_parts.Length; ++j)
				{
					if (boss_parts[j] != enemy)
						_Stats_StarsTotal += boss_parts[j].GetStartNo();
				}
			}
		}
		for (int i = 0; i != enemies.Length; ++i)
		{
			Enemy enemy = enemies[i].GetComponent<Enemy>();
			// This is an exact type comparison, so subclasses of EnemyBox are not randomized here.
			if (enemy.GetType() == typeof(EnemyBox))
			{
				EnemyBox box = (EnemyBox)enemy;
				box.RandomizeBonus();
			}
			if (!enemy.ignoreStats)
				++ _Stats_UnitsTotal;
			_Stats_StarsTotal += enemy.GetStartNo();
		}
		for (int i = 0; i != stars.Length; ++i)
			_Stats_StarsTotal += stars[i].GetStartNo();
		
		// Counts every Wave found, whatever ignoreStats says.
		_Stats_WavesTotal = waves.Length;
	}
	
	public void AddExtraStageStars(int num)
	{
		_Stats_StarsTotal += num;
	}
	
	/// <summary>
	/// A Star counts 1 and a Star2x counts 5 toward the collected total. Every collected star also
	/// adds its Points.
	/// </summary>
	private void EvCollectedStar(BonusStar coStar)
	{
		if (coStar.Type == eBonusType.Star)
			++ _Stats_StarsCollected;
		if (coStar.Type == eBonusType.Star2x)
			_Stats_StarsCollected += 5;
		
		AddPoints(coStar.Points);
	}
	
	private void EvCollectedLife(BonusLife coBonus)
	{
		Lifes += coBonus.Lifes;
	}
	
	/// <summary>
	/// Builds a JSON object of the stats that are above zero, under short keys. On a game over it
	/// also adds "PL_S" plus the stage index with the value "1". Nothing is sent when
	/// HerokuStatistics has no singleton.
	/// </summary>
	private void SendStatisticsToHeroku(bool levelComplete)
	{
		Hashtable result = new Hashtable();
		if (_Stats_StarsCollected > 0)
			result.Add("SC", _Stats_StarsCollected.ToString());
		if (_Stats_HumanRescued > 0)
			result.Add("HR", _Stats_HumanRescued.ToString());
		if (_Stats_UnitsDestroyed > 0)
			result.Add("UD", _Stats_UnitsDestroyed.ToString());
		if (_Stats_GameTime > 0)
			result.Add("GT", Mathf.RoundToInt(_Stats_GameTime).ToString());
		if (!levelComplete)
			result.Add("PL_S" + GameSettings.SelectedStage, "1");
		
		if (HerokuStatistics.singleton != null)
			HerokuStatistics.singleton.SendStats(Prime31.Json.encode(result));
	}

	/// <summary>
	/// level must lie in 0..11, the index range of porno_levels_names.
	/// </summary>
	public string getPornoName(int level)
	{
		return porno_levels_names[level];
	}
	
	/// <summary>
	/// Copies the collected-star value to the saved one whenever the app is paused.
	/// </summary>
	public void OnApplicationPause(bool bPause)
	{
		if (bPause)
		{
			SaveGame.CurrentNumCollectedStars = SaveGame.CurrentNumCollectedStarsNotSafe;
		}
	}
	
	/// <summary>
	/// Raises EventEndlessLap only when _Endless is set.
	/// </summary>
	public void EndlessLoop()
	{
		if (_Endless)
		{
			if ( EventEndlessLap != null )
			{
				EventEndlessLap();
			}
		}
	}
}
