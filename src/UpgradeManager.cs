/*
 * Runs timed production of ship equipment upgrades, with one countdown per upgrade kind kept in a
 * name-keyed dictionary. Each nested counter measures elapsed time from Time.realtimeSinceStartup.
 * When a counter finishes, it calls back into the manager, which raises the saved upgrade level
 * and fires a static per-kind event. Counters are written to secure player prefs on pause, on
 * quit, when a production starts and on each completion. On load, the wall-clock time since the
 * last save is added, so production continues while the game is closed. Callers address upgrades
 * by the same name string that keys the dictionary and prefixes every saved key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeManager : TSingleton<UpgradeManager>
{

    #region Class
    /// <summary>
    /// Countdown for one upgrade kind. m_fProductionTime is -1 when idle and m_fTimePassed
    /// accumulates seconds. m_fLastRecordedTime holds the realtimeSinceStartup reading from the
    /// previous check, so each check adds only the new interval.
    /// </summary>
    private class UpgradeData
    {
        public bool m_bCounterEnabled;
        public bool m_bCounterCompleted;
        public float m_fTimePassed;
        public float m_fLastRecordedTime;
        public ShipEqipmentTime m_coProductionTime;

        private float m_fProductionTime;
        private float m_fProductionCost;

        private string m_strUpgradeName;
        /// <summary>
        /// Multiplier applied to the production time in StartProduction; 1 leaves the time
        /// unchanged, and changing it does not affect a production already running.
        /// </summary>
        private float m_fCardsUpgradeSpeedUpValue = 1.0f;

        public float CardsUpgradeSpeedUpValue { get { return m_fCardsUpgradeSpeedUpValue;} set { m_fCardsUpgradeSpeedUpValue = value; } }

        /// <summary>
        /// Raised with the upgrade name when a countdown finishes; the manager subscribes through
        /// the constructor.
        /// </summary>
        public event Action<string> EventCounterCompleted;


        public UpgradeData(ShipEqipmentTime coProductionTime, string strUpgradeName, Action<string> counterCompleted)
        {
            m_coProductionTime = coProductionTime;

            m_strUpgradeName = strUpgradeName;

            if (counterCompleted != null)
                EventCounterCompleted += counterCompleted;
        }

        /// <summary>
        /// Returns true only on the call in which the countdown finishes, which the manager uses to
        /// save that counter at once.
        /// </summary>
        public bool Update()
        {
            if (m_bCounterEnabled)
                return CheckCompleted();

            return false;
        }

        /// <summary>
        /// Adds the time since the previous reading, then finishes when the total reaches the
        /// production time. Example: with a 480 s production and 470 s accumulated, a check 12 s
        /// later gives 482, so the flags flip, the time resets to -1 and the event fires once. The
        /// m_fProductionTime &gt;= 0 test keeps an idle counter from completing.
        /// </summary>
        public bool CheckCompleted()
        {
            if (m_bCounterEnabled && m_fProductionTime >= 0)
            {
                m_fTimePassed += Time.realtimeSinceStartup - m_fLastRecordedTime;
                m_fLastRecordedTime = Time.realtimeSinceStartup;

                if (m_fTimePassed >= m_fProductionTime)
                {
                    m_fTimePassed = 0f;
                    m_bCounterEnabled = false;
                    m_bCounterCompleted = true;
                    m_fProductionTime = -1;

                    if (EventCounterCompleted != null)
                        EventCounterCompleted(m_strUpgradeName);
                    return true;
                }
            }
            return false;
        }

        public void StartProduction(int nUpgradeLvl, int nMaxUpgradeLvl)
        {
            if (nUpgradeLvl < nMaxUpgradeLvl)
            {
                // A negative level means the item is not yet owned, so its activation time is used
                // instead of a level time. Example: a level time of 600 s with a multiplier of 0.8
                // gives 480 s.
                m_fProductionTime = nUpgradeLvl >= 0 ? m_coProductionTime.LvlUpgradeTime(nUpgradeLvl) : m_coProductionTime._ActivationTime;
                m_fProductionTime *= m_fCardsUpgradeSpeedUpValue;
                m_fProductionCost = m_fProductionTime * TSingleton<Hangar>.singleton._SpeedUpCost;
                // Starting the reading from now keeps time before the start out of the first
                // interval.
                m_fLastRecordedTime = Time.realtimeSinceStartup;
                m_bCounterEnabled = true;
            }
            else
            {
                // At or above the maximum level nothing is produced and the counter stays idle.
                m_fProductionTime = -1;
                m_fProductionCost = 0f;
                m_bCounterEnabled = false;
            }
            m_fTimePassed = 0f;
            // Apart from loading, only this line and the manager's SetUpgradeCompleted clear the
            // completed flag.
            m_bCounterCompleted = false;
        }

        /// <summary>
        /// Cancels without firing the completion event and leaves m_bCounterCompleted as it was.
        /// </summary>
        public void StopProduction()
        {
            m_fProductionTime = -1;
            m_fProductionCost = 0f;
            m_fTimePassed = 0f;
            m_bCounterEnabled = false;
        }

        public void SpeedUpProduction()
        {
            if (m_bCounterEnabled)
            {
                // Marking the full time as passed and resetting the reading makes the next
                // interval near zero, so CheckCompleted finishes the counter right away and raises
                // the event.
                m_fTimePassed = m_fProductionTime;
                m_fLastRecordedTime = Time.realtimeSinceStartup;
                CheckCompleted();
            }
        }

        /// <summary>
        /// Rounds the remaining seconds up. When idle, the time is -1 and passed is 0, so this
        /// returns -1; GetShortestProductionTime skips values that are not positive.
        /// </summary>
        public int GetProductionTimeLeft()
        {
            return (int)Mathf.Ceil(m_fProductionTime - m_fTimePassed);
        }

        /// <summary>
        /// Fraction of the production still to go: 1 at start and 0 at the end. Example: 480 s
        /// total with 120 s passed gives 0.75. Idle counters return 0.
        /// </summary>
        public float GetProductionTimeLeft01()
        {
            if (m_bCounterEnabled && m_fProductionTime >= m_fTimePassed)
            {
                return 1.0f - m_fTimePassed / m_fProductionTime;
            }
            return 0f;
        }

        /// <summary>
        /// Prices finishing now as minutes left times the hangar's speed-up cost, rounded up.
        /// Example: 150 s left and a cost of 2 gives 150/60*2 = 5.
        /// </summary>
        public int GetCostUpgradeNow()
        {
            return (int)(Mathf.Ceil(GetProductionTimeLeft() / 60f * TSingleton<Hangar>.singleton._SpeedUpCost));
        }

        /// <summary>
        /// Returns the literal text Null when idle, which the manager also returns for unknown
        /// names.
        /// </summary>
        public string GetTextProductionTimeLeft()
        {
            if (m_bCounterEnabled && m_fProductionTime >= m_fTimePassed)
            {
                return FormatTime((int)Mathf.Ceil(m_fProductionTime - m_fTimePassed));
            }
            return "Null";
        }

        /// <summary>
        /// Keys are the counter name plus a fixed suffix, so renaming an upgrade loses its saved
        /// state. Timing values and an exit timestamp are written only while running. An idle
        /// counter leaves older timing keys in place, but LoadCounter skips them because the
        /// enabled flag reads 0.
        /// </summary>
        public void SaveCounter(string strCounterName)
        {
            PlayerPrefsWrapper.SetIntSecure(strCounterName + "CounterEnabled", m_bCounterEnabled == true ? 1 : 0);
            PlayerPrefsWrapper.SetIntSecure(strCounterName + "CounterCompleted", m_bCounterCompleted == true ? 1 : 0);

            if (m_bCounterEnabled)
            {
                PlayerPrefsWrapper.SetFloatSecure(strCounterName + "CounterTime", m_fTimePassed);
                PlayerPrefsWrapper.SetFloatSecure(strCounterName + "CounterProduction", m_fProductionTime);
                PlayerPrefsWrapper.SetFloatSecure(strCounterName + "CounterCost", m_fProductionCost);

                // The exit time lets LoadCounter add the wall-clock seconds spent away.
                Util.SaveTime(strCounterName + "CounterExit", DateTime.Now);
            }
        }
        /// <summary>
        /// Restores a counter and adds the real time elapsed since the saved exit timestamp, so
        /// production advances while the game is closed.
        /// </summary>
        public void LoadCounter(string strCounterName)
        {
            m_bCounterEnabled = PlayerPrefsWrapper.GetIntSecure(strCounterName + "CounterEnabled", 0) == 1 ? true : false;
            m_bCounterCompleted = PlayerPrefsWrapper.GetIntSecure(strCounterName + "CounterCompleted", 0) == 1 ? true : false;

            if (m_bCounterEnabled)
            {
                m_fTimePassed = PlayerPrefsWrapper.GetFloatSecure(strCounterName + "CounterTime", 0);
                m_fProductionTime = PlayerPrefsWrapper.GetFloatSecure(strCounterName + "CounterProduction", -1);
                m_fProductionCost = PlayerPrefsWrapper.GetFloatSecure(strCounterName + "CounterCost", 0);

                m_fTimePassed += (float)Util.GetPassedTime(Util.LoadTime(strCounterName + "CounterExit"), DateTime.Now).TotalSeconds;
                // Resetting the reading keeps the offline time, already counted through the wall
                // clock, from being added again by the next interval.
                m_fLastRecordedTime = Time.realtimeSinceStartup;

                // If the offline time overshoots, the production time is raised to match, so the
                // time left is 0 rather than negative and the next check completes the counter.
                // Example: a 480 s production with 300 s saved plus 400 s away gives 700, so both
                // values become 700.
                if (m_fProductionTime < m_fTimePassed)
                    m_fProductionTime = m_fTimePassed;
            }
        }
        /// <summary>
        /// Prints minutes and seconds, folding hours into minutes. Example: 3725 s is 1 h 2 min 5 s
        /// and becomes 62:05.
        /// </summary>
        public string FormatTime(float fSeconds)
        {
            int nSeconds = (int)Mathf.Ceil(fSeconds);
            TimeSpan t = new TimeSpan(0, 0, nSeconds);
            return String.Format("{0:D2}:{1:D2}", t.Minutes + (60 * t.Hours), t.Seconds);
        }
    }
    #endregion

    #region Inspector
    /// <summary>
    /// Production timing data per item, assigned in the Unity inspector; each is handed to its
    /// counter in Awake.
    /// </summary>
    public ShipEqipmentTime _ShieldProduction;
    public ShipEqipmentTime _SingleShotProduction;
    public ShipEqipmentTime _DoubleShotProduction;
    public ShipEqipmentTime _MagnetProduction;
    public ShipEqipmentTime _MissileProduction;
    public ShipEqipmentTime _LaserProduction;
    public ShipEqipmentTime _EnergyShieldProduction;
    public ShipEqipmentTime _MegaBombProduction;
    #endregion

    #region Member
    private UpgradeData m_Shield;
    private UpgradeData m_SingleShot;
    private UpgradeData m_DoubleShot;
    private UpgradeData m_Magnet;
    private UpgradeData m_Missile;
    private UpgradeData m_Laser;
    private UpgradeData m_EnergyShield;
    private UpgradeData m_MegaBomb;

    /// <summary>
    /// Upper bounds for the clamp in each completion handler.
    /// </summary>
    public static int _MaxUpgradeShieldLvl = 40;
    public static int _MaxUpgradeSingleShotLvl = 30;
    public static int _MaxUpgradeDoubleShotLvl = 50;
    public static int _MaxUpgradeMagnetLvl = 30;
    public static int _MaxUpgradeMissileLvl = 40;
    public static int _MaxUpgradeLaserLvl = 40;
    public static int _MaxUpgradeEnergyShieldLvl = 30;
    public static int _MaxUpgradeMegaBombLvl = 40;

    /// <summary>
    /// Maps to the component's enabled flag, which decides whether Unity calls Update each frame.
    /// Update runs once before a change so any counter already due finishes and is saved first.
    /// Because intervals come from realtimeSinceStartup, time spent disabled is still counted on
    /// the next check.
    /// </summary>
    public bool EnableCounter
    {
        get
        {
            return enabled;
        }
        set
        {
            if (enabled != value)
            {
                Update();
                enabled = value;
            }
        }
    }
    /// <summary>
    /// Counts purchased upgrade steps from the saved levels. Shield and single shot levels are
    /// added as they are, while the other items use -1 for not owned and add their level plus one.
    /// Example: double shot at level 0 adds 1, and at -1 adds nothing.
    /// </summary>
    public int TotalNumBoughtUpgrades
    {
        get
        {
            int num = 0;
            num += SaveGame.UpgradeLevelShield;
            num += SaveGame.UpgradeLevelSingleShotFrequency;

            if (SaveGame.UpgradeLevelDoubleShotFrequency > -1)
            {
                num += SaveGame.UpgradeLevelDoubleShotFrequency + 1;
            }
            if (SaveGame.UpgradeLevelMissileShotFrequency > -1)
            {
                num += SaveGame.UpgradeLevelMissileShotFrequency + 1;
            }
            if (SaveGame.UpgradeLevelMagnet > -1)
            {
                num += SaveGame.UpgradeLevelMagnet + 1;
            }
            if (SaveGame.UpgradeLevelLaserEnergy > -1)
            {
                num += SaveGame.UpgradeLevelLaserEnergy + 1;
            }
            if (SaveGame.UpgradeLevelEnergyShield > -1)
            {
                num += SaveGame.UpgradeLevelEnergyShield + 1;
            }
            if (SaveGame.UpgradeLevelMegaBomb > -1)
            {
                num += SaveGame.UpgradeLevelMegaBomb + 1;
            }
            return num;
        }
    }
    #endregion

    /// <summary>
    /// Name-to-counter map filled in Awake. Its keys must match the names passed to each counter
    /// and the cases in EvCounterCompleted.
    /// </summary>
    private Dictionary<string, UpgradeData> m_vAllUpgrades = new Dictionary<string, UpgradeData>();

    #region Events
    /// <summary>
    /// Static completion events, one per upgrade kind, raised after the saved level has been
    /// raised.
    /// </summary>
    public static event Action EventShieldCompleted;
    public static event Action EventSingleShotCompleted;
    public static event Action EventDoubleShotCompleted;
    public static event Action EventMagnetCompleted;
    public static event Action EventMissileCompleted;
    public static event Action EventLaserCompleted;
    public static event Action EventEnergyShieldCompleted;
    public static event Action EventMegaBombCompleted;
    #endregion

    #region Public Function

    /// <summary>
    /// This lookup and the ones below return 0, false or the text Null for names not in the map.
    /// </summary>
    public float GetProductionTimeLeft01(string strUpgradeName)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            return m_vAllUpgrades[strUpgradeName].GetProductionTimeLeft01();
        }
        return 0f;
    }

    public float GetProductionTimeLeft(string strUpgradeName)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            return m_vAllUpgrades[strUpgradeName].GetProductionTimeLeft();
        }
        return 0f;
    }

    public int GetCostUpgradeNow(string strUpgradeName)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            return m_vAllUpgrades[strUpgradeName].GetCostUpgradeNow();
        }
        return 0;
    }

    public string GetTextProductionTimeLeft(string strUpgradeName)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            return m_vAllUpgrades[strUpgradeName].GetTextProductionTimeLeft();
        }
        return "Null";
    }

    public bool IsUpgradeCounterEnabled(string strUpgradeName)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            return m_vAllUpgrades[strUpgradeName].m_bCounterEnabled;
        }
        return false;
    }


    public bool IsUpgradeCompleted(string strUpgradeName)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            return m_vAllUpgrades[strUpgradeName].m_bCounterCompleted;
        }
        return false;
    }

    /// <summary>
    /// Lets other code acknowledge or re-flag a completion; the flag is stored with the counter on
    /// the next save.
    /// </summary>
    public void SetUpgradeCompleted(string strUpgradeName, bool bCompleted)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            m_vAllUpgrades[strUpgradeName].m_bCounterCompleted = bCompleted;
        }
    }


    public void SpeedUpProduction(string strUpgradeName)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            m_vAllUpgrades[strUpgradeName].SpeedUpProduction();
        }
    }
    #endregion

    #region Implement Monobehaviour
    /// <summary>
    /// Only the instance that became the singleton builds counters and subscribes to game events,
    /// so a duplicate instance does nothing here. OnDestroy uses the same test, so only that
    /// instance unsubscribes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (singleton == this)
        {
            m_Shield = new UpgradeData(_ShieldProduction, "Shield", EvCounterCompleted);
            m_SingleShot = new UpgradeData(_SingleShotProduction, "SingleShot", EvCounterCompleted);
            m_DoubleShot = new UpgradeData(_DoubleShotProduction, "DoubleShot", EvCounterCompleted);
            m_Magnet = new UpgradeData(_MagnetProduction, "Magnet", EvCounterCompleted);
            m_Missile = new UpgradeData(_MissileProduction, "Missile", EvCounterCompleted);
            m_Laser = new UpgradeData(_LaserProduction, "Laser", EvCounterCompleted);
            m_EnergyShield = new UpgradeData(_EnergyShieldProduction, "EnergyShield", EvCounterCompleted);
            m_MegaBomb = new UpgradeData(_MegaBombProduction, "MegaBomb", EvCounterCompleted);

            m_vAllUpgrades.Add("Shield", m_Shield);
            m_vAllUpgrades.Add("SingleShot", m_SingleShot);
            m_vAllUpgrades.Add("DoubleShot", m_DoubleShot);
            m_vAllUpgrades.Add("Magnet", m_Magnet);
            m_vAllUpgrades.Add("Missile", m_Missile);
            m_vAllUpgrades.Add("Laser", m_Laser);
            m_vAllUpgrades.Add("EnergyShield", m_EnergyShield);
            m_vAllUpgrades.Add("MegaBomb", m_MegaBomb);

            DialogQuitStage.EventQuitStage += EvQuitStage;
            DialogQuitStage.EventRestartStage += EvRestartStage;
            LevelLoadingScreen.EventStartNewGame += EnStartStage;
            DialogNews.EventStartNewGame += EnStartStage;

            DialogUpgradeShop.EventBtnClosePressed += EvDialogUpgradeBtnClosePressed;
            CardUpgradeSpeedUp.EventCollected += EvCollectedCardSpeedUpUpgrade;

            SaveGame.Init();
        }
    }

    /// <summary>
    /// Order matters here. Speed-up multipliers are set first, then saved counters are loaded, then
    /// one Update completes any production that finished while the game was closed.
    /// </summary>
    protected override void SingletonStart()
    {
        base.SingletonStart();

        InitSpeedUpCards();
        LoadAll();
        Update();
    }

    protected override void OnDestroy()
    {
        if (singleton == this)
        {
            DialogQuitStage.EventQuitStage -= EvQuitStage;
            DialogQuitStage.EventRestartStage -= EvRestartStage;
            LevelLoadingScreen.EventStartNewGame -= EnStartStage;
            DialogNews.EventStartNewGame -= EnStartStage;
            DialogUpgradeShop.EventBtnClosePressed -= EvDialogUpgradeBtnClosePressed;

            CardUpgradeSpeedUp.EventCollected -= EvCollectedCardSpeedUpUpgrade;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Pausing flushes due completions and saves every counter with an exit timestamp. Resuming
    /// reloads the counters so the time away is added from the wall clock.
    /// </summary>
    private void OnApplicationPause(bool bPause)
    {
        if (bPause)
        {
            Update();
            SaveAll();
        }
        else
        {
            LoadAll();
            Update();
        }
    }

    /// <summary>
    /// Quitting reuses the pause path to save all counters.
    /// </summary>
    private void OnApplicationQuit()
    {
        OnApplicationPause(true);
    }

    /// <summary>
    /// Checks every counter each frame while the component is enabled, and saves a counter right
    /// after it completes so its new state is stored before the next full save.
    /// </summary>
    private void Update()
    {
        Dictionary<string, UpgradeData>.Enumerator coIter = m_vAllUpgrades.GetEnumerator();

        while (coIter.MoveNext())
        {
            if (coIter.Current.Value.Update())
            {
                coIter.Current.Value.SaveCounter(coIter.Current.Key);
            }
        }
    }
    #endregion

    #region Event Function

    /// <summary>
    /// Routes a counter's completion by name to its handler; names not listed are ignored.
    /// </summary>
    private void EvCounterCompleted(string strUpgradeName)
    {
        switch (strUpgradeName)
        {
            case "Shield": { EvShieldCompleted(); break; }
            case "SingleShot": { EvSingleShotCompleted(); break; }
            case "DoubleShot": { EvDoubleShotCompleted(); break; }
            case "Magnet": { EvMagnetCompleted(); break; }
            case "Missile": { EvMissileCompleted(); break; }
            case "Laser": { EvLaserCompleted(); break; }
            case "EnergyShield": { EvEnergyShieldCompleted(); break; }
            case "MegaBomb": { EvMegaBombCompleted(); break; }

            default: break;
        }
    }

    /// <summary>
    /// Raises the saved level by one within -1 and the cap, so completing at the cap leaves the
    /// level unchanged. Example: -1 becomes 0 when the item is first activated, and 40 stays 40. A
    /// level above 0 sets a flag that EvDialogUpgradeBtnClosePressed clears when the upgrade shop
    /// closes. The handlers below follow the same pattern for their own items.
    /// </summary>
    public void EvShieldCompleted()
    {
        SaveGame.UpgradeLevelShield = Mathf.Clamp(SaveGame.UpgradeLevelShield + 1, -1, _MaxUpgradeShieldLvl);
        if (SaveGame.UpgradeLevelShield > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadShieldJC", 1);
        }
        if (EventShieldCompleted != null)
            EventShieldCompleted();
    }

    public void EvSingleShotCompleted()
    {
        SaveGame.UpgradeLevelSingleShotFrequency = Mathf.Clamp(SaveGame.UpgradeLevelSingleShotFrequency + 1, -1, _MaxUpgradeSingleShotLvl);
        if (SaveGame.UpgradeLevelSingleShotFrequency > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadSingleShotJC", 1);
        }
        if (EventSingleShotCompleted != null)
            EventSingleShotCompleted();
    }

    public void EvDoubleShotCompleted()
    {
        SaveGame.UpgradeLevelDoubleShotFrequency = Mathf.Clamp(SaveGame.UpgradeLevelDoubleShotFrequency + 1, -1, _MaxUpgradeDoubleShotLvl);
        if (SaveGame.UpgradeLevelDoubleShotFrequency > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadDoubleShotJC", 1);
        }
        if (EventDoubleShotCompleted != null)
            EventDoubleShotCompleted();
    }

    public void EvMagnetCompleted()
    {
        SaveGame.UpgradeLevelMagnet = Mathf.Clamp(SaveGame.UpgradeLevelMagnet + 1, -1, _MaxUpgradeMagnetLvl);
        if (SaveGame.UpgradeLevelMagnet > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadMagnetJC", 1);
        }
        if (EventMagnetCompleted != null)
            EventMagnetCompleted();
    }

    public void EvMissileCompleted()
    {
        SaveGame.UpgradeLevelMissileShotFrequency = Mathf.Clamp(SaveGame.UpgradeLevelMissileShotFrequency + 1, -1, _MaxUpgradeMissileLvl);
        if (SaveGame.UpgradeLevelMissileShotFrequency > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadMissileJC", 1);
        }
        if (EventMissileCompleted != null)
            EventMissileCompleted();
    }

    public void EvLaserCompleted()
    {
        SaveGame.UpgradeLevelLaserEnergy = Mathf.Clamp(SaveGame.UpgradeLevelLaserEnergy + 1, -1, _MaxUpgradeLaserLvl);
        if (SaveGame.UpgradeLevelLaserEnergy > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadLaserJC", 1);
        }
        if (EventLaserCompleted != null)
            EventLaserCompleted();
    }

    public void EvEnergyShieldCompleted()
    {
        SaveGame.UpgradeLevelEnergyShield = Mathf.Clamp(SaveGame.UpgradeLevelEnergyShield + 1, -1, _MaxUpgradeEnergyShieldLvl);
        if (SaveGame.UpgradeLevelEnergyShield > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadEnergyShieldJC", 1);
        }
        if (EventEnergyShieldCompleted != null)
            EventEnergyShieldCompleted();
    }

    public void EvMegaBombCompleted()
    {
        SaveGame.UpgradeLevelMegaBomb = Mathf.Clamp(SaveGame.UpgradeLevelMegaBomb + 1, -1, _MaxUpgradeMegaBombLvl);
        if (SaveGame.UpgradeLevelMegaBomb > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadMegaBombJC", 1);
        }
        if (EventMegaBombCompleted != null)
            EventMegaBombCompleted();
    }

    /// <summary>
    /// Starts or restarts the named countdown and saves all counters at once, so a restart of the
    /// game keeps it. Unknown names are ignored.
    /// </summary>
    public void StartUpgrade(string strName, int nLevelUpgrade, int nMaxLevelUpgrade)
    {
        if (m_vAllUpgrades.ContainsKey(strName))
        {
            m_vAllUpgrades[strName].StartProduction(nLevelUpgrade, nMaxLevelUpgrade);
            SaveAll();
        }
    }

    /// <summary>
    /// Stops without saving, so the stored state changes only at the next save.
    /// </summary>
    public void StopUpgrade(string strName)
    {
        if (m_vAllUpgrades.ContainsKey(strName))
        {
            m_vAllUpgrades[strName].StopProduction();
        }
    }

    /// <summary>
    /// Cancels every running production without firing completion events or saving.
    /// </summary>
    public void Reset()
    {
        Dictionary<string, UpgradeData>.Enumerator coIter = m_vAllUpgrades.GetEnumerator();

        while (coIter.MoveNext())
        {
            coIter.Current.Value.StopProduction();
        }
    }

    #endregion

    #region Private Funciton

    /// <summary>
    /// Writes each counter under its dictionary key.
    /// </summary>
    private void SaveAll()
    {
        Dictionary<string, UpgradeData>.Enumerator coIter = m_vAllUpgrades.GetEnumerator();

        while (coIter.MoveNext())
        {
            coIter.Current.Value.SaveCounter(coIter.Current.Key);
        }
    }

    private void LoadAll()
    {
        Dictionary<string, UpgradeData>.Enumerator coIter = m_vAllUpgrades.GetEnumerator();

        while (coIter.MoveNext())
        {
            coIter.Current.Value.LoadCounter(coIter.Current.Key);
        }
    }
    #endregion

    /// <summary>
    /// Stage start, restart and quit each run a check, so any finished production completes at
    /// those points.
    /// </summary>
    private void EvRestartStage()
    {
        Update();
    }

    private void EvQuitStage()
    {
        Update();
    }

    private void EnStartStage()
    {
        Update();
    }

    /// <summary>
    /// Clears the per-item flags set by the completion handlers once the upgrade shop is closed.
    /// </summary>
    private void EvDialogUpgradeBtnClosePressed()
    {
        PlayerPrefsWrapper.SetInt("QuadShieldJC", 0);
        PlayerPrefsWrapper.SetInt("QuadSingleShotJC", 0);
        PlayerPrefsWrapper.SetInt("QuadDoubleShotJC", 0);
        PlayerPrefsWrapper.SetInt("QuadMagnetJC", 0);
        PlayerPrefsWrapper.SetInt("QuadMissileJC", 0);
        PlayerPrefsWrapper.SetInt("QuadLaserJC", 0);
        PlayerPrefsWrapper.SetInt("QuadEnergyShieldJC", 0);
        PlayerPrefsWrapper.SetInt("QuadMegaBombJC", 0);
    }

    /// <summary>
    /// Returns the smallest positive time left across all counters, in whole seconds; idle counters
    /// give -1 and are skipped. The large start value marks that none was found and is turned into
    /// 0. Example: counters at 90, -1 and 300 give 90.
    /// </summary>
    public int GetShortestProductionTime()
    {
        Dictionary<string, UpgradeData>.Enumerator coIter = m_vAllUpgrades.GetEnumerator();

        int nMinumumTime = 10000000;

        while (coIter.MoveNext())
        {
            int nProductionTimeLeft = coIter.Current.Value.GetProductionTimeLeft();
            if (nProductionTimeLeft > 0)
            {
                nMinumumTime = Mathf.Min(nMinumumTime, nProductionTimeLeft);
            }
        }
        if (nMinumumTime == 10000000)
        {
            nMinumumTime = 0;
        }
        return nMinumumTime;
    }

    /// <summary>
    /// Cancels the named production. The name must be a key in the map, because the dictionary
    /// indexer throws for unknown keys.
    /// </summary>
    public void EvCloudDataChanged(string strUpgradeName)
    {
        m_vAllUpgrades[strUpgradeName].StopProduction();
    }

    /// <summary>
    /// Copies the card-based speed-up multiplier to every counter. It only changes productions
    /// started afterwards, because StartProduction applies it once.
    /// </summary>
    void InitSpeedUpCards()
    {
        float fValue = TSingleton<CardsManager>.singleton.UpgradeProductionSpeedModificator;

        Dictionary<string, UpgradeData>.Enumerator coIter = m_vAllUpgrades.GetEnumerator();

        while (coIter.MoveNext())
        {
            coIter.Current.Value.CardsUpgradeSpeedUpValue = fValue;
        }
    }

    /// <summary>
    /// Collecting a speed-up card refreshes the multiplier on all counters.
    /// </summary>
    void EvCollectedCardSpeedUpUpgrade()
    {
        InitSpeedUpCards();
    }
}
