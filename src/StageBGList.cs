using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class StageBGList : MonoBehaviour {

    public StageBGContainer stageBGs;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Returns the background with the matching code, or null.
    /// </summary>
    public StageBG GetStageByCode(string code){
        foreach(StageBG bg in stageBGs.stages){
            if(bg.code == code){
                return bg;
            }
        }
        return null;
    }

    /// <summary>
    /// Loads definitions from the bundle asset named stagebg.
    /// </summary>
    public void RefreshList(){
        
        XmlSerializer serial = new XmlSerializer(typeof(StageBGContainer));
        string _xmlFile = BundlesReferences.LoadAssetOnBundle("xml", "stagebg").ToString();
        byte[] byteArray = Encoding.UTF8.GetBytes(_xmlFile);
        MemoryStream stream = new MemoryStream(byteArray);
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null });
        stageBGs = serial.Deserialize(reader) as StageBGContainer;
        stream.Close();
    }
}
