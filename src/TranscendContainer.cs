/*
 * XML shape of the transcend data: a dataset root listing transcend entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlRoot("dataset")]
public class TranscendContainer
{
	[XmlArray("transcends")]
	[XmlArrayItem("transcend")]
	public List<TransStat> transcends = new List<TransStat>();
}
