/*
 * Groups the missions of one scene for XML, written as a SceneName attribute and a Missions array
 * of LevelMissionInfo elements.
 */
using System;
using System.Xml.Serialization;

// Для стадий ( ключ - название сцены)
[Serializable]
[XmlRoot("LevelMissionsContainer")]
public class LevelMissionsContainer
{
    [XmlAttribute("SceneName")]
    public String SceneName;
    [XmlIgnore]
    public System.Object Tag;
    [XmlArray("Missions"),
    XmlArrayItem("LevelMissionInfo")]
    public LevelMissionInfo[] Missions;
}
