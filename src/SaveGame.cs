#define ALLOW_FULL_RESET

using UnityEngine;
using System;

public static class SaveGame {
	
	private static bool m_bIntroPlayed		= false;
	
	private static int	m_nCurrentNumCollectedStars = 0;
	
	
	private static int	m_nUpgradeLevelShield = 0;
	private static int	m_nUpgradeLevelSingleShootFrequency = 0;
	private static int	m_nUpgradeLevelDoubleShotFrequency = -1;
	private static int	m_nUpgradeLevelMissileShotFrequency = -1;
	private static int	m_nUpgradeLevelLaserEnergy = -1;
	private static int	m_nUpgradeLevelEnergyShield = -1;
	private static int	m_nUpgradeLevelMagnet  = -1;
	private static int	m_nUpgradeLevelMegaBomb = -1;
	
	
	private static int m_nCurrentNumCollectedLaser = 0;
	private static int m_nCurrentNumCollectedMegaBomb = 0;
	private static int m_nCurrentNumCollectedEnergyShield = 0;

	private static int m_nStarsSpentInShop = 0;
	private static int m_nShowTutorial = 0;
	
	
	
    static SaveGame()
    {
        m_bIntroPlayed = PlayerPrefsWrapper.GetIntSecure("PlayedIntro", 0) == 1;
		
		CurrentNumCollectedStars = PlayerPrefsWrapper.GetIntSecure("PlayerXP", 0);
		
		// ship upgrades
		UpgradeLevelShield = 			PlayerPrefsWrapper.GetIntSecure("UShield", 0);
		UpgradeLevelSingleShotFrequency = 	PlayerPrefsWrapper.GetIntSecure("USingle", 0);
		UpgradeLevelDoubleShotFrequency = 	PlayerPrefsWrapper.GetIntSecure("UDouble", -1);
		UpgradeLevelMissileShotFrequency = 	PlayerPrefsWrapper.GetIntSecure("UMissile", -1);
		UpgradeLevelLaserEnergy = 		PlayerPrefsWrapper.GetIntSecure("ULaser", -1);
		UpgradeLevelEnergyShield = 		PlayerPrefsWrapper.GetIntSecure("UEShield", -1);
		UpgradeLevelMagnet =			PlayerPrefsWrapper.GetIntSecure("UMagnet", -1);
		UpgradeLevelMegaBomb = 			PlayerPrefsWrapper.GetIntSecure("UMBomb", -1);
			
		CollectedNumLaser = PlayerPrefsWrapper.GetIntSecure("CollectedLaser", 0);
		CollectedNumMegaBomb = PlayerPrefsWrapper.GetIntSecure("CollectedMegaBomb", 0);
		CollectedNumEnergyShield = PlayerPrefsWrapper.GetIntSecure("CollectedEnergyShield", 0);

		StarsSpentInShop = PlayerPrefsWrapper.GetInt("StarsSpentInShop", 0);
		ShowTutorial = PlayerPrefsWrapper.GetInt("ShowTutorial", 0);
    }

    public static void Init()
    {
    }

	#if ALLOW_FULL_RESET
    public static void ResetSave()    {
		// resetting quickly
		m_nCurrentNumCollectedStars = 0;
	
	
		m_nUpgradeLevelShield = 0;
		m_nUpgradeLevelSingleShootFrequency = 0;
		m_nUpgradeLevelDoubleShotFrequency = -1;
		m_nUpgradeLevelMissileShotFrequency = -1;
		m_nUpgradeLevelLaserEnergy = -1;
		m_nUpgradeLevelEnergyShield = -1;
		m_nUpgradeLevelMagnet  = -1;
		m_nUpgradeLevelMegaBomb = -1;
		
		
		m_nCurrentNumCollectedLaser = 0;
		m_nCurrentNumCollectedMegaBomb = 0;
		m_nCurrentNumCollectedEnergyShield = 0;
		m_nStarsSpentInShop = 0;
		m_nShowTutorial = 2;
		
		
		// deleting the rest
		int nCloudNotification = PlayerPrefsWrapper.GetInt("DGC_SNoti", 0);
		int nPushAllowed = PlayerPrefsWrapper.GetInt("PushAllowed", 0);
			
		int nShowNightmareUnlocked = PlayerPrefsWrapper.GetInt("ShowNightmareUnlocked", 1);
		
		PlayerPrefs.DeleteAll();
		IDCloudWrapper.ClearDownloadedData();
      	PlayerPrefsWrapper.SetInt("ShowTutorial", m_nShowTutorial); // Always show the tutorial at the beginning after a reset

		// now set ones we're remembering
		PlayerPrefsWrapper.SetInt("Stage1Status", 1);
		PlayerPrefsWrapper.SetIntSecure("PlayedIntro", 1);

		// override this with tutorail stuff
		PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
		
		PlayerPrefsWrapper.SetInt("DGC_SNoti", nCloudNotification);
		
		PlayerPrefsWrapper.SetInt("PushAllowed", nPushAllowed);
		
		// opposite of doing the first time, when non reset should be 1!
		PlayerPrefs.SetInt("BtnCloudPressed", 1);
		PlayerPrefsWrapper.SetInt("ShowNightmareUnlocked", nShowNightmareUnlocked);
    }
	#endif
	
	
	public static event Action<int> EventNumMegabombsChanged;
	public static event Action<int> EventNumEnergyShieldChanged;
	public static event Action<int> EventNumLaserChanged;
	
	public static int CurrentNumCollectedStars {
		get {
			return m_nCurrentNumCollectedStars;
		}
		set {
			m_nCurrentNumCollectedStars = value;
			PlayerPrefsWrapper.SetIntSecure("PlayerXP", m_nCurrentNumCollectedStars);
		}
	}
	
	public static int CurrentNumCollectedStarsNotSafe {
		get {
			return m_nCurrentNumCollectedStars;
		}
		set {
			m_nCurrentNumCollectedStars = value;
		}
	}
	
	public static int UpgradeLevelShield {
		get {
			return m_nUpgradeLevelShield;
		}
		set {
			if (m_nUpgradeLevelShield < value) {
				m_nUpgradeLevelShield = value;
				PlayerPrefsWrapper.SetIntSecure("UShield", value);
			}
		}
	}
	
	
	public static int UpgradeLevelSingleShotFrequency {
		get {
			return m_nUpgradeLevelSingleShootFrequency;
		}
		set {
			if (m_nUpgradeLevelSingleShootFrequency < value) {
				m_nUpgradeLevelSingleShootFrequency = value;
				PlayerPrefsWrapper.SetIntSecure("USingle", value);
			}
		}
	}
	
	public static int UpgradeLevelDoubleShotFrequency {
		get {
			return m_nUpgradeLevelDoubleShotFrequency;
		}
		set {
			if (m_nUpgradeLevelDoubleShotFrequency < value) {
				m_nUpgradeLevelDoubleShotFrequency = value;
				PlayerPrefsWrapper.SetIntSecure("UDouble", value);
			}
		}
	}
	
	public static int UpgradeLevelMagnet {
		get {
			return m_nUpgradeLevelMagnet;
		}
		set {
			if (m_nUpgradeLevelMagnet < value) {
				m_nUpgradeLevelMagnet = value;
				PlayerPrefsWrapper.SetIntSecure("UMagnet", value);
			}
		}
	}
	
	
	public static int UpgradeLevelMissileShotFrequency {
		get {
			return m_nUpgradeLevelMissileShotFrequency;
		}
		set {
			if (m_nUpgradeLevelMissileShotFrequency < value) {
				m_nUpgradeLevelMissileShotFrequency = value;
				PlayerPrefsWrapper.SetIntSecure("UMissile", value);
			}
		}
	}

	public static int UpgradeLevelLaserEnergy {
		get {
			return m_nUpgradeLevelLaserEnergy;
		}
		set {
			if (m_nUpgradeLevelLaserEnergy < value) {
				m_nUpgradeLevelLaserEnergy = value;
				PlayerPrefsWrapper.SetIntSecure("ULaser", value);
			}
		}
	}

	public static int UpgradeLevelEnergyShield {
		get {
			return m_nUpgradeLevelEnergyShield;
		}
		set {
			if (m_nUpgradeLevelEnergyShield < value) {
				m_nUpgradeLevelEnergyShield = value;
				PlayerPrefsWrapper.SetIntSecure("UEShield", value);
			}
		}
	}
	
	public static int UpgradeLevelMegaBomb {
		get {
			return m_nUpgradeLevelMegaBomb;
		}
		set {
			if (m_nUpgradeLevelMegaBomb < value) {
				m_nUpgradeLevelMegaBomb = value;
				PlayerPrefsWrapper.SetIntSecure("UMBomb", value);
			}
		}
	}
	
	public static int CollectedNumLaser {
		get {
			return m_nCurrentNumCollectedLaser;
		}
		set {
			if (m_nCurrentNumCollectedLaser != value) {
				m_nCurrentNumCollectedLaser = value;
				PlayerPrefsWrapper.SetIntSecure("CollectedLaser", value);
				
				if (EventNumLaserChanged != null)
					EventNumLaserChanged(m_nCurrentNumCollectedLaser);
			}
		}
	}
	
	public static int CollectedNumMegaBomb {
		get {
			return m_nCurrentNumCollectedMegaBomb;
		}
		set {
			if (m_nCurrentNumCollectedMegaBomb != value) {
				m_nCurrentNumCollectedMegaBomb = value;
				PlayerPrefsWrapper.SetIntSecure("CollectedMegaBomb", value);
				
				if (EventNumMegabombsChanged != null)
					EventNumMegabombsChanged(m_nCurrentNumCollectedMegaBomb);
			}
		}
	}
	
	public static int CollectedNumEnergyShield {
		get {
			return m_nCurrentNumCollectedEnergyShield;
		}
		set {
			if (m_nCurrentNumCollectedEnergyShield != value) {
				m_nCurrentNumCollectedEnergyShield = value;
				PlayerPrefsWrapper.SetIntSecure("CollectedEnergyShield", value);
				
				if (EventNumEnergyShieldChanged != null)
					EventNumEnergyShieldChanged(m_nCurrentNumCollectedEnergyShield);
			}
		}
	}
	
	public static int StarsSpentInShop {
		get {
			return m_nStarsSpentInShop;
		}
		set {
			if (m_nStarsSpentInShop != value) {
				m_nStarsSpentInShop = value;
				PlayerPrefsWrapper.SetInt("StarsSpentInShop", value);
			}
		}
	}
	
	public static bool IsIntroPlayed {
	    get { 
	        return m_bIntroPlayed ; 
	    }
	    set 
        {
            if ((value != m_bIntroPlayed)) {
	            m_bIntroPlayed = value;
	            PlayerPrefsWrapper.SetIntSecure("PlayedIntro", value ? 1 : 0);
				
				// this should only happen when we play the game the first time.
				if (value && UpgradeLevelShield == 0) {
					ShowTutorial = 2;
				}
	        }
	    }
	}
	
	public static int ShowTutorial {
		get {
			return (m_nShowTutorial);
		}
		set {
			if (value != m_nShowTutorial) {
				PlayerPrefsWrapper.SetInt("ShowTutorial", value);
	            m_nShowTutorial = value ;
			}
		}
	}
	
}
