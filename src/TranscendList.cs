using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class TranscendList : MonoBehaviour {

    public TranscendContainer transcends;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Stats of a hero base code at one transcend level. A level with no entry (0, or past the data)
    /// gives zero stats, since callers add the result unchecked.
    /// </summary>
    public TransStat GetTranscendByCode(string code, int level){
        foreach(TransStat ts in transcends.transcends){
            if(ts.code == code && ts.level == level){
                return ts;
            }
        }
        TransStat none = new TransStat();
        none.code = code;
        none.level = level;
        return none;
    }

    /// <summary>
    /// Loads definitions from the bundle asset named transcend.
    /// </summary>
    public void RefreshList(){
        
        XmlSerializer serial = new XmlSerializer(typeof(TranscendContainer));
        string _xmlFile = BundlesReferences.LoadAssetOnBundle("xml", "transcend").ToString();
        byte[] byteArray = Encoding.UTF8.GetBytes(_xmlFile);
        MemoryStream stream = new MemoryStream(byteArray);
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null });
        transcends = serial.Deserialize(reader) as TranscendContainer;
        stream.Close();
    }
}
