/*
 * Holds the costume dataset parsed from the costumes XML asset and answers lookups by hero code
 * and by costume id. RefreshList must run before either lookup, because both walk
 * costumes.costumes and throw while costumes is null. Both lookups are linear scans that return
 * the first match, or null when nothing matches.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class CostumeList : MonoBehaviour {

    public CostumeContainer costumes;
    public Dictionary<string, Sprite> charIcon;
    public Dictionary<string, Sprite> skillIcon;


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Returns the first Costume whose codehero equals code under exact, case-sensitive comparison,
    /// or null.
    /// </summary>
    public Costume GetCostumeByCode(string code){
        foreach(Costume cos in costumes.costumes){
            if(cos.codehero == code){
                return cos;
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike GetCostumeByCode, it keeps scanning every Costume that shares herocode, so an id
    /// listed under a later duplicate entry is still found; it returns null if no pair matches.
    /// </summary>
    public CostumeDetail GetCostumeDetail(string herocode, int costumeid){
        Debug.Log("kode"+herocode);
        Debug.Log("id"+costumeid);
        foreach(Costume cos in costumes.costumes){
            if(cos.codehero == herocode){
                for(int a = 0 ; a < cos.costumedetail.Length; a++ ){
                    if(cos.costumedetail[a].id == costumeid){
                        return cos.costumedetail[a];
                    }
                }
            }
        }
        return null;
    }

    public void RefreshList(){
        
        XmlSerializer serial = new XmlSerializer(typeof(CostumeContainer));
        string _xmlFile = BundlesReferences.LoadAssetOnBundle("xml", "costumes").ToString();
        byte[] byteArray = Encoding.UTF8.GetBytes(_xmlFile);
        MemoryStream stream = new MemoryStream(byteArray);
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null });
        // If the XML is malformed, Deserialize throws before this assignment, so costumes keeps
        // its previous value.
        costumes = serial.Deserialize(reader) as CostumeContainer;
        stream.Close();
    }
}
