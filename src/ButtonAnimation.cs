/*
 * Plays a one-shot intro animation on a UI object and, once it ends, activates the objects in
 * childToActivate. The animation is either a fade from startAlpha to a target alpha or a scale
 * change with an optional overshoot "bounce". AnimateButtonOnce is the entry point. Fades call
 * Outro from their completion callback. Scale changes store their targets in fields and hand off
 * to SizeChangeFollowup, which chains tweens through completion callbacks, plays the move
 * sizechangeFollowupAmount + 1 times, then calls Outro.
 */
#region

using UnityEngine;
using UnityEngine.UI;

#endregion

public class ButtonAnimation : MonoBehaviour
{
    [SerializeField] public ButtonAnimationType animationType;
    public float animationTime;
    public float startDelay;

    [Header("Animation Properties")]
    public float startAlpha;
    public float customFinalAlpha;

    public LeanTweenType alphaEase;

    #region SizeChange
    [Header("Animation Properties")]
    public float startingScale = 1f;
    public float customFinalScale = 1f;

    public SizeChangeType sizeChangeType;
    public bool bounceToCustomScale;
    public bool sizechangeBounce = true;
    public float customBounceScale = 1f;

    /// <summary>
    /// Extra repeats of the scale move after the first pass; 0 plays it once and 2 plays it three
    /// times before Outro.
    /// </summary>
    public int sizechangeFollowupAmount;

    public bool customBounceTime;
    public float beforeBounceTime;
    public float bounceTime;

    #endregion

    public GameObject[] childToActivate;

    private Vector3 finalScale;
    private Vector3 originalScale;

    /// <summary>
    /// Targets computed in AnimateButtonOnce and read by SizeChangeFollowup on every pass, so they
    /// must be set before it is first called.
    /// </summary>
    private float finalAlpha;
    private float finalX;
    private float finalY;

    /// <summary>
    /// Peak scale of the overshoot; AnimateButtonOnce sets it to 1.2 unless customBounceScale
    /// differs from 1.
    /// </summary>
    private float bounceScale;

    private bool delayTriggered;

    private int followupCount;

    public void AnimateButtonOnce()
    {
        // With a delay, the first call hides the object and schedules AnimateButtonOnce; the flag lets
        // the delayed call reset itself and fall through to animate.
        if (startDelay > 0 && !delayTriggered)
        {
            gameObject.SetActive(false);
            Invoke("AnimateButtonOnce", startDelay);
            delayTriggered = true;
            return;
        }
        else if (startDelay > 0 && delayTriggered)
        {
            delayTriggered = false;
            gameObject.SetActive(true);
        }

        // Children stay hidden for the whole animation and are only shown again by Outro.
        for (int i = 0; i < childToActivate.Length; i++)
        {
            childToActivate[i].SetActive(false);
        }

        if (animationType == ButtonAnimationType.fadein)
        {
            //Since the same script will be used on different kinds of objects, we need to check what kind of object first so we can get the correct script.
            if (GetComponent<CanvasGroup>() != null)
            {
                // A customFinalAlpha of 0 or less keeps the component's authored alpha as the
                // target, so an object authored at 0.8 fades from startAlpha to 0.8.
                finalAlpha = customFinalAlpha > 0 ? customFinalAlpha : GetComponent<CanvasGroup>().alpha;

                // The zero-duration tween snaps to startAlpha before the timed fade starts.
                LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), startAlpha, 0f);
                LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), finalAlpha, animationTime)
                    .setEase(alphaEase)
                    .setOnComplete(() => Outro());
            }
            else if (GetComponent<Text>() != null)
            {
                finalAlpha = customFinalAlpha > 0 ? customFinalAlpha : GetComponent<Text>().color.a;

                LeanTween.textAlpha(GetComponent<RectTransform>(), startAlpha, 0f);
                LeanTween.textAlpha(GetComponent<RectTransform>(), finalAlpha, animationTime)
                    .setEase(alphaEase)
                    .setOnComplete(() => Outro());
            }
            else //I'm assuming that reaching down here means that this is an image.
            {
                finalAlpha = customFinalAlpha > 0 ? customFinalAlpha : GetComponent<Image>().color.a;

                LeanTween.alpha(GetComponent<RectTransform>(), startAlpha, 0f);
                LeanTween.alpha(GetComponent<RectTransform>(), finalAlpha, animationTime)
                    .setEase(alphaEase)
                    .setOnComplete(() => Outro());
            }
        }
        else if (animationType == ButtonAnimationType.sizechange)
        {
            bounceScale = customBounceScale != 1f ? customBounceScale : 1.2f;

            if (sizeChangeType == SizeChangeType.normal)
            {
                // finalScale is read before the snap below changes the scale, so it is the
                // pre-animation scale. With startingScale 0.5 and a scale of 1, the object starts
                // at 0.5 and grows back to 1.
                finalScale = customFinalScale != 1f
                    ? Vector3.one * customFinalScale
                    : GetComponent<RectTransform>().localScale;

                LeanTween.scale(gameObject, transform.localScale * startingScale, 0f);
            }
            else if (sizeChangeType == SizeChangeType.onlyX)
            {
                // Unlike the normal branch, any positive value counts as custom, so the default
                // customFinalScale of 1 makes the target 1, not the current x scale.
                finalX = customFinalScale > 0 ? customFinalScale : GetComponent<RectTransform>().localScale.x;

                // Here startingScale is an absolute scale, not a multiplier of the current one.
                LeanTween.scaleX(gameObject, startingScale, 0f);
            }
            else if (sizeChangeType == SizeChangeType.onlyY)
            {
                finalY = customFinalScale > 0 ? customFinalScale : GetComponent<RectTransform>().localScale.y;

                LeanTween.scaleY(gameObject, startingScale, 0f);
            }
           

            // The count must be reset here; otherwise a second call would continue from the
            // previous run's count and could go straight to Outro.
            followupCount = 0;
            SizeChangeFollowup();
        }
    }

    /// <summary>
    /// Runs one pass and schedules itself as the completion callback. The count rises by one per
    /// pass, and the first call that finds it above sizechangeFollowupAmount runs Outro instead.
    /// </summary>
    private void SizeChangeFollowup()
    {
        if (followupCount <= sizechangeFollowupAmount)
        {
            if (sizeChangeType == SizeChangeType.normal)
            {
                if (sizechangeBounce)
                {
                    // Without custom times, the rise takes animationTime/3 and the fall
                    // animationTime/1.5, so the pair adds up to animationTime (0.9 s gives 0.3 s
                    // up and 0.6 s down). The axis-only branches below use the full animationTime
                    // for each half.
                    LeanTween.scale(gameObject, Vector3.one * bounceScale,
                            customBounceTime ? beforeBounceTime : animationTime / 3)
                        .setOnComplete(() => LeanTween
                            .scale(gameObject, finalScale, customBounceTime ? bounceTime : animationTime / 1.5f)
                            .setOnComplete(() => SizeChangeFollowup()));
                }
                else
                {
                    LeanTween.scale(gameObject, finalScale, animationTime)
                        .setOnComplete(() => SizeChangeFollowup());
                }
            }
            else if (sizeChangeType == SizeChangeType.onlyX)
            {
                if (sizechangeBounce)
                {
                    LeanTween.scaleX(gameObject, bounceScale, customBounceTime ? beforeBounceTime : animationTime)
                        .setOnComplete(() =>
                            LeanTween.scaleX(gameObject, finalX, customBounceTime ? bounceTime : animationTime)
                                .setOnComplete(() => SizeChangeFollowup()));
                }
                else
                {
                    LeanTween.scaleX(gameObject, finalX, animationTime)
                        .setOnComplete(() => SizeChangeFollowup());
                }
            }
            else if (sizeChangeType == SizeChangeType.onlyY)
            {
                if (sizechangeBounce)
                {
                    LeanTween.scaleY(gameObject, bounceScale, customBounceTime ? beforeBounceTime : animationTime)
                        .setOnComplete(() =>
                            LeanTween.scaleY(gameObject, finalY, customBounceTime ? bounceTime : animationTime)
                                .setOnComplete(() => SizeChangeFollowup()));
                }
                else
                {
                    LeanTween.scaleY(gameObject, finalY, animationTime)
                        .setOnComplete(() => SizeChangeFollowup());
                }
            }
           
            
        }
        else
        {
            Outro();
        }

        // The increment runs right after the tweens are scheduled, well before their callback
        // calls back in, so the next pass sees the new count.
        followupCount++;
    }

    /// <summary>
    /// Ends both animation types by activating the children that AnimateButtonOnce hid.
    /// </summary>
    void Outro()
    {
        for (int i = 0; i < childToActivate.Length; i++)
        {
            childToActivate[i].SetActive(true);
        }
    }
}
