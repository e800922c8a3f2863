/*
 * Defines the XML shape of character data. A dataset root has a characters element with one entry
 * per character. Code, name, title, rarity and star are read from attributes, while prefab, icon,
 * skill codes and the numeric stat fields are read from child elements. CharacterDataLoader
 * deserializes this shape from character.xml.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
[System.Serializable]
[XmlRoot("dataset")]
public class CharacterContainer
{
	[XmlArray("characters")]
	[XmlArrayItem("character")]
	public List<CharacterData> Characters = new List<CharacterData>();
}
public class CharacterData
{
    [XmlAttribute("code")]
    public string code;

    /// <summary>
    /// The field is nama but the XML attribute is name, so the field can be renamed freely, while
    /// changing the attribute string breaks reading existing files.
    /// </summary>
    [XmlAttribute("name")]
    public string nama;

    [XmlAttribute("title")]
    public string title;

    public string prefabName;

    public Tipe tipe;

    public enum Tipe
    {
        Attacker,
        Tank,
        Support,
        Generalist
    }

    /// <summary>
    /// XmlSerializer matches enum values by member name, so the rarity attribute text must be
    /// exactly Common, Uncommon, Rare or Epic.
    /// </summary>
    [XmlAttribute("rarity")]
    public Rarity rarity;

    public enum Rarity
    {
        Common,
        Uncommon,
        Rare,
        Epic
    }

    [XmlAttribute("star")]
    public int star;

    public string icon;

    public string skill1;

    public string skill2;

    public string skillPasif;

    public string skillLeader;

    public float HPB;

    public float HPG01;

    public float HPG02;

    public float HPG03;

    public float HPG04;

    public float HPG05;

    public float HPG06;

    public float STRB;

    public float STRG01;

    public float STRG02;

    public float STRG03;

    public float STRG04;

    public float STRG05;

    public float STRG06;

    public float DEFB;

    public float DEFG01;

    public float DEFG02;

    public float DEFG03;

    public float DEFG04;

    public float DEFG05;

    public float DEFG06;

    public float SPDB;

    public float SPDG01;

    public float SPDG02;

    public float SPDG03;

    public float SPDG04;

    public float SPDG05;

    public float SPDG06;
}
