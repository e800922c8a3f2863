/*
 * XML shape of the stage list: a "dataset" root with a "levels" list of "level" elements. id
 * through energycost are read from attributes, and the remaining strings from child elements.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable]
[XmlRootAttribute("dataset")]
public class StageContainer {
	[XmlArray("levels")]
	[XmlArrayItem("level")]
	public List<StageData> Stages = new List<StageData>();
}

[System.Serializable]
public class StageData {
	[XmlAttribute("id")]
	public int id;
	
	[XmlAttribute("code")]
	public string code;
	
	[XmlAttribute("gundu")]
	public int gundu;
	
	[XmlAttribute("playerXP")]
	public int playerXP;
	
	[XmlAttribute("charXP")]
	public int charXP;
	
	[XmlAttribute("starcond")]
	public string starcond;
	
	[XmlAttribute("energycost")]
	public int energycost;
	
	/// <summary>
	/// Delimited strings that StageList.RefreshList splits into loot entries and enemy lists.
	/// </summary>
	public string fl1;
	public string fl2;
	
	public string hc;
	public string hu;
	public string hr;
	
	public string matc;
	public string matu;
	public string matr;
	
	public string eqc;
	public string equ;
	public string eqr;
	
	public string su1;
	public string su2;
	public string su3;
	
	public string stage1;
	public string stage2;
	public string stage3;
}
