/*
 * Root of an XML dataset whose stages element holds one stage each.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
[System.Serializable]
[XmlRoot("dataset")]
public class StageBGContainer
{
	[XmlArray("stages")]
	[XmlArrayItem("stage")]
	public List<StageBG> stages = new List<StageBG>();
}
