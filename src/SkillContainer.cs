using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One row per sub-skill; SkillList groups the rows of one code and level into a Skill.
/// </summary>
[System.Serializable]
[XmlRoot("dataset")]
public class SkillContainer
{
	[XmlArray("skills")]
	[XmlArrayItem("skill")]
	public List<SkillData> skills = new List<SkillData>();
}
