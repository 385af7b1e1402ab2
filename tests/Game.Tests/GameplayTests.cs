// Issue 6: the path of a wave parsed from its text; a unit a wave spawns, and a boss, on their paths to their death.
using System;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	[Fact]
	public void TrajektoriaGivesThePositionsAlongItsPoints()
	{
		// An L-shaped path: 3 along x, then 1 along z; a comment, a blank and a broken line are skipped.
		string strText = "# path\n0 0 0\n\n3,0,0\nnot a point\n3;0;1\n";
		Trajektoria coPath = new Trajektoria(strText, new Vector3(10f, 0f, 20f), new Vector3(2f, 1f, 1f));

		Assert.Equal(7f, coPath.GetMaxDistance(), 3);	// 6 (x scaled by 2) + 1
		Assert.Equal(new Vector3(10f, 0f, 20f), coPath.GetPosition(0f));
		Assert.Equal(new Vector3(13.5f, 0f, 20f), coPath.GetPosition(0.5f));
		Assert.Equal(new Vector3(16f, 0f, 21f), coPath.GetPosition(1f));
		Assert.Equal(new Vector3(16f, 0f, 21f), coPath.GetPosition(2f));	// clamped
		Assert.Equal(90f, coPath.GetStartAngle(), 3);

		coPath.setRootPosition(Vector3.zero);
		coPath.SwapTrajectoryData("0 0 0\n0 0 4\n");
		Assert.Equal(new Vector3(0f, 0f, 1f), coPath.GetPosition(0.25f));
		Assert.Equal(0f, coPath.GetStartAngle(), 3);
	}

	// A wave in the stage scene, near the camera, spawning one unit of the prefab on a straight path along z.
	internal static Wave WaveOf(GameObject goPrefab, Action<Wave> coSetUp = null)
	{
		GameObject goWave = new GameObject("TestWave");
		goWave.SetActive(false);
		goWave.transform.position = GameCamera.singleton.Position + new Vector3(0f, 0f, 1f);
		Wave coWave = goWave.AddComponent<Wave>();
		coWave.EnemyPrefab = goPrefab;
		coWave.Trajectory = new TextAsset("0 0 0\n0 0 4\n");
		coWave.EnemiesNo = 1;
		coWave.SpawnTime = 0.1f;
		coWave.PrzyklejonaDoEkranu = false;
		coWave.SpawnDistance = 100f;
		if (coSetUp != null)
			coSetUp(coWave);
		goWave.SetActive(true);
		return coWave;
	}

	[Fact]
	public void EnemyOfAWaveFollowsItsPathTakesDamageAndDiesWithPointsToTheStage()
	{
		using (GameRun run = new GameRun())
		{
			run.Selector();
			GameObject goPrefab = Host.Kit.Prefab("TestEnemy");
			goPrefab.AddComponent<SphereCollider>();
			Enemy coPrefab = goPrefab.AddComponent<Enemy>();
			coPrefab.health = 10f;
			coPrefab.points = 50;
			coPrefab.Speed = 1f;
			Wave coWave = WaveOf(goPrefab);
			Enemy coEnemy = null;
			Assert.True(run.Until(() => (coEnemy = coWave.GetComponentInChildren<Enemy>()) != null, 30));
			Vector3 vStart = coEnemy.transform.position;
			run.Frames(30);
			Assert.InRange(coEnemy.transform.position.z - vStart.z, 0.5f, 1.5f);
			Assert.Equal(vStart.x, coEnemy.transform.position.x, 3);

			int nPoints = Stage.singleton.Points;
			int nKilled = 0;
			Enemy.onKilledEvent += e => nKilled += e == coEnemy ? 1 : 0;
			coEnemy.TakeDamage(coEnemy.MaxHealth - 1f);
			run.Frames(2);
			Assert.Equal(0, nKilled);
			Assert.False(coEnemy.IsDestroyed);

			coEnemy.TakeDamage(1f, coEnemy.transform.position);
			Assert.True(coEnemy.IsDestroyed);
			run.Frames(2);
			Assert.Equal(1, nKilled);
			Assert.True(Stage.singleton.Points > nPoints);
		}
	}

	[Fact]
	public void BossTakesANewPathAtTheEndOfOneAndDiesThroughTheBase()
	{
		using (GameRun run = new GameRun())
		{
			run.Selector();
			GameObject goPrefab = Host.Kit.Prefab("TestBoss");
			goPrefab.AddComponent<SphereCollider>();
			goPrefab.AddComponent<Rigidbody>();
			Boss coPrefab = goPrefab.AddComponent<Boss>();
			coPrefab.health = 20f;
			coPrefab.points = 500;
			coPrefab.Speed = 8f;
			coPrefab.TrajektorieRuchu = new[] { new TextAsset("0 0 0\n1 0 0\n") };
			Wave coWave = WaveOf(goPrefab);
			Boss coBoss = null;
			Assert.True(run.Until(() => (coBoss = coWave.GetComponentInChildren<Boss>()) != null, 30));
			run.Frames(60);	// past the end of the wave's 4-long path: a new path, no escape
			Assert.True(coBoss != null && !coBoss.IsDestroyed);

			int nPoints = Stage.singleton.Points;
			int nBossKilled = 0, nKilled = 0;
			Boss.EventBossKilled += b => nBossKilled++;
			Enemy.onKilledEvent += e => nKilled += e == coBoss ? 1 : 0;
			coBoss.TakeDamage(coBoss.MaxHealth, coBoss.transform.position);
			run.Frames(2);
			Assert.Equal(1, nBossKilled);
			Assert.Equal(1, nKilled);
			Assert.True(Stage.singleton.Points > nPoints);
		}
	}
}
