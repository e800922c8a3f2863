/*
 * XmlSerializer mapping for one gacha entry: name and icon strings are attributes, and the heroes
 * and items wrappers hold hero or item elements that carry only a code attribute.
 */
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class GachaDetail{
    
    [XmlAttribute("name")]
  	public string name;

    [XmlAttribute("nameslc")]
    public string nameslc;  

    [XmlAttribute("iconG")]
  	public string iconGacha;

    [XmlAttribute("iconS")]
  	public string iconSelector;

    [XmlArray("heroes")]
    [XmlArrayItem("hero")]
    public GachaContent[] heroes;

    [XmlArray("items")]
    [XmlArrayItem("item")]
    public GachaContent[] items;

}

[System.Serializable]
public class GachaContent{
	
    [XmlAttribute("code")]
    public string code;
}
