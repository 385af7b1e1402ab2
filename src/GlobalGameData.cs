/*
 * A persistent singleton component that holds tuning data set on the component instance:
 * difficulty multipliers, upgrade and item limits, point values, and stage counts. On Awake, only
 * the instance that is the singleton survives scene loads and derives a damped aspect factor used
 * to scale plane trajectories, speed and spacing. The static helpers give stage counts per stage
 * type and add saved high scores across stages, using GameSettings' short stage prefixes to build
 * the keys.
 */
using UnityEngine;

public class GlobalGameData : TSingleton<GlobalGameData>
{
    const int NORMAL_MISSION_LAST = 8;
    const int NORMAL_MISSION_OFFSET = 1;//the number of of special missions following normal missions
    const int BONUS_MISSION_LAST = 0;
    const int BONUS_MISSION_OFFSET = 1;//the number of of special missions following bonus missions
    /// <summary>
    /// Gives 9 normal stages and 1 bonus stage; GameSettings.GetMaxStageCompleted relies on the
    /// normal count.
    /// </summary>
    public const int TOTAL_NUM_STAGES = NORMAL_MISSION_LAST + NORMAL_MISSION_OFFSET;
    public const int TOTAL_NUM_BONUS_STAGES = BONUS_MISSION_LAST + BONUS_MISSION_OFFSET;
    public const int TOTAL_NUM_TOURNAMENT_STAGES = 1;

    // Fade 
    public Color _FlashTargetColor;
    public Color _FlashFadeColor;

    public DifficultyLevel	difficultyNormal;
    public DifficultyLevel	difficultyHard;
    public DifficultyLevel	difficultyInsane;
    public DifficultyLevel  difficultyNightmare;
    public Vector2 _MinMaxSpeedMultipier = new Vector2(0.5f, 1.0f);
    
    // Bonus
    public float _UpgradeShieldMultiplier = 2;
    public float _UpgradeSpeedMultiplier = 2;
    public float _UpgradedFireRateMultipier = 2;
    public float _ShieldPowerupProbability = 0.5f;
    public int _MaxUpgradeVal = 10;
    public float _FireRateUpgradeProbabilityIncrement = 0.05f;
    public float _fireRateMax = 100f;

    // Points
    public int _PointsForStar = 50;
    public int _BonusPointsForAllStars = 2000;
    public int _PointsForSavedPeople = 500;
    public int _BonusPointsForSavedPeople = 4000;
    public int _PointsForDestroyedObjects = 100;
    public int _BonusPointsForDestroyedObjects = 6000;
    public int _BonusPointsForUntouched = 5000;
    
    // Items
    public int _MaxNumCollectedMegaBomb = 3;
    public int _MaxNumCollectedLaser = 5;
    public int _MaxNumCollectedEnergyShield = 5;

    /// <summary>
    /// Stay at their neutral values of 1 unless Awake runs on the singleton instance.
    /// </summary>
    private Vector3	m_vTrajectoryScale = Vector3.one;
    private float m_fPlanesSpeedMultiplier = 1.0f;
    private float m_fPlanesDistanceMultiplier = 1.0f;

    public Vector3 TrajectoryScale
    {
        get { return m_vTrajectoryScale; }
    }

    public float PlanesDistanceMultiplier
    {
        get { return m_fPlanesDistanceMultiplier; }
    }

    public float PlanesSpeedMultiplier
    {
        get { return m_fPlanesSpeedMultiplier; }
    }

    protected override void Awake()
    {
        base.Awake();

        // Instances that are not the singleton skip persistence and keep the neutral scale values.
        if (this == singleton)
        {
            DontDestroyOnLoad(this.gameObject);

            float fAspect = ScreenManager.AspectMultiplier;
            // Only a quarter of the aspect difference from 1 is applied, so an AspectMultiplier of
            // 1.4 becomes 1.1, and 1.0 stays 1.0.
            fAspect = ((fAspect - 1.0f) * 0.25f) + 1.0f;

            // Only the z component of the trajectory scale changes; x and y stay at 1.
            m_vTrajectoryScale.z = fAspect;
            m_fPlanesSpeedMultiplier = fAspect;
            m_fPlanesDistanceMultiplier = fAspect;
        }
    }

    /// <summary>
    /// Unknown types log an error and fall back to the normal stage count.
    /// </summary>
    public static int GetMaxNumStages(GameSettings.EStageType eStageType)
    {
        switch (eStageType)
        {
            case GameSettings.EStageType.NORMAL:
                return TOTAL_NUM_STAGES;
            case GameSettings.EStageType.BONUS:
                return TOTAL_NUM_BONUS_STAGES;
            case GameSettings.EStageType.TOURNAMENT:
                return TOTAL_NUM_TOURNAMENT_STAGES;
            default:
                Debug.LogError("Game Settings GetMaxNumStages -> Nieznany Typ -> Uzupełnic !");
                return TOTAL_NUM_STAGES;
        }
    }

    /// <summary>
    /// Default and any value not listed fall through to the normal settings.
    /// </summary>
    public DifficultyLevel GetDifficultyLevel(EGameDifficulty mode)
    {
        DifficultyLevel diff = difficultyNormal;
        switch (mode)
        {
            case EGameDifficulty.Hard:
                diff = difficultyHard;
                break;
            case EGameDifficulty.Insane:
                diff = difficultyInsane;
                break;
            case EGameDifficulty.Nightmare:
                diff = difficultyNightmare;
				break;
        }

        return diff;
    }

    /// <summary>
    /// Unlisted difficulties get a neutral multiplier of 1 instead of the normal settings' value.
    /// </summary>
    public float GetScoreMultiplier(EGameDifficulty eDifficulty)
    {
        switch (eDifficulty)
        {
            case EGameDifficulty.Default:
                return difficultyNormal.scoreMultiplier;
            case EGameDifficulty.Hard:
                return difficultyHard.scoreMultiplier;
            case EGameDifficulty.Insane:
                return difficultyInsane.scoreMultiplier;
            case EGameDifficulty.Nightmare:
                return difficultyNightmare.scoreMultiplier;
            default:
                return 1.0f;
        }
    }

    /// <summary>
    /// Sums the securely stored best scores of normal stages 1 to 9 and bonus stage 1; tournament
    /// scores are not included.
    /// </summary>
    public static int GlobalHiScore
    {
        get
        {
            int nSum = 0;
            for (int i = 1; i <= NORMAL_MISSION_LAST + NORMAL_MISSION_OFFSET; i++)
            {
                // Keys look like "St_5_HiS", and a stage with no saved score adds 0.
                nSum += PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + i + "_HiS", 0);
            }

            for (int i = 1; i <= BONUS_MISSION_LAST + BONUS_MISSION_OFFSET; i++)
            {
                // Bonus keys have no underscore before the number, for example "St_B1_HiS".
                nSum += PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.BONUS) + i + "_HiS", 0);
            }

            return nSum;
        }
    }
}
