/*
 * Root of an XML dataset whose settings element holds one setting each.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
[System.Serializable]
[XmlRoot("dataset")]
public class SettingContainer
{
	[XmlArray("settings")]
	[XmlArrayItem("setting")]
	public List<Setting> settings = new List<Setting>();
}
