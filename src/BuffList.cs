using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class BuffList : MonoBehaviour {

    public BuffContainer buffs;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Returns the first buff with the matching code, or null (the battle also asks for codes that
    /// have no entry).
    /// </summary>
    public Buff GetBUffByCode(string code){
        foreach(Buff buff in buffs.buffs){
            if(buff.code == code){
                return buff;
            }
        }
        return null;
    }

    /// <summary>
    /// Loads definitions from the bundle asset named buff.
    /// </summary>
    public void RefreshList(){
        
        XmlSerializer serial = new XmlSerializer(typeof(BuffContainer));
        string _xmlFile = BundlesReferences.LoadAssetOnBundle("xml", "buff").ToString();
        byte[] byteArray = Encoding.UTF8.GetBytes(_xmlFile);
        MemoryStream stream = new MemoryStream(byteArray);
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null });
        buffs = serial.Deserialize(reader) as BuffContainer;
        stream.Close();
    }
}
