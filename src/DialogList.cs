/*
 * XML shape of a dialog sequence: a "dataset" root holding a "dialogs" list of "dialog" elements,
 * each read into a DialogData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class DialogData  {
	public enum DPPos {
		L,
		R
	}
	public enum DialPos {
		START,
		END
	}
	public DialPos position;
	public string nama;
	public string icon;
	public DPPos location;
	public string text;
}

[System.Serializable]
[XmlRootAttribute("dataset")]
public class DialogContainer {
	[XmlArray("dialogs")]
	[XmlArrayItem("dialog")]
	public List<DialogData> sequence = new List<DialogData>();
}
