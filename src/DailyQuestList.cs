using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class DailyQuestList : MonoBehaviour {

    /// <summary>
    /// The daily quests in card order; the last one (index 4) is the "complete all" quest.
    /// </summary>
    public QuestContainer dailyQs;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Loads definitions from the bundle asset named quest.
    /// </summary>
    public void RefreshList(){
        
        XmlSerializer serial = new XmlSerializer(typeof(QuestContainer));
        string _xmlFile = BundlesReferences.LoadAssetOnBundle("xml", "quest").ToString();
        byte[] byteArray = Encoding.UTF8.GetBytes(_xmlFile);
        MemoryStream stream = new MemoryStream(byteArray);
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null });
        dailyQs = serial.Deserialize(reader) as QuestContainer;
        stream.Close();
    }
}
