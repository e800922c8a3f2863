/*
 * Activating the object sets the Animator's isOpen flag through OnEnable; Close clears it and
 * deactivates later.
 */
using UnityEngine;

public class PopupControl : MonoBehaviour {
    void Start () {
		
	}
	
	void Update () {
		
	}

    void OnEnable() {
        GetComponent<Animator>().SetBool("isOpen", true);
    }

    public void Open () {
        gameObject.SetActive(true);
    }

    public void Close () {
        GetComponent<Animator>().SetBool("isOpen", false);
        // The delay lets the closing animation play before the object is deactivated.
        Invoke("RealClose",0.5f);
    }

    void RealClose() {
        gameObject.SetActive(false);
    }
}
