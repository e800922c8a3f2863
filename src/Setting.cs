/*
 * One named integer setting read from XML code and value attributes.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
[System.Serializable]
public class Setting{

	[XmlAttribute("code")]
	public string code;

	[XmlAttribute("value")]
	public int value;
}
