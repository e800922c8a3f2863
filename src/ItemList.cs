/*
 * Holds the item dataset parsed from the item asset in the xml bundle and looks items up by code.
 * RefreshList must run first, because GetItemByCode walks items.items and throws while items is
 * null.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class ItemList : MonoBehaviour {

    public ItemContainer items;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Linear scan that returns the first item whose code matches exactly, or null when none does.
    /// </summary>
    public Item GetItemByCode(string code){
        foreach(Item item in items.items){
            if(item.code == code){
                return item;
            }
        }
        return null;
    }

    public void RefreshList(){
        
        XmlSerializer serial = new XmlSerializer(typeof(ItemContainer));
        string _xmlFile = BundlesReferences.LoadAssetOnBundle("xml", "item").ToString();
        byte[] byteArray = Encoding.UTF8.GetBytes(_xmlFile);
        MemoryStream stream = new MemoryStream(byteArray);
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null });
        items = serial.Deserialize(reader) as ItemContainer;
        stream.Close();
    }
}
