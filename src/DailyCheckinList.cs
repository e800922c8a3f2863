/*
 * Loads the daily check-in dataset from the dailycheckin asset in the xml bundle into the dailies
 * field; dailies stays null until RefreshList runs.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;


public class DailyCheckinList : MonoBehaviour {

    public DailyCheckinContainer dailies;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


    public void RefreshList(){
        
        XmlSerializer serial = new XmlSerializer(typeof(DailyCheckinContainer));
        string _xmlFile = BundlesReferences.LoadAssetOnBundle("xml", "dailycheckin").ToString();
        byte[] byteArray = Encoding.UTF8.GetBytes(_xmlFile);
        MemoryStream stream = new MemoryStream(byteArray);
        // With a null XmlResolver, the reader does not fetch external resources that the document
        // references.
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null });
        dailies = serial.Deserialize(reader) as DailyCheckinContainer;
        stream.Close();
    }
}
