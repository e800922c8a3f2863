/*
 * One skill read from XML: code, level and buffcode are attributes and the rest are child
 * elements, with target, condition type and type using Skill's enums.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
[System.Serializable]
public class SkillData {

	[XmlAttribute("code")]
	public string code;

	[XmlAttribute("level")]
	public int level;

	public string nama;

	public string icon;

	public Skill.Target target;

	public int cooldown;

	[XmlAttribute("buffcode")]
	public string buffcode;

	public float point;

	public int condition;

	public Skill.CondType condType;

	public Skill.Type type;

	public int duration;

	public string desc;
}
