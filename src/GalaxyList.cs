/*
 * Inspector-editable list of galaxies, each with a name and its planet objects.
 */
using UnityEngine;

[System.Serializable]
public class Galaxy
{
	public string namaGalaxy;
	public GameObject[] planets;
}
public class GalaxyList : MonoBehaviour {

	public Galaxy[] galaxys;

}
