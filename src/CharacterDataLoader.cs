/*
 * On Start, deserializes character.xml from the streaming assets folder into container and logs
 * how many characters were read.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public class CharacterDataLoader : MonoBehaviour 
{
	public CharacterContainer container;

	// Use this for initialization
	void Start () {
		XmlSerializer serializer = new XmlSerializer(typeof(CharacterContainer));
		var path = Path.Combine(Application.streamingAssetsPath, "character.xml");
		// FileMode.Open requires the file to exist and throws otherwise.
		var stream = new FileStream(path, FileMode.Open);
		container = serializer.Deserialize(stream) as CharacterContainer;
		Debug.Log(container.Characters.Count);
		stream.Close();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
