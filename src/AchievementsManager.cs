using UnityEngine;


public class AchievementsManager : TSingleton<AchievementsManager> {

	public int _DestroyEnemies1	= 1000;
	public int _DestroyEnemies2	= 2500;
	public int _DestroyEnemies3	= 10000;

	public int _SaveHumans1		= 100;
	public int _SaveHumans2		= 500;
	public int _SaveHumans3		= 1000;

	public int _NumMedals1		= 10;
	public int _NumMedals2		= 50;
	public int _NumMedals3		= 100;

	public int  _CollectedStars1 		= 100000;
	public int  _CollectedStars2 		= 500000;

	public int  _CollectNumStarsInBank	= 20000;
	public float _CompleteWithLowHealth	= 5f;
	public int 	_NumUsePowerUps			= 5;
	
	public int  _NumFriendsToSave 		= 20;
	public int 	_NumVipsToSave			= 5;
	public int 	_NumPowerUpsToFinishWith	= 5;

	public int	_NumKilledByOneMegaBomb	= 15;
	public int	_NumKilledByOneLaser	= 10;



	
	private bool m_bLaserActivated;
	private bool m_bEnergyShieldActivated;
	private bool m_bMegaBombActivated;
	
	private int	m_nNumDestroyedEnemies	= 0;
	private int m_nNumSavedHumans 		= 0;
	private int m_nNumCollectedMedals 	= 0;
	private int m_nNumCollectedStars	= 0;
	private int m_nNumSavedFriends		= 0;
	private int m_nNumSavedVips			= 0;
	private int m_nNumUsedPowerUps		= 0;

	
	private bool[] m_tAchievementsStatus = new bool[30];


	protected override void Awake()
	{
		base.Awake();

		if( this == singleton )
		{

			//load all stats
			m_nNumDestroyedEnemies	= PlayerPrefsWrapper.GetInt("AchNDE", 0);
			m_nNumSavedHumans 		= PlayerPrefsWrapper.GetInt("AchNSH", 0);
			m_nNumCollectedMedals 	= PlayerPrefsWrapper.GetInt("AchNCM", 0);
			m_nNumCollectedStars	= PlayerPrefsWrapper.GetInt("AchNCS", 0);
			m_nNumSavedFriends		= PlayerPrefsWrapper.GetInt("AchNSF", 0);
			m_nNumSavedVips			= PlayerPrefsWrapper.GetInt("AchNSV", 0);
		}
	}


	protected override void SingletonStart()
	{
		// Always call base method.
		base.SingletonStart();

		//register events for each achievement to monitor the achievements
		Init();
	}

	protected override void OnDestroy()
	{
		if( this == singleton )
		{
			UnregisterEvents();
		}

		base.OnDestroy();
	}
	
	private void OnApplicationPause(bool bPause)
	{
		if( bPause ) 
			Save();
	}
	
	private void OnApplicationQuit()
	{
		Save();
	}
	
	
	private void Save()
	{
		PlayerPrefsWrapper.SetInt("AchNDE", m_nNumDestroyedEnemies);
		PlayerPrefsWrapper.SetInt("AchNSH", m_nNumSavedHumans);
		PlayerPrefsWrapper.SetInt("AchNCM", m_nNumCollectedMedals);
		PlayerPrefsWrapper.SetInt("AchNCS", m_nNumCollectedStars);
		PlayerPrefsWrapper.SetInt("AchNSF", m_nNumSavedFriends);
		PlayerPrefsWrapper.SetInt("AchNSV", m_nNumSavedVips);
	}

	//register events
	private void Init()
	{
		for( int i=0; i<m_tAchievementsStatus.Length; ++i )
		{
			m_tAchievementsStatus[i] = (TSingleton<IDGameCenterWrapper>.singleton.IsAchievementCompleted("SFA_" + i.ToString("D2"))) || (PlayerPrefsWrapper.GetIntSecure("ACH_JU_" + i, 0) == 1) ;
		}
		
		
		//destroy enemies achievements
		if( !m_tAchievementsStatus[0] || !m_tAchievementsStatus[1] || !m_tAchievementsStatus[2] )
		{
			Enemy.onKilledEvent += new System.Action<Enemy>(EvEnemyDestroyed);	
		}

		//save humans achievements
		if( !m_tAchievementsStatus[3] || !m_tAchievementsStatus[4] || !m_tAchievementsStatus[5] )
		{
			Human.onCollectedEvent += new System.Action<Human>(EvSavedHuman);
		}

		//collect medals achievement
		if( !m_tAchievementsStatus[6] || !m_tAchievementsStatus[7] || !m_tAchievementsStatus[8] )
		{
			DialogSelectStage.EventAnimationAwardMedalsCompleted += new System.Action<DialogSelectStage>(EvAnimationAwardMedalsCompleted);
		}

		//nuber of collected stars
		if( !m_tAchievementsStatus[9] || !m_tAchievementsStatus[10] )
		{
			DialogGamePanel.EventBtnNextPressed += new System.Action(EvBtnCollectPressed);
		}

		//number of collected stars in bank
		if( !m_tAchievementsStatus[11] )
		{
			DialogUpgradeShop.EventEndShowing += new System.Action(EvDialogUpgradeShopEndShowing);
		}

		//using all power ups in one stage
		if( !m_tAchievementsStatus[12] )
		{
			Stage.EventGameCompleted 				+= new System.Action(EvCheckActivatedAllPowerUps);
			Stage.EventStartGame					+= new System.Action(EvResetActivatedAllPowerUps);
			DialogGamePanel.EventBtnLaserPressed 	+= new System.Action<int, Player>(EvCheckLaserActivated);
			DialogGamePanel.EventBtnMegaBombPressed += new System.Action<int, Player>(EvCheckMegaBombActivated);
			DialogGamePanel.EventBtnEnergyShieldPressed += new System.Action<int, Player>(EvCheckEnergyShieldActivated);
		}

		//Mission Accomplished
		if( !m_tAchievementsStatus[13] )
		{
			Stage.EventGameCompleted 				+= new System.Action(EvCheckCompletedWithNumPowerUps);
		}

		//Wipe Out
		if( !m_tAchievementsStatus[14] )
		{
			Wave.EventWaveDestroyedByEnergyShield += new System.Action(EvCheckCompletedDestroyWaveWithES);
		}

		//Demolition
		if( !m_tAchievementsStatus[15] )
		{
			MegaBombWave.EventWaveFinished += new System.Action<int>(EvCheckNumKilledByOneMegaBomb);
		}

		//Understudy
		if( !m_tAchievementsStatus[16] )
		{
			BulletLaser.EventLaserDeactivated += new System.Action<BulletLaser>(EvCheckNumKilledByLaser);
		}

		//Beyond Impossible
		if( !m_tAchievementsStatus[17] )
		{
			Stage.EventGameCompleted += new System.Action(EvCheckStageCompletedWithLowHealth);
		}
		
		//Ah And I Forgot ...
		if( !m_tAchievementsStatus[18] )
		{
			DialogGamePanel.EventBtnLaserPressed 		+= new System.Action<int, Player>(EvUsedPowerUp);
			DialogGamePanel.EventBtnEnergyShieldPressed	+= new System.Action<int, Player>(EvUsedPowerUp);
			DialogGamePanel.EventBtnMegaBombPressed 	+= new System.Action<int, Player>(EvUsedPowerUp);

			Stage.EventStartGame 					+= new System.Action(EvResetUsedPowerUps);
		}

		//Brave, Mate!
		if( !m_tAchievementsStatus[19] )
		{
			FriendWreck.EventCollected += new System.Action(EvSavedFriend);
		}

		//VIP
		if( !m_tAchievementsStatus[20] )
		{
			Human.EventCollectedVip += new System.Action<Human>(EvCollectedVIP);
		}

		//Aye Aye Captain
		if( !m_tAchievementsStatus[21] )
		{
			DialogSelectStage.EventBtnStartStagePressed += new System.Action(EvCheckTournamentStarted);
		}

		//Clean Sweep
		if( !m_tAchievementsStatus[22] )
		{
			BulletFallingWreck.EventDestroyedEnvObj	+= new System.Action<Enemy>(EvStage1FallingWreckDestroyedEnvObj);
		}		
		
		//The Ultimate
		if( !m_tAchievementsStatus[23] )
		{
			//is the last card already collected?
			if( !TSingleton<CardsManager>.singleton.LastCardCollected )
			{
				CardsManager.EventCollectedCard += new System.Action<CardsManager.CardData>(EvCheckLastCardCollected);
				CardsManager.EventNewCardFromCloud += new System.Action<CardsManager.CardData>(EvCheckLastCardCollected);
			}
			else
			{
				EvCheckLastCardCollected(null);
			}
		}
		
		//Stellar!
		if( !m_tAchievementsStatus[24] )
		{
			Stage.EventGameCompleted += new System.Action(EvStage3CheckAllStarsCollected);
		}
		
		//Ya, no Powerups?!
		if( !m_tAchievementsStatus[25] )
		{
			Stage.EventStartGame += new System.Action(EvCheckStartStage8);
		}
		
		//All Hands on Deck!!!
		if( !m_tAchievementsStatus[26] )
		{
			Stage.EventGameCompleted += new System.Action(EvStage5CheckAllEnemiesDestroyed);
		}
		

		//register the event when the dialog summary started animation
		DialogStageSummary.EventStartAnimation	+= new System.Action(ReportAchievements);
	}

	/// <summary>
	/// Resets the data in this instance.
	/// </summary>
	public void Reset()
	{
		m_nNumDestroyedEnemies	= 0;
		m_nNumSavedHumans 		= 0;
		m_nNumCollectedMedals 	= 0;
		m_nNumCollectedStars	= 0;
		m_nNumSavedFriends		= 0;
		m_nNumSavedVips			= 0;
		
		UnregisterEvents();
		Init();
	}

	/// <summary>
	/// Unregisters the events.
	/// </summary>
	private void UnregisterEvents()
	{		
		Enemy.onKilledEvent							-= new System.Action<Enemy>(EvEnemyDestroyed);	
		Human.onCollectedEvent 						-= new System.Action<Human>(EvSavedHuman);
		DialogSelectStage.EventAnimationAwardMedalsCompleted 	-= new System.Action<DialogSelectStage>(EvAnimationAwardMedalsCompleted);
		DialogGamePanel.EventBtnNextPressed			-= new System.Action(EvBtnCollectPressed);
		DialogUpgradeShop.EventEndShowing			-= new System.Action(EvDialogUpgradeShopEndShowing);
		Stage.EventGameCompleted 					-= new System.Action(EvCheckActivatedAllPowerUps);
		Stage.EventStartGame						-= new System.Action(EvResetActivatedAllPowerUps);
		DialogGamePanel.EventBtnLaserPressed 		-= new System.Action<int, Player>(EvCheckLaserActivated);
		DialogGamePanel.EventBtnMegaBombPressed 	-= new System.Action<int, Player>(EvCheckMegaBombActivated);
		DialogGamePanel.EventBtnEnergyShieldPressed -= new System.Action<int, Player>(EvCheckEnergyShieldActivated);
		DialogGamePanel.EventBtnLaserPressed		-= new System.Action<int, Player>(EvUsedPowerUp);
		DialogGamePanel.EventBtnEnergyShieldPressed	-= new System.Action<int, Player>(EvUsedPowerUp);
		DialogGamePanel.EventBtnMegaBombPressed 	-= new System.Action<int, Player>(EvUsedPowerUp);
		Stage.EventStartGame 						-= new System.Action(EvResetUsedPowerUps);
		Stage.EventGameCompleted 					-= new System.Action(EvCheckCompletedWithNumPowerUps);
		Wave.EventWaveDestroyedByEnergyShield 		-= new System.Action(EvCheckCompletedDestroyWaveWithES);
		MegaBombWave.EventWaveFinished 				-= new System.Action<int>(EvCheckNumKilledByOneMegaBomb);
		BulletLaser.EventLaserDeactivated 			-= new System.Action<BulletLaser>(EvCheckNumKilledByLaser);
		Stage.EventGameCompleted 					-= new System.Action(EvCheckStageCompletedWithLowHealth);
		FriendWreck.EventCollected 					-= new System.Action(EvSavedFriend);
		Human.EventCollectedVip 					-= new System.Action<Human>(EvCollectedVIP);
		DialogSelectStage.EventBtnStartStagePressed -= new System.Action(EvCheckTournamentStarted);
		BulletFallingWreck.EventDestroyedEnvObj		-= new System.Action<Enemy>(EvStage1FallingWreckDestroyedEnvObj);
		Stage.EventGameCompleted 					-= new System.Action(EvStage3CheckAllStarsCollected);
		Stage.EventGameCompleted 					-= new System.Action(EvStage5CheckAllEnemiesDestroyed);

		
		DialogStageSummary.EventStartAnimation		-= new System.Action(ReportAchievements);
		
		CardsManager.EventCollectedCard				-= new System.Action<CardsManager.CardData>(EvCheckLastCardCollected);	
		CardsManager.EventNewCardFromCloud			-= new System.Action<CardsManager.CardData>(EvCheckLastCardCollected);	

		Stage.EventStartGame 						-= new System.Action(EvCheckStartStage8);
		Stage.EventGameCompleted 					-= new System.Action(EvStage8CompletedNoPowerUpUsed);
		DialogGamePanel.EventBtnEnergyShieldPressed -= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
		DialogGamePanel.EventBtnLaserPressed		-= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
		DialogGamePanel.EventBtnMegaBombPressed 	-= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
	}

	
	
	//callbacks

	/// <summary>
	/// Contribute enemy counter in this class
	/// </summary>
	private void EvEnemyDestroyed(Enemy coEnemy)
	{
		//ignore enemies that ignore stats
		if( coEnemy && !coEnemy.ignoreStats )
		{
			++m_nNumDestroyedEnemies;

			//check for achievements
			if( !m_tAchievementsStatus[0] && m_nNumDestroyedEnemies >= _DestroyEnemies1 )
			{
				m_tAchievementsStatus[0] = true;
				AwardAchievement(0);	
			}
			if( !m_tAchievementsStatus[1] && m_nNumDestroyedEnemies >= _DestroyEnemies2 )
			{
				m_tAchievementsStatus[1] = true;
				AwardAchievement(1);	
			}
			if( !m_tAchievementsStatus[2] && m_nNumDestroyedEnemies >= _DestroyEnemies3 )
			{
				m_tAchievementsStatus[2] = true;
				AwardAchievement(2);	
				
				//no further need for this callback
				Enemy.onKilledEvent	-= new System.Action<Enemy>(EvEnemyDestroyed);
			}
		}
	}
	
	/// <summary>
	/// Contribute saved humans counter in this class
	/// </summary>
	private void EvSavedHuman(Human coHuman)
	{
		++m_nNumSavedHumans;

		//check if achievements are succeeded
		if( !m_tAchievementsStatus[3] && m_nNumSavedHumans >= _SaveHumans1 )
		{
			m_tAchievementsStatus[3] = true;
			AwardAchievement(3);	
		}
		if( !m_tAchievementsStatus[4] && m_nNumSavedHumans >= _SaveHumans2 )
		{
			m_tAchievementsStatus[4] = true;
			AwardAchievement(4);	
		}
		if( !m_tAchievementsStatus[5] && m_nNumSavedHumans >= _SaveHumans3 )
		{
			m_tAchievementsStatus[5] = true;
			AwardAchievement(5);	
			
			//no further need for this callback
			Human.onCollectedEvent 	-= new System.Action<Human>(EvSavedHuman);
		}
	}
	
	/// <summary>
	/// Dialogs the select stage ended animation.
	/// </summary>
	/// <param name="coDialogSelectStage">Co dialog select stage.</param>
	private void EvAnimationAwardMedalsCompleted(DialogSelectStage coDialogSelectStage)
	{
		m_nNumCollectedMedals = coDialogSelectStage.NumTotalMedals;

		//check if achievements are succeeded
		if( !m_tAchievementsStatus[6] && coDialogSelectStage.NumTotalMedals >= _NumMedals1 )
		{
			m_tAchievementsStatus[6] = true;
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_06");
		}
		if( !m_tAchievementsStatus[7] && coDialogSelectStage.NumTotalMedals >= _NumMedals2 )
		{
			m_tAchievementsStatus[7] = true;
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_07");
		}
		if( !m_tAchievementsStatus[8] && coDialogSelectStage.NumTotalMedals >= _NumMedals3 )
		{
			m_tAchievementsStatus[8] = true;
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_08");
			
			//no further need for this callback
			DialogSelectStage.EventAnimationAwardMedalsCompleted 	-= new System.Action<DialogSelectStage>(EvAnimationAwardMedalsCompleted);
		}
	}
	
	/// <summary>
	/// Adds the stars collected in the stage and checks the collected stars achievements.
	/// </summary>
	private void EvBtnCollectPressed()
	{
		//get the number of stars (doubled when the IAP multiplier is active)
		m_nNumCollectedStars += (BillingManager.IAPStarsMultiplier) ? Stage.singleton._Stats_StarsCollected*2 : Stage.singleton._Stats_StarsCollected;
		
		//check if achievements are succeeded
		if( !m_tAchievementsStatus[9] && m_nNumCollectedStars >= _CollectedStars1 )
		{
			m_tAchievementsStatus[9] = true;
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_09");
		}
		if( !m_tAchievementsStatus[10] && m_nNumCollectedStars >= _CollectedStars2 )
		{
			m_tAchievementsStatus[10] = true;
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_10");
			
			//no further need for this callback
			DialogGamePanel.EventBtnNextPressed	-= new System.Action(EvBtnCollectPressed);
		}		
	}
	
	/// <summary>
	/// Evs the end showing dialog upgrade shop.
	/// </summary>
	private void EvDialogUpgradeShopEndShowing()
	{
		//check if achievements are succeeded
		if( !m_tAchievementsStatus[11] && SaveGame.CurrentNumCollectedStars >= _CollectNumStarsInBank )
		{
			m_tAchievementsStatus[11] = true;
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_11");
			
			//no further need for this callback
			DialogUpgradeShop.EventEndShowing -= new System.Action(EvDialogUpgradeShopEndShowing);
		}
	}
	
		
	//callbacks for power ups
	private void EvCheckLaserActivated(int nTouchID, Player player)
	{
		m_bLaserActivated = true;
	}
	private void EvCheckEnergyShieldActivated(int nTouchID, Player player)
	{
		m_bEnergyShieldActivated = true;
	}
	private void EvCheckMegaBombActivated(int nTouchID, Player player)
	{
		m_bMegaBombActivated = true;
	}

	/// <summary>
	/// Callback to check if all 3 power ups have been activated during the game.
	/// </summary>
	private void EvCheckActivatedAllPowerUps()
	{
		if( !m_tAchievementsStatus[12] && m_bLaserActivated && m_bEnergyShieldActivated && m_bMegaBombActivated )
		{
			m_tAchievementsStatus[12] = true;
			AwardAchievement(12);
			
			//no need for these callbacks
 			DialogGamePanel.EventBtnLaserPressed 	-= new System.Action<int, Player>(EvCheckLaserActivated);
			DialogGamePanel.EventBtnMegaBombPressed -= new System.Action<int, Player>(EvCheckMegaBombActivated);
			DialogGamePanel.EventBtnEnergyShieldPressed -= new System.Action<int, Player>(EvCheckEnergyShieldActivated);
			
			Stage.EventGameCompleted 				-= new System.Action(EvCheckActivatedAllPowerUps);
			Stage.EventStartGame					-= new System.Action(EvResetActivatedAllPowerUps);
			
		}

		m_bLaserActivated = false;
		m_bEnergyShieldActivated = false;
		m_bMegaBombActivated = false;
	}

	/// <summary>
	/// Callback when stage has been started to reset the variables.
	/// </summary>
	private void EvResetActivatedAllPowerUps()
	{
		m_bLaserActivated = false;
		m_bEnergyShieldActivated = false;
		m_bMegaBombActivated = false;
	}


	/// <summary>
	/// Callback when the game has been completed to check if the player used the right number of power ups.
	/// </summary>
	private void EvCheckCompletedWithNumPowerUps()
	{
		if( !m_tAchievementsStatus[13] )
		{
			int nNumCollectedPowerUps = SaveGame.CollectedNumEnergyShield + SaveGame.CollectedNumLaser + SaveGame.CollectedNumMegaBomb;
			if( nNumCollectedPowerUps >= _NumPowerUpsToFinishWith )
			{
				m_tAchievementsStatus[13] = true;
				AwardAchievement(13);

				//no need for this callback
				Stage.EventGameCompleted 				-= new System.Action(EvCheckCompletedWithNumPowerUps);
			}
		}
	}


	/// <summary>
	/// Callback when a wave has been destroyed by energy shield.
	/// </summary>
	private void EvCheckCompletedDestroyWaveWithES()
	{
		if( !m_tAchievementsStatus[14] )
		{
			m_tAchievementsStatus[14] = true;
			AwardAchievement(14);

			//no need for this callback
			Wave.EventWaveDestroyedByEnergyShield 		-= new System.Action(EvCheckCompletedDestroyWaveWithES);
		}
	}


	/// <summary>
	/// Callback when a wave has been destroyed by mega bomb.
	/// </summary>
	private void EvCheckNumKilledByOneMegaBomb(int nNumKilled)
	{
		if( !m_tAchievementsStatus[15] && nNumKilled >= _NumKilledByOneMegaBomb )
		{
			m_tAchievementsStatus[15] = true;
			AwardAchievement(15);

			//no need for this callback
			MegaBombWave.EventWaveFinished -= new System.Action<int>(EvCheckNumKilledByOneMegaBomb);
		}
	}
	
	/// <summary>
	/// Callback when the laser has been deactivating.
	/// </summary>
	private void EvCheckNumKilledByLaser(BulletLaser coLaser)
	{
		if( !m_tAchievementsStatus[16] && coLaser.NumKilledEnemies >= _NumKilledByOneLaser )
		{
			m_tAchievementsStatus[16] = true;
			AwardAchievement(16);

			//no need for this callback
			BulletLaser.EventLaserDeactivated -= new System.Action<BulletLaser>(EvCheckNumKilledByLaser);
		}
	}
	
	/// <summary>
	/// Callback when the game has been completed to check if the player has low health.
	/// </summary>
	private void EvCheckStageCompletedWithLowHealth()
	{
		if( !m_tAchievementsStatus[17] )
		{
			float fHealth = Player.singleton.Shield01() * 100;
			if( fHealth < _CompleteWithLowHealth )
			{
				m_tAchievementsStatus[17] = true;
				AwardAchievement(17);
				
				//no need for this callback
				Stage.EventGameCompleted -= new System.Action(EvCheckStageCompletedWithLowHealth);
			}
		}
	}
	
	/// <summary>
	/// Evs the used power up.
	/// </summary>
	/// <param name="nTouchID">N touch id.</param>
	/// <param name="player">Player.</param>
	private void EvUsedPowerUp(int nTouchID, Player player)
	{
		if( !m_tAchievementsStatus[18] )
		{
			m_nNumUsedPowerUps++;
			
			//award when the required number of power ups has been used
			if( m_nNumUsedPowerUps >= _NumUsePowerUps )
			{
				m_tAchievementsStatus[18] = true;
				AwardAchievement(18);
				
				//no further need for these callbacks
				DialogGamePanel.EventBtnLaserPressed 	-= new System.Action<int, Player>(EvUsedPowerUp);
				DialogGamePanel.EventBtnEnergyShieldPressed -= new System.Action<int, Player>(EvUsedPowerUp);
				DialogGamePanel.EventBtnMegaBombPressed -= new System.Action<int, Player>(EvUsedPowerUp);
				Stage.EventStartGame					-= new System.Action(EvResetUsedPowerUps);
			}
		}
	}
	
	/// <summary>
	/// Evs the reset used power ups.
	/// </summary>
	private void EvResetUsedPowerUps()
	{
		m_nNumUsedPowerUps = 0;
	}
	
	/// <summary>
	/// Evs the brave mate.
	/// </summary>
	private void EvSavedFriend()
	{
		m_nNumSavedFriends++;
		
		if( !m_tAchievementsStatus[19] && m_nNumSavedFriends >= _NumFriendsToSave )
		{
			m_tAchievementsStatus[19] = true;
			AwardAchievement(19);
			
			//no further need for this callback
			FriendWreck.EventCollected 					-= new System.Action(EvSavedFriend);
		}
	}
	
	/// <summary>
	/// Evs the collected VIP.
	/// </summary>
	private void EvCollectedVIP(Human coVip)
	{
		m_nNumSavedVips++;
		
		if( !m_tAchievementsStatus[20] && m_nNumSavedVips >= _NumVipsToSave )
		{
			m_tAchievementsStatus[20] = true;
			AwardAchievement(20);
			
			//no further need for this callback
			Human.EventCollectedVip 					-= new System.Action<Human>(EvCollectedVIP);
		}
	}
	
	/// <summary>
	/// Evs the check tournament started.
	/// </summary>
	private void EvCheckTournamentStarted()
	{
		if( !m_tAchievementsStatus[21] && GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT )
		{
			m_tAchievementsStatus[21] = true;
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_21");
			
			//no further need for this callback
			DialogSelectStage.EventBtnStartStagePressed	-= new System.Action(EvCheckTournamentStarted);
		}
	}
	
	/// <summary>
	/// Evs the stage1 falling wreck destroyed env object.
	/// </summary>
	private void EvStage1FallingWreckDestroyedEnvObj(Enemy coEnemy)
	{
		if( !m_tAchievementsStatus[22] )
		{
			m_tAchievementsStatus[22] = true;
			AwardAchievement(22);
			
			//no further need for this callback
			BulletFallingWreck.EventDestroyedEnvObj	-= new System.Action<Enemy>(EvStage1FallingWreckDestroyedEnvObj);
		}
	}
	
	/// <summary>
	/// Evs the stage3 check all stars collected.
	/// </summary>
	private void EvStage3CheckAllStarsCollected()
	{
		if( !m_tAchievementsStatus[24] && GameSettings.SelectedStage == 3 && GameSettings.SelectedStageType == GameSettings.EStageType.NORMAL && 
			Stage.singleton._Stats_StarsTotal <= Stage.singleton._Stats_StarsCollected )
		{
			m_tAchievementsStatus[24] = true;
			AwardAchievement(24);
			
			//no further need for this callback
			Stage.EventGameCompleted -= new System.Action(EvStage3CheckAllStarsCollected);
		}
	}
	
	/// <summary>
	/// Evs the stage5 check all enemies destroyed.
	/// </summary>
	private void EvStage5CheckAllEnemiesDestroyed()
	{
		if( !m_tAchievementsStatus[26] && GameSettings.SelectedStage == 5 && GameSettings.SelectedStageType == GameSettings.EStageType.NORMAL && 
			Stage.singleton._Stats_UnitsTotal > 0 && Stage.singleton._Stats_UnitsDestroyed == Stage.singleton._Stats_UnitsTotal )
		{
			m_tAchievementsStatus[26] = true;
			AwardAchievement(26);
			
			//no further need for this callback
			Stage.EventGameCompleted -= new System.Action(EvStage5CheckAllEnemiesDestroyed);
		}
	}
	
	/// <summary>
	/// Evs the check start stage8.
	/// </summary>
	private void EvCheckStartStage8()
	{
		//check whether the selected stage is stage 8
		if( GameSettings.SelectedStage == 8 )
		{
			Stage.EventGameCompleted 					-= new System.Action(EvStage8CompletedNoPowerUpUsed);
			DialogGamePanel.EventBtnEnergyShieldPressed -= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
			DialogGamePanel.EventBtnLaserPressed		-= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
			DialogGamePanel.EventBtnMegaBombPressed 	-= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
			
			Stage.EventGameCompleted 					+= new System.Action(EvStage8CompletedNoPowerUpUsed);
			DialogGamePanel.EventBtnEnergyShieldPressed += new System.Action<int, Player>(EvPowerUpPressedOnStage8);
			DialogGamePanel.EventBtnLaserPressed		+= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
			DialogGamePanel.EventBtnMegaBombPressed 	+= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
		}
		else
		{
			Stage.EventGameCompleted 					-= new System.Action(EvStage8CompletedNoPowerUpUsed);
			DialogGamePanel.EventBtnEnergyShieldPressed -= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
			DialogGamePanel.EventBtnLaserPressed		-= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
			DialogGamePanel.EventBtnMegaBombPressed 	-= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
		}
	}
	
	/// <summary>
	/// Callback if a powerup was pressed during stage 8.
	/// </summary>
	private void EvPowerUpPressedOnStage8(int nNumPowerUps, Player player)
	{
		//no further need for these callbacks (cause its failed)
		Stage.EventGameCompleted 					-= new System.Action(EvStage8CompletedNoPowerUpUsed);
		DialogGamePanel.EventBtnEnergyShieldPressed -= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
		DialogGamePanel.EventBtnLaserPressed		-= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
		DialogGamePanel.EventBtnMegaBombPressed 	-= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
	}
	
	/// <summary>
	/// Evs the stage8 completed no power up used.
	/// </summary>
	private void EvStage8CompletedNoPowerUpUsed()
	{
		m_tAchievementsStatus[25] = true;
		AwardAchievement(25);
		
		//no further need for this callback
		Stage.EventGameCompleted 					-= new System.Action(EvStage8CompletedNoPowerUpUsed);
		Stage.EventStartGame 						-= new System.Action(EvCheckStartStage8);
		DialogGamePanel.EventBtnEnergyShieldPressed -= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
		DialogGamePanel.EventBtnLaserPressed		-= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
		DialogGamePanel.EventBtnMegaBombPressed 	-= new System.Action<int, Player>(EvPowerUpPressedOnStage8);
	}
	
	/// <summary>
	/// Evs the check last card collected.
	/// </summary>
	private void EvCheckLastCardCollected(CardsManager.CardData cCardData)
	{
		//check if no card is missing
		if( TSingleton<CardsManager>.singleton.LastCardCollected )
		{
			m_tAchievementsStatus[23] = true;
			AwardAchievement(23);
			
			//no further neet for this callbacks
			CardsManager.EventCollectedCard				-= new System.Action<CardsManager.CardData>(EvCheckLastCardCollected);	
			CardsManager.EventNewCardFromCloud			-= new System.Action<CardsManager.CardData>(EvCheckLastCardCollected);	
		}
	}
	
	/// <summary>
	/// Awards the achievement.
	/// </summary>
	private void AwardAchievement(int nIndex)
	{
		PlayerPrefsWrapper.SetIntSecure("ACH_JU_"+nIndex, 1);
	}

	//connect to Game Center and send the info
	private void ReportAchievements()
	{

		for( int i=0; i<m_tAchievementsStatus.Length; ++i )
		{
			if( m_tAchievementsStatus[i] && PlayerPrefsWrapper.GetIntSecure("ACH_JU_"+i, 0) == 1 )
			{
				//send this achievement to game center
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_" + i.ToString("D2"));

				//remove the stored flag
				PlayerPrefsWrapper.DeleteKeySecure("ACH_JU_"+i);
			}
		}	
		
		//also send percent achievements
		if( m_nNumDestroyedEnemies > 0 )
		{
			if( !m_tAchievementsStatus[0] )
			{
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_00", 100f*m_nNumDestroyedEnemies/_DestroyEnemies1);
			}
			if( !m_tAchievementsStatus[1] )
			{
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_01", 100f*m_nNumDestroyedEnemies/_DestroyEnemies2);
			}
			if( !m_tAchievementsStatus[2] )
			{
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_02", 100f*m_nNumDestroyedEnemies/_DestroyEnemies3);
			}
		}
		if( m_nNumSavedHumans > 0 )
		{
			if( !m_tAchievementsStatus[3] )
			{
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_03", 100f*m_nNumSavedHumans/_SaveHumans1);
			}
			if( !m_tAchievementsStatus[4] )
			{
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_04", 100f*m_nNumSavedHumans/_SaveHumans2);
			}
			if( !m_tAchievementsStatus[5] )
			{
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_05", 100f*m_nNumSavedHumans/_SaveHumans3);
			}
		}
		if( m_nNumCollectedMedals > 0 )
		{
			if( !m_tAchievementsStatus[6] )
			{
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_06", 100f*m_nNumCollectedMedals/_NumMedals1);
			}
			if( !m_tAchievementsStatus[7] )
			{
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_07", 100f*m_nNumCollectedMedals/_NumMedals2);
			}
			if( !m_tAchievementsStatus[8] )
			{
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_08", 100f*m_nNumCollectedMedals/_NumMedals3);
			}
		}
		if( m_nNumCollectedStars > 0 )
		{
			if( !m_tAchievementsStatus[9] )
			{
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_09", 100f*m_nNumCollectedStars/_CollectedStars1);
			}
			if( !m_tAchievementsStatus[10] )
			{
				TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_10", 100f*m_nNumCollectedStars/_CollectedStars2);
			}
		}
		if( m_nNumSavedFriends > 0 && !m_tAchievementsStatus[19] )
		{
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_19", 100f*m_nNumSavedFriends/_NumFriendsToSave);
		}
		if( m_nNumSavedVips > 0 && !m_tAchievementsStatus[20] )
		{
			TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_20", 100f*m_nNumSavedVips/_NumVipsToSave);
		}
	}
	
	/// <summary>
	/// Sends all completed achievements to Game Center.
	/// </summary>
	public void ReportAllCompletedAchievements()
	{
		//if user is not logged in to Game Center, all achievements are sent with next login
		if(	TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn )
		{
			for( int i=0; i<m_tAchievementsStatus.Length; ++i )
			{
				if( m_tAchievementsStatus[i] )
				{
					TSingleton<IDGameCenterWrapper>.singleton.ReportAchievement("SFA_" + i.ToString("D2"));
				}
			}	
		}
	}

}
