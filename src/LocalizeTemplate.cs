/*
 * XmlSerializer mapping for localized words: code is an attribute, and the en, id, th and vn
 * strings are read from child elements with those names.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable]
[XmlRoot("dataset")]
public class LocalizationContainer{
    [XmlArray("words")]
    [XmlArrayItem("word")]
  
    public List<LocalizationItem> words = new List<LocalizationItem>();
}

[System.Serializable]
public class LocalizationItem{
    
    [XmlAttribute("code")]
    public string code;
    public string en;
    public string id;
    public string th;
    public string vn;
}
