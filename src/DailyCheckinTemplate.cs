/*
 * XmlSerializer mapping for the daily check-in dataset: a dataset root holds a dailies wrapper of
 * data elements, each with day, item, gundu and koko attributes; day must parse as an integer.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot("dataset")]
public class DailyCheckinContainer{
    [XmlArray("dailies")]
    [XmlArrayItem("data")]
  
    public List<DailyCheckinData> dailis = new List<DailyCheckinData>();

    
}

[System.Serializable]
public class DailyCheckinData{
    
    [XmlAttribute("day")]
  	public int day;

    [XmlAttribute("item")]
  	public string item;

    [XmlAttribute("gundu")]
  	public string gundu;

    [XmlAttribute("koko")]
  	public string koko;

}
