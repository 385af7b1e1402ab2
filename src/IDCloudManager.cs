/*
 * Keeps a fixed table of save-data keys, each tagged with a kind, and uses it to merge local
 * player preferences with a cloud store in both directions. Incoming data is drained from
 * IDCloudWrapper and routed by kind to a handler. Most handlers keep the larger of the cloud and
 * local values, writing it back through PlayerPrefsWrapper or SaveGame. Outgoing sync first
 * consumes pending cloud data, then walks the table, pushes each value that exists locally, and
 * calls Save. Card, upgrade and high-score entries use encrypted names and encrypted values, so
 * their handlers decrypt both before comparing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IDCloudManager: TSingleton<IDCloudManager> {

	#region Members

	/// <summary>
	/// The events are static, so listeners subscribe without a reference to the instance. Each is
	/// raised only after a null check, so raising with no subscribers is harmless.
	/// </summary>
	public static event Action		EventCloudEnabled;
	public static event Action		EventCloudDisabled;
	public static event Action		EventNewDataFromCloud;
	public static event Action		EventConsumedDataCloud;
	public static event Action<string>		EventCardFromCloud;

    /// <summary>
    /// The kind picks both the merge handler on load and the send method on save. DEPRECATED keys
    /// are deleted from the cloud when they arrive and have no send case.
    /// </summary>
    protected enum EKeyType
    {
        DEPRECATED,
        INT,
        FLOAT,
        UPGRADE,
        STAGE,
        MISSION,
        HI_SCORE,
        CARD,
        APP_FRIENDS
    }


    /// <summary>
    /// Maps each cloud key to its kind. For CARD, UPGRADE and HI_SCORE the key is the encrypted
    /// form of the local name. Dictionary.Add throws on a duplicate key, so every name added to
    /// this table must be unique.
    /// </summary>
    protected Dictionary<string, EKeyType> m_vKeys;

	#endregion

	#region Constructor / Destructor
    public IDCloudManager()
    {
        // These three keys are registered on every instance. The rest, which need the mission and
        // stage naming helpers, are added in Awake.
        m_vKeys = new Dictionary<string, EKeyType>();
        
        m_vKeys.Add("StarsSpentInShop", EKeyType.INT);
		m_vKeys.Add("AppFriends",				EKeyType.APP_FRIENDS);
		m_vKeys.Add("AskForReview",				EKeyType.INT);
    }

    /// <summary>
    /// Raised with the raw friends string taken from the cloud; SendAppFriends sends the other way.
    /// </summary>
    public static event Action<string> EventAppFriendsFromCloud;
	#endregion

	#region Runtime

	/**
	 * Awake
	 **/
	protected override void Awake() {
		
		base.Awake();
		
		// Only the instance that holds the singleton slot gets the full table. Any other instance
		// keeps just the three keys from the constructor.
		if( singleton == this ) {

            // Normal stages 1 to 9 each get 22 keys, for 198 in all. Each stage has one status
            // key, sixteen mission keys (four missions at four difficulties), one encrypted
            // high-score key and four deprecated keys.
            for (int i = 1; i <= 9; ++i)
            {
                m_vKeys.Add("Stage" + i + "Status", EKeyType.STAGE);

                for (int j = 0; j < 4; ++j)
                {
                    m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
                    m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
                    m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Insane, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
                    m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Nightmare, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
                }

                m_vKeys.Add(PlayerPrefsWrapper.Encrypt(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + i + "_HiS"), EKeyType.HI_SCORE);

                m_vKeys.Add("Stage" + i + "HardCompleted", EKeyType.DEPRECATED);
                m_vKeys.Add("Stage" + i + "InsaneCompleted", EKeyType.DEPRECATED);

                m_vKeys.Add("Btn_Hard_StStage" + i + "Status", EKeyType.DEPRECATED);
                m_vKeys.Add("Btn_Insine_StStage" + i + "Status", EKeyType.DEPRECATED);
            }


            // This loop runs once, for bonus stage 1. It uses the same layout, with "B" in the
            // plain names and the bonus stage type for the mission and high-score names.
            for (int i = 1; i <= 1; ++i)
            {
                m_vKeys.Add("StageB" + i + "Status", EKeyType.STAGE);

                for (int j = 0; j < 4; ++j)
                {
                    m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Default, GameSettings.EStageType.BONUS), EKeyType.MISSION);
                    m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Hard, GameSettings.EStageType.BONUS), EKeyType.MISSION);
                    m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Insane, GameSettings.EStageType.BONUS), EKeyType.MISSION);
                    m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Nightmare, GameSettings.EStageType.BONUS), EKeyType.MISSION);
                }

                m_vKeys.Add(PlayerPrefsWrapper.Encrypt(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.BONUS) + i + "_HiS"), EKeyType.HI_SCORE);

                m_vKeys.Add("StageB" + i + "HardCompleted", EKeyType.DEPRECATED);
                m_vKeys.Add("StageB" + i + "InsaneCompleted", EKeyType.DEPRECATED);

                m_vKeys.Add("Btn_Hard_StStageB" + i + "Status", EKeyType.DEPRECATED);
                m_vKeys.Add("Btn_Insine_StStageB" + i + "Status", EKeyType.DEPRECATED);
            }

            // HandleUpgrade decrypts these keys and switches on the plain names. The names here
            // and in that switch must stay identical, or a received level is accepted without
            // being applied.
            m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UShield"), EKeyType.UPGRADE);
            m_vKeys.Add(PlayerPrefsWrapper.Encrypt("USingle"), EKeyType.UPGRADE);
            m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UDouble"), EKeyType.UPGRADE);
            m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UMissile"), EKeyType.UPGRADE);
            m_vKeys.Add(PlayerPrefsWrapper.Encrypt("ULaser"), EKeyType.UPGRADE);
            m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UEShield"), EKeyType.UPGRADE);
            m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UMagnet"), EKeyType.UPGRADE);
            m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UMBomb"), EKeyType.UPGRADE);

            // Registers cards 1 to 24, encrypted like the upgrades.
            for (int i = 0; i < 24; ++i)
                m_vKeys.Add(PlayerPrefsWrapper.Encrypt("CCard" + (i + 1)), EKeyType.CARD);
        }
	}

	/**
	 * OnDestroy
	 **/
	protected override void OnDestroy() {

		if( singleton == this ) {

		}
		
		base.OnDestroy();
	}

    /// <summary>
    /// Pausing pushes local data to the cloud, and resuming asks the wrapper to load. Loaded data
    /// is only applied to local state when ConsumeCloudData runs.
    /// </summary>
    protected virtual void OnApplicationPause(bool bPause)
    {
        if (bPause)
        {
            SendDataToCloud();
        }
        else
        {
            IDCloudWrapper.Load();
        }
    }

    private System.Collections.IEnumerator DelayedOnApplicationResume()
    {
        yield return null;
        yield return null;
        IDCloudWrapper.Load();
    }

    /// <summary>
    /// Pushes a final time on quit; SendDataToCloud does nothing unless the cloud is both enabled
    /// and available.
    /// </summary>
    protected virtual void OnApplicationQuit()
    {
        SendDataToCloud();
    }

    /// <summary>
    /// Sets the wrapper flag, requests a load, then notifies listeners.
    /// </summary>
    public virtual void EnableCloud()
    {
        IDCloudWrapper.CloudEnabled = true;
        IDCloudWrapper.Load();
        FireEventCloudEnabled();
    }

    /// <summary>
    /// Only clears the flag and notifies; data already stored in the cloud is left as is.
    /// </summary>
    public virtual void DisableCloud()
    {
        IDCloudWrapper.CloudEnabled = false;
        FireEventCloudDisabled();
    }

    /// <summary>
    /// Drains the wrapper's buffer once and applies each pair. Each value is cast to string, which
    /// throws if the wrapper returns any other type. Nothing happens when the wrapper reports no
    /// data or returns a null map.
    /// </summary>
    public virtual void ConsumeCloudData()
    {
        if (IDCloudWrapper.HasDataFromCloud == true)
        {
            Dictionary<string, object> vConsumedDataFromCloud = null;
            IDCloudWrapper.ConsumeCloudData(out vConsumedDataFromCloud);
            if (vConsumedDataFromCloud != null)
            {
                foreach (KeyValuePair<string, object> pair in vConsumedDataFromCloud)
                {
                    HandleDecryptedKey(pair.Key, (string)pair.Value);
                }
            }
        }
    }

    /// <summary>
    /// Dispatches by the kind recorded for the key. A key missing from the table is only logged as
    /// a warning and otherwise ignored.
    /// </summary>
    protected void HandleDecryptedKey(string strKey, string strValue)
    {
        if (m_vKeys.ContainsKey(strKey) == true)
        {
            switch (m_vKeys[strKey])
            {
                case EKeyType.INT:
                    HandleInt(strKey, strValue);
                    break;

                case EKeyType.FLOAT:
                    HandleFloat(strKey, strValue);
                    break;
                case EKeyType.STAGE:
                    HandleStage(strKey, strValue);
                    break;

                case EKeyType.MISSION:
                    HandleMission(strKey, strValue);
                    break;

                case EKeyType.UPGRADE:
                    HandleUpgrade(strKey, strValue);
                    break;
                case EKeyType.HI_SCORE:
                    HandleHisScore(strKey, strValue);
                    break;

                case EKeyType.CARD:
                    HandleCard(strKey, strValue);
                    break;

                case EKeyType.DEPRECATED:
                    HandleDeprecated(strKey);
                    break;
				case EKeyType.APP_FRIENDS:
				{
					HandleAppFriends(strKey, strValue);
					break;
				}
            }
        }
        else
        {
            Debug.LogWarning("iCloud -> NIEZNANY KLUCZ: " + strKey + " -> TRZEBA SPRAWDZIC !! ");
        }
    }

    /// <summary>
    /// The cloud value wins only when strictly greater, with a missing local value counted as 0.
    /// For example, local 3 and cloud 5 stores 5, while local 3 and cloud 2 keeps 3. Returns
    /// whether anything was written.
    /// </summary>
    protected bool HandleInt(string strKey, string strValue)
    {
        int nValueToCloud = PlayerPrefsWrapper.ParseInt(strValue);
        int nValueOnPlayerPrefs = PlayerPrefsWrapper.GetInt(strKey, 0);

        if (nValueToCloud > nValueOnPlayerPrefs)
        {
            PlayerPrefsWrapper.SetInt(strKey, nValueToCloud);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same greater-wins rule as HandleInt, applied to floats, with 0 as the default when no local
    /// value exists.
    /// </summary>
    protected bool HandleFloat(string strKey, string strValue)
    {
        float fValueToCloud = PlayerPrefsWrapper.ParseFloat(strValue);
        float fValueOnPlayerPrefs = PlayerPrefsWrapper.GetFloat(strKey, 0f);

        if (fValueToCloud > fValueOnPlayerPrefs)
        {
            PlayerPrefsWrapper.SetFloat(strKey, fValueToCloud);
            return true;
        }

        return false;
    }


    /// <summary>
    /// Stage status uses the same greater-wins rule, so a higher status number from the cloud
    /// replaces a lower local one. It is virtual so subclasses can change the rule.
    /// </summary>
    protected virtual bool HandleStage(string strKey, string strValue)
    {
        int nValueToCloud = PlayerPrefsWrapper.ParseInt(strValue);
        int nValueOnPlayerPrefs = PlayerPrefsWrapper.GetInt(strKey, 0);

        if (nValueToCloud > nValueOnPlayerPrefs)
        {
            PlayerPrefsWrapper.SetInt(strKey, nValueToCloud);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Both key and value arrive encrypted. The decrypted name addresses the secure local store,
    /// and the higher score is kept, with 0 assumed when no local score exists. Unlike the other
    /// merge handlers, it returns nothing.
    /// </summary>
    protected virtual void HandleHisScore(string strKey, string strValue)
    {
        string strDecriptedKey = PlayerPrefsWrapper.Decrypt(strKey);
        int nValueToCloud = PlayerPrefsWrapper.ParseInt(PlayerPrefsWrapper.Decrypt(strValue));
        int nValueOnPlayerPrefs = PlayerPrefsWrapper.GetIntSecure(strDecriptedKey, 0);

        if (nValueToCloud > nValueOnPlayerPrefs)
        {
            PlayerPrefsWrapper.SetIntSecure(strDecriptedKey, nValueToCloud);
        }
    }

    /// <summary>
    /// Missions do not use greater-wins. The cloud value is taken when it is positive and the local
    /// value is 0, or whenever it is exactly 1. For example, local 0 and cloud 2 stores 2, local 2
    /// and cloud 1 stores 1, and local 1 and cloud 2 keeps 1.
    /// </summary>
    protected virtual bool HandleMission(string strKey, string strValue)
    {
        int nValueToCloud = PlayerPrefsWrapper.ParseInt(strValue);
        int nValueOnPlayerPrefs = PlayerPrefsWrapper.GetInt(strKey, 0);

        if (nValueOnPlayerPrefs > 0 || nValueToCloud > 0)
        {
            // If either side has a nonzero value for stage 3 mission 0 or 1 at default difficulty,
            // the review prompt flag is raised to at least 1. Mathf.Max keeps any higher value
            // already set.
            if (strKey == MissionsManager.GetNameForMission(3, 0, EGameDifficulty.Default, GameSettings.EStageType.NORMAL)
            || strKey == MissionsManager.GetNameForMission(3, 1, EGameDifficulty.Default, GameSettings.EStageType.NORMAL))
            {
                DialogSelectStage.AskForReviewActivated = Mathf.Max(DialogSelectStage.AskForReviewActivated, 1);
            }
        }

        if ((nValueToCloud > 0 && nValueOnPlayerPrefs == 0) || nValueToCloud == 1)
        {
            PlayerPrefsWrapper.SetInt(strKey, nValueToCloud);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Both sides default to -1 when missing, so a cloud level of 0 still beats a device with no
    /// stored level. A level that wins is applied through SaveGame properties, not written directly
    /// to prefs.
    /// </summary>
    protected virtual bool HandleUpgrade(string strKey, string strValue)
    {
        string strDecriptedKey = PlayerPrefsWrapper.Decrypt(strKey);
        int nValueToCloud = PlayerPrefsWrapper.ParseInt(PlayerPrefsWrapper.Decrypt(strValue), -1);
        int nValueOnPlayerPrefs = PlayerPrefsWrapper.GetIntSecure(strDecriptedKey, -1);

        if (nValueToCloud > nValueOnPlayerPrefs)
        {
            // Any production running for that upgrade is stopped before its level changes. A
            // shield level above 0 also turns the tutorial off. A decrypted name that matches no
            // case writes nothing but still returns true.
            switch (strDecriptedKey)
            {

                case "UShield": StopProduction("Shield"); SaveGame.UpgradeLevelShield = nValueToCloud; if (SaveGame.UpgradeLevelShield > 0) { SaveGame.ShowTutorial = 0; } break;
                case "USingle": StopProduction("SingleShot"); SaveGame.UpgradeLevelSingleShotFrequency = nValueToCloud; break;
                case "UDouble": StopProduction("DoubleShot"); SaveGame.UpgradeLevelDoubleShotFrequency = nValueToCloud; break;
                case "UMissile": StopProduction("Missile"); SaveGame.UpgradeLevelMissileShotFrequency = nValueToCloud; break;
                case "ULaser": StopProduction("Laser"); SaveGame.UpgradeLevelLaserEnergy = nValueToCloud; break;
                case "UEShield": StopProduction("EnergyShield"); SaveGame.UpgradeLevelEnergyShield = nValueToCloud; break;
                case "UMagnet": StopProduction("Magnet"); SaveGame.UpgradeLevelMagnet = nValueToCloud; break;
                case "UMBomb": StopProduction("MegaBomb"); SaveGame.UpgradeLevelMegaBomb = nValueToCloud; break;
            }


            return true;
        }

        return false;
    }

    /// <summary>
    /// Greater-wins merge for an encrypted card counter. After a higher value is stored, listeners
    /// receive the decrypted card name.
    /// </summary>
    protected void HandleCard(string strKey, string strValue)
    {
        string strDecriptedKey = PlayerPrefsWrapper.Decrypt(strKey);
        int nValueToCloud = PlayerPrefsWrapper.ParseInt(PlayerPrefsWrapper.Decrypt(strValue));
        int nValueOnPlayerPrefs = PlayerPrefsWrapper.GetIntSecure(strDecriptedKey, 0);

        if (nValueToCloud > nValueOnPlayerPrefs)
        {
            PlayerPrefsWrapper.SetIntSecure(strDecriptedKey, nValueToCloud);
            if (EventCardFromCloud != null)
            {
                EventCardFromCloud(PlayerPrefsWrapper.Decrypt(strKey));
            }
        }
    }

    /// <summary>
    /// Deletes the retired key from the cloud store; local data is not touched.
    /// </summary>
    protected void HandleDeprecated(string strKey)
    {
        IDCloudWrapper.RemoveKeyForCloud(strKey);
    }

		/// <summary>
		/// Passes the friends string straight to listeners, with no comparison against local state.
		/// </summary>
		protected static void HandleAppFriends(string strKey, string strValue)
		{
			if (null != EventAppFriendsFromCloud)
			{
				EventAppFriendsFromCloud(strValue);
			}
		}
    /// <summary>
    /// Ends any in-progress production for the upgrade. If UpgradeManager exists it does this;
    /// otherwise the two secure counters are zeroed directly. For example, "Shield" clears
    /// ShieldCounterEnabled and ShieldCounterCompleted.
    /// </summary>
    private void StopProduction(string strUpgradeName)
    {
        if (UpgradeManager.IsSingletonCreated == true)
        {
            UpgradeManager.singleton.StopUpgrade(strUpgradeName);
        }
        else
        {
            PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterEnabled", 0);
            PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterCompleted", 0);
        }
    }

    public void SendDataToCloud()
    {
        if (IDCloudWrapper.CloudEnabled == true && IDCloudWrapper.CloudAvailable == true)
        {
            // we are sending new data - consume what is on cloud to load first
            ConsumeCloudData();

            // Every key whose kind has a case here is pushed, so DEPRECATED keys are never written
            // back.
            foreach (var vPairKey2Type in m_vKeys)
            {
                switch (vPairKey2Type.Value)
                {
                    case EKeyType.INT:
                        SendInt(vPairKey2Type.Key);
                        break;

                    case EKeyType.FLOAT:
                        SendFloat(vPairKey2Type.Key);
                        break;

                    case EKeyType.STAGE:
                        SendStage(vPairKey2Type.Key);
                        break;
                    
                    case EKeyType.MISSION:
                        SendMission(vPairKey2Type.Key);
                        break;

                    case EKeyType.UPGRADE:
                        SendUpgrade(vPairKey2Type.Key);
                        break;

                    case EKeyType.HI_SCORE:
                        SendHiScore(vPairKey2Type.Key);
                        break;

                    case EKeyType.CARD:
                        SendCard(vPairKey2Type.Key);
                        break;

				    case EKeyType.APP_FRIENDS:
					    SendAppFriends(vPairKey2Type.Key);
					    break;
                }
            }


            // Save is called once, after every value has been set on the wrapper.
            IDCloudWrapper.Save();
        }
    }

    /// <summary>
    /// Only sends values that exist locally, so a missing preference never overwrites the cloud
    /// with the 0 default.
    /// </summary>
    protected void SendInt(string strKey)
    {
        if (PlayerPrefs.HasKey(strKey) == true)
        {
            int nValue = PlayerPrefs.GetInt(strKey, 0);
            IDCloudWrapper.SetIntForCloud(strKey, nValue);
        }
    }

    /// <summary>
    /// Same as SendInt, but reads through the secure store.
    /// </summary>
    protected void SendIntSecure(string strKey)
    {
        if (PlayerPrefsWrapper.HasKeySecure(strKey) == true)
        {
            int nValue = PlayerPrefsWrapper.GetIntSecure(strKey, 0);
            IDCloudWrapper.SetIntForCloud(strKey, nValue);
        }
    }

    protected void SendFloat(string strKey)
    {
        if (PlayerPrefs.HasKey(strKey) == true)
        {
            float fValue = PlayerPrefs.GetFloat(strKey, 0f);
            IDCloudWrapper.SetFloatForCloud(strKey, fValue);
        }
    }

    protected void SendFloatSecure(string strKey)
    {
        if (PlayerPrefsWrapper.HasKeySecure(strKey) == true)
        {
            float fValue = PlayerPrefsWrapper.GetFloatSecure(strKey, 0f);
            IDCloudWrapper.SetFloatForCloud(strKey, fValue);
        }
    }

    /// <summary>
    /// Stage and mission values are plain ints, so they are sent the same way as INT keys.
    /// </summary>
    protected void SendStage(string strKey)
    {
        SendInt(strKey);
    }

    protected void SendMission(string strKey)
    {
        SendInt(strKey);
    }

    /// <summary>
    /// Presence is checked on the encrypted name. The level is read from the secure store under the
    /// decrypted name and sent as an encrypted string, the form HandleUpgrade decrypts.
    /// </summary>
    protected void SendUpgrade(string strKey)
    {
        if (PlayerPrefsWrapper.HasKey(strKey) == true)
        {
            IDCloudWrapper.SetStringForCloud(strKey, PlayerPrefsWrapper.Encrypt(PlayerPrefsWrapper.GetIntSecure(PlayerPrefsWrapper.Decrypt(strKey), 0).ToString()));
        }
    }

    protected void SendHiScore(string strKey)
    {
        // Same scheme as SendUpgrade, except a missing secure score is sent as -1 rather than 0.
        if (PlayerPrefsWrapper.HasKey(strKey) == true)
        {
            IDCloudWrapper.SetStringForCloud(strKey, PlayerPrefsWrapper.Encrypt(PlayerPrefsWrapper.GetIntSecure(PlayerPrefsWrapper.Decrypt(strKey), -1).ToString()));
        }
    }

    protected void SendCard(string strKey)
    {
        // Same scheme as SendUpgrade, with 0 for a missing card counter.
        if (PlayerPrefsWrapper.HasKey(strKey) == true)
        {
            IDCloudWrapper.SetStringForCloud(strKey, PlayerPrefsWrapper.Encrypt(PlayerPrefsWrapper.GetIntSecure(PlayerPrefsWrapper.Decrypt(strKey), 0).ToString()));
        }
    }

    /// <summary>
    /// The friends data is fetched from the platform service singleton as a single string and sent
    /// without a local presence check.
    /// </summary>
    protected static void SendAppFriends(string strKey)
    {
        string strFriendsClassList = TSingleton<IDServiceGameCenter>.singleton.GetDataForCloud();
        IDCloudWrapper.SetStringForCloud(strKey, strFriendsClassList);
    }

    /// <summary>
    /// Both delete helpers only remove the key from the cloud store.
    /// </summary>
    protected void DeleteInt(string strKey, int nValue)
    {
        IDCloudWrapper.RemoveKeyForCloud(strKey);
    }

    protected void DeleteFloat(string strKey, float fValue)
    {
        IDCloudWrapper.RemoveKeyForCloud(strKey);
    }

    protected void FireEventCloudEnabled()
    {
        if (EventCloudEnabled != null)
        {
            EventCloudEnabled();
        }
    }

    protected void FireEventCloudDisabled()
    {
        if (EventCloudDisabled != null)
        {
            EventCloudDisabled();
        }
    }

    /// <summary>
    /// Hook for the wrapper's new-data notification. The base version only forwards it to
    /// listeners, and subclasses can subscribe it to IDCloudWrapper.EventNewDataFromCloud.
    /// </summary>
    protected virtual void EvNewDataFromCloud()
    {
        FireEventNewDataFromCloud();
    }

    protected void FireEventNewDataFromCloud()
    {
        if (EventNewDataFromCloud != null)
        {
            EventNewDataFromCloud();
        }
    }

    protected void FireEventConsumedDataCloud()
    {
        if (EventConsumedDataCloud != null)
        {
            EventConsumedDataCloud();
        }
    }

    /// <summary>
    /// Calls to Log are removed at compile time unless DEBUG_CLOUD_ENABLED is defined, so their
    /// arguments are not evaluated in other builds.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_CLOUD_ENABLED")]
    public static void Log(string strLog)
    {
        Debug.Log(strLog);
    }
	#endregion
}
