using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One skill at one level, built by SkillList from the SkillData rows sharing its code and level:
/// the header comes from the first row, and each row adds one sub-skill (its buff).
/// </summary>
[System.Serializable]
public class Skill
{
	public string code;
	public int level;
	public string name;
	public string icon;
	public string desc;
	public Target target;
	public int cooldown;
	public Type type;
	public List<SubSkill> subSkill = new List<SubSkill>();

	/// <summary>
	/// When a sub-skill (or an item's buff) takes effect; NONE is the default.
	/// </summary>
	public enum CondType
	{
		NONE,
		ATTACK,
		ATTACKED,
		CHANCE,
		DEAD,
		ENEMYDEAD,
		LESSHP,
		MOREHP,
		USESKILL
	}

	public enum Target
	{
		SINGLE,
		AREA,
		SELF,
		TEAM,
		TEAMLOWESTHP
	}

	/// <summary>
	/// The character slot the skill belongs to; its value indexes the skillTypes sprites.
	/// </summary>
	public enum Type
	{
		ACTIVE,
		PASSIVE,
		LEADER
	}

	[System.Serializable]
	public class SubSkill
	{
		public string code;
		public float point;
		public float condition;
		public CondType condType;
		public float dur;
	}
}
