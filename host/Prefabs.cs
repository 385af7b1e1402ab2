// The prefabs and assets the scenes name (missions, cards, upgrade times, the player's ships), made once
// a run outside the scene, as the engine keeps them in the build's asset files.
using System;
using System.Reflection;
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
				// Its icon and description, its chance on each difficulty, and every stage it may drop in (the last card is the gold one).
				coCard._IconID = i + 1;
				coCard._DescriptionID = "ID_" + coCard._CardID.ToUpperInvariant();
				coCard._Gold = i + 1 == CARD_TYPES.Length;
				coCard._ProbNormal = coCard._ProbHard = coCard._ProbInsine = coCard._ProbNightmare = 0.2f;
				coCard._StageAvailable = new TCard.Availability[GlobalGameData.TOTAL_NUM_STAGES];
				for (int s = 0; s < coCard._StageAvailable.Length; s++)
				{
					coCard._StageAvailable[s] = new TCard.Availability();
				}
				Cards[i] = coCard;
			}

			StageMissions = new MissionsManager.LevelMissionsContainer[10];
			for (int i = 0; i < StageMissions.Length; i++)
			{
				StageMissions[i] = MissionSet("Stage" + (i + 1));
			}
			BonusMissions = new MissionsManager.LevelMissionsContainer[] { MissionSet("Bonus1"), MissionSet("Bonus2") };

			// Ships 1-3 for the stages; ship 4 is the intro's (TitleScreen selects it for the first run).
			for (int i = 1; i <= 4; i++)
			{
				Ship(Kit.ResourcePrefab("PlayerShips/PlayerShip" + i), i == 4 ? typeof(PlayerIntro) : typeof(Player));
			}
			// The players' avatars (AvatarsManager), by number; the national ones from 40 on.
			for (int i = 0; i <= 51; i++)
			{
				Kit.ResourcePrefab("Avatars/Prefabs/IDService_Avatar_" + i.ToString("D2"));
			}
			Kit.DressPrefabs();
		}

		// A player's ship (a prefab, or the co-op ship a stage scene holds): the ship with its model, collider, hit
		// flash and a slot for each weapon.
		public static void Ship(GameObject goShip, Type tPlayer)
		{
			string strShip = goShip.name.Substring(goShip.name.Length - 1);
			goShip.tag = "Player";
			goShip.transform.localPosition = new Vector3(0f, 5f, 0f);
			goShip.AddComponent<Animation>();
			goShip.AddComponent<FlashHit>();
			Player coPlayer = (Player)goShip.AddComponent(tPlayer);
			coPlayer._BaseShield = 100f;
			coPlayer._BaseSpeed = 10f;
			coPlayer.ShipModel = Kit.Part<MeshRenderer>(goShip, "Model").transform;
			coPlayer.AnimHelper = Kit.Child(goShip, "AnimHelper").transform;
			// The ship's trigger and body: pick-ups, units and lasers touch it through the physics.
			coPlayer._ShipCollider = goShip.AddComponent<SphereCollider>();
			coPlayer._ShipCollider.isTrigger = true;
			goShip.AddComponent<Rigidbody>();
			coPlayer._DamageRenderer = coPlayer.ShipModel.GetComponent<MeshRenderer>();
			coPlayer._DamageMaterials = new Material[4];
			for (int i = 0; i < coPlayer._DamageMaterials.Length; i++)
			{
				coPlayer._DamageMaterials[i] = Kit.NewMaterial("ShipDamage" + i);
			}
			coPlayer.EngineFx = Kit.Part<ParticleSystem>(goShip, "EngineFx");
			coPlayer.KillPrefab = Kit.Prefab("ShipExplosion");
			// The magnet the ship carries once bought: its range, pull and time for each step of upgrades.
			GameObject goMagnet = Kit.Prefab("Magnet" + strShip);
			ShipEquipment_Magnet coMagnet = goMagnet.AddComponent<ShipEquipment_Magnet>();
			ShipEquipment_Magnet.MagnetData coStep = new ShipEquipment_Magnet.MagnetData();
			coStep._Range = 5f;
			coStep._Force = 6f;
			coStep._LifeTime = 3f;
			coMagnet._Upgrades = new ShipEquipment_Magnet.MagnetData[] { coStep, coStep };
			coPlayer._MagnetPrefab = goMagnet;
			// The energy shield the ship carries once bought: its mesh (the active effect, the energy-left bar), the
			// time a charge lasts and the sphere it covers, for each step of upgrades.
			GameObject goEnergy = Kit.Prefab("EnergyShield" + strShip);
			ShipEquipment_EnergyShield coEnergy = goEnergy.AddComponent<ShipEquipment_EnergyShield>();
			coEnergy._AudioSource = goEnergy.AddComponent<AudioSource>();
			EnergyMesh coMesh = Kit.Prefab("EnergyMesh" + strShip).AddComponent<EnergyMesh>();
			coMesh._FxActive = Kit.Part<ParticleSystem>(coMesh.gameObject, "FxActive");
			coMesh._EnergyLeftRenderer = Kit.Part<MeshRenderer>(coMesh.gameObject, "EnergyLeft");
			ShipEquipment_EnergyShield.EnergyShieldLevel coLevel = new ShipEquipment_EnergyShield.EnergyShieldLevel();
			coLevel._ShieldPrefab = coMesh;
			coLevel._ActiveTime = 2f;
			coLevel._SphereRadius = 1.5f;
			coEnergy._ShieldLevels = new ShipEquipment_EnergyShield.EnergyShieldLevel[] { coLevel, coLevel };
			coPlayer._EnergyShieldPrefab = goEnergy;
			// The panel beside the ship (its health, the laser's energy bar, a line to the ship): a child of the ship
			// that leaves it when it wakes; the player's ship only.
			if (tPlayer != typeof(PlayerCoop))
			{
				ShipPanel coShipPanel = Kit.Part<ShipPanel>(goShip, "ShipPanel");
				coShipPanel._LaserEnergyBar = Kit.Part<MeshFilter>(coShipPanel.gameObject, "LaserEnergyBar").gameObject.AddComponent<IDT_MeshQuad>();
				coShipPanel._LineToShip = Kit.Part<MeshFilter>(coShipPanel.gameObject, "LineToShip").gameObject.AddComponent<GUILineRenderer>();
				Kit.Parts(coShipPanel, coShipPanel.gameObject, 1, 4);
			}
			coPlayer.MalfunctionFX = Kit.Child(goShip, "MalfunctionFX");
			coPlayer.MalfunctionFX.SetActive(false);

			Array vTypes = Enum.GetValues(typeof(eWeaponType));
			coPlayer.WeaponSlots = new Player.PlayerWeaponSlot[vTypes.Length];
			for (int i = 0; i < vTypes.Length; i++)
			{
				eWeaponType eType = (eWeaponType)vTypes.GetValue(i);
				coPlayer.WeaponSlots[i] = new Player.PlayerWeaponSlot();
				coPlayer.WeaponSlots[i]._Pivot = Kit.Child(goShip, "Pivot" + eType).transform;
				coPlayer.WeaponSlots[i]._Pivot.localPosition = new Vector3(0f, 0f, 0.8f);	// at the nose, clear of the ship's trigger
				coPlayer.WeaponSlots[i]._WeaponPrefab = Weapon(eType);
			}
		}

		// The bullet of each weapon: shots, missiles, the laser beam and the mega-bomb's wave.
		static readonly Type[] BULLET_TYPES = { typeof(BulletSimple), typeof(BulletSimple), typeof(BulletMissile), typeof(BulletLaser), typeof(BulletWave) };

		static Bullet BulletPrefab(eWeaponType eType)
		{
			GameObject goBullet = Kit.Prefab("Bullet" + eType);
			// The bullets hit by their trigger.
			SphereCollider coTrigger = goBullet.AddComponent<SphereCollider>();
			coTrigger.radius = 0.25f;
			coTrigger.isTrigger = true;
			if (eType == eWeaponType.Laser)
			{
				// The beam plays its sound and its show and go-home clips.
				goBullet.AddComponent<AudioSource>();
				goBullet.AddComponent<SfxStage>();
				goBullet.AddComponent<Animation>();
			}
			Bullet coBullet = (Bullet)goBullet.AddComponent(BULLET_TYPES[(int)eType]);
			Kit.Parts(coBullet, goBullet, 1, 4);
			return coBullet;
		}

		static readonly Type[] WEAPON_TYPES = { typeof(Weapon_SingleShot), typeof(Weapon_DoubleShot), typeof(Weapon_Missile), typeof(Weapon_Laser), typeof(Weapon_MegaBomb) };

		// A weapon of the ship, of the class its type names.
		static WeaponPlayer Weapon(eWeaponType eType)
		{
			GameObject goWeapon = Kit.Prefab("Weapon" + eType);
			WeaponPlayer coWeapon = (WeaponPlayer)goWeapon.AddComponent(WEAPON_TYPES[(int)eType]);
			coWeapon.type = eType;
			// Five levels of the weapon (its upgrade bands), each firing the weapon's bullet.
			Bullet coBullet = BulletPrefab(eType);
			Kit.Parts(coWeapon, goWeapon, 0, 5);
			if (coWeapon is Weapon_SingleShot)
			{
				// A wave that carries the single shot drops it at every fire level below the top.
				((Weapon_SingleShot)coWeapon)._UpgradeProbabilityCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
			}
			FieldInfo coLevels = coWeapon.GetType().GetField("_WeaponLevels");
			Array vLevels = (Array)coLevels.GetValue(coWeapon);
			for (int i = 0; i < vLevels.Length; i++)
			{
				WeaponPlayer.WeaponLevel coLevel = (WeaponPlayer.WeaponLevel)vLevels.GetValue(i);
				coLevel._Prefab = coBullet;
				coLevel._PrefabLowQuality = coBullet;
				Level(coLevel, i, coBullet);
			}
			return coWeapon;
		}

		// A level's values: each level fires faster (or reaches further) than the one before.
		static void Level(WeaponPlayer.WeaponLevel coLevel, int i, Bullet coBullet)
		{
			Vector2 vScale = new Vector2(0.5f + 0.1f * i, 0.6f + 0.1f * i);
			if (coLevel is Weapon_SingleShot.WeaponLevel_SingleShot)
			{
				Weapon_SingleShot.WeaponLevel_SingleShot coSingle = (Weapon_SingleShot.WeaponLevel_SingleShot)coLevel;
				coSingle._FireRate = 0.4f / (i + 1);
				coSingle._Speed = 30f;
				coSingle._Damage = 4f;
				coSingle._MinMaxScale = vScale;
			}
			else if (coLevel is Weapon_DoubleShot.WeaponLevel_DobleShot)
			{
				Weapon_DoubleShot.WeaponLevel_DobleShot coDouble = (Weapon_DoubleShot.WeaponLevel_DobleShot)coLevel;
				coDouble._FireRate = 0.4f / (i + 1);
				coDouble._Speed = 30f;
				coDouble._Damage = 3f + i;
				coDouble._MinMaxScale = vScale;
				coDouble._SideBulletPrefab = coBullet;
				coDouble._SideBulletDamage = 2f + i;
				coDouble._SideBulletFireRate = 0.6f / (i + 1);
				coDouble._SideBulletSpeed = 25f;
				coDouble._SideBulletMinMaxScale = vScale;
			}
			else if (coLevel is Weapon_Missile.WeaponLevel_Missile)
			{
				Weapon_Missile.WeaponLevel_Missile coMissile = (Weapon_Missile.WeaponLevel_Missile)coLevel;
				coMissile._FireRate = 1.5f / (i + 1);
				coMissile._StartSpeed = 5f;
				coMissile._EndSpeed = 20f;
				coMissile._Damage = 10f + 5f * i;
			}
			else if (coLevel is Weapon_Laser.WeaponLevel_Laser)
			{
				((Weapon_Laser.WeaponLevel_Laser)coLevel)._MaxEnergy = 3f + i;
				coLevel._Damage = 20f + 10f * i;
			}
			else if (coLevel is Weapon_MegaBomb.WeaponLevel_MegaBomb)
			{
				Weapon_MegaBomb.WeaponLevel_MegaBomb coBomb = (Weapon_MegaBomb.WeaponLevel_MegaBomb)coLevel;
				coBomb._Range = 10f + 2f * i;
				coBomb._Speed = 10f + 2f * i;
				coBomb._Damage = 50f + 20f * i;
			}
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
