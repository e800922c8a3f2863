/*
 * Logs the object's name whenever it is enabled or disabled.
 */
using UnityEngine;

public class DisableEnableChecker : MonoBehaviour {

	void OnDisable(){
	Debug.Log("JAN CO "+gameObject.name);
	}

	void OnEnable(){
	Debug.Log("CO JAN"+gameObject.name);
	}
}
