/*
 * Lists the kinds of level missions. NumOfMissionTypes comes after the real kinds and serves as
 * their count.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlRoot("LevelMissionType")]
public enum LevelMissionType
{
    Nothing,
	CompleteWithScore,
    CompleteWithLessThanXHits,
    HittingPlanetDeath,
    CompleteWithinXSeconds,
    CompleteWithXConsecutiveBounces,
	CompleteWithBounceThroughObject,
	CompleteWithMissileKiller,
    CompleteWithMinimumXBouncesOnBlocks,
    CompleteWithXSuperBoostInPach,
	CompleteWithXExtremeBoostInRow,
	CollisionDeath,
	/// <summary>
	/// As the last member, its value is the number of members before it: 12, counting Nothing.
	/// </summary>
	NumOfMissionTypes,
}
