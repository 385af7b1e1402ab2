/*
 * Drives one bonus-stage entry on the stage-select dialog. Init reads the unlocked flag and
 * difficulty-button flags from PlayerPrefsWrapper under keys built from the stage name. It then
 * loads a 4×4 grid of mission results (mission by difficulty) and picks medal materials from it. A
 * stored 2 marks a mission as just completed: Init rewrites it to 1 in storage but keeps 2 in
 * memory, so ClearJustCompleted can reveal that medal later. SetJustUnlocked writes the unlocked
 * flag that the next Init reads.
 */
using UnityEngine;

using ICSharpCode.SharpZipLib.Zip;


[System.Serializable]
public class BonusStageData : StageData
{
    public int _MedalsToUnlock;

    public TextMesh _StageName;
    public GameObject _MedalsDefaultRoot;
    public Renderer[] _MedalsDefault;
    public GameObject _MedalsHardRoot;
    public Renderer[] _MedalsHard;

    public GameObject _MedalsInsineRoot;
    public Renderer[] _MedalsInsine;

    public GameObject _MedalsNightmareRoot;
    public Renderer[] _MedalsNightmare;

    /// <summary>
    /// Setting the icon visible hides the stage name, and hiding the icon shows it again.
    /// </summary>
    public override bool IconLockedVisible
    {
        get
        {
            return base.IconLockedVisible;
        }
        set
        {
            base.IconLockedVisible = value;
            _StageName.gameObject.SetActive(!value);
        }
    }

    public override int NumMedalsToUnlock
    {
        get
        {
            return _MedalsToUnlock;
        }
    }


    public override void Init(int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType)
    {
        base.Init(nSelectedStage, coDialog, eStageType);

        // Only the UnlockAll branch below sets this back to true.
        m_bCompleted = false;

        // Any nonzero stored value counts as unlocked; SetJustUnlocked stores 1. Button flags
        // count as pressed only when the stored value is exactly 1.
        m_bUnlocked = PlayerPrefsWrapper.GetInt(m_sSelectedStageName, 0) != 0;
        m_bBtnHardPressed = PlayerPrefsWrapper.GetInt("Btn_Hard_St" + m_sSelectedStageName, 0) == 1;
        m_bBtnInsinePressed = PlayerPrefsWrapper.GetInt("Btn_Insine_St" + m_sSelectedStageName, 0) == 1;
        m_bBtnNightmarePressed = PlayerPrefsWrapper.GetInt("Btn_Nightmare_St" + m_sSelectedStageName, 0) == 1;


        // e is the mission index, 0 to 3, and the columns are Default, Hard, Insane and Nightmare.
        // Each medal renderer array and the dialog's material arrays need at least 4 entries. A
        // medal gets the "on" material only for value 1, so a just-completed 2 shows as off until
        // ClearJustCompleted.
        for (int e = 0; e < 4; ++e)
        {
            _MissionsComplete[e, 0] = PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(nSelectedStage, e, EGameDifficulty.Default, eStageType), 0);
            _MissionsComplete[e, 1] = PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(nSelectedStage, e, EGameDifficulty.Hard, eStageType), 0);
            _MissionsComplete[e, 2] = PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(nSelectedStage, e, EGameDifficulty.Insane, eStageType), 0);
            _MissionsComplete[e, 3] = PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(nSelectedStage, e, EGameDifficulty.Nightmare, eStageType), 0);

            _MedalsDefault[e].material = _MissionsComplete[e, 0] == 1 ? coDialog._MaterialMedalsOn[e] : coDialog._MaterialMedalsOff[e];
            _MedalsHard[e].material = _MissionsComplete[e, 1] == 1 ? coDialog._MaterialMedalsOn[e] : coDialog._MaterialMedalsOff[e];
            _MedalsInsine[e].material = _MissionsComplete[e, 2] == 1 ? coDialog._MaterialMedalsOn[e] : coDialog._MaterialMedalsOff[e];
            _MedalsNightmare[e].material = _MissionsComplete[e, 3] == 1 ? coDialog._MaterialMedalsOn[e] : coDialog._MaterialMedalsOff[e];

            // The stored 2 becomes 1, so the just-completed state appears once. The cast to
            // EGameDifficulty relies on r matching the enum's 0–3 order, as ClearJustCompleted
            // also assumes. This key is built with m_nStageNumber.
            for (int r = 0; r < 4; ++r)
            {
                if (_MissionsComplete[e, r] == 2)
                   PlayerPrefsWrapper.SetInt(MissionsManager.GetNameForMission(m_nStageNumber, e, (EGameDifficulty)r, eStageType), 1);
            }
        }

        _MedalsDefaultRoot.SetActive(true);
        // Each harder row stays hidden while IsMissionJustCompleted reports the difficulty below
        // it. ShowSmallMedalsRows later shows the rows without that condition.
        _MedalsHardRoot.SetActive(HardUnlocked && !IsMissionJustCompleted(EGameDifficulty.Default));
        _MedalsInsineRoot.SetActive(InsineUnlocked && !IsMissionJustCompleted(EGameDifficulty.Hard));
        _MedalsNightmareRoot.SetActive(NightmareUnlocked && !IsMissionJustCompleted(EGameDifficulty.Insane));

        // Applied after the stored values and medal rows are set, so it only changes the lock
        // state and line colour below.
        if (GameSettings.UnlockAll)
        {
            m_bUnlocked = true;
            m_bCompleted = true;
        }

        if (m_bUnlocked)
        {
            if (_Line)
            {
                Color c = (coDialog._ColorStageUnlocked);
                Util.SetMaterialColor(_Line.material, c);
            }
        }
        else
        {
            // A locked entry loses its touch-down target; SetJustUnlocked restores it from
            // m_GOBtnOnTouchDown.
            _MedalsDefaultRoot.SetActive(false);
            if (_Line)
            {
                Util.SetMaterialColor(_Line.material, coDialog._ColorStageLocked);
            }
            _Button._GameObjectOnTouchDown = null;
        }

        _Button.Enabled = true;

        _Locked.SetActive(!m_bUnlocked);
        _BkgLeft.gameObject.SetActive(m_bUnlocked);
        _StageName.gameObject.SetActive(m_bUnlocked);
    }


    public override void ShowSmallMedalsRows()
    {
        _MedalsHardRoot.SetActive(HardUnlocked);
        _MedalsInsineRoot.SetActive(InsineUnlocked);
        _MedalsNightmareRoot.SetActive(NightmareUnlocked);
    }

    /// <summary>
    /// Acts only on a cell holding 2: it sets the cell to 1 and turns that medal on, so repeated
    /// calls change nothing. Only the in-memory grid changes, because Init already stored 1.
    /// </summary>
    public override void ClearJustCompleted(int nMissionIndex, EGameDifficulty eDifficulty)
    {
        if (_MissionsComplete[nMissionIndex, (int)eDifficulty] == 2)
        {
            _MissionsComplete[nMissionIndex, (int)eDifficulty] = 1;

            switch (eDifficulty)
            {
                case EGameDifficulty.Default: _MedalsDefault[nMissionIndex].gameObject.SetActive(true); _MedalsDefault[nMissionIndex].material = m_CODialogSelectStage._MaterialMedalsOn[nMissionIndex]; break;
                case EGameDifficulty.Hard: _MedalsHard[nMissionIndex].gameObject.SetActive(true); _MedalsHard[nMissionIndex].material = m_CODialogSelectStage._MaterialMedalsOn[nMissionIndex]; break;
                case EGameDifficulty.Insane: _MedalsInsine[nMissionIndex].gameObject.SetActive(true); _MedalsInsine[nMissionIndex].material = m_CODialogSelectStage._MaterialMedalsOn[nMissionIndex]; break;
                case EGameDifficulty.Nightmare: _MedalsNightmare[nMissionIndex].gameObject.SetActive(true); _MedalsNightmare[nMissionIndex].material = m_CODialogSelectStage._MaterialMedalsOn[nMissionIndex]; break;
            }                      
           
        }
    }

    /// <summary>
    /// Marks the entry unlocked and restores touch input and line colour. Unlike Init's unlocked
    /// state, it keeps _Locked visible and hides the name. The 1 written under the stage name makes
    /// the next Init treat the stage as unlocked.
    /// </summary>
    public override void SetJustUnlocked()
    {
        m_bUnlocked = true;
        JustUnlocked = true;
        ExclamationMarkVisible = true;

        _MedalsDefaultRoot.SetActive(true);

        _Button._GameObjectOnTouchDown = m_GOBtnOnTouchDown;

        if (_Line)
        {
            Color c = (m_CODialogSelectStage._ColorStageUnlocked);
            Util.SetMaterialColor(_Line.material, c);
        }

        _Locked.SetActive(true);
        _BkgLeft.gameObject.SetActive(m_bUnlocked);
        _StageName.gameObject.SetActive(false);

        PlayerPrefsWrapper.SetInt(m_sSelectedStageName, 1);
    }
}
