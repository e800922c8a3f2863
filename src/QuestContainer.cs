/*
 * Root of an XML dataset whose quests element holds one quest each.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
[System.Serializable]
[XmlRoot("dataset")]
public class QuestContainer
{
	[XmlArray("quests")]
	[XmlArrayItem("quest")]
	public List<QuestData> quests = new List<QuestData>();
}
