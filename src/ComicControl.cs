/*
 * Plays one Spine animation on this SkeletonGraphic in steps, one step per click. After the last
 * step it advances the game dialog and hides itself.
 */
using UnityEngine;

using Spine.Unity;

public class ComicControl : MonoBehaviour
{
    public int[] frame;

    private int idx;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {

    }

    private void OnEnable()
    {
        // Starting at -1 means the OnClick just below moves to index 0 and plays the first step at
        // once.
        idx = -1;
        OnClick();
    }

    public void OnClick()
    {
        idx++;
        if (idx < frame.Length)
        {
            var trackEntry = this.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false);
            trackEntry.TimeScale = 0;
            if (idx > 0)
            {
                // frame holds frame numbers at 30 per second, and step idx plays from frame[idx-1]
                // to frame[idx]. For example, frames 30 then 90 make the second step play from 1s
                // to 3s.
                trackEntry.TrackTime = frame[idx - 1] / 30f;
            }
            trackEntry.animationEnd = frame[idx] / 30f;
            trackEntry.TimeScale = 1;
        }
        else
        {
            GameControl._current.NextDialog();
            this.gameObject.SetActive(false);
        }
    }
}
