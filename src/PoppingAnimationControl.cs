using UnityEngine;

/// <summary>
/// Pops a UI element from 0.8 scale up to its enabled scale with a short overshoot ease.
/// </summary>
public class PoppingAnimationControl : MonoBehaviour {

	public bool isActivated;
	Vector3 finalSize;
	bool spawnCalled;
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnEnable () {
		// The scale at enable time becomes the target, so the object must be enabled at its full
		// size. While a pop is still pending the earlier target is kept.
		if (!spawnCalled) {
			finalSize = transform.localScale;
		}

		gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 1);

		if (isActivated) {
			ShowSpawn(0);
		}
	}

	public void ShowSpawn(float delay)
	{
		// Blocks overlapping pops until the running tween finishes and clears the flag.
		if (spawnCalled) {
			return;
		}

		spawnCalled = true;

		gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 1);

		// Turning the Animator off keeps it from overriding the scale tween; it is turned back on
		// when the tween completes.
		if (GetComponent<Animator>() != null) {
			GetComponent<Animator>().enabled = false;
		}

		if (GetComponent<CanvasGroup>() != null) {
			GetComponent<CanvasGroup>().alpha = 0;
		}

		if (delay > 0) {
			Invoke("Spawn", delay);
		}
		else {
			Spawn();
		}
	}

	void Spawn ()
	{
		if (GetComponent<CanvasGroup>() != null) {
			GetComponent<CanvasGroup>().alpha = 1;
		}
		LeanTween.scale(gameObject.GetComponent<RectTransform>(), finalSize, 0.3f).setEase(LeanTweenType.easeOutBack).setOnComplete(() => { if (GetComponent<Animator>() != null) {
				GetComponent<Animator>().enabled = true;
			}
				spawnCalled = false; 
			} 
		);
	}
}
