/*
 * Spawns and starts the missions for the selected stage from per-stage prefab lists, keeps the
 * live instances in _Missions, and answers questions about them. Each mission is started with a
 * storage key that GetNameForMission builds from stage, index, difficulty and stage type.
 * GetMissionsCompletedNum reads the same key format back to count completions across stages.
 * StartAllMissions has to run before GetMultiplier, CompleteAllMissions or AllMissionCompleted,
 * since all three walk _Missions.
 */
using UnityEngine;

public class MissionsManager : TSingleton<MissionsManager>
{
    /// <summary>
    /// Serializable so the per-stage mission prefab arrays can be filled in the inspector.
    /// </summary>
    [System.Serializable]
    public class LevelMissionsContainer
    {
        public TMission[]                       _Missions;
    }

    public      TMission[]                                  _Missions;
    public      LevelMissionsContainer[]                    _GameMissions;
    public      LevelMissionsContainer[]                    _BonusMissions;
    
	/// <summary>
	/// Stage 2, mission 1 and difficulty value 3 on a normal stage give "MIS_2_1_3"; bonus and
	/// tournament keys put B or T right after "MIS_". Unknown types log an error and fall back to
	/// the normal format.
	/// </summary>
	public static string GetNameForMission(int stage, int mission, EGameDifficulty eDifficulty, GameSettings.EStageType eStageType)
	{
        switch(eStageType)
        {
        case GameSettings.EStageType.BONUS:
            return "MIS_B"+stage + "_" + mission + "_" + ((int)eDifficulty);
        case GameSettings.EStageType.NORMAL:
            return "MIS_" + stage + "_" + mission + "_" + ((int)eDifficulty);
        case GameSettings.EStageType.TOURNAMENT:
            return "MIS_T"+stage + "_" + mission + "_" + ((int)eDifficulty);
        default:
            Debug.LogError("MissionsManager -> GetNameForMission -> Nieznany Typ! Uzupelnic!");
            return "MIS_" + stage + "_" + mission + "_" + ((int)eDifficulty);
        }	
	}
	public void StartAllMissions()
	{
        // SelectedStage is 1-based, so stage 1 reads container 0.
        int stageidx = GameSettings.SelectedStage-1;
        switch(GameSettings.SelectedStageType)
        {
        case GameSettings.EStageType.NORMAL:
            // Clamping keeps the index inside ten normal containers, so stage 12 uses container 9.
            // The mission keys still use the unclamped stage number.
            stageidx = Mathf.Clamp(stageidx, 0, 9);
            StartAllMissions(_GameMissions[stageidx]);
            break;
        case GameSettings.EStageType.BONUS:
            // Bonus stages are clamped to the first two containers.
            stageidx = Mathf.Clamp(stageidx, 0, 1);
            StartAllMissions(_BonusMissions[stageidx]);
            break;
        case GameSettings.EStageType.TOURNAMENT:
            // Tournament stages get an empty list, so the multiplier is 0 and AllMissionCompleted
            // is true.
            _Missions = new TMission[0];
            break;
        }
	}
    private void StartAllMissions(LevelMissionsContainer missions_container)
    {
        _Missions = new TMission[missions_container._Missions.Length];
		for(int i=0;i<missions_container._Missions.Length;i++)
		{
			// Each prefab is cloned under this object. The index i is part of the clone's storage
			// key, so prefab order decides which saved result a mission reads.
			GameObject Mission = (GameObject) Object.Instantiate(missions_container._Missions[i].gameObject);
			Mission.transform.parent = transform;
			
			TMission coMission = Mission.GetComponent<TMission>();
			if(coMission != null)
			{
                coMission.StartMission(GetNameForMission(GameSettings.SelectedStage, i, GameSettings.SelectedDifficulty, GameSettings.SelectedStageType));
			    _Missions[i] = coMission;
			}
			else
			{
				// The slot at i is left null.
				Debug.LogError("To nie jest misja!!!");
			}
		}
    }
	
	/// <summary>
	/// Returns the number of completed missions, from 0 up to the number started.
	/// </summary>
	public int GetMultiplier()
	{
		int res = 0;
		
        for (int i = 0; i < _Missions.Length; i++)
        {
            if(_Missions[i].Completed)
                res++;
        }
        
		return res;
	}

    /// <summary>
    /// The index is used as given, without the 1-based shift or clamping applied in
    /// StartAllMissions.
    /// </summary>
    public LevelMissionsContainer GetMissionsContainer(int idx, GameSettings.EStageType eStageType)
    {
        switch(eStageType)
        {
        case GameSettings.EStageType.BONUS:
            return _BonusMissions[idx];
        case GameSettings.EStageType.NORMAL:
            return _GameMissions[idx];
        case GameSettings.EStageType.TOURNAMENT:
            return null;
        default:
            Debug.LogError("LevelMissionsContainer -> GetMissionsContainer -> Nieznany Typ! Uzupelnic!");
            return _GameMissions[idx];
        }
    }
	
	public void CompleteAllMissions()
	{
		for(int i=0;i<_Missions.Length;i++)
		{
			// Skipping completed missions avoids storing them again and raising the completion
			// event a second time.
			if(!_Missions[i].Completed) 
			_Missions[i].ForceCompleted();
		}
	}

    /// <summary>
    /// Counts stored completions for normal stages 1 to 9 and bonus stage 1, four missions each at
    /// four difficulties, so at most 160. Min counts any stored value above 0 as 1.
    /// </summary>
    public int GetMissionsCompletedNum()
    {
        int res = 0;
        
        for(int i=1; i <= 9; i++)
        {
            for(int j=0; j < 4; j++)
            {
                res += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(i, j, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), 0));
                res += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(i, j, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL), 0));
                res += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(i, j, EGameDifficulty.Insane, GameSettings.EStageType.NORMAL), 0));
                res += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(i, j, EGameDifficulty.Nightmare, GameSettings.EStageType.NORMAL), 0));
            }
        }
        for(int i=1; i <= 1; i++)
        {
            for(int j=0; j < 4; j++)
            {
                res += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(i, j, EGameDifficulty.Default, GameSettings.EStageType.BONUS), 0));
                res += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(i, j, EGameDifficulty.Hard, GameSettings.EStageType.BONUS), 0));
                res += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(i, j, EGameDifficulty.Insane, GameSettings.EStageType.BONUS), 0));
                res += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(i, j, EGameDifficulty.Nightmare, GameSettings.EStageType.BONUS), 0));
            }
        }
        return res;
    }
    
    public bool AllMissionCompleted
    {
        get
        {
            // An empty list counts as all completed.
            for(int i=0;i<_Missions.Length;i++)
            {
                if(!_Missions[i].Completed) 
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Editor helper that fills _Missions from the TMission components on this object and its
    /// children.
    /// </summary>
    [ContextMenu("Find All Missions")]
    public void FindAllMissions() { _Missions = gameObject.GetComponentsInChildren<TMission>(); }
}
