//--------------------------------------------------
// QuestsManager
//
// date: Feb 2014
//--------------------------------------------------
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

//--------------------------------------------------
// QuestsManager
//--------------------------------------------------
public class QuestsManager : TSingleton<QuestsManager>
{
	/*
	dictionary
	

	SFE_00 = Complete 5 Quests
	SFE_01 = Number of Units Destroyed
	SFE_02 = Number of Rescued Humans
	SFE_03 = Number of Stars Collected
	SFE_04 = Number of VIPs Collected
	SFE_05 = Number of Mega Bombs Used
	SFE_06 = Number of Nuclear Power Plants Destroyed
	SFE_07 = Number of Cargo Boxes Destroyed
	SFE_08 = Number of Single Shot Bullets Fired
	SFE_09 = Unsolved
	SFE_10 = Number of Lighthouses Destroyed
	SFE_11 = Number of Pontons Destroyed
	SFE_12 = Number of Condenser Weapons Used
	SFE_13 = Unsolved
	SFE_14 = Number of Armored Vehicles Destroyed
	SFE_15 = Number of Steamboats Destroyed
	SFE_16 = Number of Aircrafts Destroyed
	SFE_17 = Number of Bombers Destroyed
	SFE_18 = Number of Helicopters Destroyed
	SFE_19 = Number of Cannons Destroyed
	SFE_20 = Number of Laser Guns Destroyed
	SFE_21 = Number of Missile Launchers Destroyed
	SFE_22 = Unsolved
	SFE_23 = Unsolved	
	SFE_24 = Unsolved	

	*/

	private static Dictionary<string, int> s_vEventSteps;
	private static Dictionary<string, int> s_vEventTotals;


	//--------------------------------------------------
	// Unity
	protected override void Awake()
	{
		base.Awake();
		IDGameCenterWrapper.EventPlatformRewardClaimed += CheckRewards;

		Weapon_MegaBomb.EventMegaBombActivated += EvMegaBombActivated;
		Human.EventCollectedVip += EvCollectedVip;
		Enemy.onKilledEvent += EvEnemyKilled;
		Stage.EventGameOver += EvStageFinished;
		Stage.EventGameCompleted += EvStageFinished;
		Stage.EventQuitGame += EvQuitGame;
		DialogStageSummary.EventNewHiScore += EvNewHiScore;
		DialogSelectStage.EventDialogBecomeVisible += CheckRewards;
	}


	protected override void OnDestroy()
	{
		IDGameCenterWrapper.EventPlatformRewardClaimed -= CheckRewards;
		
		Weapon_MegaBomb.EventMegaBombActivated -= EvMegaBombActivated;
		Human.EventCollectedVip -= EvCollectedVip;
		Enemy.onKilledEvent -= EvEnemyKilled;
		Stage.EventGameOver -= EvStageFinished;
		Stage.EventGameCompleted -= EvStageFinished;
		Stage.EventQuitGame -= EvQuitGame;
		DialogStageSummary.EventNewHiScore -= EvNewHiScore;
		DialogSelectStage.EventDialogBecomeVisible -= CheckRewards;

		base.OnDestroy();
	}

	private void RewardStars(int nStars)
	{
		SaveGame.CurrentNumCollectedStars += nStars;
	}


	private void RewardUpgradePromo(string strType, int nValue)
	{
		Promocje.singleton.DiscountAll = true;
	}


	private void RewardFullFangar()
	{
		TSingleton<Hangar>.singleton.ResetPlanes();
	}

	private void RewardRandomCard()
	{
		CardsManager.singleton.AddAwardedCard();
	}


	private void EvQuestCompleted( IDGameCenterWrapper.GCQuestReward gcReward )
	{
		switch (gcReward.reward)
		{
		case "Stars":
			RewardStars(gcReward.value);
			break;
		case "UpgradePromo":
			RewardUpgradePromo(gcReward.type, gcReward.value);
			break;
		case "FullHangar":
			RewardFullFangar();
			break;
		case "RandomCard":
			RewardRandomCard();
			break;
		}

		Prime31.EtceteraAndroid.showToast("Quest Completed: " + gcReward.questName, false);
	}


	private void EvNewHiScore(int nScore)
	{
		CheckRewards();
	}


	private void CheckRewards()
	{
		List<IDGameCenterWrapper.GCQuestReward> vRewards = TSingleton<IDGameCenterWrapper>.singleton.GetRewards();
		if (vRewards != null)
		{
			foreach (IDGameCenterWrapper.GCQuestReward reward in vRewards)
			{
				EvQuestCompleted(reward);
			}
			TSingleton<IDGameCenterWrapper>.singleton.ClearRewards();
		}
	}

	//--------------------------------------------------
	// Achievements
	private void EvCollectedVip(Human human)
	{
		IncrementEvent("SFE_04", 1);
	}


	private void EvMegaBombActivated(int nMegaboms)
	{
		IncrementEvent("SFE_05", 1);
	}


	private void EvEnemyKilled(Enemy enemy)
	{
		switch(enemy.tag)
		{
		case "AtomicPowerPlant":
			IncrementEvent("SFE_06", 1);
			break;
			
		case "Box":
			IncrementEvent("SFE_07", 1);
			break;
			
		case "Lantern":
			IncrementEvent("SFE_10", 1);
			break;

		case "Ponton":
			IncrementEvent("SFE_11", 1);
			break;

		case "Tank":
			IncrementEvent("SFE_14", 1);
			break;

		case "Ship":
			IncrementEvent("SFE_15", 1);
			break;

		case "Plane":
			IncrementEvent("SFE_16", 1);
			break;

		case "HeavyPlane":
			IncrementEvent("SFE_17", 1);
			break;

		case "Helicopter":
			IncrementEvent("SFE_18", 1);
			break;

		case "Cannon":
			IncrementEvent("SFE_19", 1);
			break;

		case "Laser":
			IncrementEvent("SFE_20", 1);
			break;

		case "MissileLauncher":
			IncrementEvent("SFE_21", 1);
			break;
		}

		if (enemy.IsDestroyedByEnergyShield && !enemy.ignoreStats)
		{
			IncrementEvent("SFE_12", 1);
		}
	}


	private void EvStageFinished()
	{
		IncrementEvent("SFE_01", Stage.singleton._Stats_UnitsDestroyed);
		IncrementEvent("SFE_02", Stage.singleton._Stats_HumanRescued);
		IncrementEvent("SFE_03", Stage.singleton._Stats_StarsCollected);
		IncrementEvent("SFE_08", Stage.singleton._Stats_SingleShotBulletsFired);

		SubmitEvents();
	}


	private void EvQuitGame()
	{
		EvStageFinished();
		CheckRewards();
	}
	

	private void IncrementEvent(string strEventID, int nSteps)
	{
		TSingleton<IDGameCenterWrapper>.singleton.IncrementEvent(strEventID, nSteps);
	}

	private void SubmitEvents()
	{
        TSingleton<IDGameCenterWrapper>.singleton.SubmitCachedEvents();
	}


	//--------------------------------------------------
	//Conditional Logging
	[Conditional("ENABLE_LOGS")]
	private void Log(string strMsg)
	{
		UnityEngine.Debug.Log(this.GetType().ToString() + " -> " + strMsg );
	}
}
