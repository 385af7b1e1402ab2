// The prefabs and assets the scenes name (missions, cards, upgrade times, the player's ships), made once
// a run outside the scene, as the engine keeps them in the build's asset files.
using System;
using UnityEngine;

namespace Host
{
	static class Prefabs
	{
		// The cards in the order of their ids CCard1..CCard24 (the order DialogRefund.ECards names them).
		static readonly Type[] CARD_TYPES =
		{
			typeof(CardHangarExtraSpace), typeof(CardHangarExtraSpace), typeof(CardHangarExtraSpace),
			typeof(CardHangarSpeedUpProduction), typeof(CardHangarSpeedUpProduction), typeof(CardHangarSpeedUpProduction),
			typeof(CardUpgradeSpeedUp), typeof(CardUpgradeSpeedUp), typeof(CardUpgradeSpeedUp),
			typeof(CardExtraFirerate), typeof(CardExtraFirerate), typeof(CardExtraFirerate),
			typeof(CardMissileExtraForce), typeof(CardLaserExtraForce), typeof(CardMegabombExtraForce),
			typeof(CardEShieldExtraTime), typeof(CardShipExtraRescueRange), typeof(CardUpgradeLowerPrice),
			typeof(CardHealthRegenSpeed), typeof(CardExtraShield), typeof(CardExtraLaser),
			typeof(CardExtraMegabomb), typeof(CardShipExtraSpeed), typeof(CardShipExtraTexture)
		};

		// Four missions a stage (StageData keeps four a difficulty).
		static readonly Type[] MISSION_TYPES =
		{
			typeof(MissionCollectStarsPercent), typeof(MissionDestroyObjectsPercent), typeof(MissionSaveAllHumans), typeof(MissionTakeNoDamage)
		};

		public static TCard[] Cards;
		public static MissionsManager.LevelMissionsContainer[] StageMissions;
		public static MissionsManager.LevelMissionsContainer[] BonusMissions;

		public static void Make()
		{
			EngineLoop.Assets.Clear();

			Cards = new TCard[CARD_TYPES.Length];
			for (int i = 0; i < CARD_TYPES.Length; i++)
			{
				TCard coCard = (TCard)Kit.Prefab("Card" + (i + 1)).AddComponent(CARD_TYPES[i]);
				coCard._CardID = "CCard" + (i + 1);
				coCard._CardNumber = i + 1;
				Cards[i] = coCard;
			}

			StageMissions = new MissionsManager.LevelMissionsContainer[10];
			for (int i = 0; i < StageMissions.Length; i++)
			{
				StageMissions[i] = MissionSet("Stage" + (i + 1));
			}
			BonusMissions = new MissionsManager.LevelMissionsContainer[] { MissionSet("Bonus1"), MissionSet("Bonus2") };
		}

		static MissionsManager.LevelMissionsContainer MissionSet(string strStage)
		{
			MissionsManager.LevelMissionsContainer coSet = new MissionsManager.LevelMissionsContainer();
			coSet._Missions = new TMission[MISSION_TYPES.Length];
			for (int i = 0; i < MISSION_TYPES.Length; i++)
			{
				TMission coMission = (TMission)Kit.Prefab(strStage + "_Mission" + i).AddComponent(MISSION_TYPES[i]);
				coMission._TextDescriptionID = "MISSION_" + MISSION_TYPES[i].Name;
				coMission._MaterialIconMissionCompleted = Kit.Asset<Material>("MissionCompleted");
				coSet._Missions[i] = coMission;
			}
			return coSet;
		}
	}
}
