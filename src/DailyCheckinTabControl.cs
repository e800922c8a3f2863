/*
 * Lays out the check-in tabs left to right, enlarging and tinting the selected one. A selected tab
 * takes 250 plus a gap of 10 and the others 220 plus 10, so with idx 1 the x positions are 0, 230
 * and 490.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyCheckinTabControl : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ChangeTab(int idx) {
		int nexPos = 0;
		for(int i=0; i < this.transform.childCount; i++) {
			GameObject child = this.transform.GetChild(i).gameObject;
			if(i == idx){
				child.GetComponent<RectTransform>().sizeDelta = new Vector2(250f, 63f);
				child.GetComponent<Image>().color = new Color(0f, 174f/255f, 237f/255f);
				child.GetComponent<RectTransform>().anchoredPosition = new Vector2(nexPos, 0);
				nexPos+=260;
			} else {
				child.GetComponent<RectTransform>().sizeDelta = new Vector2(220f, 53f);
				child.GetComponent<Image>().color = Color.white;
				child.GetComponent<RectTransform>().anchoredPosition = new Vector2(nexPos, 0);
				nexPos+=230;
			}
		}
	}
}
