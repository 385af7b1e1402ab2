/*
 * Holds process-wide game settings in static fields: it restores saved player choices from
 * PlayerPrefsWrapper the first time the class is touched, then writes each change straight back
 * through the property setters. Stage selection is kept as a stage type plus a number, and the
 * name properties combine the two into the stage names and file names used elsewhere, with the
 * tournament level ID used in place of the number. Per-stage progress lives in saved integers
 * keyed by a status prefix, the stage number and "Status", where 0 means locked, any positive
 * value unlocked and 2 completed. Volume and control-type changes raise static events so listeners
 * can react, and layer indices are looked up once and cached.
 */
using UnityEngine;

public class GameSettings
{
    /// <summary>
    /// Layer caches start at -1, meaning not yet looked up; the layer getters below fill them on
    /// first use.
    /// </summary>
    private static int m_nWaterLayer = -1;
    private static int m_nEnemyLayer = -1;
    private static int m_nDynamicShadowsLayer = -1;
    private static int m_nDefaultLayer = -1;
    private static EControlType m_eControlType;
    private static EGameDifficulty m_eSelectedDifficulty;
    private static float m_fSfxVolume = 1f;
    private static float m_fMusicVolume = 0.7f;
    private static int m_nSelectedStage = 0;
    private static int m_nSelectedShip = 0;
    private static EStageType m_eStageType = EStageType.NORMAL;
    private static bool m_bLandscapeMode = false;
    private static bool m_bCooperativeMode = false;
    /// <summary>
    /// In landscape the spawn offset becomes 0.5; in portrait it stays at 0.
    /// </summary>
    private static float m_fLandscapeModeSpawnOffset = 0.5f;
    private static float m_fSpawnOffset = 0.0f;
    private static bool m_bIsKindleDevice;
    public static float GlobalAggression = 10;

    /// <summary>
    /// Raised by the volume setters with the new value, after it has been saved.
    /// </summary>
    public static event System.Action<float> EventSfxMaxVolumeChanged;

    public static event System.Action<float> EventMusicMaxVolumeChanged;

    /// <summary>
    /// Runs once, before the first use of any static member, so every getter sees the saved values;
    /// the defaults passed here are used when nothing has been saved yet.
    /// </summary>
    static GameSettings()
    {
        m_fSfxVolume = PlayerPrefsWrapper.GetFloat("SfxVolume", 1f);
        m_fMusicVolume = PlayerPrefsWrapper.GetFloat("MusicVolume", 0.7f);
        m_eSelectedDifficulty = (EGameDifficulty)PlayerPrefsWrapper.GetInt("Difficulty", (int)EGameDifficulty.Default);
        m_eControlType = (EControlType)PlayerPrefsWrapper.GetInt("ControlType", (int)EControlType.TOUCH);
        m_nSelectedStage = PlayerPrefsWrapper.GetInt("SelectedStage", 0);
        m_nSelectedShip = PlayerPrefsWrapper.GetInt("SelectedShip", 0);
        m_eStageType = (EStageType)PlayerPrefsWrapper.GetInt("BonusStage", (int)EStageType.NORMAL);

        // Orientation is sampled only here, so LandscapeMode, SpawnOffset and FileNameExtension
        // keep the value from first access even if the screen later rotates.
        m_bLandscapeMode = (Screen.width > Screen.height);
        if (m_bLandscapeMode) m_fSpawnOffset = m_fLandscapeModeSpawnOffset;
    }

    public static event System.Action<EControlType> EventControlTypeChanged;

    public static EControlType ControlType
    {
        get
        {
            return m_eControlType;
        }
        set
        {
            // Listeners are notified only on an actual change, so assigning the current type does
            // nothing.
            if (m_eControlType != value)
            {
                m_eControlType = value;

                if (value != EControlType.JOYSTICK)			// Jak na razie nie zapisujemy wyboru joysticka.
                    PlayerPrefsWrapper.SetInt("ControlType", (int)value);

                // The event fires even for JOYSTICK, which is not saved, so the session uses it
                // while the next launch restores the last saved type.
                if (EventControlTypeChanged != null) EventControlTypeChanged(m_eControlType);
            }
        }
    }

    public static EGameDifficulty SelectedDifficulty
    {
        get { return m_eSelectedDifficulty; }
        // Unlike ControlType, this saves on every assignment and raises no event.
        set
        {
            m_eSelectedDifficulty = value;
            PlayerPrefsWrapper.SetInt("Difficulty", (int)m_eSelectedDifficulty);
        }
    }

    public static LocalizationManager.ELanguageID SelectedLanguage
    {
        get 
        {
            // Read from saved preferences on each access rather than cached, with English as the
            // fallback.
            return (LocalizationManager.ELanguageID)PlayerPrefsWrapper.GetInt("SelectedLanguage", (int)LocalizationManager.ELanguageID.ENGLISH);
        }
    }

    public static bool LandscapeMode
    {
        get
        {
            return m_bLandscapeMode;
        }
    }

    public static bool CooperativeMode
    {
        get
        {
            return m_bCooperativeMode;
        }
        set
        {
            m_bCooperativeMode = value;
        }
    }

    public static float SpawnOffset
    {
        get
        {
            return m_fSpawnOffset;
        }
    }

    //-----------------------------

    public static int SelectedStage
    {
        get { return m_nSelectedStage; }
        set 
        { 
            m_nSelectedStage = value; 
            PlayerPrefsWrapper.SetInt("SelectedStage", m_nSelectedStage);
        }
    }

    public static EStageType SelectedStageType
    {
        get { return m_eStageType; }
        set
        {
            m_eStageType = value;
            PlayerPrefsWrapper.SetInt("BonusStage", (int)m_eStageType);
        } 
    }

    /// <summary>
    /// Normal and tournament stages get the orientation suffix, for example stage 3 of NORMAL in
    /// landscape gives "Stage_3_16_9", while a bonus stage gives just "Stage_Bonus1".
    /// </summary>
    public static string SelectedStageFileName
    {
        get
        {
            if (m_eStageType == EStageType.NORMAL || m_eStageType == EStageType.TOURNAMENT)
            {
                return SelectedStageName + FileNameExtension;
            }
            else
            {
                return SelectedStageName;
            }
        }
    }

    public static string FileNameExtension
    {
        // Empty in portrait, so portrait file names are the bare stage name.
        get { return (m_bLandscapeMode)? "_16_9" : string.Empty; }
    }

    public static string SelectedStageName
    {
        get 
        {
            // Normal stage 3 gives "Stage_3" and bonus stage 1 gives "Stage_Bonus1"; bonus names
            // have no underscore before the number.
            switch(m_eStageType)
            {
                case EStageType.NORMAL:
                    return GetStageNamePrefix(m_eStageType) + m_nSelectedStage;
                case EStageType.BONUS:
                    return GetStageNamePrefix(m_eStageType) + m_nSelectedStage;
                case EStageType.TOURNAMENT:
                    // Tournament names ignore the selected stage number and use the tournament
                    // singleton's level ID, so that singleton must exist when this is read.
                    return GetStageNamePrefix(m_eStageType) + Tournament.singleton.LevelID();
                default:
                    Debug.LogError("Nieznany Typ ! Trzeba uzupełnić");
                    return GetStageNamePrefix(m_eStageType) + m_nSelectedStage;
            }
        }
    }

    /// <summary>
    /// Same scheme with the short prefixes, for example "St_3" or "St_B1"; these short names form
    /// the high-score keys read in GlobalGameData.
    /// </summary>
    public static string ShortSelectedStageName
    {
        get
        {
            switch (m_eStageType)
            {
                case EStageType.NORMAL:
                    return GetShortStageNamePrefix(m_eStageType) + m_nSelectedStage;
                case EStageType.BONUS:
                    return GetShortStageNamePrefix(m_eStageType) + m_nSelectedStage;
                case EStageType.TOURNAMENT:
                    return GetShortStageNamePrefix(m_eStageType) + Tournament.singleton.LevelID();
                default:
                    Debug.LogError("Nieznany Typ ! Trzeba uzupełnić");
                    return GetShortStageNamePrefix(m_eStageType) + m_nSelectedStage;
            }
        }
    }

    public static string StageNamePrefix
    {
        get { return GetStageNamePrefix(m_eStageType); }
    }

    public static string ShortStageNamePrefix
    {
        get { return GetShortStageNamePrefix(m_eStageType); }
    }

    public enum EStageType
    {
        NORMAL,
        BONUS,
        TOURNAMENT
    }

    public enum EControlType
    {
        TOUCH,
        RELATIVE_TOUCH,
        JOYSTICK
    }

    /// <summary>
    /// The unknown-type fallback "Stage" keeps callers working after logging an error.
    /// </summary>
    public static string GetStageNamePrefix(EStageType eStageType)
    {
        switch (eStageType)
        {
            case EStageType.NORMAL:
                return "Stage_";
            case EStageType.BONUS:
                return "Stage_Bonus";
            case EStageType.TOURNAMENT:
                return "Stage_Tournament";
            default:
                Debug.LogError("DialogQuitStage -> GetStageName -> Nieznany Typ! Uzupelnic!");
                return "Stage";
        }
    }

	public static string GetShortStageNamePrefix(EStageType eStageType)
	{
		switch (eStageType)
		{
			case EStageType.NORMAL:
				return "St_";
			case EStageType.BONUS:
				return "St_B";
			case EStageType.TOURNAMENT:
				return "St_T";
			default:
				Debug.LogError("DialogQuitStage -> GetStageName -> Nieznany Typ! Uzupelnic!");
				return "Stage";
		}
	}

    /// <summary>
    /// Builds the progress key stem, so stage 4 of BONUS is stored under "StageB4Status".
    /// </summary>
    public static string GetStageStatusPrefix(EStageType eStageType)
    {
        switch(eStageType)
        {
            case EStageType.NORMAL:
                return "Stage";
            case EStageType.BONUS:
                return "StageB";
            case EStageType.TOURNAMENT:
                return "StageT";
            default:
                Debug.LogError("DialogQuitStage -> GetStageName -> Nieznany Typ! Uzupelnic!");
                return "Stage";
        }
    }

    /// <summary>
    /// Only the value 2 counts as completed; an unlocked but unfinished stage has some other
    /// positive value.
    /// </summary>
    public static bool GetIsStageCompleted(EStageType eStageType, int nStageNr)
    {
        return PlayerPrefsWrapper.GetInt(GetStageStatusPrefix(eStageType) + nStageNr + "Status", 0) == 2;
    }

    /// <summary>
    /// Counts how many normal stages, starting at 1, are completed in an unbroken run.
    /// </summary>
    public static int GetMaxStageCompleted()
    {
        int nMaxStageCompleted = -1;
        for (int i = 1; i < GlobalGameData.GetMaxNumStages(EStageType.NORMAL) + 6; i++)
        {
            // The counter rises before the check, so with stages 1 and 2 completed and 3 not, it
            // reaches 2 at i = 3 and the loop stops, returning 2; with stage 1 not completed it
            // returns 0.
            nMaxStageCompleted++;
            if (PlayerPrefsWrapper.GetInt(GetStageStatusPrefix(EStageType.NORMAL) + i + "Status", 0) != 2)
                break;
        }
        return nMaxStageCompleted;
    }

    /// <summary>
    /// Writes 2 directly, which also counts as unlocked for IsStageUnlocked.
    /// </summary>
    public static void SetStageCompleted(EStageType eStageType, int nStageNr)
    {
        PlayerPrefsWrapper.SetInt(GetStageStatusPrefix(eStageType) + nStageNr + "Status", 2);
    }

    /// <summary>
    /// Any positive status unlocks, so a completed stage (2) is also unlocked; a stage with no
    /// saved value defaults to 0 and is locked.
    /// </summary>
    public static bool IsStageUnlocked(EStageType eStageType, int nStageNr)
    {
        return PlayerPrefsWrapper.GetInt(GetStageStatusPrefix(eStageType) + nStageNr + "Status", 0) > 0;
    }

    public static bool IsSelectedNormalStage
    {
        get { return (m_eStageType == EStageType.NORMAL); }
    }

    public static bool IsSelectedBonusStage
    {
        get { return (m_eStageType == EStageType.BONUS); }
    }

    public static bool IsSelectedTournamentStage
    {
        get { return (m_eStageType == EStageType.TOURNAMENT); }
    }

    //-----------------------------

    public static int SelectedShip
    {
        get { return m_nSelectedShip; }
        set
        {
            m_nSelectedShip = value;
            PlayerPrefsWrapper.SetInt("SelectedShip", m_nSelectedShip);
        }
    }

    public static bool UnlockAll
    {
        get { return false; }
        set { }
    }

    public static bool GodMode
    {
        get { return false; }
        set { }
    }

    //-----------------------------

    public static float MusicVolume
    {
        get
        {
            return m_fMusicVolume;
        }
        // The value is saved and broadcast unchanged; no clamping is applied here.
        set
        {
            m_fMusicVolume = value;

            PlayerPrefsWrapper.SetFloat("MusicVolume", m_fMusicVolume);
            if (EventMusicMaxVolumeChanged != null) EventMusicMaxVolumeChanged(m_fMusicVolume);
        }
    }

    public static float SfxVolume
    {
        get
        {
            return m_fSfxVolume;
        }
        set
        {
            m_fSfxVolume = value;
            PlayerPrefsWrapper.SetFloat("SfxVolume", m_fSfxVolume);
            if (EventSfxMaxVolumeChanged != null) EventSfxMaxVolumeChanged(m_fSfxVolume);
        }
    }

    /// <summary>
    /// Writes both volumes again with their current values, which the setters have already saved.
    /// </summary>
    public static void SaveConfig()
    {
        PlayerPrefsWrapper.SetFloat("SfxVolume", m_fSfxVolume);
        PlayerPrefsWrapper.SetFloat("MusicVolume", m_fMusicVolume);
    }

    //-----------------------------

    public static int WaterLayer
    {
        // NameToLayer returns -1 for an unknown layer name, so in that case nothing is cached and
        // the lookup repeats on each access.
        get
        {
            if (m_nWaterLayer < 0)
            {
                m_nWaterLayer = LayerMask.NameToLayer("Water");
            }

            return m_nWaterLayer;
        }
    }

    public static int DefaultLayer
    {
        get
        {
            if (m_nDefaultLayer < 0)
            {
                m_nDefaultLayer = LayerMask.NameToLayer("Default");
            }

            return m_nDefaultLayer;
        }
    }

    public static int EnemyLayer
    {
        get
        {
            if(m_nEnemyLayer < 0)
            {
                m_nEnemyLayer = LayerMask.NameToLayer("Enemy");
            }

            return m_nEnemyLayer;
        }
    }

    public static int DynamicShadowsLayer
    {
        get
        {
            if(m_nDynamicShadowsLayer < 0)
            {
                m_nDynamicShadowsLayer = LayerMask.NameToLayer("DynamicShadows");
            }

            return m_nDynamicShadowsLayer;
        }
    }

    public static bool IsKindleDevice
    {
        get { return m_bIsKindleDevice; }
    }
}
