using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Stats a hero base code (the hero code without its last 3 characters) gains at one transcend level.
/// </summary>
[System.Serializable]
public class TransStat
{
	[XmlAttribute("code")]
	public string code;

	[XmlAttribute("level")]
	public int level;

	[XmlAttribute("str")]
	public int str;

	[XmlAttribute("hp")]
	public int hp;

	[XmlAttribute("def")]
	public int def;

	[XmlAttribute("spd")]
	public int spd;
}
