// Jobs J20 (cards), J24 (ads) and J34 (gamepad and the co-op ship), through the scenes the host builds.
using System;
using UnityEngine;
using Xunit;

public class ProgressMoney2Tests
{
	// J20: a card the support's refund hands over (stored, then told as IDRefundator tells it) gives its
	// permanent effect: a card of hangar space makes room for one more plane, and stays after a restart.
	[Fact]
	public void J20_CardFromTheCloudGivesItsPermanentHangarSpace()
	{
		int nMax;
		using (GameRun run = new GameRun())
		{
			run.Selector();
			run.Frames(5);
			nMax = Hangar.singleton.MaxNumPlanesInHangar;
			// A key the game does not know changes nothing.
			PlayerPrefsWrapper.SetIntSecure("CCard99", 1);
			GameRun.Raise(typeof(IDRefundator), "EventCardFromCloud", "CCard99");
			Assert.Equal(nMax, Hangar.singleton.MaxNumPlanesInHangar);

			PlayerPrefsWrapper.SetIntSecure("CCard1", 1);
			GameRun.Raise(typeof(IDRefundator), "EventCardFromCloud", "CCard1");
			Assert.Equal(1, CardsManager.singleton.GetNumCollectedCards("CCard1"));
			Assert.True(CardsManager.singleton.HasCollectedAnyCard);
			Assert.Equal(nMax + 1, Hangar.singleton.MaxNumPlanesInHangar);
		}
		using (GameRun run = new GameRun(false))
		{
			run.Selector();
			run.Frames(5);
			Assert.Equal(nMax + 1, Hangar.singleton.MaxNumPlanesInHangar);
		}
	}
}
