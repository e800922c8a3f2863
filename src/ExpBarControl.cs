/*
 * Animates an Image fill: AnimateTo records start, target and time, Update lerps fillAmount until
 * dur elapses, and SetPct sets it at once.
 */
using UnityEngine;
using UnityEngine.UI;


public class ExpBarControl : MonoBehaviour
{
	float startTime;
	float dur;
	float initPct;
	float endPct;
	public float currPct;
	public Image imgbar;


	void Start()
	{
	}

    void Update()
    {
		if(Time.time < startTime + dur)
		{
			currPct = Mathf.Lerp(initPct, endPct, (Time.time - startTime) / dur);
			imgbar.fillAmount = currPct;
		}
    }

	public void SetPct(float pct)
	{
		currPct = pct;
		imgbar.fillAmount = currPct;
	}

	public void AnimateTo(float pct, float dur)
	{
		initPct = currPct;
		endPct = pct;
		startTime = Time.time;
		this.dur = dur;
	}
}
