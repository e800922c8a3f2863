using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A 0 to 100 bar on an Image: SetPct jumps to a value, SetPercentage moves there over a duration.
/// </summary>
public class HorizontalBarControl : MonoBehaviour {
	public float currPct;

	float startTime;
	float dur;
	float initPct;
	float endPct;
	Image imgBar;

	void Update(){
		if(Time.time < startTime + dur){
			currPct = Mathf.Lerp(initPct, endPct, (Time.time - startTime) / dur);
			Bar().fillAmount = currPct / 100f;
		}
		else if(currPct != endPct){
			SetPct(endPct);
		}
	}

	public void SetPct(float pct){
		currPct = endPct = pct;
		dur = 0;
		Bar().fillAmount = currPct / 100f;
	}

	// The Image is looked up on first use, since callers may set the bar before its object was ever active.
	Image Bar(){
		if(imgBar == null)
			imgBar = GetComponent<Image>();
		return imgBar;
	}

	/// <summary>
	/// Moves from the current value to pct over duration seconds; 0 sets it at once. isFull shows a
	/// full bar whatever pct is.
	/// </summary>
	public void SetPercentage(float pct, float duration, bool isFull = false){
		if(isFull)
			pct = 100;

		if(duration <= 0){
			SetPct(pct);
			return;
		}

		initPct = currPct;
		endPct = pct;
		startTime = Time.time;
		dur = duration;
	}
}
