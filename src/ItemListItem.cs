/*
 * Holds a private open flag that OnEnable clears each time the object is enabled and
 * RefreshDisplay overwrites.
 */
using UnityEngine;
using GUIAnimatorNS.Example;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GUIAnimatorNS;

public class ItemListItem : MonoBehaviour {
	private bool isOpen = false;
	void Start () {
	}
	
	void Update () {
	}
	void OnEnable() {
		isOpen = false;
	}
	public void RefreshDisplay (bool isOpen) {
		this.isOpen = isOpen;
	}
}
