using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Document order matters: DailyQuestControl walks the groups by comparing neighbouring rows.
/// </summary>
[System.Serializable]
[XmlRoot("dataset")]
public class AchievementContainer
{
	[XmlArray("achievements")]
	[XmlArrayItem("achievement")]
	public List<AchievementData> achievements = new List<AchievementData>();
}
