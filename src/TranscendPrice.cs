/*
 * XML price table with a dataset root of hero elements, each giving the price for a rarity and
 * transcend level as attributes.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable]
[XmlRoot("dataset")]
public class TranscendPrice {
	[XmlElement("hero"),]
	public TranscendPriceDetail[] priceDetail;
}

[System.Serializable]
public class TranscendPriceDetail {
	[XmlAttribute("rarity"),]
	public CharacterData.Rarity rarity;
	[XmlAttribute("transcend"),]
	public int transcend;
	[XmlAttribute("price"),]
	public int price;
}
