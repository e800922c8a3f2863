using UnityEngine;

/// <summary>
/// Inspector data on each planet of the stage select: the name shown as is, the localization key of
/// its description, and whether the planet is still locked ("coming soon").
/// </summary>
public class PlanetInfo : MonoBehaviour {
	public string namaPlanet;
	public string deskripsi;
	public bool isLocked;
}
