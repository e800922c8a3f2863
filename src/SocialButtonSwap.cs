using UnityEngine;

public class SocialButtonSwap : MonoBehaviour {

	public Sprite googleplayBtn;
	public Sprite gamecenterBtn;
	// Use this for initialization
	void Start () {
		// The sprite is set only when this object has an Image.
		if (GetComponent<UnityEngine.UI.Image>() != null)
			GetComponent<UnityEngine.UI.Image>().sprite = googleplayBtn;

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
