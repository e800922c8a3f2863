/*
 * Item definitions that XmlSerializer reads from a dataset root's items list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlRoot("dataset")]
public class ItemContainer
{
	[XmlArray("items")]
	[XmlArrayItem("item")]
	public List<Item> items = new List<Item>();
}
