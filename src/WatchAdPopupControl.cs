/*
 * One second after being enabled, plays the movie icon's Spine "spawn" animation once on track 0,
 * with "idle" looping on track 1.
 */
using UnityEngine;

using Spine.Unity;

public class WatchAdPopupControl : MonoBehaviour
{
    public GameObject movieIcon;

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    void OnEnable()
    {
        this.Invoke("SetAnim", 1);
    }

    void SetAnim()
    {
        // The two tracks are separate, so the looping idle on track 1 plays alongside the one-shot
        // spawn on track 0.
        movieIcon.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "spawn", false);
        movieIcon.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(1, "idle", true);
    }
}
