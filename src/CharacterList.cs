/*
 * Deserializes the character table from an XML bundle asset in Awake and serves lookups by
 * character code or by player inventory entry.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System.Text;


public class CharacterList : MonoBehaviour {
	public CharacterContainer characters;

	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Loading in Awake means the table is filled before Start runs on components loaded with it.
	/// </summary>
	void Awake () {
		RefreshList();
	}

	public void RefreshList(){
		XmlSerializer assets = new XmlSerializer( typeof(CharacterContainer));
		string stringItemS = BundlesReferences.LoadAssetOnBundle("xml","character").ToString();
		byte[] bytesItemS = System.Text.Encoding.UTF8.GetBytes(stringItemS);
		MemoryStream streamItemS = new MemoryStream(bytesItemS);
		characters =  assets.Deserialize(streamItemS) as CharacterContainer;
		streamItemS.Close();
	}

	void Update () {
	}

	/// <summary>
	/// Returns the first entry with a matching code, or null when none match.
	/// </summary>
	public CharacterData GetCharByCode(string code){
		foreach (CharacterData data in characters.Characters) {
			if (data.code==code)
				return data;
		}
		return null;
	}

	/// <summary>
	/// id is the key into the current player's characterInventory, not a character id; its entry's
	/// charCode is then looked up.
	/// </summary>
	public CharacterData GetCharById(int id){
		return GetCharByCode(PlayerData.GetCurrent().characterInventory[id].charCode);
	}
}
