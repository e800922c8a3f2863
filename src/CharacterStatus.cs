/*
 * Holds one owned character's progress and team slots. CompareTo orders characters for sorting by
 * putting new ones first, then team members, then a chosen chain of keys ending in inventory id.
 * GetLevel turns total exp into a level through ExpTable.
 */
using UnityEngine;

[System.Serializable]
public class CharacterStatus 
{
	public string charCode;
	public int rarity;
	public int tipe;

	public int star;
	public int exp;
	public int plusexp;

	public int transcendstat;

	public int[] equip;
	public int[] skillLevel;

	public int invenId;

	public int team, teampos1,teampos2,teampos3,teamposdg,teampospvp,costumeid;
	public bool isLeader;

	public bool isNew;

	/// <summary>
	/// Starts with five equip slots at -1 and four skill levels at 0; star stays 0 until set.
	/// </summary>
	public CharacterStatus (string code)
	{
		charCode	= code;
		exp			= 0;
		equip		= new int[]{-1,-1,-1,-1,-1};
		skillLevel	= new int[4];
	}

	/// <summary>
	/// isNew and team membership ignore isDescending, while each key chain is multiplied by
	/// isDescend. With tipe 0 and isDescending true, star 5 against star 3 returns -1. A null other
	/// or an unknown tipe returns isDescend. Both GetLevel calls run first, so they may rewrite a
	/// star of 0 as 1 on either object.
	/// </summary>
	public int CompareTo(CharacterStatus comparePart,int tipe, bool isDescending)
	{
		int isDescend = isDescending ? -1 : 1;
		if ( comparePart == null){
			return isDescend;
		}

		int thislvl,compareLvl;
		float thisexp,compareExp;
		GetLevel (out thislvl, out thisexp);
		comparePart.GetLevel (out compareLvl, out compareExp);

		if (this.isNew && !comparePart.isNew)
			return -1;
		else if (!this.isNew && comparePart.isNew)
			return 1;
		else if (this.IsInTeam() && !comparePart.IsInTeam())
			return -1;
		else if (!this.IsInTeam() && comparePart.IsInTeam())
			return 1;
		else if (tipe == 0){
			if (this.star > comparePart.star)
				return isDescend;
			else if (this.star < comparePart.star)
				return isDescend * -1;
			else{
				if (this.rarity > comparePart.rarity)
					return isDescend;
				else if (this.rarity < comparePart.rarity)
					return isDescend * -1;
				else{
					if (thislvl > compareLvl)
						return isDescend;
					else if (thislvl < compareLvl)
						return isDescend * -1;
					else
						return isDescend * this.invenId.CompareTo(comparePart.invenId);
				}
			}
		}
		else if (tipe == 1){
			if (thislvl > compareLvl)
				return isDescend;
			else if (thislvl < compareLvl)
				return isDescend * -1;
			else{
				if (this.star > comparePart.star)
					return isDescend;
				else if (this.star < comparePart.star)
					return isDescend * -1;
				else{
					if (this.rarity > comparePart.rarity)
						return isDescend;
					else if (this.rarity < comparePart.rarity)
						return isDescend * -1;
					else
						return isDescend * this.invenId.CompareTo(comparePart.invenId);
				}
			}
		}
		else if (tipe == 2){
			if (this.rarity > comparePart.rarity)
				return isDescend;
			else if (this.rarity < comparePart.rarity)
				return isDescend * -1;
			else{
				if (this.star > comparePart.star)
					return isDescend;
				else if (this.star < comparePart.star)
					return isDescend * -1;
				else{
					if (thislvl > compareLvl)
						return isDescend;
					else if (thislvl < compareLvl)
						return isDescend * -1;
					else
						return isDescend * this.invenId.CompareTo(comparePart.invenId);
				}
			}
		}
		else if (tipe == 3){
			if (this.tipe > comparePart.tipe)
				return isDescend;
			else if (this.tipe < comparePart.tipe)
				return isDescend * -1;
			else{
				if (this.rarity > comparePart.rarity)
					return isDescend;
				else if (this.rarity < comparePart.rarity)
					return isDescend * -1;
				else{
					if (this.star > comparePart.star)
						return isDescend;
					else if (this.star < comparePart.star)
						return isDescend * -1;
					else{
						if (thislvl > compareLvl)
							return isDescend;
						else if (thislvl < compareLvl)
							return isDescend * -1;
						else
							return isDescend * this.invenId.CompareTo(comparePart.invenId);
					}
				}
			}
		}
		return isDescend;
	}

	/// <summary>
	/// A position above zero in any of the five team slot fields counts; team and isLeader are not
	/// read.
	/// </summary>
	public bool IsInTeam(){
		if (this.teampos1 > 0)
			return true;
		else if (this.teampos2 > 0)
			return true;
		else if (this.teampos3 > 0)
			return true;
		else if (this.teamposdg > 0)
			return true;
		else if (this.teampospvp > 0)
			return true;
		return false;
	}

	/// <summary>
	/// A star of 0 is written back as 1 before the table lookup. The level is the index of the
	/// first entry above exp, e.g. with entries {0, 100, 300} and exp 150 it is 2 with 50 left
	/// over.
	/// </summary>
	public void GetLevel(out int lvl, out float exp)
	{
		if (star==0)
			star = 1;

		int[] expTemplate= ExpTable.GetTable(star);

		// If exp reaches or passes every table entry, currentLevel stays at the top level.
		int currentLevel = expTemplate.Length;
		for (int i = 0; i < expTemplate.Length; i++) {
			if( this.exp < expTemplate[i] )
			{
				currentLevel = i;
				break;
			}
		}
		
		lvl = currentLevel;
		// An exp below the first entry leaves currentLevel at 0, so this index is -1 and throws.
		exp = this.exp - expTemplate[currentLevel-1];
	}
}
