/*
 * Serializable item definition for XmlSerializer: code is the only attribute, and every other
 * unmarked public field is read from a child element of the same name.
 */
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class Item{
    [XmlAttribute("code")]
    public string code;

    public string nama;
    public string icon;
    public itemType type;
    public ItemRarity rarity;
    public float DEF;
    public float STR;
    public float SPD;
    public float HP;
    public string buffCode;
    public string buffPoint;
    public string buffDur;
    public string buffChance;
    public Skill.CondType buffCondition;
    public string desc;
    public float value;

    /// <summary>
    /// Enum fields are read by member name, so the element text must match exactly, for example
    /// HEAD or SKILLUP.
    /// </summary>
    public enum itemType{
        HEAD,
        BODY,
        SHOES,
        ACC,
        MAT,
        ELEMENT,
        SKILLUP
    }
    
    public enum ItemRarity{
        COMMON,
        UNCOMMON,
        RARE,
        Impossible
    }

}
