using UnityEngine;
using System;

/// <summary>
/// Handles the building up of the hangar for planes.
/// </summary>
public class Hangar : TSingleton<Hangar>
{
    public int _MaxNUmPlanesInhangar = 20;                   	// Maximum numbers of planes in Hangar
    public int _PlaneTimeProdution = 600;                       // Time in seconds to produce one plane
    public int _PlaneTimeProdutionClamp = 99999;                // Max Plane Timer (in s) : 0 to Disable 
    public int _SpeedUpCost = 10;                               // Dollar-Cost to SpeedUp the Production of 1 Min Plane Time
    public int[] _UpgradeExtraTimeProduction;                   // Time in seconds to produce one plane for Upgrads
    public int _BaseUpgradeExtraTimeProduction = 600;           // Time in seconds to produce one plane for 
    public int _UpgradedHangarMaxNumPlanesInHangar = 20;        // Maximum numbers of planes in Hangar, if upgrades is active
    public int _UpgradedHangarPlaneTimeProdutionClamp = 120;    // Max Plane Timer (in s) if upgrstes is active : 0 to Disable 
                
    private int m_nNumPlanesInHangar = 20;                   	// Current numbers of planes in Hangar
    private int m_nNumExraSpaceInHangar;                     	// Get extra space from collected cards
    
    // Timer
    private float m_fTimePassed;                                // Game time passed, while enabled
    private float m_fLastRecordedTime;                          // Last Time ::enabled 
    private float m_fCurrentTimeProduction;                     // Time in seconds to produce one plane for the current level, less as the time passed

    // Speed Up Product
    private float m_fProductionSpeedUpValue = 1f;               // From CardHangarSpeedUpPrudction, to velocity up the planes production time

    private bool m_bInitialised;                                // Set once Init has loaded the saved hangar state
    
    //
    // Events
    //

    public static event Action<int> EventNewPlanesInHangar;
    
    
    //
    // Mono
    //

    protected override void Awake()
    {
        base.Awake();
        
        // Do once the register on event-function and make init
        if (singleton == this)
        {
            DialogSelectStage.EventBtnStartStagePressed += EvBtnStartStagePressed;
            DialogSelectStage.EventNewPlaneFromAd       += EvNewPlaneFromAd;
            DialogQuitStage.EventBtnMainMenuPressed     += EvGameOver;
            Stage.EventGameCompleted                    += EvGameCompleted;
            Stage.EventGameOver                         += EvGameOver;
            IDAdsManager.EventVideoDidFinish            += EvNewPlaneFromAd;
            BillingManager.EventHangarUpgradePurchased  += EvHangarUpgradePurchased;
            CardHangarExtraSpace.EventCollected         += EvCollectedCardHangarExtraSpace;
            CardHangarSpeedUpProduction.EventCollected  += EvCollectedCardHangarSpeedUpProduction;
            CardsManager.EventNewCardFromCloud          += EvNewCardFromCloud;

            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Init from start
    /// </summary>
    protected override void SingletonStart()
    {
        base.SingletonStart();
        
        if (singleton == this)
            Init();
    }

    protected override void OnDestroy()
    {
        if (singleton == this)
        {
            DialogSelectStage.EventBtnStartStagePressed -= EvBtnStartStagePressed;
            DialogSelectStage.EventNewPlaneFromAd       -= EvNewPlaneFromAd;
            DialogQuitStage.EventBtnMainMenuPressed     -= EvGameOver;
            Stage.EventGameCompleted                    -= EvGameCompleted;
            Stage.EventGameOver                         -= EvGameOver;
            IDAdsManager.EventVideoDidFinish            -= EvNewPlaneFromAd;
            BillingManager.EventHangarUpgradePurchased  -= EvHangarUpgradePurchased;
            CardHangarExtraSpace.EventCollected         -= EvCollectedCardHangarExtraSpace;
            CardHangarSpeedUpProduction.EventCollected  -= EvCollectedCardHangarSpeedUpProduction;
            CardsManager.EventNewCardFromCloud          -= EvNewCardFromCloud;

        }

        base.OnDestroy();
    }

    private void OnApplicationPause(bool bPause)
    {
        if (bPause)
        {
            if (!enabled)
            {
                m_fTimePassed += Time.realtimeSinceStartup - m_fLastRecordedTime;
                m_fLastRecordedTime = Time.realtimeSinceStartup;
            }

            Util.SaveTime("HangarExitTime", DateTime.Now);
            PlayerPrefsWrapper.SetFloatSecure("HangarTimePassed", m_fTimePassed);
            PlayerPrefsWrapper.SetFloatSecure("HangarTotalTimeProd", m_fCurrentTimeProduction);
        }
        else if (m_bInitialised)
        {
            m_fLastRecordedTime = Time.realtimeSinceStartup;
            m_fTimePassed += (float)Util.GetPassedTime(Util.LoadTime("HangarExitTime"), DateTime.Now).TotalSeconds;

            UpdateNumPlanesInHangar();
        }
    }

    private void OnApplicationQuit()
    {
        OnApplicationPause(true);
    }
    
    void Update()
    {
        m_fTimePassed += Time.deltaTime;
        UpdateNumPlanesInHangar();
    }

    //
    // Events
    //

    // Inits the game on intial Start
    private void Init()
    {
        m_bInitialised = true;

        // Init by Upgrades
        if (BillingManager.IAPHangarUpgrade)
        {
            _MaxNUmPlanesInhangar       = _UpgradedHangarMaxNumPlanesInHangar;
            _PlaneTimeProdutionClamp    = _UpgradedHangarPlaneTimeProdutionClamp;
        }
        
        // Inits the Extra-Space in Hangar through Cards with value > 0
        InitExtraSpaceFromCards();
        
        // Inits the speed-up-modificator through Cards with value > 0
        InitProductionSpeedUp();

		m_nNumPlanesInHangar = PlayerPrefsWrapper.GetIntSecure("HangarNumPlanes", MaxNumPlanesInHangar);
		if (m_nNumPlanesInHangar < MaxNumPlanesInHangar)
		{
			m_fTimePassed = PlayerPrefsWrapper.GetFloatSecure("HangarTimePassed", 0);

			m_fTimePassed += (float)Util.GetPassedTime(Util.LoadTime("HangarExitTime"), DateTime.Now).TotalSeconds;
			
			m_fCurrentTimeProduction = PlayerPrefsWrapper.GetFloatSecure("HangarTotalTimeProd", -1);

            // Witout Upgrade, reduce the current upgrade-value
            m_fCurrentTimeProduction = Math.Min(m_fCurrentTimeProduction, _PlaneTimeProdutionClamp);
			
			if (m_fCurrentTimeProduction == -1)
				m_fCurrentTimeProduction = TotalTimeProduction;
			
			UpdateNumPlanesInHangar();
		}
        
		EnableCounter = false;
    }

    /// <summary>
    /// Stops the timer and Resets the time.
    /// </summary>
    public void Reset()
    {
        enabled                     = false;
        m_nNumPlanesInHangar        = 20;
        m_fTimePassed               = 0f;
        m_fLastRecordedTime         = 0f;
        m_fCurrentTimeProduction    = 0f;

        Init();
    }
    
    public void ResetPlanes()
    {
		PlayerPrefsWrapper.SetIntSecure("HangarNumPlanes", MaxNumPlanesInHangar);
        Reset();
    }
    
    /// <summary>
    /// Gets the time left in seconds for generating one plane.
    /// </summary>
    /// <returns>The time left.</returns>
    public float GetTimeLeft()
    {
        return (m_fCurrentTimeProduction - Mathf.Clamp(m_fTimePassed, 0, m_fCurrentTimeProduction));
    }

    /// <summary>
    /// Gets the time left normalized.
    /// </summary>
    /// <returns>The time left01.</returns>
    public float GetTimeLeft01()
    {
        if (m_fCurrentTimeProduction > 0)
            return Mathf.Clamp(m_fTimePassed, 0, m_fCurrentTimeProduction) / m_fCurrentTimeProduction;

        return 1f;
    }
    
    // Updates NumPlanesInHangar
    public int UpdateNumPlanesInHangar()
    {
        if (!enabled)
        {
            m_fTimePassed += Time.realtimeSinceStartup - m_fLastRecordedTime;
            m_fLastRecordedTime = Time.realtimeSinceStartup;
        }
        
        int nNumPlanes = 0;
        
        // Can be 0 on Start
        if (m_fCurrentTimeProduction > 0)
            nNumPlanes = (int)(m_fTimePassed / m_fCurrentTimeProduction);
        else
            nNumPlanes++;
            
        // Now update
        if (nNumPlanes > 0)
        {
            m_fTimePassed -= nNumPlanes * m_fCurrentTimeProduction;
            NumPlanesInHangar += nNumPlanes;
            
            GameStatistics.ActionAfterShipsLost(GameStatistics.eShipLostAction.Wait);

            m_fCurrentTimeProduction = TotalTimeProduction;

            if (EventNewPlanesInHangar != null)
                EventNewPlanesInHangar(m_nNumPlanesInHangar);
        }
        
        return m_nNumPlanesInHangar;
    }
    
    /// <summary>
    /// Gets the total production time for a hangar.
    /// </summary>
    /// <returns>The total production time.</returns>
    public int GetTotalProductionTime()
    {
        int nTime = 0;
        
        if (m_nNumPlanesInHangar < MaxNumPlanesInHangar)
        {
            // When enabled counter, we need that total time production of the next plane,
            //      otherwise, the timer will not work
            
            // When the Dialog is open, they will call before a Update() from Hangar
            //      and updating the m_fCurrentTimeProduction
            nTime += Mathf.RoundToInt(GetTimeLeft());
            int nNewPlanes = MaxNumPlanesInHangar - m_nNumPlanesInHangar;
			if(nNewPlanes > 1) {
				nNewPlanes--; // last one is already calculated above
				nTime += Mathf.RoundToInt(nNewPlanes * TotalTimeProduction); 				
			}

        }
		return nTime;
    }
    
    public void SpeedUp()
    {
        if (!IsMaxPlanesInHangar)
        {
            m_fTimePassed = m_fCurrentTimeProduction;
            
            UpdateNumPlanesInHangar();
        }
    }

    //
    // Events
    //

    private void EvLostPlane()
    {
		Player.CleanupCollectedUpgrades();
        // Intro
        if (SaveGame.IsIntroPlayed)
        {
            if (IsMaxPlanesInHangar)
            {
                m_fLastRecordedTime = Time.realtimeSinceStartup;
                m_fTimePassed = 0;
            }

			NumPlanesInHangar--;
        }
    }

    private void EvGameOver()
    {
		Player.CleanupCollectedUpgrades();
        // Intro
        if (SaveGame.IsIntroPlayed)
        {
            if (IsMaxPlanesInHangar)
            {
                m_fLastRecordedTime = Time.realtimeSinceStartup;
                m_fTimePassed = 0;
            }
        }
    }
    
    private void EvGameCompleted()
    {
        NumPlanesInHangar++;
    }

    private void EvBtnStartStagePressed()
    {
        if (NumPlanesInHangar > 0)
        {
            GameStatistics.AllShipsLost(false);
        }
        else
        {
            GameStatistics.AllShipsLost(true);
        }
    }

    private void EvNewPlaneFromAd(string strLocation, bool bSuccess)
    {
        if (strLocation == "AdsForShip" && bSuccess)
        {
            NumPlanesInHangar++; 

            if (EventNewPlanesInHangar != null)
                EventNewPlanesInHangar(m_nNumPlanesInHangar);
        }
    }

    private void EvHangarUpgradePurchased(bool bNewlyPurchased)
    {
        // Activate Upgrade
        _MaxNUmPlanesInhangar       = _UpgradedHangarMaxNumPlanesInHangar;
        _PlaneTimeProdutionClamp    = _UpgradedHangarPlaneTimeProdutionClamp;

        // Unlock Upgrade
        if (bNewlyPurchased)
        {
            NumPlanesInHangar = _UpgradedHangarMaxNumPlanesInHangar;
            m_fCurrentTimeProduction = 0f;
        }
        else
        {
            m_fCurrentTimeProduction = Mathf.Min(m_fCurrentTimeProduction, _PlaneTimeProdutionClamp);
        }
        
        PlayerPrefsWrapper.SetFloatSecure("HangarTotalTimeProd", m_fCurrentTimeProduction);
    }

    private void EvCollectedCardHangarExtraSpace()
    {
        InitExtraSpaceFromCards();
    }

    private void InitExtraSpaceFromCards()
    {
        m_nNumExraSpaceInHangar = TSingleton<CardsManager>.singleton.HangarNumExtraSpace;
    }

    private void EvCollectedCardHangarSpeedUpProduction()
    {
        InitProductionSpeedUp();
    }

    private void InitProductionSpeedUp()
    {
        m_fProductionSpeedUpValue = TSingleton<CardsManager>.singleton.HangarProductionSpeedModificator;
    }

    private void EvNewCardFromCloud(CardsManager.CardData cCardData)
    {
        InitExtraSpaceFromCards();
        InitProductionSpeedUp();
    }

    //
    // Properties
    //
	
	public int TotalTimeProduction
	{
		get
		{
			int nValue = _PlaneTimeProdution; 
			
			if (SaveGame.IsIntroPlayed) 
			{
				for (int i = 0; i <= Mathf.Clamp( SaveGame.UpgradeLevelShield, 0, 10); i++ )
					nValue += GetProductionTime(i);
				
				for (int i = 0; i <= SaveGame.UpgradeLevelSingleShotFrequency; i++)
					nValue += GetProductionTime(i);
				
				for (int i = 0; i <= SaveGame.UpgradeLevelDoubleShotFrequency; i++)
					nValue += GetProductionTime(i);
				
				for (int i = 0; i <= SaveGame.UpgradeLevelMissileShotFrequency; i++)
					nValue += GetProductionTime(i);
				
				for (int i = 0; i <= SaveGame.UpgradeLevelMagnet; i++)
					nValue += GetProductionTime(i);
			}			
			
			nValue = Mathf.Clamp(nValue, 0, _PlaneTimeProdutionClamp); 
			nValue = Mathf.RoundToInt(nValue * m_fProductionSpeedUpValue);
			
			return nValue;
		}
	}
	
	int GetProductionTime(int level)
	{
        int  nValue = _BaseUpgradeExtraTimeProduction;
		
		if (level > 0)
		{
			level--;
			
			int addition = level / TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
			float diff = (float)(level % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
					
            nValue = Mathf.RoundToInt(Mathf.Lerp(_UpgradeExtraTimeProduction[addition], _UpgradeExtraTimeProduction[addition +1], diff));			
		}
		
		return nValue;
	}
    
    public int NumPlanesInHangar
    {
        get { return m_nNumPlanesInHangar; }
        set
        {
            if (IsMaxPlanesInHangar)
            {
                m_fTimePassed = 0;
                m_fLastRecordedTime = Time.realtimeSinceStartup;
                m_fCurrentTimeProduction = TotalTimeProduction;
            }
            
            m_nNumPlanesInHangar = Mathf.Clamp(value, 0, MaxNumPlanesInHangar);
            PlayerPrefsWrapper.SetIntSecure("HangarNumPlanes", m_nNumPlanesInHangar);
        }
    }
    
    /// <summary>
    /// Gets a value indicating whether this instance is max planes in hangar.
    /// </summary>
    /// <value><c>true</c> if this instance is max planes in hangar; otherwise, <c>false</c>.</value>
    public bool IsMaxPlanesInHangar
    {
        get { return (m_nNumPlanesInHangar == MaxNumPlanesInHangar); }
    }
    
    /// <summary>
    /// Gets a value indicating whether this instance is plane in hangar.
    /// </summary>
    /// <value><c>true</c> if this instance is plane in hangar; otherwise, <c>false</c>.</value>
    public bool IsPlaneInHangar
    {
        get { return (m_nNumPlanesInHangar > 0); }
    }
    
    /// <summary>
    /// Gets the speed up cost.
    /// </summary>
    /// <returns>The speed up cost.</returns>
    public int SpeedUpCost
    {
        get { return Mathf.CeilToInt(_SpeedUpCost * (m_fCurrentTimeProduction - Mathf.Clamp(m_fTimePassed, 0, m_fCurrentTimeProduction)) / 60f); }
    }
    
    public int MaxNumPlanesInHangar
    {
        get { return _MaxNUmPlanesInhangar + m_nNumExraSpaceInHangar; }
    }
    
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Hangar"/> enables counter.
    /// </summary>
    /// <value><c>true</c> if enable counter; otherwise, <c>false</c>.</value>
    public bool EnableCounter
    {
        get { return enabled; }
        set
        {
            if (enabled != value)
            {
                if (!value)
                {
                    enabled = value;

                    m_fLastRecordedTime = Time.realtimeSinceStartup;
                }
                else if (!IsMaxPlanesInHangar)
                {
                    enabled = value;
                
                    m_fTimePassed += Time.realtimeSinceStartup - m_fLastRecordedTime;
                }
            }
        }
    }
}
