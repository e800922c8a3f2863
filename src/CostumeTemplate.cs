/*
 * XmlSerializer mapping for the costumes dataset: a dataset root holds costume elements keyed by
 * charcode, and each has costumeid entries whose attributes give the title, icons, type and stat
 * values.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlRoot("dataset")]
public class CostumeContainer{
    [XmlArray("costumes")]
    [XmlArrayItem("costume")]
  
    public List<Costume> costumes = new List<Costume>();

    
}

[System.Serializable]
public class Costume{
    [XmlAttribute("charcode")]
    public string codehero;

    /// <summary>
    /// Because this array uses XmlElement, the costumeid elements repeat directly inside costume
    /// with no wrapper element.
    /// </summary>
    [XmlElement("costumeid")]
    public CostumeDetail[] costumedetail;
}
[System.Serializable]
public class CostumeDetail{
	
    [XmlAttribute("id")]
    public int id;

    [XmlAttribute("title")]
    public string title;

    [XmlAttribute("titleicon")]
    public string titleicon;

    [XmlAttribute("bg")]
    public string bg;

    /// <summary>
    /// Read by enum name, so the attribute must be DEFAULT or EVENT; any other text fails
    /// deserialization.
    /// </summary>
    [XmlAttribute("type")]
    public CostumeType costumeType;

    [XmlAttribute("att")]
    public int att;

    [XmlAttribute("def")]
    public int def;

    [XmlAttribute("hp")]
    public int hp;

    [XmlAttribute("spd")]
    public int spd;

    public enum CostumeType{
        DEFAULT,
        EVENT
    }

}
