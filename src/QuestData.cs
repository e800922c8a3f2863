/*
 * One quest read from XML, with id, name, description, requirement, koko and gundu all stored as
 * attributes.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
[System.Serializable]
public class QuestData{

	[XmlAttribute("id")]
	public int id;

	[XmlAttribute("name")]
	public string name;

	[XmlAttribute("desc")]
	public string desc;

	[XmlAttribute("requirement")]
	public int requirement;

	[XmlAttribute("koko")]
	public int koko;

	[XmlAttribute("gundu")]
	public int gundu;
}
