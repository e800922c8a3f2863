using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Background of a stage group: code is P0 (tutorial), P1.. (planets), DG (dungeon) or PVP; bgName
/// is a prefab of the stagebg bundle group; fog colour in 0..255.
/// </summary>
[System.Serializable]
public class StageBG
{
	[XmlAttribute("code")]
	public string code;

	public string bgName;

	public int fogr;

	public int fogg;

	public int fogb;
}
