/*
 * Cycles sprites loaded from Resources "UI/patchingimg" through two Image children of imageParent.
 * Child 1 is shown, and child 0 slides in over 0.25s while child 1 slides out. isTweening blocks
 * overlapping slides, and each slide restarts a 5-second timer that moves right.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlideShowControl : MonoBehaviour {

	public GameObject imageParent;
	Sprite[] images;
	int currIdx = 0;
	bool isTweening = false;

	// Use this for initialization
	void Start () {
		currIdx = 0;
		images = Resources.LoadAll<Sprite> ("UI/patchingimg");
		// Needs at least one sprite at that path.
		imageParent.transform.GetChild (1).GetComponent<Image> ().sprite = images [currIdx];

		Invoke ("SlideShowRight", 5);
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void SlideShowLeft()
	{
		if (isTweening == false) {
			// Cancels the pending automatic slide, so a manual slide restarts the 5-second wait.
			CancelInvoke();
			isTweening = true;
			currIdx--;
			// Wraps around; with 3 sprites, index 0 becomes 2.
			if (currIdx < 0)
				currIdx = images.Length - 1;

			imageParent.transform.GetChild (0).GetComponent<Image> ().sprite = images [currIdx];
			// A zero-duration tween places the incoming image off-screen on the right before it
			// slides to 0.
			LeanTween.moveLocalX (imageParent.transform.GetChild (0).gameObject, 2000, 0);
			LeanTween.moveLocalX (imageParent.transform.GetChild (0).gameObject, 0, 0.25f);
		
			LeanTween.moveLocalX (imageParent.transform.GetChild (1).gameObject, -2000, 0.25f).setOnComplete (delegate {
				// With two children, this swaps their roles: the image now shown becomes child 1,
				// ready for the next slide.
				imageParent.transform.GetChild (0).SetAsLastSibling ();
				isTweening = false;
				Invoke("SlideShowRight", 5);
			});
		}
	}

	public void SlideShowRight()
	{
		if (isTweening == false) {
			CancelInvoke();
			isTweening = true;
			currIdx++;
			if (currIdx >= images.Length)
				currIdx = 0;

			imageParent.transform.GetChild (0).GetComponent<Image> ().sprite = images [currIdx];
			LeanTween.moveLocalX (imageParent.transform.GetChild (0).gameObject, -2000, 0);
			LeanTween.moveLocalX (imageParent.transform.GetChild (0).gameObject, 0, 0.25f);

			LeanTween.moveLocalX (imageParent.transform.GetChild (1).gameObject, 2000, 0.25f).setOnComplete (delegate {
				imageParent.transform.GetChild (0).SetAsLastSibling ();
				isTweening = false;
				Invoke("SlideShowRight", 5);
			});
		}
	}
}
