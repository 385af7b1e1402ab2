using UnityEngine;
using System.Collections;

[System.Serializable]
public class StageData
{
	public enum EStageStatus
	{
		HIDE        = 0,
		UNLOCKED    = 1,
		COMPLETED   = 2
	}
	
	
	public Transform        _Root;
	public Renderer         _BkgLeft;
    public TButton	        _Button;

    public GameObject       _Locked;
    public GameObject       _LockedSelected;

    public GameObject       _LockedIcon;

    public Renderer	        _Line;
    
    public GameObject	    _Marker;
    public GameObject	    _FxSelected;

    protected GameObject        m_GOExclamationMark     = null;
    protected GameObject        m_GOJustUnlockedFx      = null;

	protected bool 				m_bCompleted 			= false;
    protected bool              m_bUnlocked             = false;
    protected bool              m_bJustUnlocked         = false;
    protected bool 				m_bSelected 			= false;

    protected bool              m_bBtnHardPressed       = false;
    protected bool              m_bBtnInsinePressed     = false;
    protected bool              m_bBtnNightmarePressed  = false;
    protected bool              m_bExclamationMarkVisible = false;

    protected int               m_nStageNumber          = 1;
    protected GameSettings.EStageType m_eStageType      = GameSettings.EStageType.NORMAL;
    protected string            m_sSelectedStageName    = "1";

    protected DialogSelectStage m_CODialogSelectStage   = null;

    protected GameObject        m_GOBtnOnTouchDown      = null;

    public virtual bool         CanStartStage           { get { return m_bUnlocked; } }
    public bool                 Completed               { get { return m_bCompleted; } set { m_bCompleted = value; } }

    public virtual bool         Selected                { get 
                                                          {
#if UNITY_EDITOR
                                                              if (null == _Marker)
                                                                  return false;
#endif
                                                              return (_Marker.activeSelf || _LockedSelected.activeSelf); 
                                                          } 
                                                          set
                                                          {
                                                              if (Unlocked)
                                                              {
                                                                  _Marker.SetActive(value);
                                                                  FxSelectedEnabled = value;
                                                              }
                                                              else
                                                              {
                                                                  _LockedSelected.SetActive(value);
                                                                  _Locked.SetActive(!value);
                                                              }
                                                          } 
                                                        }

    public bool                 FxSelectedEnabled       { set 
                                                          {
                                                              ParticleSystem[] ceParticleSystems = _FxSelected.GetComponentsInChildren<ParticleSystem>();
                                                              for (int i = 0; i < ceParticleSystems.Length; ++i)
                                                              {
                                                                  if (value)
                                                                      ceParticleSystems[i].Play();
                                                                  else
                                                                      ceParticleSystems[i].Stop();
                                                              }
                                                          } 
                                                        }

	public bool 				Unlocked				{ get { return GameSettings.UnlockAll ? true : m_bUnlocked; } set { m_bUnlocked = value; } }

    public bool                 JustUnlocked            { get { return m_bJustUnlocked; } set { m_bJustUnlocked = value; } }

	[HideInInspector]
	public int[,] _MissionsComplete = new int[4, 4];

	public bool AllMissionsCompleted(EGameDifficulty eDifficulty)
	{
		for (int nIndex = 0; nIndex < 4; ++nIndex)
		{
			if (_MissionsComplete[nIndex, (int)eDifficulty] == 0)
				return false;
		}
		return true;
	}
	
	public bool HardUnlocked
	{
		get{return AllMissionsCompleted(EGameDifficulty.Default);}
	}
	
	public bool InsineUnlocked
	{
		get{return AllMissionsCompleted(EGameDifficulty.Hard);}
	}
	
	public bool NightmareUnlocked
	{  
		get{return AllMissionsCompleted(EGameDifficulty.Insane) &&
		           PlayerPrefsWrapper.GetInt("ShowNightmareUnlocked", 1) == 0 &&
		           PlayerPrefsWrapper.GetInt("Stage8Status", 0) == 2;}
	}
	
	public bool BtnHardPressed
	{
		get
		{
			return m_bBtnHardPressed;
		}
		
		set
		{
			m_bBtnHardPressed = value;
			PlayerPrefsWrapper.SetInt("Btn_Hard_St" + m_sSelectedStageName, value ? 1 : 0);
		}
	}

    public bool BtnInsinePressed
    {
        get
        {
            return m_bBtnInsinePressed;
        }

        set
        {
            m_bBtnInsinePressed = value;
            PlayerPrefsWrapper.SetInt("Btn_Insine_St" + m_sSelectedStageName, value ? 1 : 0);
        }
    }

    public bool BtnNightmarePressed
    {
        get
        {
            return m_bBtnNightmarePressed;
        }

        set
        {
            m_bBtnNightmarePressed = value;
            PlayerPrefsWrapper.SetInt("Btn_Nightmare_St" + m_sSelectedStageName, value ? 1 : 0);
        }
    }

    public virtual bool IconLockedVisible
    {
        get
        {
            return _Locked.activeSelf;
        }

        set
        {
            _Locked.SetActive(value);
        }
    }

    public int                  SelectedStageIndex  { get { return m_nStageNumber - 1; } }

    public bool                 ExclamationMarkVisible  { get { return m_bExclamationMarkVisible; } 
                                                          set 
                                                          {
                                                              m_bExclamationMarkVisible = value;
                                                              PlayerPrefsWrapper.SetInt(GameSettings.GetStageStatusPrefix(m_eStageType) + "ExVisibleStage" + m_nStageNumber, 
                                                                                        value ? 1 : 0);

                                                              if (m_GOExclamationMark)
                                                                  m_GOExclamationMark.SetActive(value);
                                                          } 
                                                        }

    public void SetMarkerUnlockedVisible(bool bVisible, GameObject goPrefab)
    {
        if (!m_GOExclamationMark)
        {
            m_GOExclamationMark = Object.Instantiate(goPrefab, _Button.transform.position + goPrefab.transform.position, Quaternion.identity) as GameObject;
            m_GOExclamationMark.transform.parent = _Button.transform;
        }
        
        m_GOExclamationMark.SetActive( bVisible );
	}

	public bool GetMarkerUnlockedVisible()
	{
		return m_GOExclamationMark && m_GOExclamationMark.activeSelf;
	}

    public virtual bool  IsUnlockedByPoll       { get { return false; } }

    public virtual int   NumMedalsToUnlock      { get { return 0; } }
    public virtual int   NumVotesToUnlock       { get { return 0; } }
    public virtual bool  SufficientNumVotes     { get { return true; } }

    public int GetMultiplier(EGameDifficulty eDifficulty)
    {
        int nMult = 0;

        switch(eDifficulty)
        {
        case EGameDifficulty.Default:
            nMult   = 1;
            break;
        case EGameDifficulty.Hard:
            nMult = 6;
            break;
        case EGameDifficulty.Insane:
            nMult = 11;
            break;
        case EGameDifficulty.Nightmare:
            nMult = 16;
            break;
        }

        for (int nCurrMis = 0; nCurrMis < 4; ++nCurrMis)
            nMult += IsMissionCompleted(nCurrMis, eDifficulty) ? 1 : 0;

        return nMult;
    }
    

	
	public virtual void ClearJustCompleted(int nMissionIndex, EGameDifficulty eDifficulty)
	{

	}
	
	public bool IsMissionCompleted(int nMissionIndex, EGameDifficulty eDifficulty)
	{
		return   _MissionsComplete[nMissionIndex, (int)eDifficulty] > 0;
	}
	
	public bool IsMissionJustCompleted(int nMissionIndex, EGameDifficulty eDifficulty)
	{
		return _MissionsComplete[nMissionIndex, (int)eDifficulty] == 2;
	}
	
	public bool IsMissionJustCompleted(EGameDifficulty eDifficulty)
	{
		for (int nMissionIndex = 0; nMissionIndex < 4; ++nMissionIndex)
		{
			if (IsMissionJustCompleted(nMissionIndex, eDifficulty))
				return true;
			
		}
		return false;
	}
    
    public virtual void ShowSmallMedalsRows()
    {

    }

    public virtual void Init(int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType)
    {
        m_GOBtnOnTouchDown  = _Button._GameObjectOnTouchDown;
        m_CODialogSelectStage = coDialog;

        m_nStageNumber = nSelectedStage;
        m_eStageType = eStageType;
        m_sSelectedStageName = GameSettings.GetStageStatusPrefix(eStageType) + nSelectedStage + "Status";

        m_bExclamationMarkVisible = (PlayerPrefsWrapper.GetInt(
                                    GameSettings.GetStageStatusPrefix(eStageType) + "ExVisibleStage" + m_nStageNumber, 0) == 1);

        if (m_bExclamationMarkVisible) 
            CreateExclamationMark(coDialog._FxStageUnlocked);
    }

    public virtual void SetUnlocked(bool bUnlocked, Color vNotSelected, Color vSelected)
    {
        m_bSelected = bUnlocked;
    }

	public bool GetSelected()
	{
		return m_bSelected;
	}

    public virtual void SetProgressUnlockVisible(bool bVisible, float fProgress)
    {

    }
	
	public virtual void SetProgress(float fProgress)
	{

	}

    public virtual void SetJustUnlocked()
    {

    }

    public void HideExclamationMark()
    {
        if(m_GOExclamationMark)
            m_GOExclamationMark.SetActive(false);
    }

    public void ShowExclamationMark()
    {
        if (m_GOExclamationMark)
            m_GOExclamationMark.SetActive(true);
    }

    public void HideJustUnlockedFx()
    {
        if (m_GOJustUnlockedFx)
            m_GOJustUnlockedFx.SetActive(false);
    }

    public void CreateExclamationMark(GameObject goPrefab)
    {
        if (m_GOExclamationMark)
            Object.Destroy(m_GOExclamationMark);

        m_GOExclamationMark = Object.Instantiate(goPrefab, _Button.transform.position + goPrefab.transform.position, Quaternion.identity) as GameObject;
        m_GOExclamationMark.transform.parent = _Root;
    }

    public void CreateFxJustUnlocked(GameObject goPrefab, System.Action EventDestroyed)
    {
        if (m_GOJustUnlockedFx)
            Object.Destroy(m_GOJustUnlockedFx);

        m_GOJustUnlockedFx = Object.Instantiate(goPrefab, _Button.transform.position + goPrefab.transform.position, Quaternion.identity) as GameObject;
        m_GOJustUnlockedFx.transform.parent = _Root;

        m_GOJustUnlockedFx.GetComponent<FxNoEmitDestroy>().EventFxDestroyed += EventDestroyed;
    }

    public virtual IEnumerator StartBlinking(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        for (int nLoop = 0; nLoop < 10; ++nLoop)
        {
            _LockedIcon.SetActive(!_LockedIcon.activeSelf);

            yield return new WaitForSeconds(0.2f);
        }
    }

    public virtual void StopBlinking()
    {
        _LockedIcon.SetActive(true);
    }
}
