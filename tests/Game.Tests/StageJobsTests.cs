// The jobs of a stage (J09-J12): a stage scene built by the host's builders, started the way the
// selector starts it, then played through the game's own classes.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StageJobsTests
{
	// The second start of the game (intro played) up to the stage selector, then the stage's start; the ship
	// has flown in.
	internal static Stage PlayStage(int nStage)
	{
		return PlayStage(nStage, null, null);
	}

	// As above; once the loader has made the managers, coProgress sets the saved progress (upgrades,
	// charges) and coPrefabs tunes the ship's prefab (its inspector values);
	// coEquip is what the player takes in the equipment dialog (charges).
	internal static Stage PlayStage(int nStage, Action coProgress, Action<Player> coPrefabs, Action coEquip = null, string strStageButton = null)
	{
		TDialog coEquipDialog = ToEquipment(coProgress, coPrefabs, strStageButton);
		if (coEquip != null)
		{
			coEquip();
		}
		Buttons.Press(coEquipDialog, "BtnClose");
		GameRun.Frames(75);
		return Stage.singleton;
	}

	// The start up to the picked stage's equipment dialog (its close button starts the stage).
	internal static TDialog ToEquipment(Action coProgress, Action<Player> coPrefabs, string strStageButton)
	{
		TestGame.NewRun();
		SaveGame.IsIntroPlayed = true;
		EngineLoop.SceneBuilder = Host.Scenes.Build;
		Application.LoadLevel(Host.Scenes.FIRST_SCENE);
		GameRun.Frames(1);
		if (coProgress != null)
		{
			coProgress();
		}
		if (coPrefabs != null)
		{
			coPrefabs(((GameObject)EngineLoop.Assets["PlayerShips/PlayerShip1"]).GetComponent<Player>());
		}
		DialogSelectStage coSelect = null;
		for (int i = 0; i < 2000 && !(coSelect != null && coSelect.Visible); i++)
		{
			GameRun.Frames(1);
			coSelect = UnityEngine.Object.FindObjectOfType<DialogSelectStage>();
		}
		GameRun.Frames(60);
		if (strStageButton != null)
		{
			// The player picks the stage on the selector's map.
			Buttons.Press(coSelect, strStageButton);
			GameRun.Frames(60);
		}
		Buttons.Press(coSelect, coSelect._BtnStartStage);
		// The news, the stage's own scene and its news, then the ship's equipment.
		TDialog coEquipDialog = GameRun.ToEquipment();
		GameRun.Frames(30);
		return coEquipDialog;
	}

	[Fact]
	public void J09_ShipFollowsTouchAndDragWhileTheCameraScrolls()
	{
		PlayStage(1);
		Player coShip = Player.singleton;
		Assert.True(coShip.IsFlying);
		float fCameraZ = GameCamera.singleton.Position.z;
		Vector3 vStart = coShip.transform.localPosition;

		// Touch control: the ship goes where the finger is (right of the screen's middle).
		Input.SetTouches(new Touch(1, new Vector2(Screen.width * 0.8f, Screen.height * 0.5f), TouchPhase.Began));
		GameRun.Frames(30);
		Input.SetTouches(new Touch(1, new Vector2(Screen.width * 0.8f, Screen.height * 0.5f), TouchPhase.Ended));
		GameRun.Frames(2);
		float fRight = coShip.transform.localPosition.x;
		Assert.True(fRight > vStart.x + 1f, "touch steers right: " + vStart.x + " -> " + fRight);
		Assert.True(GameCamera.singleton.Position.z > fCameraZ + 0.1f, "the camera scrolls forward");

		// Relative control: a drag to the left moves the ship left from where it is, not to the finger.
		GameSettings.ControlType = GameSettings.EControlType.RELATIVE_TOUCH;
		Input.SetTouches(new Touch(2, new Vector2(Screen.width * 0.5f, Screen.height * 0.3f), TouchPhase.Began));
		GameRun.Frames(1);
		Input.SetTouches(new Touch(2, new Vector2(Screen.width * 0.4f, Screen.height * 0.3f), TouchPhase.Moved));
		GameRun.Frames(30);
		Input.SetTouches(new Touch(2, new Vector2(Screen.width * 0.4f, Screen.height * 0.3f), TouchPhase.Ended));
		GameRun.Frames(2);
		float fRelative = coShip.transform.localPosition.x;
		Assert.True(fRelative < fRight && fRelative > 0f, "relative drag left: " + fRight + " -> " + fRelative);
	}

	// The first unit the stage's wave of that name has spawned, once it is in play.
	internal static Enemy WaveUnit(string strWave)
	{
		Enemy coUnit = null;
		Assert.True(GameRun.Until(() => (coUnit = GameObject.Find("Wave/" + strWave).GetComponentInChildren<Enemy>()) != null && coUnit.MaxHealth > 0f, 900));
		return coUnit;
	}

	static List<BulletSimple> Bullets()
	{
		List<BulletSimple> vBullets = new List<BulletSimple>();
		foreach (BulletSimple coBullet in UnityEngine.Object.FindObjectsOfType(typeof(BulletSimple)))
		{
			if (coBullet.projectedByPlayer)
			{
				vBullets.Add(coBullet);
			}
		}
		return vBullets;
	}

	// Shots of the single shot weapon in a second.
	static int ShotsInASecond()
	{
		int nBefore = Stage.singleton._Stats_SingleShotBulletsFired;
		GameRun.Frames(30);
		return Stage.singleton._Stats_SingleShotBulletsFired - nBefore;
	}

	[Fact]
	public void J10_ShipFiresByWeaponLevelAndItsBulletsFlyAndHit()
	{
		PlayStage(1);
		int nLevel0 = ShotsInASecond();
		Assert.InRange(nLevel0, 2, 3);

		// The bullets fly ahead of the ship and leave the pool when they hit.
		List<BulletSimple> vBullets = Bullets();
		Assert.NotEmpty(vBullets);
		BulletSimple coBullet = vBullets[0];
		float fZ = coBullet.transform.position.z;
		GameRun.Frames(1);
		Assert.True(coBullet.transform.position.z > fZ + 0.2f, "a bullet flies forward");

		// The first unit of the stage's first wave takes one shot's damage; the shot leaves.
		Enemy coUnit = WaveUnit("Wave0");
		float fFull = coUnit.MaxHealth;
		List<BulletSimple> vFlying = Bullets();
		for (int i = 0; i < 150 && coUnit.health >= fFull; i++)
		{
			vFlying = Bullets();
			GameRun.Frames(1);
		}
		Assert.Equal(fFull - 4f, coUnit.health, 3);
		Assert.Contains(vFlying, b => !b || !b.gameObject.activeInHierarchy);

		// The wave's unit that carries the single shot drops it; the ship flies into it and its fire level rises.
		WeaponPlayer coSingle = Player.singleton.GetWeaponOfType(eWeaponType.SingleShot);
		int nFireLevel = coSingle.FireRateUpgradeLevel;
		Assert.True(GameRun.Until(() => UnityEngine.Object.FindObjectOfType<BonusSingleShot>() != null, 300), "a single shot dropped");
		Assert.True(GameRun.Until(() => coSingle.FireRateUpgradeLevel > nFireLevel, 300), "collected");

		// A better weapon level fires faster.
		Player.singleton.GetWeaponOfType(eWeaponType.SingleShot).SetLevel(2 * GlobalGameData.singleton._MaxUpgradeVal);
		Assert.True(ShotsInASecond() > nLevel0 + 2);
	}

	[Fact]
	public void J11_MegaBombFromTheHud()
	{
		PlayStage(1, () => SaveGame.UpgradeLevelMegaBomb = 0, null, () => SaveGame.CollectedNumMegaBomb = 1);
		DialogGamePanel coPanel = (DialogGamePanel)TSingleton<DialogManager>.singleton.GetDialog("DialogGamePanel");
		Assert.True(coPanel.Visible);

		TButton coBomb = coPanel._PowerUpBtnsSet[0]._BtnMegaBomb;

		// The finger lifted shows the mega-bomb's button; touched, a wave goes out from the ship and ends at its
		// range; the charge is spent.
		HudWeaponsAndPauseTests.LiftFinger();
		HudWeaponsAndPauseTests.Hold(coBomb);
		HudWeaponsAndPauseTests.Release();
		Assert.Equal(0, SaveGame.CollectedNumMegaBomb);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(BulletWave)));
		GameRun.Frames(60);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(BulletWave)));

		// No charge left: the button hides; a finger where it was fires nothing.
		Assert.False(coBomb.Visible);
		HudWeaponsAndPauseTests.Hold(coBomb);
		HudWeaponsAndPauseTests.Release();
		Assert.Equal(0, SaveGame.CollectedNumMegaBomb);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(BulletWave)));
	}

	[Fact]
	public void J12_UnitsFlyTheirPathShootAndDieToTheShipsFire()
	{
		Stage coStage = PlayStage(1);
		int nKills = coStage._Stats_UnitsDestroyed;
		List<Enemy> vKilled = new List<Enemy>();
		Action<Enemy> coKilled = e => vKilled.Add(e);
		Enemy.onKilledEvent += coKilled;
		try
		{
			// The first wave's unit flies its path down the screen, shoots at the ship and dies to its fire.
			Enemy coUnit = WaveUnit("Wave0");
			int nPoints = coStage.Points;
			float fZ = coUnit.transform.position.z;
			GameRun.Frames(1);
			Assert.True(coUnit.transform.position.z < fZ, "flies its path");
			Assert.True(GameRun.Until(() => !coUnit, 150));
			Assert.Contains(coUnit, vKilled);
			Assert.True(coStage._Stats_UnitsDestroyed > nKills);
			Assert.True(coStage.Points - nPoints >= Mathf.RoundToInt(50 * GlobalGameData.singleton.GetScoreMultiplier(GameSettings.SelectedDifficulty)));
			Assert.True(GameRun.Until(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<Bullet>(), b => !b.projectedByPlayer), 300), "the units shoot");

			// A unit switched off (not yet in play) takes no damage: the crate on the way.
			EnemyBox coCrate = UnityEngine.Object.FindObjectOfType<EnemyBox>();
			coCrate.Activate(false);
			float fCrate = coCrate.health;
			Assert.True(GameRun.Until(() => GameCamera.singleton.Position.z > coCrate.transform.position.z + 2f, 600));
			Assert.Equal(fCrate, coCrate.health, 3);
			Assert.DoesNotContain(coCrate, vKilled);
		}
		finally
		{
			Enemy.onKilledEvent -= coKilled;
		}
	}

	[Fact]
	public void J12_BossFightsInPhasesWithItsSongAndTheStageEndsOnceItIsDown()
	{
		Stage coStage = PlayStage(1);
		Boss coBoss = null;
		Action<Boss> coEntered = b => coBoss = b;
		Boss.EventBossEnteredStage += coEntered;
		try
		{
			Assert.True(GameRun.Until(() => coBoss != null, 1500));
			// Its towers go down phase by phase; its body takes no damage before.
			Enemy[] vTowers = Array.ConvertAll(coBoss.towerSlots, t => t.pivot.GetComponent<Enemy>());
			Assert.True(GameRun.Until(() => !vTowers[0], 600));
			Assert.True(vTowers[1]);
			Assert.True(GameRun.Until(() => !vTowers[1], 600));
			Assert.Equal(coBoss.MaxHealth, coBoss.health, 3);
			AudioSource[] vPlayers = MusicManager.singleton.GetComponentsInChildren<AudioSource>();
			Assert.True(GameRun.Until(() => Array.Exists(vPlayers, a => a.isPlaying && a.clip.name == "BossSong"), 300), "the boss's song");
			Assert.False(coStage.isGameCompleted());
			Assert.True(GameRun.Until(() => !coBoss, 900));
			Assert.True(GameRun.Until(() => Array.Exists(vPlayers, a => a.isPlaying && a.clip.name == "StageSong"), 300), "the stage's song again");
			Assert.True(GameRun.Until(() => coStage.isGameCompleted(), 300));
		}
		finally
		{
			Boss.EventBossEnteredStage -= coEntered;
		}
	}
}
