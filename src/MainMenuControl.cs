/*
 * Holds inspector references to the planet selection and character panels.
 */
using UnityEngine;
using System.Xml.Serialization;

public class MainMenuControl : MonoBehaviour {


	
	[Header("Available Panels")]
	public GameObject pnlPlanetSelection;
	public GameObject pnlCharacter;

}
