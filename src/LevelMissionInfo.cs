/*
 * Holds one level mission's description for XML; XmlSerializer skips the Tag and Type fields.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlRoot("LevelMissionInfo")]
public class LevelMissionInfo
{
    [XmlElement("MissionDescription")]
    public String MissionDescription;
    [XmlIgnore]
    public System.Object Tag;
    [XmlIgnore]
	public LevelMissionType Type;
}
