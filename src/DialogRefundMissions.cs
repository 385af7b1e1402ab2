/*
 * Runs a dialog that shows four mission toggles for one stage, difficulty and stage type, and
 * reports their states when confirmed. Show stores that context, sets the toggle labels, loads
 * each toggle's state from a saved key built by MissionsManager, then activates the dialog. OK
 * raises EventBtnOkPressed with the stored context and the toggle states, then hides the dialog;
 * Cancel only hides it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogRefundMissions : MonoBehaviour
{
	/// <summary>
	/// Needs at least four entries, and each toggle's parent needs a child named "Text" with a Text
	/// component.
	/// </summary>
	public Toggle[] _MissionsStatus;
	private int m_nStageNr;
	private EGameDifficulty m_eSelectedDifficulty;
	private GameSettings.EStageType m_eStageType;

	public event Action<int, EGameDifficulty, GameSettings.EStageType, bool[]> EventBtnOkPressed;

	public void EvMission1StatusChanged(bool bStatus)
	{

	}

	public void EvMission2StatusChanged(bool bStatus)
	{

	}

	public void EvMission3StatusChanged(bool bStatus)
	{

	}

	public void EvMission4StatusChanged(bool bStatus)
	{

	}

	public void EvBtnOkPressed()
	{
		if (EventBtnOkPressed != null)
		{
			// The array follows toggle indices 0 to 3, and the event fires before the dialog is
			// hidden.
			EventBtnOkPressed(m_nStageNr, m_eSelectedDifficulty, m_eStageType, 
				new bool[] { _MissionsStatus[0].isOn, _MissionsStatus[1].isOn, _MissionsStatus[2].isOn, _MissionsStatus[3].isOn });
		}
		this.gameObject.SetActive(false);
	}

	public void EvBtnCancelPressed()
	{
		this.gameObject.SetActive(false);
	}

	public void Show(int nStageNr, EGameDifficulty eSelectedDifficulty, GameSettings.EStageType eStageType)
	{
        m_nStageNr = nStageNr;
        m_eSelectedDifficulty = eSelectedDifficulty;
        m_eStageType = eStageType;

        // Stage 5 gets star-collection labels for the first two missions; every other stage gets
        // enemy-destruction labels.
        if (m_nStageNr != 5)
        {
            _MissionsStatus[0].transform.parent.FindChild("Text").GetComponent<Text>().text = "DESTROY 70% OF ENEMY FORCES";
            _MissionsStatus[1].transform.parent.FindChild("Text").GetComponent<Text>().text = "DESTROY 100% OF ENEMY FORCES";
            _MissionsStatus[2].transform.parent.FindChild("Text").GetComponent<Text>().text = "RESCUE ALL PEOPLE";
            _MissionsStatus[3].transform.parent.FindChild("Text").GetComponent<Text>().text = "STAY UNTOUCHED";
        }
        else
        {
            _MissionsStatus[0].transform.parent.FindChild("Text").GetComponent<Text>().text = "COLLECT 70% OF STARS";
            _MissionsStatus[1].transform.parent.FindChild("Text").GetComponent<Text>().text = "COLLECT 100% OF STARS";
            _MissionsStatus[2].transform.parent.FindChild("Text").GetComponent<Text>().text = "RESCUE ALL PEOPLE";
            _MissionsStatus[3].transform.parent.FindChild("Text").GetComponent<Text>().text = "STAY UNTOUCHED";
        }

        InitMissions();
        this.gameObject.SetActive(true);
	}

    private void InitMissions()
    {
        // Reads the context fields that Show sets just before calling this.
        for (int nMission = 0; nMission < 4; ++nMission)
            _MissionsStatus[nMission].isOn = GetMissionStatus(m_nStageNr, nMission, m_eSelectedDifficulty, m_eStageType);
    }

    private bool GetMissionStatus(int nStage, int nMission, 
        EGameDifficulty eDifficulty, GameSettings.EStageType eStageType)
    {
        string key = MissionsManager.GetNameForMission(nStage, nMission, eDifficulty, eStageType);
        // A missing key defaults to 0, so unsaved missions show as off, as does any stored value
        // other than 1.
        return PlayerPrefsWrapper.GetInt(key, 0) == 1;
    }
}
