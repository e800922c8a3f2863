/*
 * Describes one buff read from XML: its code is an XML attribute, and its type is positive or
 * negative.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
[System.Serializable]
public class Buff {

	[XmlAttribute("code")]
	public string code;

	public string description;

	public string icon;

	public Type type;

	public enum Type
	{
		Positive,
		Negative
		
	}
}
