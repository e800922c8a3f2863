/*
 * Holds one achievement record whose fields XmlSerializer fills from the XML attributes named in
 * each tag, so changing a tag string leaves that field at its default.
 */
using UnityEngine;
using System.Xml.Serialization;


[System.Serializable]
public class AchievementData 
{
	[XmlAttribute("group")]
	public int groupid;

	[XmlAttribute("id")]
	public int id;

	[XmlAttribute("num")]
	public int numInGroup;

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

	[XmlAttribute("gid")]
	public string gid;

	[XmlAttribute("gscore")]
	public int gscore;

	[XmlAttribute("icon")]
	public string icon;
}
