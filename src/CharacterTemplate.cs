/*
 * Plain serializable data for one character template: identifying strings, type and star integers,
 * skill codes, and stat blocks built from the nested class holding HP, STR, DEF and SPD.
 */
using UnityEngine;

[System.Serializable]
public class CharacterTemplate {

	[System.Serializable]
	public class CharacterStatus{
		public int HP;
		public int STR;
		public int DEF;
		public int SPD;
    }

	public string code;
	public string nama;
	public string prefabName;
    public int tipe;
	public int star;
	public string icon;
	public string skill1;
	public string skill2;
	public string skillPasif;
    public string skillLeader;

	public CharacterStatus[] statusGrowth;

	public CharacterStatus baseStat;
	public CharacterStatus growthStat;
}
