/*
 * A debug panel edits the locally saved game progress and then uploads it as refund data for a
 * player ID. Buttons, sliders and a mission panel change stage states, mission flags, upgrade
 * levels, card counts and an in-memory star bonus, and each handler redraws its label straight
 * after the change. Awake first registers every key to upload, tagged with how its value is read,
 * then fills the UI and subscribes to the mission panel's OK event. On send, the registered keys
 * are read into a string map, JSON-encoded with the player ID and posted. After a successful reply
 * all edited progress is reset to a fresh state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class DialogRefund : MonoBehaviour 
{
	#region STRUCTS/ENUMS
	/// <summary>
	/// Inspector row giving a card's highest allowed count; EvBtnPlusCard stops at _MaxNumber, and
	/// ResetCards clears only the cards listed here.
	/// </summary>
	[System.Serializable]
	public struct CardData
	{
		public ECards		_Card;
		public int			_MaxNumber;
	}

	/// <summary>
	/// Values run without gaps from 1 to 24, so EvBtnSelectedCardPressed can step with +1 and
	/// always land on a defined member. The numeric value is also the suffix of the "CCard" save
	/// key.
	/// </summary>
	public enum ECards
	{
		HangarExtraSpaceN	= 1,
		HangarExtraSpaceH	= 2,
		HangarExtraSpaceI	= 3,
		HangarSpeedUpPN		= 4,
		HangarSpeedUpPH		= 5,
		HangarSpeedUpPI		= 6,
		UpgradeSpeedUpN		= 7,
		UpgradeSpeedUpH		= 8,
		UpgradeSpeedUpI		= 9,
		ExtraFirerateN		= 10,
		ExtraFirerateH		= 11,
		ExtraFirerateI		= 12,
		MissileExtraForce	= 13,
		LaserExtraForce		= 14,
		MegabombExtraForce	= 15,
		EnergyShieldExtraTime	= 16,
		ShipExraRescueRange		= 17,
		UpgradeLowerPrice		= 18,
		HealthRegenSpeed		= 19,
		ExtraShield				= 20,
		ExtraLaser				= 21,
		ExtraMegabomb			= 22,
		ShipExtraSpeed			= 23,
		ShipExtraTexture		= 24,
	}

	/// <summary>
	/// Tells PrepareDataForHeroku how to read each registered key. STARS has no case in that
	/// switch, so a key tagged with it would be skipped.
	/// </summary>
	protected enum EKeyType
	{
		INT,
		FLOAT,
		UPGRADE,
		STAGE,
		MISSION,
		CARD,
		STARS,
	}
	#endregion

	#region CONST
	/// <summary>
	/// Normal stages are numbered 1 to NUM_STAGES, and _Stages must hold at least this many entries
	/// because UI lookups index it with the stage number minus 1.
	/// </summary>
	private const int		NUM_STAGES		= 9;
	private const int		TOTAL_NUM_BONUS_STAGES	= 1;
	#endregion

	#region MEMBERS
	/// These are done in Unity editor
	public DialogRefundMissions		_PanelMissions;
	
	[Header("Stages")]
	public GameObject[] 	_Stages;
	
	[Header("Bonus Stages")]
	public GameObject[] 	_BonusStages;
	
	[Header("Cards")]
	public CardData[] 	_AllCards;

	/// <summary>
	/// Filled by EvInputFieldChanged, checked for emptiness before sending, sent as "uid", and
	/// cleared by ResetData.
	/// </summary>
	private string	m_strPlayerID		= string.Empty;
	/// <summary>
	/// Upload map from save key to string value; it is rebuilt on every send and encoded as the
	/// "refund_data" JSON.
	/// </summary>
	private Dictionary<string,string>	m_vDataForCloud		= new Dictionary<string,string>();

	/// <summary>
	/// Every save key to upload, with its read method. Dictionary.Add throws on a repeated key, so
	/// all generated mission names and encrypted names must be distinct.
	/// </summary>
	protected Dictionary<string, EKeyType>	m_vKeys				= new Dictionary<string, EKeyType>();

	/// <summary>
	/// Bonus stars exist only in memory and are never written to PlayerPrefs; they reach the server
	/// as the encrypted "ExtraStars" entry.
	/// </summary>
	private int		m_nExtraStars;

	#endregion

	#region FIELDS

	/// <summary>
	/// Card shown on the card button and changed by the plus and minus buttons.
	/// </summary>
	private ECards		m_eSelectedCard		= ECards.HangarExtraSpaceN;

	#endregion

	#region MONOBEHAVIOURS

	/// <summary>
	/// The order is needed: keys are registered before anything else, then the four sections are
	/// drawn from saved data, then the mission panel is hooked. With 9 normal stages and 1 bonus
	/// stage this makes 9×17 + 17 + 8 + 24 = 202 keys.
	/// </summary>
	private void Awake()
	{
		// Each stage adds its raw status key and 16 mission names: 4 missions in each of 4
		// difficulties.
		for(int s = 1; s <= NUM_STAGES; s++)
		{
			m_vKeys.Add("Stage" + s + "Status", EKeyType.STAGE);
			
			// The mission index is 0-based here, while stage numbers are 1-based.
			for(int m = 0; m < 4; m++)
			{
				m_vKeys.Add(MissionsManager.GetNameForMission(s, m, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
				m_vKeys.Add(MissionsManager.GetNameForMission(s, m, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
				m_vKeys.Add(MissionsManager.GetNameForMission(s, m, EGameDifficulty.Insane, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
				m_vKeys.Add(MissionsManager.GetNameForMission(s, m, EGameDifficulty.Nightmare, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
			}
		} // stages

		for(int s = 1; s <= TOTAL_NUM_BONUS_STAGES; s++)
		{
			m_vKeys.Add("StageB" + s + "Status", EKeyType.STAGE);
			
			for(int m = 0; m < 4; m++)
			{
				m_vKeys.Add(MissionsManager.GetNameForMission(s, m, EGameDifficulty.Default, GameSettings.EStageType.BONUS), EKeyType.MISSION);
				m_vKeys.Add(MissionsManager.GetNameForMission(s, m, EGameDifficulty.Hard, GameSettings.EStageType.BONUS), EKeyType.MISSION);
				m_vKeys.Add(MissionsManager.GetNameForMission(s, m, EGameDifficulty.Insane, GameSettings.EStageType.BONUS), EKeyType.MISSION);
				m_vKeys.Add(MissionsManager.GetNameForMission(s, m, EGameDifficulty.Nightmare, GameSettings.EStageType.BONUS), EKeyType.MISSION);
			}
		} // stages

		/// upgrades
		m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UShield"), EKeyType.UPGRADE);
		// Upgrade and card keys are stored in encrypted form; SendUpgrade and SendCard pass them
		// through Decrypt before the secure read.
		m_vKeys.Add(PlayerPrefsWrapper.Encrypt("USingle"), EKeyType.UPGRADE);
		m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UDouble"), EKeyType.UPGRADE);
		m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UMissile"), EKeyType.UPGRADE);
		m_vKeys.Add(PlayerPrefsWrapper.Encrypt("ULaser"), EKeyType.UPGRADE);
		m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UEShield"), EKeyType.UPGRADE);
		m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UMagnet"), EKeyType.UPGRADE);
		m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UMBomb"), EKeyType.UPGRADE);
		
		/// cards
		for(int c = 0; c < 24; c++)
		{
			// Card keys use 1 to 24, the same numbers as ECards, so key "CCard5" matches
			// HangarSpeedUpPH.
			m_vKeys.Add(PlayerPrefsWrapper.Encrypt("CCard" + (c + 1)), EKeyType.CARD);
		}
		
		InitAllStages();
		InitUpgrades();
		InitExtraStars();
		InitCards();

		// Subscribed only once, in Awake; each OK press on the mission panel applies that
		// difficulty's edited flags through EvBtnOkMissionsStatusPressed.
		_PanelMissions.EventBtnOkPressed += EvBtnOkMissionsStatusPressed;
	} // func

	#endregion

	#region STAGES
	#region NORMAL
	#region INIT
	/// <summary>
	/// Missing status keys are read as HIDE, so a fresh save shows every stage as hidden.
	/// </summary>
	private void InitAllStages()
	{
		for(int i = 1; i <= NUM_STAGES; i++)
		{
			InitStage("Stage " + i, (StageData.EStageStatus)PlayerPrefs.GetInt("Stage" + i + "Status", (int)StageData.EStageStatus.HIDE),i);
		}
		for(int i = 1; i <= TOTAL_NUM_BONUS_STAGES; i++)
		{
			BonusInitStage("Bonus" + i, (StageData.EStageStatus)PlayerPrefs.GetInt("StageB" + i + "Status", (int)StageData.EStageStatus.HIDE),i);
		}
	} // func

	/// <summary>
	/// Brings stages back to a fresh start: stage 1 UNLOCKED, every other normal and bonus stage
	/// HIDE, all missions cleared. It ends by redrawing the stage rows.
	/// </summary>
	private void ResetAllStages()
	{
		PlayerPrefs.SetInt("Stage" + 1 + "Status", (int)StageData.EStageStatus.UNLOCKED);
		LockAllMissions(1);
		for(int i = 2; i <= NUM_STAGES; i++)
		{
			PlayerPrefs.SetInt("Stage" + i + "Status", (int)StageData.EStageStatus.HIDE);
			LockAllMissions(i);
		}
		
		for(int i = 1; i <= TOTAL_NUM_BONUS_STAGES; i++)
		{
			PlayerPrefs.SetInt("StageB" + i + "Status", (int)StageData.EStageStatus.HIDE);
			BonusLockAllMissions(i);
		}

		InitAllStages();
	}

	private void InitStage(string strStageName, StageData.EStageStatus eStageState,int nStageNr)
	{
		InitStageStatus(eStageState, nStageNr);
		InitMissionsStatus(nStageNr);
	} // func
	
	private void BonusInitStage(string strStageName, StageData.EStageStatus eStageState,int nStageNr)
	{
		BonusInitStageStatus(eStageState, nStageNr);
		BonusInitMissionsStatus(nStageNr);
	} // func
	
	/// <summary>
	/// Shows the enum name as text, for example "COMPLETED", in the first child of
	/// BtnRoots/StageStatus in the stage's row.
	/// </summary>
	private void InitStageStatus(StageData.EStageStatus eStageState, int nStageNr)
	{
		_Stages[nStageNr - 1].transform.FindChild("BtnRoots").FindChild("StageStatus").GetChild(0).GetComponent<UnityEngine.UI.Text>().text = eStageState.ToString();
	} // func
	
	private void BonusInitStageStatus(StageData.EStageStatus eStageState, int nStageNr)
	{
		_BonusStages[nStageNr -1].transform.FindChild("BtnRoots").FindChild("StageStatus").GetChild(0).GetComponent<UnityEngine.UI.Text>().text = eStageState.ToString();
	} // func
	#endregion
	
	#region EVENTS
	/// <summary>
	/// Each press moves the stage to the next state in the cycle HIDE → UNLOCKED → COMPLETED → HIDE
	/// and saves it. Because the switch has no default, any other stored value is written back
	/// unchanged.
	/// </summary>
	public void EvBtnStageStatusPressed(int nStageNr)
	{
		StageData.EStageStatus eStageState = (StageData.EStageStatus)PlayerPrefs.GetInt("Stage" + nStageNr + "Status", (int)StageData.EStageStatus.HIDE);
		switch(eStageState)
		{
			case StageData.EStageStatus.HIDE:
				eStageState = StageData.EStageStatus.UNLOCKED;
				break;
			
			case StageData.EStageStatus.UNLOCKED:
				eStageState = StageData.EStageStatus.COMPLETED;
				break;
			
			case StageData.EStageStatus.COMPLETED:
				eStageState = StageData.EStageStatus.HIDE;
				break;
		}
		
		PlayerPrefs.SetInt("Stage" + nStageNr + "Status", (int)eStageState);
		
		InitStageStatus(eStageState, nStageNr);
	} // func

	public void EvBtnBonusStageStatusPressed(int nStageNr)
	{
		StageData.EStageStatus eStageState = (StageData.EStageStatus)PlayerPrefs.GetInt("StageB" + nStageNr + "Status", (int)StageData.EStageStatus.HIDE);
		switch(eStageState)
		{
			case StageData.EStageStatus.HIDE:
				eStageState = StageData.EStageStatus.UNLOCKED;
				break;
			
			case StageData.EStageStatus.UNLOCKED:
				eStageState = StageData.EStageStatus.COMPLETED;
				break;
			
			case StageData.EStageStatus.COMPLETED:
				eStageState = StageData.EStageStatus.HIDE;
				break;
		}
		
		PlayerPrefs.SetInt("StageB" + nStageNr + "Status", (int)eStageState);
		
		BonusInitStageStatus(eStageState, nStageNr);
	} // func

	/// <summary>
	/// Clears all 16 mission flags of the normal stage, then recounts them for the label.
	/// </summary>
	public void EvBtnNonePressed(int nStageNr)
	{
		LockAllMissions(nStageNr);
		InitMissionsStatus(nStageNr);
	} // func
	
	public void EvBtnNormalPressed(int nStageNr)
	{
		_PanelMissions.Show(nStageNr, EGameDifficulty.Default, GameSettings.EStageType.NORMAL);
	} // func
	
	public void EvBtnHardPressed(int nStageNr)
	{
		_PanelMissions.Show(nStageNr, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL);
	} // func
	
	public void EvBtnInsinePressed(int nStageNr)
	{
		_PanelMissions.Show(nStageNr, EGameDifficulty.Insane, GameSettings.EStageType.NORMAL);
	} // func
	
	public void EvBtnNightmarePressed(int nStageNr)
	{
		_PanelMissions.Show(nStageNr, EGameDifficulty.Nightmare, GameSettings.EStageType.NORMAL);
	} // func

	/// <summary>
	/// Marks all 16 missions of the normal stage done, so the label reads "Missions [4, 4, 4, 4]".
	/// </summary>
	public void EvBtnAllPressed(int nStageNr)
	{
		UnlockAllMissions(nStageNr);
		InitMissionsStatus(nStageNr);
	} // func
	#endregion
	#endregion
	#endregion

	#region MISSIONS
	#region NORMAL
	/// <summary>
	/// Counts the completed missions of each difficulty and shows the four counts in order Default,
	/// Hard, Insane, Nightmare. For example, all Default and one Hard mission give "Missions [4, 1,
	/// 0, 0]".
	/// </summary>
	private void InitMissionsStatus(int nStageNr)
	{
		int nNumDefault = 0;
		for(int i = 0; i < 4; i++)
		{
			if(GetMissionStatus(nStageNr, i, EGameDifficulty.Default, GameSettings.EStageType.NORMAL))
			{
				nNumDefault++;
			}
		}
		
		int nNumHard = 0;
		for(int i = 0; i < 4; i++)
		{
			if(GetMissionStatus(nStageNr, i, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL))
			{
				nNumHard++;
			}
		}
		
		int nNumInsane = 0;
		for(int i = 0; i < 4; i++)
		{
			if(GetMissionStatus(nStageNr, i, EGameDifficulty.Insane, GameSettings.EStageType.NORMAL))
			{
				nNumInsane++;
			}
		}
		
		int nNumNightmare = 0;
		for(int i = 0; i < 4; i++)
		{
			if(GetMissionStatus(nStageNr, i, EGameDifficulty.Nightmare, GameSettings.EStageType.NORMAL))
			{
				nNumNightmare++;
			}
		}
		
		_Stages[nStageNr - 1].transform.FindChild("BtnRoots").FindChild("MissionsStatus").GetComponent<UnityEngine.UI.Text>().text = "Missions [" + nNumDefault + ", " + nNumHard + ", " + nNumInsane + ", " + nNumNightmare + "]";
	} // func
	
	private void LockAllMissions(int nStage)
	{
		SetMissionsStatus(nStage, EGameDifficulty.Default, GameSettings.EStageType.NORMAL, false);
		SetMissionsStatus(nStage, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL, false);
		SetMissionsStatus(nStage, EGameDifficulty.Insane, GameSettings.EStageType.NORMAL, false);
		SetMissionsStatus(nStage, EGameDifficulty.Nightmare, GameSettings.EStageType.NORMAL, false);
	} // func
	
	private void UnlockAllMissions(int nStage)
	{
		SetMissionsStatus(nStage, EGameDifficulty.Default, GameSettings.EStageType.NORMAL, true);
		SetMissionsStatus(nStage, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL, true);
		SetMissionsStatus(nStage, EGameDifficulty.Insane, GameSettings.EStageType.NORMAL, true);
		SetMissionsStatus(nStage, EGameDifficulty.Nightmare, GameSettings.EStageType.NORMAL, true);
	} // func
	
	/// <summary>
	/// Gives all four missions of one difficulty the same flag.
	/// </summary>
	private void SetMissionsStatus(int nStage, EGameDifficulty eDifficulty, GameSettings.EStageType eStageType, bool bCompleted)
	{
		for(int i = 0; i < 4; i++)
		{
			SetMissionStatus(nStage, i, eDifficulty, eStageType, bCompleted);
		}
	} // func
	
	/// <summary>
	/// Copies per-mission flags; tCompleted must have at least 4 entries.
	/// </summary>
	private void SetMissionsStatus(int nStage, EGameDifficulty eDifficulty, GameSettings.EStageType eStageType, bool[] tCompleted)
	{
		for(int i = 0; i < 4; i++)
		{
			SetMissionStatus(nStage, i, eDifficulty, eStageType, tCompleted[i]);
		}
	} // func
	
	/// <summary>
	/// Stores 1 for done and 0 for not done under the name MissionsManager builds, through
	/// PlayerPrefsWrapper.
	/// </summary>
	private void SetMissionStatus(int nStage, int nMission, EGameDifficulty eDifficulty, GameSettings.EStageType eStageType, bool bCompleted)
	{
		string strMissionName = MissionsManager.GetNameForMission(nStage, nMission, eDifficulty, eStageType);
		PlayerPrefsWrapper.SetInt(strMissionName, bCompleted ? 1 : 0);
	} // func
	
	/// <summary>
	/// A mission counts as done only when its stored value is exactly 1; a missing key reads as 0
	/// and counts as not done.
	/// </summary>
	private bool GetMissionStatus(int nStage, int nMission, EGameDifficulty eDifficulty, GameSettings.EStageType eStageType)
	{
		string strMissionName = MissionsManager.GetNameForMission(nStage, nMission, eDifficulty, eStageType);
		return (PlayerPrefsWrapper.GetInt(strMissionName, 0) == 1);
	} // func
	#endregion

	#region BONUS
	public void EvBtnBonusNonePressed(int nStageNr)
	{
		BonusLockAllMissions(nStageNr);
		BonusInitMissionsStatus(nStageNr);
	} // func
	
	public void EvBtnBonusNormalPressed(int nStageNr)
	{
		_PanelMissions.Show(nStageNr, EGameDifficulty.Default, GameSettings.EStageType.BONUS);
	} // func
	
	public void EvBtnBonusHardPressed(int nStageNr)
	{
		_PanelMissions.Show(nStageNr, EGameDifficulty.Hard, GameSettings.EStageType.BONUS);
	} // func
	
	public void EvBtnBonusInsinePressed(int nStageNr)
	{
		_PanelMissions.Show(nStageNr, EGameDifficulty.Insane, GameSettings.EStageType.BONUS);
	} // func
	
	public void EvBtnBonusNightmarePressed(int nStageNr)
	{
		_PanelMissions.Show(nStageNr, EGameDifficulty.Nightmare, GameSettings.EStageType.BONUS);
	} // func
	
	public void EvBtnBonusAllPressed(int nStageNr)
	{
		BonusUnlockAllMissions(nStageNr);
		BonusInitMissionsStatus(nStageNr);
	} // func
	#endregion

	/// <summary>
	/// Applies the flags from the mission panel and keeps the difficulties consistent. If any
	/// mission on a difficulty is done, every lower difficulty is filled completely. If not all of
	/// them are done, every higher difficulty is cleared.
	/// </summary>
	private void EvBtnOkMissionsStatusPressed(int nStageNr, EGameDifficulty eDifficulty, GameSettings.EStageType eStageType, bool[] tMissionsStatus)
	{
		// Both tests read indexes 0 to 3, so the panel's array needs at least four entries.
		bool bSomeCompleted = (tMissionsStatus[0] || tMissionsStatus[1] || tMissionsStatus[2] || tMissionsStatus[3]);
		bool bAllCompleted = (tMissionsStatus[0] && tMissionsStatus[1] && tMissionsStatus[2] && tMissionsStatus[3]);
		
		// Example: Hard with [true, false, false, false] gives some=true and all=false. That
		// clears Nightmare and Insane, fills Default, and writes the array to Hard, so the label
		// becomes "Missions [4, 1, 0, 0]".
		switch(eDifficulty)
		{
			case EGameDifficulty.Nightmare:
			{
				if(bSomeCompleted)
				{
					SetMissionsStatus(nStageNr, EGameDifficulty.Insane, eStageType, true);
					SetMissionsStatus(nStageNr, EGameDifficulty.Hard, eStageType, true);
					SetMissionsStatus(nStageNr, EGameDifficulty.Default, eStageType, true);
				}
				break;
			}
			
			case EGameDifficulty.Insane:
			{
				// Nightmare has no higher difficulty to clear, and Default has no lower one to
				// fill, so those cases each run only one of the two rules.
				if(!bAllCompleted)
				{
					SetMissionsStatus(nStageNr, EGameDifficulty.Nightmare, eStageType, false);
				}
				
				if(bSomeCompleted)
				{
					SetMissionsStatus(nStageNr, EGameDifficulty.Hard, eStageType, true);
					SetMissionsStatus(nStageNr, EGameDifficulty.Default, eStageType, true);
				}
				break;
			}
			
			case EGameDifficulty.Hard:
			{
				if(!bAllCompleted)
				{
					SetMissionsStatus(nStageNr, EGameDifficulty.Nightmare, eStageType, false);
					SetMissionsStatus(nStageNr, EGameDifficulty.Insane, eStageType, false);
				}
				
				if(bSomeCompleted)
				{
					SetMissionsStatus(nStageNr, EGameDifficulty.Default, eStageType, true);
				}
				break;
			}
			
			case EGameDifficulty.Default:
			{
				if(!bAllCompleted)
				{
					SetMissionsStatus(nStageNr, EGameDifficulty.Nightmare, eStageType, false);
					SetMissionsStatus(nStageNr, EGameDifficulty.Insane, eStageType, false);
					SetMissionsStatus(nStageNr, EGameDifficulty.Hard, eStageType, false);
				}
				break;
			}
		}
		
		// The switch never writes the chosen difficulty itself, so this line alone stores exactly
		// what the panel sent.
		SetMissionsStatus(nStageNr, eDifficulty, eStageType, tMissionsStatus);
		// The stage is marked COMPLETED on every OK press, even when all four flags are false.
		PlayerPrefs.SetInt(GameSettings.GetStageStatusPrefix(eStageType) + nStageNr + "Status", (int)StageData.EStageStatus.COMPLETED);
		
		// Only the row of the edited stage type is redrawn.
		if(eStageType == GameSettings.EStageType.NORMAL)
		{
			InitMissionsStatus(nStageNr);
			InitStageStatus(StageData.EStageStatus.COMPLETED, nStageNr);
		}
		else
		{
			BonusInitMissionsStatus(nStageNr);
			BonusInitStageStatus(StageData.EStageStatus.COMPLETED, nStageNr);
		}
	}
	
	#region BONUS
	/// <summary>
	/// Bonus version of InitMissionsStatus; it reads the BONUS mission names and writes to the
	/// _BonusStages row.
	/// </summary>
	private void BonusInitMissionsStatus(int nStageNr)
	{
		int nNumDefault = 0;
		for(int i = 0; i < 4; i++)
		{
			if(GetMissionStatus(nStageNr, i, EGameDifficulty.Default, GameSettings.EStageType.BONUS))
			{
				nNumDefault++;
			}
		}
		
		int nNumHard = 0;
		for(int i = 0; i < 4; i++)
		{
			if(GetMissionStatus(nStageNr, i, EGameDifficulty.Hard, GameSettings.EStageType.BONUS))
			{
				nNumHard++;
			}
		}
		
		int nNumInsane = 0;
		for(int i = 0; i < 4; i++)
		{
			if(GetMissionStatus(nStageNr, i, EGameDifficulty.Insane, GameSettings.EStageType.BONUS))
			{
				nNumInsane++;
			}
		}
		
		int nNumNightmare = 0;
		for(int i = 0; i < 4; i++)
		{
			if(GetMissionStatus(nStageNr, i, EGameDifficulty.Nightmare, GameSettings.EStageType.BONUS))
			{
				nNumNightmare++;
			}
		}
		
		_BonusStages[nStageNr -1].transform.FindChild("BtnRoots").FindChild("MissionsStatus").GetComponent<UnityEngine.UI.Text>().text = "Missions [" + nNumDefault + ", " + nNumHard + ", " + nNumInsane + ", " + nNumNightmare + "]";
	} // func
	
	private void BonusLockAllMissions(int nStage)
	{
		SetMissionsStatus(nStage, EGameDifficulty.Default, GameSettings.EStageType.BONUS, false);
		SetMissionsStatus(nStage, EGameDifficulty.Hard, GameSettings.EStageType.BONUS, false);
		SetMissionsStatus(nStage, EGameDifficulty.Insane, GameSettings.EStageType.BONUS, false);
		SetMissionsStatus(nStage, EGameDifficulty.Nightmare, GameSettings.EStageType.BONUS, false);
	} // func
	
	private void BonusUnlockAllMissions(int nStage)
	{
		SetMissionsStatus(nStage, EGameDifficulty.Default, GameSettings.EStageType.BONUS, true);
		SetMissionsStatus(nStage, EGameDifficulty.Hard, GameSettings.EStageType.BONUS, true);
		SetMissionsStatus(nStage, EGameDifficulty.Insane, GameSettings.EStageType.BONUS, true);
		SetMissionsStatus(nStage, EGameDifficulty.Nightmare, GameSettings.EStageType.BONUS, true);
	} // func
	#endregion
	#endregion
	
	#region UPGRADES
	/// <summary>
	/// Each slider shows a secure upgrade level; a missing level reads as -1.
	/// </summary>
	private void InitUpgrades()
	{
		transform.FindChild("PanelSettings").FindChild("Upgrades").FindChild("UpgradeShield").GetComponent<UnityEngine.UI.Slider>().value = PlayerPrefsWrapper.GetIntSecure("UShield", -1);
		transform.FindChild("PanelSettings").FindChild("Upgrades").FindChild("UpgradeSingleShot").GetComponent<UnityEngine.UI.Slider>().value = PlayerPrefsWrapper.GetIntSecure("USingle", -1);
		transform.FindChild("PanelSettings").FindChild("Upgrades").FindChild("UpgradeDoubleShot").GetComponent<UnityEngine.UI.Slider>().value = PlayerPrefsWrapper.GetIntSecure("UDouble", -1);
		transform.FindChild("PanelSettings").FindChild("Upgrades").FindChild("UpgradeMagnet").GetComponent<UnityEngine.UI.Slider>().value = PlayerPrefsWrapper.GetIntSecure("UMagnet", -1);
		transform.FindChild("PanelSettings").FindChild("Upgrades").FindChild("UpgradeMissiles").GetComponent<UnityEngine.UI.Slider>().value = PlayerPrefsWrapper.GetIntSecure("UMissile", -1);
		transform.FindChild("PanelSettings").FindChild("Upgrades").FindChild("UpgradeEShield").GetComponent<UnityEngine.UI.Slider>().value = PlayerPrefsWrapper.GetIntSecure("UEShield", -1);
		transform.FindChild("PanelSettings").FindChild("Upgrades").FindChild("UpgradeLaser").GetComponent<UnityEngine.UI.Slider>().value = PlayerPrefsWrapper.GetIntSecure("ULaser", -1);
		transform.FindChild("PanelSettings").FindChild("Upgrades").FindChild("UpgradeMBomb").GetComponent<UnityEngine.UI.Slider>().value = PlayerPrefsWrapper.GetIntSecure("UMBomb", -1);
	} // func

	/// <summary>
	/// Fresh upgrade state: the shield at level 0, all other upgrades at -1. The sliders are then
	/// refreshed.
	/// </summary>
	private void ResetUpgrades()
	{
		PlayerPrefsWrapper.SetIntSecure("UShield", 0);
		PlayerPrefsWrapper.SetIntSecure("USingle", -1);
		PlayerPrefsWrapper.SetIntSecure("UDouble", -1);
		PlayerPrefsWrapper.SetIntSecure("UMagnet", -1);
		PlayerPrefsWrapper.SetIntSecure("UMissile", -1);
		PlayerPrefsWrapper.SetIntSecure("UEShield", -1);
		PlayerPrefsWrapper.SetIntSecure("ULaser", -1);
		PlayerPrefsWrapper.SetIntSecure("UMBomb", -1);
		InitUpgrades();
	} // func

	#region EVENTS
	/// <summary>
	/// The slider's float value is rounded to the nearest whole number before it is saved and shown
	/// in the slider's "Value" child, so the saved level and the text always match.
	/// </summary>
	public void EvUpgradeShieldChanged(UnityEngine.UI.Slider coSlider)
	{
		PlayerPrefsWrapper.SetIntSecure("UShield", Mathf.RoundToInt(coSlider.value));
		coSlider.transform.FindChild("Value").GetComponent<UnityEngine.UI.Text>().text = Mathf.RoundToInt(coSlider.value).ToString();
	} // func
	
	public void EvUpgradeSShotChanged(UnityEngine.UI.Slider coSlider)
	{
		PlayerPrefsWrapper.SetIntSecure("USingle", Mathf.RoundToInt(coSlider.value));
		coSlider.transform.FindChild("Value").GetComponent<UnityEngine.UI.Text>().text = Mathf.RoundToInt(coSlider.value).ToString();
	} // func
	
	public void EvUpgradeDShotChanged(UnityEngine.UI.Slider coSlider)
	{
		PlayerPrefsWrapper.SetIntSecure("UDouble", Mathf.RoundToInt(coSlider.value));
		coSlider.transform.FindChild("Value").GetComponent<UnityEngine.UI.Text>().text = Mathf.RoundToInt(coSlider.value).ToString();
	} // func
	
	public void EvUpgradeMissileChanged(UnityEngine.UI.Slider coSlider)
	{
		PlayerPrefsWrapper.SetIntSecure("UMissile", Mathf.RoundToInt(coSlider.value));
		coSlider.transform.FindChild("Value").GetComponent<UnityEngine.UI.Text>().text = Mathf.RoundToInt(coSlider.value).ToString();
	} // func
	
	public void EvUpgradeEShieldChanged(UnityEngine.UI.Slider coSlider)
	{
		PlayerPrefsWrapper.SetIntSecure("UEShield", Mathf.RoundToInt(coSlider.value));
		coSlider.transform.FindChild("Value").GetComponent<UnityEngine.UI.Text>().text = Mathf.RoundToInt(coSlider.value).ToString();
	} // func
	
	public void EvUpgradeLaserChanged(UnityEngine.UI.Slider coSlider)
	{
		PlayerPrefsWrapper.SetIntSecure("ULaser", Mathf.RoundToInt(coSlider.value));
		coSlider.transform.FindChild("Value").GetComponent<UnityEngine.UI.Text>().text = Mathf.RoundToInt(coSlider.value).ToString();
	} // func
	
	public void EvUpgradeMagnetChanged(UnityEngine.UI.Slider coSlider)
	{
		PlayerPrefsWrapper.SetIntSecure("UMagnet", Mathf.RoundToInt(coSlider.value));
		coSlider.transform.FindChild("Value").GetComponent<UnityEngine.UI.Text>().text = Mathf.RoundToInt(coSlider.value).ToString();
	} // func
	
	public void EvUpgradeMBombChanged(UnityEngine.UI.Slider coSlider)
	{
		PlayerPrefsWrapper.SetIntSecure("UMBomb", Mathf.RoundToInt(coSlider.value));
		coSlider.transform.FindChild("Value").GetComponent<UnityEngine.UI.Text>().text = Mathf.RoundToInt(coSlider.value).ToString();
	} // func
	#endregion

	#endregion

	#region STARS
	/// <summary>
	/// Redraws the star label from the in-memory counter only; nothing is read from saved data.
	/// </summary>
	private void InitExtraStars()
	{
		transform.FindChild("PanelSettings").FindChild("Stars").FindChild("NumStars").GetComponent<UnityEngine.UI.Text>().text = "Num Extra Stars: " + m_nExtraStars;
	} // func

	private void ResetExtraStars()
	{
		m_nExtraStars = 0;
		InitExtraStars();
	} // func

	#region EVENTS
	/// <summary>
	/// Each press adds 5000, so three presses show "Num Extra Stars: 15000".
	/// </summary>
	public void EvBtnPlus5000StarsPressed()
	{
		m_nExtraStars += 5000;
		InitExtraStars();
	} // func

	public void EvBtnZeroStarsPressed()
	{
		m_nExtraStars = 0;
		InitExtraStars();
	} // func
	#endregion
	#endregion

	#region CARDS
	/// <summary>
	/// The label reads "number. name:count"; for example HangarSpeedUpPH with two saved copies
	/// shows "5. HangarSpeedUpPH:2".
	/// </summary>
	private void InitCards()
	{
		transform.FindChild("PanelSettings").FindChild("Cards").FindChild("BtnSelectedCard").FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = ((int)m_eSelectedCard).ToString() + ". " + m_eSelectedCard.ToString () + ":" + PlayerPrefsWrapper.GetIntSecure("CCard" + (int)m_eSelectedCard, 0);
	} // func

	/// <summary>
	/// Sets to zero only the cards listed in _AllCards; secure counts for card numbers missing from
	/// that array stay as they are.
	/// </summary>
	private void ResetCards()
	{
		for(int i = 0; i < _AllCards.Length; i++)
		{
			PlayerPrefsWrapper.SetIntSecure("CCard" + (int)_AllCards[i]._Card, 0);
		}
		InitCards();
	} // func

	#region EVENTS
	/// <summary>
	/// Steps to the next card and wraps from the last one, 24, back to 1.
	/// </summary>
	public void EvBtnSelectedCardPressed()
	{
		if(m_eSelectedCard == ECards.ShipExtraTexture)
		{
			m_eSelectedCard = ECards.HangarExtraSpaceN;
		}
		else
		{
			m_eSelectedCard = m_eSelectedCard + 1;
		}
		InitCards();
	} // func

	/// <summary>
	/// Linear search of the inspector list; the first matching entry wins.
	/// </summary>
	private int GetMaxCardMaxNumber(ECards eCard)
	{
		for(int i = 0; i < _AllCards.Length; i++)
		{
			if(_AllCards[i]._Card == eCard)
			{
				return _AllCards[i]._MaxNumber;
			}
		}
		
		// A card missing from _AllCards gets a limit of 0, so the plus button can never raise it.
		return 0;
	} // func

	public void EvBtnPlusCard()
	{
		// The count goes up by 1 only while it is below the card's limit; at the limit the press
		// just redraws the label.
		if(PlayerPrefsWrapper.GetIntSecure("CCard" + (int)m_eSelectedCard, 0) < GetMaxCardMaxNumber(m_eSelectedCard))
		{
			PlayerPrefsWrapper.SetIntSecure("CCard" + (int)m_eSelectedCard, PlayerPrefsWrapper.GetIntSecure("CCard" + (int)m_eSelectedCard, 0) + 1);
		}
		
		InitCards();
	} // func

	/// <summary>
	/// The count goes down by 1 but never below 0.
	/// </summary>
	public void EvBtnMinusCard()
	{
		if(PlayerPrefsWrapper.GetIntSecure("CCard" + (int)m_eSelectedCard, 0) > 0)
		{
			PlayerPrefsWrapper.SetIntSecure("CCard" + (int)m_eSelectedCard, PlayerPrefsWrapper.GetIntSecure("CCard" + (int)m_eSelectedCard, 0) - 1);
		}
		
		InitCards();
	} // func
	#endregion
	#endregion

	#region HEROKU
	private void InitHeroku()
	{
		transform.FindChild("Heroku").FindChild("InputField").GetComponent<UnityEngine.UI.InputField>().text = m_strPlayerID;
	} // func

	#region EVENTS
	/// <summary>
	/// Runs on every edit of the field and keeps the latest text as the player ID.
	/// </summary>
	public void EvInputFieldChanged()
	{
		m_strPlayerID = transform.FindChild("PanelSettings").FindChild("Heroku").FindChild("InputField").GetComponent<UnityEngine.UI.InputField>().text;
	} // func

	/// <summary>
	/// Sending needs a non-empty player ID. With one, the map is built first and then posted;
	/// without one, only the status line changes.
	/// </summary>
	public void EvBtnSendPressed()
	{
		print("EvBtnSendPressed -> " + m_strPlayerID);
		if(!string.IsNullOrEmpty(m_strPlayerID))
		{
			SetStatus("Sending...");
			
			PrepareDataForHeroku();
			SendDataToHeroku();
		}
		else
		{
			SetStatus("Player ID Not Correct!");
		}
	} // func
	#endregion

	private void SetStatus(string strStatus)
	{
		transform.FindChild("PanelSettings").FindChild("Heroku").FindChild("Status").GetComponent<UnityEngine.UI.Text>().text = "Status: " + strStatus;
	} // func

	#region PREPARE FOR HEROKU
	/// <summary>
	/// Rebuilds the upload map from scratch. Keys missing from the save are left out rather than
	/// sent as zero. The star entry is always added, so the map is never empty afterwards.
	/// </summary>
	public void PrepareDataForHeroku()
	{
		m_vDataForCloud.Clear();

		// Load Data
		Dictionary<string, EKeyType>.Enumerator eIt = m_vKeys.GetEnumerator();
		while(eIt.MoveNext())
		{
			// Stage and mission keys are read as plain ints, while upgrade and card keys are read
			// through the secure wrapper.
			switch(eIt.Current.Value)
			{
				case EKeyType.INT:		SendInt(eIt.Current.Key);		break;
				case EKeyType.FLOAT:	SendFloat(eIt.Current.Key);		break;
				case EKeyType.STAGE:	SendStage(eIt.Current.Key);		break;
				case EKeyType.MISSION:	SendMission(eIt.Current.Key);	break;
				case EKeyType.UPGRADE:	SendUpgrade(eIt.Current.Key);	break;
				case EKeyType.CARD:		SendCard(eIt.Current.Key);		break;
			} // switch
		} // while ... player pref keys

		SendExtraCoins();
	} // func

	/// <summary>
	/// The key's value is copied to the map only when PlayerPrefs has the key.
	/// </summary>
	protected void SendInt(string strKey)
	{
		if(PlayerPrefs.HasKey(strKey))
		{
			int nValue = PlayerPrefs.GetInt(strKey, 0);
			SetIntForCloud(strKey, nValue);
		}
	} // func

	/// <summary>
	/// Stores the value as text and overwrites any earlier entry, so the same key can never be
	/// added twice.
	/// </summary>
	public void SetIntForCloud(string strKey, int nVal)
	{
		if(m_vDataForCloud.ContainsKey(strKey))
		{
			m_vDataForCloud[strKey] = nVal.ToString();
		}
		else
		{
			m_vDataForCloud.Add(strKey, nVal.ToString());
		}
	} // func

	protected void SendIntSecure(string strKey)
	{
		if(PlayerPrefsWrapper.HasKeySecure(strKey))
		{
			int nValue = PlayerPrefsWrapper.GetIntSecure(strKey, 0);
			SetIntForCloud(strKey, nValue);
		}
	} // func

	protected void SendFloat(string strKey)
	{
		if(PlayerPrefs.HasKey(strKey))
		{
			float fValue = PlayerPrefs.GetFloat(strKey, 0.0f);
			SetFloatForCloud(strKey, fValue);
		}
	} // func

	public void SetFloatForCloud(string strKey, float fVal)
	{
		if(m_vDataForCloud.ContainsKey(strKey))
		{
			m_vDataForCloud[strKey] = fVal.ToString();
		}
		else
		{
			m_vDataForCloud.Add(strKey, fVal.ToString());
		}
	} // func

	protected void SendFloatSecure(string strKey)
	{
		if(PlayerPrefsWrapper.HasKeySecure(strKey))
		{
			float fValue = PlayerPrefsWrapper.GetFloatSecure(strKey, 0.0f);
			SetFloatForCloud(strKey, fValue);
		}
	} // func

	public void SetStringForCloud(string strKey, string strVal)
	{
		if(m_vDataForCloud.ContainsKey(strKey))
		{
			m_vDataForCloud[strKey] = strVal;
		}
		else
		{
			m_vDataForCloud.Add(strKey, strVal);
		}
	} // func

	protected void SendStage(string strKey)
	{
		SendInt(strKey);
	}// func

	protected void SendMission(string strKey)
	{
		SendInt(strKey);
	} // func

	/// <summary>
	/// The map key stays encrypted; the value is the decrypted key's secure level, turned into a
	/// string and then encrypted.
	/// </summary>
	protected void SendUpgrade(string strKey)
	{
		if(PlayerPrefsWrapper.HasKey(strKey))
		{
			SetStringForCloud(strKey, PlayerPrefsWrapper.Encrypt(PlayerPrefsWrapper.GetIntSecure(PlayerPrefsWrapper.Decrypt(strKey), 0).ToString()));
		}
	} // func

	protected void SendCard(string strKey)
	{
		if(PlayerPrefsWrapper.HasKey(strKey))
		{
			SetStringForCloud(strKey, PlayerPrefsWrapper.Encrypt(PlayerPrefsWrapper.GetIntSecure(PlayerPrefsWrapper.Decrypt(strKey), 0).ToString()));
		}
	} // func

	/// <summary>
	/// Sends the in-memory star count, encrypted, under an encrypted key; the value is 0 unless the
	/// star buttons were used.
	/// </summary>
	protected void SendExtraCoins()
	{
		SetStringForCloud(PlayerPrefsWrapper.Encrypt("ExtraStars"), PlayerPrefsWrapper.Encrypt(m_nExtraStars.ToString()));
	} // func
	#endregion

	/// <summary>
	/// The map is JSON-encoded once as the "refund_data" string and then again inside the outer
	/// object with "uid". The result arrives later through the callback.
	/// </summary>
	public void SendDataToHeroku()
	{
		if(m_vDataForCloud.Count > 0)
		{
			Debug.Log("SendDataToHeroku -> " + Json.encode(m_vDataForCloud));

			Hashtable hPostData = new Hashtable();
			hPostData.Add("uid", m_strPlayerID);
			// refund_data goes in as a JSON string nested inside the outer JSON, not as an inner
			// object.
			hPostData.Add("refund_data", Json.encode(m_vDataForCloud));

			NetTransporter.SendData("set_refund", Json.encode(hPostData),
			(bool success, string data) =>
			{
				SetStatus (success ? "Success." : "Failed.");
				Debug.Log(success ? "Success." : "Failed.");
				// Only a successful reply wipes the local progress and the player ID; after a
				// failure everything stays as it was, so the send can be repeated.
				if(success)
				{
					ResetData();
				}
				return;
			}, false);
		}
	} // func

	/// <summary>
	/// Sets stages, upgrades, stars and cards back to their fresh defaults and clears the stored
	/// player ID.
	/// </summary>
	private void ResetData()
	{
		m_strPlayerID = string.Empty;
		
		ResetAllStages();
		ResetUpgrades();
		ResetExtraStars();
		ResetCards();
	} // func
	#endregion
	
	/// <summary>
	/// Calls to this method are removed at compile time unless the DEBUG_REFUND symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_REFUND")]
	public static void Log(string strLog)
	{
		Debug.Log(strLog);
	} // func

	/// <summary>
	/// Editor context-menu action that rebuilds both stage arrays from the PanelSettings children
	/// named "Stage{n}Status" and "BonusStage{n}Status", so array index n-1 holds the row for stage
	/// n.
	/// </summary>
	[ContextMenu("Init Stages")]
	private void InitStages()
	{
		_Stages = new GameObject[NUM_STAGES];
		for(int i = 0; i < NUM_STAGES; i++)
		{
			_Stages[i] = transform.FindChild("PanelSettings").FindChild("Stage" + (i+1) + "Status").gameObject;
		}
		
		_BonusStages = new GameObject[TOTAL_NUM_BONUS_STAGES];
		for(int i = 0; i < TOTAL_NUM_BONUS_STAGES; i++)
		{
			_BonusStages[i] = transform.FindChild("PanelSettings").FindChild("BonusStage" + (i+1) + "Status").gameObject;
		}
	} // func
}
