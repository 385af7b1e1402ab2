// The jobs of a stage (J13-J15): pick-ups, rescued people, score and the stage's end; a stage
// started as the player starts it (StageJobsTests.PlayStage).
using System;
using UnityEngine;
using Xunit;

public class StagePickUpsRescueAndEndTests
{
	// A pick-up the stage's BonusManager puts ahead of the ship, started by the loop.
	static T Put<T>(eBonusType eType) where T : Bonus
	{
		BonusManager.singleton.putBonus(eType, Player.singleton.Position + new Vector3(0f, 0f, 3f), true);
		GameRun.Frames(2);
		T coBonus = UnityEngine.Object.FindObjectOfType<T>();
		Assert.NotNull(coBonus);
		return coBonus;
	}

	// The pick-up comes under the ship; the engine's physics reports the contact.
	internal static void Touch(MonoBehaviour coPickUp)
	{
		coPickUp.transform.position = Player.singleton.Position;
		GameRun.Frames(1);
	}

	[Fact]
	public void J13_StarCollectedAddsToTheStarsAndTheStagesCount()
	{
		Stage coStage = StageJobsTests.PlayStage(1);
		int nStars = SaveGame.CurrentNumCollectedStars;
		BonusStar coStar = Put<BonusStar>(eBonusType.Star);
		int nPoints = coStage.Points;
		Touch(coStar);
		Assert.Equal(nStars + 1, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(1, coStage._Stats_StarsCollected);
		Assert.Equal(nPoints + 10, coStage.Points);
		Assert.False(coStar.gameObject.activeInHierarchy);

		// Two more, then a finger held: the ship flies into the stars the star source lays on its way. The run's
		// draws are fixed; on this path the source's five come as a bag, which counts as five.
		Touch(Put<BonusStar>(eBonusType.Star));
		Touch(Put<BonusStar>(eBonusType.Star));
		Vector3 vFinger = GameCamera.singleton._MainCamera.WorldToScreenPoint(Player.singleton.Position);
		Input.SetTouches(new Touch(1, new Vector2(vFinger.x, vFinger.y), TouchPhase.Began));
		GameRun.Frames(1);
		Input.SetTouches(new Touch(1, new Vector2(vFinger.x, vFinger.y), TouchPhase.Stationary));
		StarsGenerator coSource = UnityEngine.Object.FindObjectOfType<StarsGenerator>();
		Vector3 vSource = coSource.transform.position;
		int nEmitted = coSource.GetStartNo();
		int nObjects = 0;
		Action<BonusStar> coCreated = s => nObjects += s.transform.position == vSource ? 1 : 0;
		BonusStar.EventStarCreated += coCreated;
		int nCounted = 0;
		Assert.True(GameRun.Until(() => { nCounted = coStage._Stats_StarsCollected; nStars = SaveGame.CurrentNumCollectedStars; return !coSource; }, 900));
		GameRun.Frames(45);
		Assert.True(nObjects > 0 && nObjects < nEmitted, nObjects + " objects for " + nEmitted + " stars");
		Assert.Equal(nCounted + nEmitted, coStage._Stats_StarsCollected);
		Assert.Equal(nStars + nEmitted, SaveGame.CurrentNumCollectedStars);
	}

	[Fact]
	public void J13_ShieldRepairsTheShipOrGivesPointsWhenFullAndALifeAddsALife()
	{
		Stage coStage = StageJobsTests.PlayStage(1);
		Player coShip = Player.singleton;
		float fFull = coShip.Shield;
		coShip.Shield = fFull - 5f;
		BonusShield coShield = Put<BonusShield>(eBonusType.ShieldForced);
		int nPoints = coStage.Points;
		Touch(coShield);
		Assert.True(coShip.Shield > fFull - 5f, "repaired: " + coShip.Shield);
		Assert.Equal(nPoints, coStage.Points);

		// At full shield the same pick-up gives its points instead (the shield stays at its top).
		coShip.Shield = fFull;
		coShield = Put<BonusShield>(eBonusType.ShieldForced);
		nPoints = coStage.Points;
		Touch(coShield);
		Assert.Equal(fFull, coShip.Shield);
		Assert.Equal(nPoints + 100, coStage.Points);

		int nLifes = coStage.Lifes;
		BonusLife coLife = UnityEngine.Object.Instantiate(BonusManager.singleton.LifePrefab, coShip.Position + new Vector3(0f, 0f, 3f), Quaternion.identity).GetComponent<BonusLife>();
		coLife.Lifes = 1;
		GameRun.Frames(2);
		Touch(coLife);
		Assert.Equal(nLifes + 1, coStage.Lifes);
	}

	[Fact]
	public void J13_WeaponUpgradeRaisesTheFireRateLevelUpToItsTop()
	{
		StageJobsTests.PlayStage(1);
		WeaponPlayer coSingle = Player.singleton.GetWeaponOfType(eWeaponType.SingleShot);
		int nLevel = coSingle.FireRateUpgradeLevel;
		Touch(Put<BonusSingleShot>(eBonusType.WeaponSingleShoot));
		Assert.Equal(nLevel + 1, coSingle.FireRateUpgradeLevel);
		Assert.Equal(nLevel + 1, Player.singleton.GetWeaponOfType(eWeaponType.DoubleShot).FireRateUpgradeLevel);
		int nTop = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal - 1;
		for (int i = 0; i < nTop + 2; i++)
		{
			Touch(Put<BonusSingleShot>(eBonusType.WeaponSingleShoot));
		}
		Assert.Equal(nTop, coSingle.FireRateUpgradeLevel);
	}

	[Fact]
	public void J13_MegaBombAndEnergyShieldPickUpsOfTheCrateAddAChargeUpToTheirLimit()
	{
		StageJobsTests.PlayStage(1);
		EnemyBox coCrate = UnityEngine.Object.FindObjectOfType<EnemyBox>();
		Assert.Contains(eBonusType.MegaBomb, coCrate._Bonuses);
		Assert.Contains(eBonusType.EnergyShield, coCrate._Bonuses);
		int nMax = TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb;
		SaveGame.CollectedNumMegaBomb = nMax - 1;
		Touch(Put<BonusMegaBomb>(eBonusType.MegaBomb));
		Assert.Equal(nMax, SaveGame.CollectedNumMegaBomb);
		Touch(Put<BonusMegaBomb>(eBonusType.MegaBomb));
		Assert.Equal(nMax, SaveGame.CollectedNumMegaBomb);
		nMax = TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield;
		SaveGame.CollectedNumEnergyShield = nMax - 1;
		Touch(Put<BonusEnergyShield>(eBonusType.EnergyShield));
		Assert.Equal(nMax, SaveGame.CollectedNumEnergyShield);
		Touch(Put<BonusEnergyShield>(eBonusType.EnergyShield));
		Assert.Equal(nMax, SaveGame.CollectedNumEnergyShield);
	}

	[Fact]
	public void J13_LaserPickUpChargesTheLaserOnlyWhenTheShipHasOne()
	{
		StageJobsTests.PlayStage(1);
		Touch(Put<BonusLaser>(eBonusType.WeaponLaser));
		Assert.Equal(0, SaveGame.CollectedNumLaser);

		StageJobsTests.PlayStage(1, () => SaveGame.UpgradeLevelLaserEnergy = 0, null);
		int nCharges = SaveGame.CollectedNumLaser;
		Touch(Put<BonusLaser>(eBonusType.WeaponLaser));
		Assert.Equal(nCharges + 1, SaveGame.CollectedNumLaser);
	}

	[Fact]
	public void J13_MagnetPickUpPullsTheStarsToTheShipAgain()
	{
		StageJobsTests.PlayStage(1, () => SaveGame.UpgradeLevelMagnet = 0, null);
		ShipEquipment_Magnet coMagnet = UnityEngine.Object.FindObjectOfType<ShipEquipment_Magnet>();
		Assert.NotNull(coMagnet);
		EngineLoop.RunSeconds(4f);
		Assert.False(coMagnet.IsActive);

		// A star beside the ship stays there while the magnet is off.
		BonusStar coStar = Put<BonusStar>(eBonusType.Star);
		coStar.Position = Player.singleton.Position + new Vector3(3f, 0f, 0f);
		GameRun.Frames(15);
		Assert.True(coStar.Position.x - Player.singleton.Position.x > 2.4f);

		Touch(Put<BonusMagnet>(eBonusType.Magnet));
		Assert.True(coMagnet.IsActive);
		GameRun.Frames(15);
		Assert.True(!coStar.gameObject.activeInHierarchy || coStar.Position.x - Player.singleton.Position.x < 2f, "pulled: " + coStar.Position.x);
	}

	[Fact]
	public void J14_PersonRescuedWhenTheShipStaysNearCountsAndScores()
	{
		Stage coStage = StageJobsTests.PlayStage(1);
		Human coHuman = UnityEngine.Object.FindObjectOfType<Human>();
		// The ship flies over the person waiting on its way: the frame it is rescued scores its points.
		int nPoints = coStage.Points;
		for (int i = 0; i < 900 && coHuman; i++)
		{
			nPoints = coStage.Points;
			GameRun.Frames(1);
		}
		Assert.False(coHuman);
		Assert.Equal(1, coStage._Stats_HumanRescued);
		Assert.True(coStage.Points - nPoints >= 500, "scored " + (coStage.Points - nPoints));
		// Further on, the ship flies over a friend's wreck: the friend is saved once.
		int nSaved = 0;
		System.Action coSaved = () => nSaved++;
		FriendWreck.EventCollected += coSaved;
		try
		{
			Assert.True(GameRun.Until(() => !UnityEngine.Object.FindObjectOfType<FriendWreck>(), 600));
			GameRun.Frames(30);
			Assert.Equal(1, nSaved);
		}
		finally
		{
			FriendWreck.EventCollected -= coSaved;
		}
	}

	[Fact]
	public void J15_LastLifeLostKeepsTheStarsAndTheNextButtonShowsTheGameOver()
	{
		Stage coStage = StageJobsTests.PlayStage(1);
		int nStars = SaveGame.CurrentNumCollectedStars;
		Touch(Put<BonusStar>(eBonusType.Star));
		coStage.Lifes = 1;
		Player.singleton.TakeDamage(100000f, Player.singleton.Position);
		GameRun.Frames(5);
		Assert.True(coStage.isGameOver());
		Assert.Equal(nStars + 1, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(nStars + 1, PlayerPrefsWrapper.GetIntSecure("PlayerXP", 0));
		DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
		Assert.True(coPanel._BtnNext.Visible);

		Buttons.Press(coPanel, coPanel._BtnNext);
		TDialog coGameOver = TSingleton<DialogManager>.singleton.GetDialog("DialogGameOver");
		for (int i = 0; i < 300 && !coGameOver.Visible; i++)
		{
			GameRun.Frames(1);
		}
		Assert.True(coGameOver.Visible);
	}

	// The ship lost while the stage's end is on its way, a life to spare: the stage still ends.
	[Fact]
	public void J15_ShipLostAfterTheEndMarkerWithALifeLeft_TheStageStillEnds()
	{
		Stage coStage = StageJobsTests.PlayStage(1);
		coStage.Lifes = 2;
		Assert.True(GameRun.Until(() => coStage.isGameCompleted(), 1500));
		Player.singleton.TakeDamage(100000f, Player.singleton.Position);
		Assert.Equal(1, coStage.Lifes);
		DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
		Assert.True(GameRun.Until(() => coPanel._BtnNext.Visible, 600));
		Assert.False(coStage.isGameOver());
	}

	[Fact]
	public void J15_StageEndReachedShowsTheSummaryWithTheHighScore()
	{
		Stage coStage = StageJobsTests.PlayStage(1);
		coStage.AddPoints(1234);
		int nHiScore = 0;
		Action<int> coHiScore = n => nHiScore = n;
		DialogStageSummary.EventNewHiScore += coHiScore;
		try
		{
			DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
			Assert.False(coPanel._BtnNext.Visible);
			// The ship flies on past the boss to the stage's end marker.
			float fEnd = coStage.LevelEnder.transform.position.z;
			for (int i = 0; i < 1500 && !coPanel._BtnNext.Visible; i++)
			{
				GameRun.Frames(1);
			}
			Assert.True(coStage.isGameCompleted(), "camera " + GameCamera.singleton.Position.z + " end " + fEnd);
			// On the way, ten units shot down in a row reached the combo's first level and its points.
			Assert.True(coStage.CollectedPornoPoints >= 100, "combo points " + coStage.CollectedPornoPoints);
			Assert.True(coPanel._BtnNext.Visible);
			Buttons.Press(coPanel, coPanel._BtnNext);
			TDialog coSummary = TSingleton<DialogManager>.singleton.GetDialog("DialogSummaryStage");
			for (int i = 0; i < 600 && !coSummary.Visible; i++)
			{
				GameRun.Frames(1);
			}
			Assert.True(coSummary.Visible);
			// Its counter counts up to the stage's score.
			TextMesh coScore = ((DialogStageSummary)coSummary)._CounterScore._TextMesh;
			Assert.True(GameRun.Until(() => coScore.text == coStage.Points.ToString(), 300), "counted " + coScore.text + " of " + coStage.Points);
			Assert.True(nHiScore >= 1234, "high score " + nHiScore);
			Assert.Equal(nHiScore, PlayerPrefsWrapper.GetIntSecure(GameSettings.ShortSelectedStageName + "_HiS", 0));
		}
		finally
		{
			DialogStageSummary.EventNewHiScore -= coHiScore;
		}
	}

	// A stage played to its end, its summary, the friends to beat and back to the map: GO starts a second stage.
	[Fact]
	public void J15_SecondStageStartsAfterTheSummaryAndTheFriendsToBeat()
	{
		StageJobsTests.PlayStage(1);
		DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
		Assert.True(GameRun.Until(() => coPanel._BtnNext.Visible, 1500), "stage ended");
		Buttons.Press(coPanel, coPanel._BtnNext);
		TDialog coSummary = TSingleton<DialogManager>.singleton.GetDialog("DialogSummaryStage");
		Assert.True(GameRun.Until(() => coSummary.Visible, 600), "summary");
		Buttons.Press(coSummary, "BtnNext");
		TDialog coToBeat = TSingleton<DialogManager>.singleton.GetDialog("DialogMobileStageFriendsToBeat");
		Assert.True(GameRun.Until(() => coToBeat.Visible, 600), "friends to beat");
		// It stays up until its Next is pressed.
		GameRun.Frames(90);
		Assert.True(coToBeat.Visible, "friends to beat still shown");
		Buttons.Press(coToBeat, "BtnNext");
		DialogSelectStage coSelect = null;
		Assert.True(GameRun.Until(() => (coSelect = UnityEngine.Object.FindObjectOfType<DialogSelectStage>()) != null && coSelect.Visible, 900), "map");
		GameRun.Frames(60);
		Buttons.Press(coSelect, "BtnGO");
		TDialog coEquip = GameRun.ToEquipment();
		GameRun.Frames(30);
		Buttons.Press(coEquip, "BtnClose");
		Assert.True(GameRun.Until(() => Stage.singleton.isStarted() && !Stage.singleton.isGameCompleted() && Player.singleton.IsFlying, 300), "second stage flying");
	}
}
