using UnityEngine;

/// <summary>
/// Holds no behaviour of its own; Start and Update are empty.
/// </summary>
public class CockpitControl : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
