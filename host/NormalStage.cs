// What a normal stage scene (every Stage_N but the intro and the bonus stages) holds beyond the common
// stage parts, in its plainest form along the flight: the camera's scroll, a wave for the combo, waves of
// armed units (one carrying the single shot, one leaving a card), a crate (the other weapon pick-ups among
// its bonuses), a star source, a person to rescue, a friend's wreck, the boss with its phases, and the
// stage's end.
using UnityEngine;

namespace Host
{
	static partial class Scenes
	{
		// The stage's length along the flight and the camera's scroll speed over it.
		const float STAGE_LENGTH = 115f;
		const float SCROLL_SPEED = 4f;

		// A unit's path: straight down the screen at the ship.
		const string PATH_DOWN = "0 0 0\n0 0 -30\n";

		static void NormalStage(StageParts coParts)
		{
			coParts.Camera.Speed = SCROLL_SPEED;
			// The co-op ship beside the player's, under the camera as the stage puts the player's; pad 2 steers it
			// in a stage started in co-op mode, any other start leaves it out.
			// It wakes after the stage (a root of the scene, in its place under the camera).
			GameObject goCoop = Kit.Root("PlayerCoop");
			goCoop.transform.SetParent(coParts.Camera._Pivot, false);
			Prefabs.Ship(goCoop, typeof(PlayerCoop));
			goCoop.transform.localPosition = new Vector3(2f, 5f, 0f);
			GameObject goWaves = coParts.Waves;
			Bullet coShot = HostileBullet();

			// Ten units that fly in and wait ahead of the ship until they are shot down: ten kills in a row, the
			// combo's first level.
			GameObject goTarget = Kit.Prefab("UnitCombo");
			goTarget.tag = "Plane";
			Enemy coTarget = Body<Enemy>(goTarget, 0.6f);
			coTarget.health = 4f;
			coTarget.points = 20;
			coTarget.Speed = 3f;
			Wave coCombo = UnitWave(goWaves, "WaveCombo", 15f, goTarget, 10, "0 0 0\n0 0 -7\n");
			coCombo.PrzyklejonaDoEkranu = true;
			coCombo.trajectoryWrapMode = Trajektoria.eTrajectoryWrapMode.Clamp;

			// Units in the ship's way, one of them carrying the single shot, then a wave across whose last unit leaves a card.
			Wave coSingleShot = UnitWave(goWaves, "Wave0", 40f, Unit("Unit", coShot), 3, PATH_DOWN);
			coSingleShot.ZostawiaBonus = true;
			coSingleShot.BonusType = eBonusType.WeaponSingleShoot;
			Wave coCards = UnitWave(goWaves, "WaveCard", 60f, Unit("UnitCard", coShot), 2, PATH_DOWN);
			coCards.ZostawiaBonus = true;
			coCards.BonusType = eBonusType.Card;

			// A crate on the way with the pick-ups it may hold.
			GameObject goCrate = Kit.Child(goWaves, "Crate");
			goCrate.transform.position = new Vector3(0f, 0f, 50f);
			goCrate.tag = "Box";
			EnemyBox coCrate = Body<EnemyBox>(goCrate, 1f);
			coCrate.health = 4f;
			coCrate.points = 20;
			coCrate.damage = 0.1f;
			coCrate._Bonuses = new eBonusType[] { eBonusType.ShieldForced, eBonusType.Magnet, eBonusType.MegaBomb, eBonusType.EnergyShield, eBonusType.WeaponLaser, eBonusType.WeaponMissile };

			// Stars lying on the way.
			StarsGenerator coStars = Kit.Root("Stars").AddComponent<StarsGenerator>();
			coStars.transform.position = new Vector3(0f, 0f, 45f);
			coStars.StarsToSpawn = 5;

			Person(new Vector3(0f, 0f, 70f));
			FriendWreck coWreck = Kit.Root("FriendWreck").AddComponent<FriendWreck>();
			coWreck.transform.position = new Vector3(-1f, 0f, 80f);

			// The boss comes on screen and keeps to it while it fights; the stage ends once it is down.
			Wave coBoss = UnitWave(goWaves, "WaveBoss", 95f, BossPrefab(coShot), 1, "0 0 0\n0 0 -2\n");
			coBoss.PrzyklejonaDoEkranu = true;
			coBoss.SpawnDistance = 6f;
			coParts.Stage.FinalBossLevelEnder = new Wave[] { coBoss };

			// The end marker: the camera reaching it ends the stage.
			GameObject goEnd = Kit.Root("LevelEnder");
			goEnd.transform.position = new Vector3(0f, 0f, STAGE_LENGTH);
			coParts.Stage.LevelEnder = goEnd;
		}

		// A wave under the "Wave" root: nCount units of the prefab on the path, spawned as the camera comes near.
		static Wave UnitWave(GameObject goWaves, string strName, float fZ, GameObject goUnit, int nCount, string strPath)
		{
			GameObject goWave = Kit.Child(goWaves, strName);
			goWave.transform.position = new Vector3(0f, 0f, fZ);
			Wave coWave = goWave.AddComponent<Wave>();
			coWave.EnemyPrefab = goUnit;
			coWave.Trajectory = new TextAsset(strPath);
			coWave.EnemiesNo = nCount;
			coWave.SpawnTime = 0.5f;
			coWave.SpawnDistance = 12f;
			coWave.PrzyklejonaDoEkranu = false;
			return coWave;
		}

		// A unit's body and trigger on the enemy layer, where the ship's shots reach it.
		static T Body<T>(GameObject go, float fRadius) where T : Enemy
		{
			go.layer = GameSettings.EnemyLayer;
			go.AddComponent<Rigidbody>();
			SphereCollider coTrigger = go.AddComponent<SphereCollider>();
			coTrigger.radius = fRadius;
			coTrigger.isTrigger = true;
			return go.AddComponent<T>();
		}

		// An armed unit: a gun shooting down the screen, its points and the stars it leaves.
		static GameObject Unit(string strName, Bullet coShot)
		{
			GameObject goUnit = Kit.Prefab(strName);
			goUnit.tag = "Plane";	// an aircraft, as the quests count the units destroyed by their tags
			Enemy coUnit = Body<Enemy>(goUnit, 0.6f);
			coUnit.health = 8f;
			coUnit.points = 50;
			coUnit.bonusStars = 2;
			coUnit.Speed = 3f;
			coUnit.weaponSlots = new Enemy.WeaponSlot[] { Gun(goUnit, coShot) };
			return goUnit;
		}

		static Enemy.WeaponSlot Gun(GameObject goUnit, Bullet coShot)
		{
			Weapon_HostileSingleShot coGun = Kit.Part<Weapon_HostileSingleShot>(goUnit, "Gun");
			coGun._BulletPrefab = coShot;
			coGun._BulletSpeed = 6f;
			coGun._BulletDamage = 0.25f;
			Enemy.WeaponSlot coSlot = new Enemy.WeaponSlot();
			coSlot.weapon = coGun;
			coSlot.firePivots = new Transform[0];
			coSlot.fireRate = 0.6f;
			coSlot.inheritRotation = false;
			return coSlot;
		}

		// The units' shot: no collider of its own, it hits the ship by its radius.
		static Bullet HostileBullet()
		{
			BulletSimple coShot = Kit.Prefab("HostileBullet").AddComponent<BulletSimple>();
			coShot._ColliderRadius = 0.2f;
			coShot.ttl = 0f;
			return coShot;
		}

		// The boss: its body takes damage once its two phases of armed towers are down; it brings its song
		// and drops its armour as its health falls.
		static GameObject BossPrefab(Bullet coShot)
		{
			GameObject goBoss = Kit.Prefab("Boss");
			Boss coBoss = Body<Boss>(goBoss, 1.5f);
			coBoss.health = 60f;
			coBoss.points = 1000;
			coBoss.Speed = 2f;
			coBoss.changesMusic = true;
			coBoss.TrajektorieRuchu = new TextAsset[] { new TextAsset("0 0 0\n1 0 0\n-1 0 0\n0 0 0\n") };
			coBoss.towerSlots = new Boss.TowerSlot[2];
			for (int i = 0; i < coBoss.towerSlots.Length; i++)
			{
				GameObject goTower = Kit.Child(goBoss, "Tower" + i);
				goTower.transform.localPosition = new Vector3(i - 0.5f, 0f, -1f);
				Enemy coTower = Body<Enemy>(goTower, 0.5f);
				coTower.health = 10f;
				coTower.points = 100;
				coTower.weaponSlots = new Enemy.WeaponSlot[] { Gun(goTower, coShot) };
				coBoss.towerSlots[i] = new Boss.TowerSlot();
				coBoss.towerSlots[i].pivot = goTower.transform;
				coBoss.towerSlots[i].stageIdx = i;
			}
			// The armour that falls off at half health.
			StepByStepDestruction coSteps = goBoss.AddComponent<StepByStepDestruction>();
			coSteps._Enemy = coBoss;
			StepByStepDestruction.DestructionStep coStep = new StepByStepDestruction.DestructionStep();
			coStep._Deactivate = Kit.Part<MeshRenderer>(goBoss, "Armour").gameObject;
			coStep._Activate = Kit.Part<MeshRenderer>(goBoss, "Damaged").gameObject;
			coStep._Activate.SetActive(false);
			coStep._HealthThreshold = 0.5f;
			coSteps._Steps = new StepByStepDestruction.DestructionStep[] { coStep };
			return goBoss;
		}

		// A person waiting to be rescued: the figure, its ring, progress ring, line to the ship and speech bubble.
		static void Person(Vector3 vPosition)
		{
			GameObject go = Kit.Root("Human");
			go.transform.position = vPosition;
			go.AddComponent<AudioSource>();
			Human coHuman = go.AddComponent<Human>();
			Kit.Parts(coHuman, go, 1, 2);
			coHuman.progressRing.gameObject.AddComponent<MeshFilter>();
			coHuman.lineRenderer.gameObject.AddComponent<MeshFilter>();
			coHuman._Human.gameObject.AddComponent<Animation>();
			foreach (GameObject goDrawn in new[] { coHuman.progressRing.gameObject, coHuman.ring, coHuman.lineRenderer.gameObject, coHuman.TextBubble.gameObject })
			{
				if (!goDrawn.GetComponent<Renderer>())
				{
					goDrawn.AddComponent<MeshRenderer>();
				}
			}
			coHuman.Points = 500;
			coHuman.collectTime = 1f;
			coHuman.ignoreStats = false;
		}
	}
}
