/*
 * Each test builds a small scene from bare GameObjects, sets inspector fields while the object is
 * inactive, activates it, then drives the engine loop by seconds or single steps to check timed
 * behaviour. Every test starts with TestGame.NewRun. Handlers added to static events are removed
 * in finally blocks so they do not leak into later tests.
 */
using UnityEngine;
using Xunit;

// Plain slips mended on the jobs' paths: each test fails on the first commit's code.
public class SlipTests
{
	[Fact]
	public void J13_MagnetRunsOutAfterItsLifetime()
	{
		TestGame.NewRun();
		new GameObject("GlobalGameData").AddComponent<GlobalGameData>();
		GameObject ship = new GameObject("Ship");
		// Inactive so Awake and OnEnable wait until the fields below are set.
		ship.SetActive(false);
		ShipEquipment_Magnet magnet = ship.AddComponent<ShipEquipment_Magnet>();
		// The 2-second lifetime is what the checks measure: active at 1s, off by 2.5s.
		magnet._Upgrades = new[] { new ShipEquipment_Magnet.MagnetData { _Range = 5f, _Force = 1f, _LifeTime = 2f } };
		ship.SetActive(true);
		magnet.SetUpgradeLvl(0);
		bool deactivated = false;
		System.Action onDeactivated = () => deactivated = true;
		// The event is static, so the subscription outlives the test unless removed.
		ShipEquipment_Magnet.EventMagnetDeactivated += onDeactivated;
		try
		{
			magnet.Activate();
			EngineLoop.RunSeconds(1f);
			Assert.True(magnet.IsActive);
			EngineLoop.RunSeconds(1.5f);
			Assert.False(magnet.IsActive);
			Assert.True(deactivated);
		}
		finally
		{
			ShipEquipment_Magnet.EventMagnetDeactivated -= onDeactivated;
		}
	}

	[Fact]
	public void J04_ThunderPlaysAtItsVolumeAndPitch()
	{
		TestGame.NewRun();
		GameObject thunder = new GameObject("SfxThunder");
		thunder.AddComponent<AudioSource>();
		GameObject manager = new GameObject("SfxManager");
		manager.SetActive(false);
		SfxManager sfx = manager.AddComponent<SfxManager>();
		sfx._SfxPrefabs = new[] { new SfxManager.SfxData { _PrefabSfx = thunder } };
		manager.SetActive(true);
		GameObject sky = new GameObject("Storm");
		sky.SetActive(false);
		StormFX storm = sky.AddComponent<StormFX>();
		storm._ThunderSfx = new[] { thunder };
		// A zero delay plays the thunder on the next step; equal min and max pin the random pitch
		// and volume.
		storm._ThunderSfxDelayMinMax = Vector2.zero;
		storm._ThunderSfxPitchMinMax = new Vector2(1.5f, 1.5f);
		storm._ThunderSfxVolumeMinMax = new Vector2(0.25f, 0.25f);
		sky.SetActive(true);
		EngineLoop.RunSeconds(0.5f);

		storm.Thunder();
		EngineLoop.Step();

		AudioSource played = manager.GetComponentInChildren<AudioSource>();
		// The source's volume is the storm's 0.25 scaled by the global setting, checked to three
		// decimals.
		Assert.Equal(0.25f * GameSettings.SfxVolume, played.volume, 3);
		Assert.Equal(1.5f, played.pitch, 3);
	}

	[Fact]
	public void J15_StageLetsGoOfTheSummaryOnceItCoversTheScene()
	{
		using (GameRun run = new GameRun())
		{
			run.Selector();
			TDialog summary = TSingleton<DialogManager>.singleton.GetDialog("DialogSummaryStage");
			Stage.singleton.EvGameOver();
			// Game over must subscribe the stage to the summary's end-of-showing event.
			Assert.Contains(summary.EvDialogEndShowing.GetInvocationList(), d => d.Target == Stage.singleton);

			// The delegate is invoked directly, as the dialog would when it finishes showing.
			summary.EvDialogEndShowing("DialogSummaryStage");

			Assert.True(summary.EvDialogEndShowing == null || System.Array.TrueForAll(summary.EvDialogEndShowing.GetInvocationList(), d => d.Target != Stage.singleton));
		}
	}

	[Fact]
	public void J15_BloodFadesInAfterGameOverStepByStep()
	{
		TestGame.NewRun();
		EngineLoop.RunSeconds(10f);
		GameObject go = new GameObject("DamageBlood");
		go.SetActive(false);
		DamageBlood blood = go.AddComponent<DamageBlood>();
		blood._DamageVignette = go.AddComponent<MeshRenderer>();
		blood._VignetteColor = Color.black;
		blood._BloodColor = Color.red;
		go.SetActive(true);
		blood.Damage();
		GameRun.Raise(typeof(Stage), "EventGameOver");

		EngineLoop.Step();
		// Red runs from the black vignette (0) to blood red (1); after one step it must have
		// started, not jumped.
		Assert.InRange(blood._DamageVignette.material.color.r, 0.001f, 0.1f);
		EngineLoop.RunSeconds(3f);
		Assert.Equal(1f, blood._DamageVignette.material.color.r, 3);
	}
}
