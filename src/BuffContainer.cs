/*
 * Root of an XML dataset whose buffs element lists each buff.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
[System.Serializable]
[XmlRoot("dataset")]
public class BuffContainer
{
	[XmlArray("buffs")]
	[XmlArrayItem("buff")]
	public List<Buff> buffs = new List<Buff>();
}
