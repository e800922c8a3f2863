/*
 * Builds, on first use, a static index of bundle groups by deserializing XML read from the asset
 * named "bundles", then answers group lookups from it. GetBundles calls RefreshList when nothing
 * is cached yet; later calls reuse the same BundleContainer until RefreshList runs again. The XML
 * has a dataset root, an assetbundles list of bundles elements each with a group attribute, and
 * bundle children carrying name and folder attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.IO;

public class BundleList : MonoBehaviour {
    public static BundleContainer bundlelist;
    List<Bundles> bundle;
	/// <summary>
	/// Returns the bundle array of the first group whose name matches exactly, or null when no
	/// group matches.
	/// </summary>
	public static Bundle[] GetBundles(string groupname) {
		if(bundlelist == null) {
            RefreshList();
        }

        foreach(Bundles key in bundlelist.bundles) {
            if(key.group == groupname) {
                return key.bundle;
            }
        }

        return null;
	}

    public static void RefreshList()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(BundleContainer));
        // The asset is found through the already registered bundles, so a bundle holding "bundles"
        // must be loaded before the first lookup.
        string data = BundlesReferences.LoadAsset("bundles").ToString();
        var bytes = Encoding.UTF8.GetBytes(data);
        MemoryStream ms = new MemoryStream(bytes);
        XmlTextReader reader = new XmlTextReader(ms);
        // With no resolver the reader does not fetch external entities or DTDs referenced by the
        // XML.
        reader.XmlResolver = null;
        bundlelist = (BundleContainer)serializer.Deserialize(reader);
        ms.Close();
    }
}

[System.Serializable]
[XmlRoot("dataset")]
public class BundleContainer
{
    [XmlArray("assetbundles")]
    [XmlArrayItem("bundles")]

    public List<Bundles> bundles = new List<Bundles>();
}

[System.Serializable]
public class Bundles
{
    [XmlAttribute("group")]
    public string group;

    [XmlElement("bundle")]
    public Bundle[] bundle;
}


[System.Serializable]
public class Bundle
{
    [XmlAttribute("name")]
    public string name;

    [XmlAttribute("folder")]
    public string folder;
}
