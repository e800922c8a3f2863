using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Indexed by gacha/selector type, so the document order is the mapping (index 3 is the item pool).
/// </summary>
[System.Serializable]
[XmlRoot("dataset")]
public class GachaDetailContainer
{
	[XmlArray("details")]
	[XmlArrayItem("detail")]
	public List<GachaDetail> details = new List<GachaDetail>();
}
