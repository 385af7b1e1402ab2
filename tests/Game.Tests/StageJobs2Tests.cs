// The jobs of a stage, second part (J13-J15): pick-ups, rescued people, score and the stage's end; a stage
// started as the player starts it (StageJobsTests.PlayStage); the test plays the physics part.
using System;
using UnityEngine;
using Xunit;

public class StageJobs2Tests
{
	// A pick-up the stage's BonusManager puts ahead of the ship, started by the loop.
	static T Put<T>(eBonusType eType) where T : Bonus
	{
		BonusManager.singleton.putBonus(eType, Player.singleton.Position + new Vector3(0f, 0f, 3f), true);
		StageJobsTests.Frames(2);
		T coBonus = UnityEngine.Object.FindObjectOfType<T>();
		Assert.NotNull(coBonus);
		return coBonus;
	}

	// The ship flies into it: the physics calls OnTriggerEnter with the ship's collider.
	static void Touch(MonoBehaviour coPickUp)
	{
		coPickUp.SendMessage("OnTriggerEnter", Player.singleton._ShipCollider);
		StageJobsTests.Frames(1);
	}

	[Fact]
	public void J13_StarCollectedAddsToTheStarsAndTheStagesCount()
	{
		Stage coStage = StageJobsTests.PlayStage(1);
		int nStars = SaveGame.CurrentNumCollectedStars;
		BonusStar coStar = Put<BonusStar>(eBonusType.Star);
		coStar.Points = 10;
		int nPoints = coStage.Points;
		Touch(coStar);
		Assert.Equal(nStars + 1, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(1, coStage._Stats_StarsCollected);
		Assert.Equal(nPoints + 10, coStage.Points);
		Assert.False(coStar.gameObject.activeInHierarchy);
	}
}
