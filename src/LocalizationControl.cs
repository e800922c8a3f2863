/*
 * Static word lookup over two lazily loaded localization sets: containers comes from the localize
 * asset in the xml bundle, and containerLocal from XML/splashlocalize under Resources. Each Get
 * method loads its set on first use while the static field is null, then returns the first word
 * with a matching code, or null. The sets are static, so all callers share them, and a RefreshList
 * call replaces the cached set.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class LocalizationControl : MonoBehaviour
{
    public static LocalizationContainer containers;
    public static LocalizationContainer containerLocal;
    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
		
	}


    public static LocalizationItem GetWord(string code){
        if(LocalizationControl.containers == null){
            LocalizationControl.RefreshList();
        }
        foreach(LocalizationItem item in LocalizationControl.containers.words){
            if(item.code == code){
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Mirrors GetWord but never touches the asset bundle; it reads only the Resources copy.
    /// </summary>
    public static LocalizationItem GetWordLocal(string code){
        if(LocalizationControl.containerLocal == null){
            LocalizationControl.RefreshListLocal();
        }
        foreach(LocalizationItem item in LocalizationControl.containerLocal.words){
            if(item.code == code){
                return item;
            }
        }
        return null;
    }

    public static void RefreshList(){
        XmlSerializer serial = new XmlSerializer(typeof(LocalizationContainer));
        string _xmlFile = BundlesReferences.LoadAssetOnBundle("xml", "localize").ToString();
        byte[] byteArray = Encoding.UTF8.GetBytes(_xmlFile);
        MemoryStream stream = new MemoryStream(byteArray);
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null });
        LocalizationControl.containers = serial.Deserialize(reader) as LocalizationContainer;
        stream.Close();
    }

    public static void RefreshListLocal(){
        XmlSerializer serial = new XmlSerializer(typeof(LocalizationContainer));
        // The path is relative to a Resources folder; if the file is missing, Load returns null
        // and ToString then throws.
        string _xmlFile = UnityEngine.Resources.Load("XML/splashlocalize").ToString();
        byte[] byteArray = Encoding.UTF8.GetBytes(_xmlFile);
        MemoryStream stream = new MemoryStream(byteArray);
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null });
        LocalizationControl.containerLocal = serial.Deserialize(reader) as LocalizationContainer;
        stream.Close();
    }


}
