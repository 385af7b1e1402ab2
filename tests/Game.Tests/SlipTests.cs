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
		ship.SetActive(false);
		ShipEquipment_Magnet magnet = ship.AddComponent<ShipEquipment_Magnet>();
		magnet._Upgrades = new[] { new ShipEquipment_Magnet.MagnetData { _Range = 5f, _Force = 1f, _LifeTime = 2f } };
		ship.SetActive(true);
		magnet.SetUpgradeLvl(0);
		bool deactivated = false;
		System.Action onDeactivated = () => deactivated = true;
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
}
