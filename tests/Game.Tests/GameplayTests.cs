// The path of a wave parsed from its text.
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
}
