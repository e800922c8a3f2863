/*
 * Grows a frame along one axis whenever it is enabled. OnEnable shrinks the frame to startSize,
 * shifts the following objects back by the same amount and makes toBeDisabled transparent. Then,
 * once tweenDelay has passed, Update grows the frame at a fixed rate. Each frame Update moves the
 * followers with it, each clamped at its recorded position. When the frame reaches targetSize,
 * Update snaps it to that size and fades the toBeDisabled objects back in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FramePopUp : MonoBehaviour {

	public enum TweenType {
		height	,
		width
	}

	public GameObject frame;
	public GameObject[] 	following;
	public GameObject[] 	toBeDisabled;

	public TweenType 	toPopUp;
	public float	tweenSpeed		= 1f;
	public float 	tweenDelay;
	public float 	pivot 			= 0.5f;

	public float 		startSize;
	public float 		targetSize;

	private float 	startingTween;
	/// <summary>
	/// Resting position of each following object on the growing axis, indexed in the same order as
	/// following; Update clamps to these.
	/// </summary>
	private List<float> targetPos = new List<float>();

	private bool 	startTween;

	private bool init = true;

	void Start () {
		// OnEnable runs before Start, so this fallback only matters if targetSize is still 0 at
		// that point.
		if (toPopUp == TweenType.height && targetSize == 0f) {
			targetSize = frame.GetComponent<RectTransform> ().sizeDelta.y;
		}else if (toPopUp == TweenType.width && targetSize == 0f) {
			targetSize = frame.GetComponent<RectTransform> ().sizeDelta.x;
		}
	}

	void Update () {
		// Growth rate is 1000 / tweenSpeed units per second; with tweenSpeed 2, a frame going from
		// 100 to 600 takes one second.
		if(startTween && Time.time - startingTween > tweenDelay) {
			if(toPopUp ==TweenType.height) {
				frame.GetComponent<RectTransform>().sizeDelta += new Vector2(0f,1000f / tweenSpeed * Time.deltaTime);
				
				for(int i = 0; i < following.Length ; i++) {
					following[i].transform.localPosition -= new Vector3(0,1000f / tweenSpeed * Time.deltaTime);
					if(following[i].transform.localPosition.y <= targetPos[i]) {
						following[i].transform.localPosition = new Vector3(following[i].transform.localPosition.x,targetPos[i]);
					}
				}
				
				// The last step usually overshoots, so the size is clamped back to targetSize and
				// the tween flag is cleared.
				if(frame.GetComponent<RectTransform>().sizeDelta.y >= targetSize) {
					startTween = false;
					frame.GetComponent<RectTransform>().sizeDelta = new Vector2(frame.GetComponent<RectTransform>().sizeDelta.x,targetSize);
					
					for(int i=0; i < toBeDisabled.Length; i++) {
					
						if(toBeDisabled[i].GetComponent<CanvasGroup>() != null)
						{
							LeanTween.alphaCanvas(toBeDisabled[i].GetComponent<CanvasGroup>(),1f, 0.15f);
						}
						else if (toBeDisabled[i].GetComponent<Text>() != null)
						{
							// In height mode, text and plain graphics reappear instantly, while
							// canvas groups take 0.15 s; the width branch below uses 0.15 s for
							// all three.
							LeanTween.textAlpha(toBeDisabled[i].GetComponent<RectTransform>(),1,0f);				
						}
						else
						{
							LeanTween.alpha(toBeDisabled[i].GetComponent<RectTransform>(),1,0f);
						}
					}
				}
			} else {
				frame.GetComponent<RectTransform>().sizeDelta += new Vector2(1000f / tweenSpeed * Time.deltaTime,0f);
				
				for(int i = 0; i < following.Length ; i++) {
					following[i].transform.localPosition += new Vector3(1000f / tweenSpeed * Time.deltaTime,0);
					if(following[i].transform.localPosition.x >= targetPos[i]) {
						following[i].transform.localPosition = new Vector3(targetPos[i],following[i].transform.localPosition.y);
					}
				}
				
				if(frame.GetComponent<RectTransform>().sizeDelta.x >= targetSize) {
					startTween = false;
					frame.GetComponent<RectTransform>().sizeDelta = new Vector2(targetSize,frame.GetComponent<RectTransform>().sizeDelta.y);
					
					for(int i=0; i < toBeDisabled.Length; i++) {
						if(toBeDisabled[i].GetComponent<CanvasGroup>() != null)
						{
							LeanTween.alphaCanvas(toBeDisabled[i].GetComponent<CanvasGroup>(),1f, 0.15f);
						}
						else if (toBeDisabled[i].GetComponent<Text>() != null)
						{
							LeanTween.textAlpha(toBeDisabled[i].GetComponent<RectTransform>(),1f, 0.15f);
						}
						else
						{
							LeanTween.alpha(toBeDisabled[i],1f, 0.15f);
						}
					}
				}
			}
		}
	}
	
	void OnEnable() {
		// Records the followers' current positions as their targets, before the shift below moves
		// them.
		if(init) {
			for(int i = 0; i < following.Length ; i++) {
				if(toPopUp	==TweenType.height) {
					targetPos.Add(following[i].transform.localPosition.y);
				}else {
					targetPos.Add (following[i].transform.localPosition.x);
				}
			}
			
			if (toPopUp == TweenType.height && targetSize == 0f) {
				targetSize = frame.GetComponent<RectTransform> ().sizeDelta.y;
			}else if (toPopUp == TweenType.width && targetSize == 0f) {
				targetSize = frame.GetComponent<RectTransform> ().sizeDelta.x;
			}
			
			if(toPopUp ==TweenType.height) {
				// Writes the pivot value into the anchored position on the growing axis.
				frame.GetComponent<RectTransform>().anchoredPosition = new Vector2(frame.GetComponent<RectTransform>().anchoredPosition.x,pivot);
			}
			
			if(toPopUp == TweenType.width) {
				frame.GetComponent<RectTransform>().anchoredPosition = new Vector2(pivot,frame.GetComponent<RectTransform>().anchoredPosition.y);
			}
		}
		
		for(int i=0; i < following.Length; i++) {
			if(toPopUp ==TweenType.height) {
				// The offset is the current size minus startSize, read before the frame is shrunk.
				// A follower at y -50 on a 300-high frame with startSize 100 moves to 150, then
				// slides down 200 as the frame grows back.
				following[i].transform.localPosition = new Vector3(following[i].transform.localPosition.x,frame.GetComponent<RectTransform>().sizeDelta.y + following[i].transform.localPosition.y - startSize);
			}else {
				following[i].transform.localPosition = new Vector3(following[i].transform.localPosition.x - frame.GetComponent<RectTransform>().sizeDelta.x + startSize, following[i].transform.localPosition.y);
			}
		}
		
		for(int i=0; i < toBeDisabled.Length; i++) {
			if(toBeDisabled[i].GetComponent<CanvasGroup>() != null)
			{
				LeanTween.alphaCanvas(toBeDisabled[i].GetComponent<CanvasGroup>(),0f, 0f);
			}
			else if (toBeDisabled[i].GetComponent<Text>() != null)
			{
				LeanTween.textAlpha(toBeDisabled[i].GetComponent<RectTransform>(),0f,0f);				
			}
			else
			{
				LeanTween.alpha(toBeDisabled[i].GetComponent<RectTransform>(),0f,0f);
			}
		}
		
		if(toPopUp ==TweenType.height) {
			frame.GetComponent<RectTransform>().sizeDelta = new Vector2(frame.GetComponent<RectTransform>().sizeDelta.x,startSize);
		} else {
			frame.GetComponent<RectTransform>().sizeDelta = new Vector2(startSize,frame.GetComponent<RectTransform>().sizeDelta.y);
		}
		
		// Starting time for the tweenDelay check in Update.
		startTween	= true;
		startingTween	= Time.time;
	}
}
