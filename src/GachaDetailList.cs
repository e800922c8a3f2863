/*
 * Loads gacha and selector details from the selectorlist asset in the xml bundle into details;
 * details stays null until RefreshList runs, and malformed XML throws from Deserialize, leaving
 * the previous value in place.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class GachaDetailList : MonoBehaviour {

    public GachaDetailContainer details;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


    public void RefreshList(){
        
        XmlSerializer serial = new XmlSerializer(typeof(GachaDetailContainer));
        string _xmlFile = BundlesReferences.LoadAssetOnBundle("xml", "selectorlist").ToString();
        byte[] byteArray = Encoding.UTF8.GetBytes(_xmlFile);
        MemoryStream stream = new MemoryStream(byteArray);
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null });
        details = serial.Deserialize(reader) as GachaDetailContainer;
        stream.Close();
    }
}
