/*
 * Reads the achievement table from an XML asset in a bundle and looks entries up by id. Lookups
 * read whatever RefreshList last deserialized.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System.Text;

public class AchievementList : MonoBehaviour {
	public AchievementContainer achievements;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Scans in list order and returns the first entry whose id matches, so duplicate ids resolve
	/// to the earliest one; returns null when none match.
	/// </summary>
	public AchievementData GetQuestsByID(int id){
		foreach (AchievementData data in achievements.achievements) {
			if (data.id==id)
				return data;
		}
		return null;
	}

	/// <summary>
	/// The bundle asset's ToString text is turned back into UTF-8 bytes so XmlSerializer can read
	/// it from a MemoryStream.
	/// </summary>
	public void RefreshList(){
		XmlSerializer assets = new XmlSerializer( typeof(AchievementContainer));
		string stringItemS = BundlesReferences.LoadAssetOnBundle("xml","achievement").ToString();
		byte[] bytesItemS = System.Text.Encoding.UTF8.GetBytes(stringItemS);
		MemoryStream streamItemS = new MemoryStream(bytesItemS);
		achievements =  assets.Deserialize(streamItemS) as AchievementContainer;
		streamItemS.Close();
	}
}
