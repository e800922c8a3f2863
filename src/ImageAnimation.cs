/*
 * Plays a one-shot UI entrance animation on its own object through LeanTween: a fade, a
 * window-style scale open, a scale change with optional bounce, a slide in from one side, or a
 * shake. Enabling the object, or a script call to StartAnimation when waitForScriptCall is set,
 * runs Init, which captures target values once through SetValue and snaps the object to its
 * starting state with zero-length tweens. StartAnimation then tweens toward those targets, every
 * tween using estimated unscaled time so it runs independently of Time.timeScale. A finished run
 * goes through Outro, which snaps exact final values, restores sibling order, enables the listed
 * children, invokes the event and clears initDone so the next run re-applies the start state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ImageAnimation : MonoBehaviour
{
    /// <summary>
    /// Selects which branch runs in SetValue, Init, StartAnimation and FinalInspection. With none
    /// no tween starts, and since Outro is only reached from tween completions, it is not called.
    /// </summary>
    [SerializeField]
    public ImageAnimationType animationType;
    /// <summary>
    /// Duration in unscaled seconds of the main tween. It is also the minimum gap between two
    /// starts and, for shake, the total time spent swinging.
    /// </summary>
    public float animationTime;
    /// <summary>
    /// When positive, the object is hidden on enable (or on a script-started run) and re-enabled
    /// after this many seconds before animating.
    /// </summary>
    public float activationDelay = 0f;
    /// <summary>
    /// When true, OnEnable only prepares the start state and the run begins on an external
    /// StartAnimation() call. When false, only OnEnable's own call can start it.
    /// </summary>
    public bool waitForScriptCall;
    /// <summary>
    /// Moves the object to the last sibling for the run so it draws above its siblings; Outro puts
    /// it back at the remembered index.
    /// </summary>
    public bool onTop;

    [Header("Animation Properties")]
    public float startingScale = 1f;
    [Header("Animation Properties")]
    public float startAlpha;
    public float customFinalScale = 1f;
    /// <summary>
    /// Used as the fade target when above 0; otherwise the alpha the component had when SetValue
    /// first ran is used.
    /// </summary>
    public float customFinalAlpha;
    public LeanTweenType alphaEase;

    [Header("Animation Properties")]
    public WindowOpeningType windowOpeningType;
    public float startingX;
    public float startingY;
    public float customFinalX;
    public float customFinalY;
    public LeanTweenType xEase, yEase;

    public SizeChangeType sizeChangeType;
    /// <summary>
    /// bounceScale defaults to 1.2 unless bounceToCustomScale is set. sizechangeBounce adds the
    /// overshoot leg and is on by default.
    /// </summary>
    public bool bounceToCustomScale, sizechangeBounce = true;
    /// <summary>
    /// Number of extra repeats of the size change after the first pass.
    /// </summary>
    public int sizechangeFollowupAmount;
    /// <summary>
    /// When set, beforeBounceTime and bounceTime replace the durations derived from animationTime
    /// for the two bounce legs.
    /// </summary>
    public bool customBounceTime;
    public float beforeBounceTime;
    public float customBounceScale = 1f;
    public float bounceTime;

    /// <summary>
    /// Direction the object travels; Init places it movementDist away on the opposite side of its
    /// resting spot.
    /// </summary>
    public MovementDest movementDest;
    public float movementDist;
    public LeanTweenType movementEase;

    /// <summary>
    /// shakeAmount is an offset on both local X and Y, or degrees around Z when rotateShake is set.
    /// shakeRate is the seconds per full swing, split into two halves.
    /// </summary>
    public float shakeAmount, shakeRate = .2f;
    public bool rotateShake;

    /// <summary>
    /// Deactivated by Init and activated by Outro, so these children appear only once the run has
    /// finished.
    /// </summary>
    public GameObject[] childToActivate;
    public bool invokeEvent;
    public UnityEvent myUnityEvent;
    /// <summary>
    /// Shared by all instances. The first Awake to run finds it under the root, and its sizeDelta
    /// feeds the width and height used by the move math.
    /// </summary>
    public static RectTransform canvas;

    /// <summary>
    /// Targets and rest values captured by SetValue, or by Init for shake, and reused by
    /// StartAnimation and FinalInspection.
    /// </summary>
    private Vector3 finalScale;
    private Vector3 finalPos;
    private Vector3 originalPos;
    private float finalAlpha;
    private float finalX;
    private float finalY;
    private float bounceScale;
    /// <summary>
    /// Starts at negative infinity so the re-entry guard in StartAnimation always lets the first
    /// run through.
    /// </summary>
    private float startTime = float.NegativeInfinity;
    private float originalZRot;
    /// <summary>
    /// These defaults are replaced in Awake by the canvas size.
    /// </summary>
    private float height = 1080f;
    float width = 1920f;
    /// <summary>
    /// Anchors, size and position saved before a move run collapses the anchors; they are restored
    /// when the run ends.
    /// </summary>
    private Vector2 anchorMin;
    private Vector2 anchorMax;
    private Vector2 originalSize;
    private Vector2 tweenSize;
    /// <summary>
    /// True between hiding the object for the delay and its reactivation, so the OnEnable that
    /// follows skips the delay branch and clears the flag.
    /// </summary>
    private bool delayTriggered = false;

    private void Awake()
    {
        // The lookup happens only while the static canvas is unset, so later instances reuse the
        // first one found.
        if (canvas == null)
            canvas = transform.root.GetComponentInChildren<Canvas>().gameObject.GetComponent<RectTransform>();


        width = canvas.sizeDelta.x;
        height = canvas.sizeDelta.y;
    }

    private void OnEnable()
    {
        // First enable with a delay: prepare the start state, hide the object and schedule
        // DelayedActivation. Its SetActive(true) re-enters OnEnable with delayTriggered set, which
        // clears the flag and falls through to start the run.
        if(activationDelay > 0 && !delayTriggered)
        {
            Init();
            gameObject.SetActive(false);
            LeanTween.delayedCall(activationDelay, () => DelayedActivation()).setUseEstimatedTime(true);
            delayTriggered = true;
            return;
        }
        else if(activationDelay > 0 && delayTriggered)
        {
            delayTriggered = false;
        }

        if(!waitForScriptCall)
        {
            // With a delay, Init already ran before hiding and initDone is still true, so skipping
            // it here changes nothing.
            if (activationDelay <= 0)
            {
                Init();
            }

            // Passes selfCall true, so this start is ignored when the object waits for a script
            // call.
            StartAnimation(true);
        }
        else
        {
            // Script-driven objects only get their start state here; the tween waits for
            // StartAnimation().
            Init();
        }
    }

    /// <summary>
    /// Never reset, so targets are captured from the first run only; later runs reuse them even if
    /// the object's scale or alpha changed meanwhile.
    /// </summary>
    private bool setValueDone = false;
    private void SetValue()
    {
        if (setValueDone)
            return;

        setValueDone = true;

        if (animationType != ImageAnimationType.none)
        {
            if (animationType == ImageAnimationType.fadein)
            {
                // Alpha source priority is CanvasGroup, then Text, then Image; Init,
                // StartAnimation and FinalInspection use the same order.
                if(GetComponent<CanvasGroup>() != null)
                    finalAlpha = customFinalAlpha > 0f ? customFinalAlpha : GetComponent<CanvasGroup>().alpha;
                else if (GetComponent<Text>() != null)
                    finalAlpha = customFinalAlpha > 0f ? customFinalAlpha : GetComponent<Text>().color.a;
                else
                    finalAlpha = customFinalAlpha > 0f ? customFinalAlpha : GetComponent<Image>().color.a;
            }
            else if (animationType == ImageAnimationType.openingwindow)
            {
                // onlyY keeps X at its current scale and onlyX keeps Y, so the untouched axis
                // starts where it already is.
                if (windowOpeningType == WindowOpeningType.onlyY)
                    startingX = GetComponent<RectTransform>().localScale.x;
                if (windowOpeningType == WindowOpeningType.onlyX)
                    startingY = GetComponent<RectTransform>().localScale.y;
                // A custom target above 0 wins; otherwise the current scale is taken as the open
                // size.
                finalX = customFinalX > 0f ? customFinalX : GetComponent<RectTransform>().localScale.x;
                finalY = customFinalY > 0f ? customFinalY : GetComponent<RectTransform>().localScale.y;
            }
            else if (animationType == ImageAnimationType.sizechange)
            {
                // Total mode treats any customFinalScale other than 1 as a uniform target, while
                // the single-axis modes treat any value above 0 as the target.
                bounceScale = bounceToCustomScale ? customBounceScale : 1.2f;
                if (sizeChangeType == SizeChangeType.total)
                    finalScale = customFinalScale != 1f ? Vector3.one * customFinalScale : GetComponent<RectTransform>().localScale;
                else if (sizeChangeType == SizeChangeType.onlyX)
                    finalX = customFinalScale > 0f ? customFinalScale : GetComponent<RectTransform>().localScale.x;
                else if (sizeChangeType == SizeChangeType.onlyY)
                    finalY = customFinalScale > 0f ? customFinalScale : GetComponent<RectTransform>().localScale.y;
            }
            else if(animationType == ImageAnimationType.move)
            {
                // Turns the anchored position into a position measured from the center of a
                // canvas-sized parent. Example: height 1080, anchorMax.y 1 and anchored y -100
                // gives -100 + 1080 - 540 = 440.
                finalY = GetComponent<RectTransform>().anchoredPosition3D.y + (height * GetComponent<RectTransform>().anchorMax.y) - (height / 2);
                finalX = GetComponent<RectTransform>().anchoredPosition3D.x + (width * GetComponent<RectTransform>().anchorMax.x) - (width / 2);


                // If the parent has point anchors on an axis, its own anchor offset from the
                // canvas center is removed, so finalX and finalY stay relative to the parent.
                if(transform.parent.GetComponent<RectTransform>() != null)
                {
                    if (transform.parent.GetComponent<RectTransform>().anchorMax.x == transform.parent.GetComponent<RectTransform>().anchorMin.x)
                        finalX -= (width * transform.parent.GetComponent<RectTransform>().anchorMax.x - width / 2);
                    
                    if(transform.parent.GetComponent<RectTransform>().anchorMax.y == transform.parent.GetComponent<RectTransform>().anchorMin.y)
                        finalY -= (height * transform.parent.GetComponent<RectTransform>().anchorMax.y - height / 2);
                }

                // Saved so the completion handler and FinalInspection can put the original layout
                // back.
                originalSize = GetComponent<RectTransform>().sizeDelta;
                originalPos = GetComponent<RectTransform>().anchoredPosition3D;

                anchorMin = GetComponent<RectTransform>().anchorMin;
                anchorMax = GetComponent<RectTransform>().anchorMax;

                // With stretched anchors, sizeDelta is relative to the parent, so the real rect
                // size is kept for use once the anchors are collapsed.
                if (GetComponent<RectTransform>().anchorMin.x != GetComponent<RectTransform>().anchorMax.x || GetComponent<RectTransform>().anchorMin.y != GetComponent<RectTransform>().anchorMax.y)
                {
                    tweenSize = GetComponent<RectTransform>().rect.size;
                }

                // Collapses the anchors to 0.5 on the axis of travel and sets that axis's size
                // explicitly, so the object keeps its visual size while its local position is
                // tweened.
                if (movementDest == MovementDest.right || movementDest == MovementDest.left)
                {
                    GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, GetComponent<RectTransform>().anchorMin.y);
                    GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, GetComponent<RectTransform>().anchorMax.y);

                    if (anchorMin.x != anchorMax.x || anchorMin.y != anchorMax.y)
                    {
                        GetComponent<RectTransform>().sizeDelta = new Vector2(tweenSize.x, GetComponent<RectTransform>().sizeDelta.y);
                    }
                    else
                    {
                        GetComponent<RectTransform>().sizeDelta = originalSize;
                    }
                }
                else
                {
                    GetComponent<RectTransform>().anchorMin = new Vector2(GetComponent<RectTransform>().anchorMin.x, 0.5f);
                    GetComponent<RectTransform>().anchorMax = new Vector2(GetComponent<RectTransform>().anchorMax.x, 0.5f);

                    if (anchorMin.x != anchorMax.x || anchorMin.y != anchorMax.y)
                    {
                        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, tweenSize.y);
                    }
                    else
                    {
                        GetComponent<RectTransform>().sizeDelta = originalSize;
                    }
                }
            }
            else if(animationType == ImageAnimationType.shake)
            {
                // Shake swings around this rest pose, and FinalInspection snaps back to it.
                finalPos = transform.localPosition;
                originalZRot = transform.localEulerAngles.z;
            }
        }

        // SetValue marks init as done as well; Init sets the flag again after applying the start
        // state.
        initDone = true;
    }

    private bool initDone = false;
    /// <summary>
    /// Runs at most once per run: initDone is cleared only by Outro. The order matters, because
    /// SetValue must read the resting values before the zero-length tweens below move the object to
    /// its start.
    /// </summary>
    private void Init()
    {
        if (initDone)
            return;

        SetValue();

        // Hidden here and shown again by Outro at the end of the run.
        for (int i = 0; i < childToActivate.Length; i++)
        {
            childToActivate[i].SetActive(false);
        }

        // Each branch uses a tween of duration 0 to jump straight to the starting state.
        if (animationType != ImageAnimationType.none)
        {
            if (animationType == ImageAnimationType.fadein)
            {
                if (GetComponent<CanvasGroup>() != null)
                    LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), startAlpha, 0f).setUseEstimatedTime(true);
                else if (GetComponent<Text>() != null)
                    LeanTween.textAlpha(GetComponent<RectTransform>(), startAlpha, 0f).setUseEstimatedTime(true);
                else
                    LeanTween.alpha(GetComponent<RectTransform>(), startAlpha, 0f).setUseEstimatedTime(true);
            }
            else if (animationType == ImageAnimationType.openingwindow)
            {
                LeanTween.scale(GetComponent<RectTransform>(), new Vector3(startingX, startingY, 1f), 0f).setUseEstimatedTime(true);
            }
            else if (animationType == ImageAnimationType.sizechange)
            {
                // total multiplies the current scale, while onlyX/onlyY set the axis to
                // startingScale directly.
                if(sizeChangeType == SizeChangeType.total)
                    LeanTween.scale(gameObject, transform.localScale * startingScale, 0f).setUseEstimatedTime(true);
                else if(sizeChangeType == SizeChangeType.onlyX)
                    LeanTween.scaleX(gameObject, startingScale, 0f).setUseEstimatedTime(true);
                else if (sizeChangeType == SizeChangeType.onlyY)
                    LeanTween.scaleY(gameObject, startingScale, 0f).setUseEstimatedTime(true);
            }
            else if (animationType == ImageAnimationType.move)
            {
                // The object starts on the side opposite its destination. Example: finalX 0 and
                // movementDist 500 with left starts at X 500 and slides to 0.
                if (movementDest == MovementDest.left)
                {
                    LeanTween.moveLocalX(gameObject, finalX + movementDist, 0f).setUseEstimatedTime(true);
                }
                else if (movementDest == MovementDest.right)
                {
                    LeanTween.moveLocalX(gameObject, finalX - movementDist, 0f).setUseEstimatedTime(true);
                }
                else if (movementDest == MovementDest.up)
                {
                    LeanTween.moveLocalY(gameObject, finalY - movementDist, 0f).setUseEstimatedTime(true);
                }
                else if (movementDest == MovementDest.down)
                {
                    LeanTween.moveLocalY(gameObject, finalY + movementDist, 0f).setUseEstimatedTime(true);
                }
            }
            else if(animationType == ImageAnimationType.shake)
            {
                // Recaptured on every Init, so a new shake swings around the pose the object has
                // at that moment.
                finalPos = transform.localPosition;
                originalZRot = transform.localEulerAngles.z;
            }
        }

        initDone = true;
    }

    private int currPos;

    /// <summary>
    /// Runs one animation pass. Callers with waitForScriptCall use the default argument, while
    /// OnEnable passes true.
    /// </summary>
    public void StartAnimation(bool selfCall = false)
    {
        // Only one kind of caller may start a run: script-driven objects ignore OnEnable's call,
        // and self-driven ones ignore external calls.
        if (waitForScriptCall && selfCall)
            return;

        if (!waitForScriptCall && !selfCall)
            return;

        // Ignores a new start while one is still running. Example: with animationTime 0.5, a call
        // 0.3 s after the last start returns here.
        if (Time.unscaledTime - startTime < animationTime)
            return;

        // A script-started run applies the same activation delay as OnEnable. It hides the object,
        // and the delayed call re-enables it and then resumes the run here.
        if(waitForScriptCall)
        {
            Init();
            if (activationDelay > 0 && !delayTriggered)
            {
                Init();
                gameObject.SetActive(false);
                // DelayedActivation's SetActive(true) runs OnEnable, which clears delayTriggered.
                // Setting it again lets the nested StartAnimation take the branch below, clear it
                // and go on to animate.
                LeanTween.delayedCall(activationDelay, () => { DelayedActivation(); delayTriggered = true; StartAnimation(); }).setUseEstimatedTime(true);
                delayTriggered = true;
                return;
            }
            else if (activationDelay > 0 && delayTriggered)
            {
                delayTriggered = false;
            }
        }

        if (onTop) {
            // The index is remembered so Outro can return the object to it after the run.
            currPos = transform.GetSiblingIndex();
            transform.SetAsLastSibling();
        }

        // Recorded in unscaled time to match the estimated-time tweens and the guard above.
        startTime = Time.unscaledTime;

        if (animationType != ImageAnimationType.none)
        {
            if (animationType == ImageAnimationType.fadein)
            {
                // Every branch ends in Outro through the last tween's completion callback.
                if (GetComponent<CanvasGroup>() != null)
                    LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), finalAlpha, animationTime).setEase(alphaEase).setOnComplete(() => Outro()).setUseEstimatedTime(true);
                else if (GetComponent<Text>() != null)
                    LeanTween.textAlpha(GetComponent<RectTransform>(), finalAlpha, animationTime).setEase(alphaEase).setOnComplete(() => Outro()).setUseEstimatedTime(true);
                else
                    LeanTween.alpha(GetComponent<RectTransform>(), finalAlpha, animationTime).setEase(alphaEase).setOnComplete(() => Outro()).setUseEstimatedTime(true);
            }
            else if (animationType == ImageAnimationType.openingwindow)
            {
                if (windowOpeningType == WindowOpeningType.onlyX)
                {
                    LeanTween.scaleX(gameObject, finalX, animationTime).setEase(xEase).setOnComplete(() => Outro()).setUseEstimatedTime(true);
                }
                else if (windowOpeningType == WindowOpeningType.onlyY)
                {
                    LeanTween.scaleY(gameObject, finalY, animationTime).setEase(yEase).setOnComplete(() =>
                    Outro()).setUseEstimatedTime(true);
                }
                else if (windowOpeningType == WindowOpeningType.XthenY)
                {
                    // Sequential modes run one axis after the other, so the whole open takes twice
                    // animationTime.
                    LeanTween.scaleX(gameObject, finalX, animationTime).setEase(xEase).setOnComplete(() => {
                        LeanTween.scaleY(gameObject, finalY, animationTime).setEase(yEase).setOnComplete(() => Outro()).setUseEstimatedTime(true);
                    }).setUseEstimatedTime(true);
                }
                else if (windowOpeningType == WindowOpeningType.YthenX)
                {
                    LeanTween.scaleY(gameObject, finalY, animationTime).setEase(yEase).setOnComplete(() => {
                        LeanTween.scaleX(gameObject, finalX, animationTime).setEase(xEase).setOnComplete(() => Outro()).setUseEstimatedTime(true);
                    }).setUseEstimatedTime(true);
                }
                else if (windowOpeningType == WindowOpeningType.XYtogether)
                {
                    // Both axes run for the same duration, so only the Y tween carries the Outro
                    // callback.
                    LeanTween.scaleX(gameObject, finalX, animationTime).setEase(xEase).setUseEstimatedTime(true);
                    LeanTween.scaleY(gameObject, finalY, animationTime).setEase(yEase).setOnComplete(() => Outro()).setUseEstimatedTime(true);
                }
            }
            else if (animationType == ImageAnimationType.sizechange)
            {
                // Resets the repeat counter before the first pass of the follow-up chain.
                followupCount = 0;
                SizeChangeFollowup();
            }
            else if (animationType == ImageAnimationType.move)
            {
                if(movementDest == MovementDest.right || movementDest == MovementDest.left)
                {
                    // After Outro, the saved anchors, size and anchored position are put back, so
                    // the element returns to its original layout.
                    LeanTween.moveLocalX(gameObject, finalX, animationTime).setEase(movementEase).setOnComplete(() =>{
                        Outro();

                        GetComponent<RectTransform>().anchorMin = anchorMin;
                        GetComponent<RectTransform>().anchorMax = anchorMax;
                        GetComponent<RectTransform>().sizeDelta = originalSize;
                        GetComponent<RectTransform>().anchoredPosition3D = originalPos;

                    }).setUseEstimatedTime(true);
                }
                else
                {
                    LeanTween.moveLocalY(gameObject, finalY, animationTime).setEase(movementEase).setOnComplete(() => {
                        Outro();

                        GetComponent<RectTransform>().anchorMin = anchorMin;
                        GetComponent<RectTransform>().anchorMax = anchorMax;
                        GetComponent<RectTransform>().sizeDelta = originalSize;
                        GetComponent<RectTransform>().anchoredPosition3D = originalPos;

                    }).setUseEstimatedTime(true);
                }
            }
            else if(animationType == ImageAnimationType.shake)
            {
                // currentCount is the time budget consumed so far; Shake adds shakeRate per swing.
                currentCount = 0;
                Shake(false);
            }
        }
    }

    private int shakecount = 0;
    private float currentCount= 0;
    /// <summary>
    /// Each call schedules one swing out and back in two half-rate legs, and its last leg calls
    /// Shake with the opposite direction. Example: animationTime 1 and shakeRate 0.2 give about
    /// five or six swings before a call finds currentCount past 1 and runs Outro.
    /// </summary>
    void Shake(bool up)
    {
        shakecount++;
        if (currentCount <= animationTime)
        {
            if (up)
            {
                if (rotateShake)
                {
                    LeanTween.rotateAroundLocal(gameObject, Vector3.forward, shakeAmount, shakeRate / 2f).setOnComplete(() =>
                    {
                        LeanTween.rotateAroundLocal(gameObject, Vector3.forward, -shakeAmount, shakeRate / 2f).setOnComplete(() => { Shake(false); }).setUseEstimatedTime(true);
                    }).setUseEstimatedTime(true);
                }
                else
                {
                    // Each leg's target is computed from the position at the time the tween is
                    // created, so the second leg returns to where the first one began.
                    LeanTween.moveLocal(gameObject, transform.localPosition + new Vector3(shakeAmount, shakeAmount), shakeRate / 2f).setOnComplete(() =>
                    {
                        LeanTween.moveLocal(gameObject, transform.localPosition - new Vector3(shakeAmount, shakeAmount), shakeRate / 2f).setOnComplete(() => { Shake(false); }).setUseEstimatedTime(true);
                    }).setUseEstimatedTime(true);
                }
            }
            else
            {
                if (rotateShake)
                {
                    LeanTween.rotateAroundLocal(gameObject, Vector3.forward, -shakeAmount, shakeRate / 2f).setOnComplete(() =>
                    {
                        LeanTween.rotateAroundLocal(gameObject, Vector3.forward, shakeAmount, shakeRate / 2f).setOnComplete(() => { Shake(true); }).setUseEstimatedTime(true);
                    }).setUseEstimatedTime(true);
                }
                else
                {
                    LeanTween.moveLocal(gameObject, transform.localPosition - new Vector3(shakeAmount, shakeAmount), shakeRate / 2f).setOnComplete(() =>
                    {
                        LeanTween.moveLocal(gameObject, transform.localPosition + new Vector3(shakeAmount, shakeAmount), shakeRate / 2f).setOnComplete(() => { Shake(true); }).setUseEstimatedTime(true);
                    }).setUseEstimatedTime(true);
                }
            }
        }
        else
        {
            Outro();
        }

        // Incremented after the tweens are only scheduled; their callbacks run later and see the
        // updated value.
        currentCount += shakeRate;
    }

    private int followupCount = 0;
    /// <summary>
    /// Counts passes with followupCount: the chain runs while it is at most
    /// sizechangeFollowupAmount. Example: amount 0 gives one pass; the next callback finds the
    /// count at 1 and runs Outro.
    /// </summary>
    void SizeChangeFollowup()
    {
        if(followupCount <= sizechangeFollowupAmount)
        {
            if (sizeChangeType == SizeChangeType.total)
            {
                if (sizechangeBounce)
                {
                    // Overshoot to a uniform bounceScale, then settle at finalScale. By default
                    // the legs take a third and two thirds of animationTime, for example 0.3 s and
                    // 0.6 s when it is 0.9 s.
                    LeanTween.scale(gameObject, Vector3.one * bounceScale, customBounceTime ? beforeBounceTime : animationTime / 3).setOnComplete(() => {
                        LeanTween.scale(gameObject, finalScale, customBounceTime ? bounceTime : animationTime / 1.5f).setOnComplete(() => SizeChangeFollowup()).setUseEstimatedTime(true);
                    }).setUseEstimatedTime(true);
                }
                else
                {
                    LeanTween.scale(gameObject, finalScale, animationTime).setOnComplete(() => {
                        SizeChangeFollowup();
                    }).setUseEstimatedTime(true);
                }
            }
            else if (sizeChangeType == SizeChangeType.onlyX)
            {
                if (sizechangeBounce)
                {
                    // Single-axis bounce uses the full animationTime for each leg unless
                    // customBounceTime is set.
                    LeanTween.scaleX(gameObject, bounceScale, customBounceTime ? beforeBounceTime : animationTime).setOnComplete(() => LeanTween.scaleX(gameObject, finalX, customBounceTime ? bounceTime : animationTime).setOnComplete(() => SizeChangeFollowup()).setUseEstimatedTime(true)).setUseEstimatedTime(true);
                }
                else
                {
                    LeanTween.scaleX(gameObject, finalX, animationTime).setOnComplete(() => SizeChangeFollowup()).setUseEstimatedTime(true);
                }
            }
            else if (sizeChangeType == SizeChangeType.onlyY)
            {

                if (sizechangeBounce)
                {
                    LeanTween.scaleY(gameObject, bounceScale, customBounceTime ? beforeBounceTime : animationTime).setOnComplete(() => LeanTween.scaleY(gameObject, finalY, customBounceTime ? bounceTime : animationTime).setOnComplete(() => SizeChangeFollowup()).setUseEstimatedTime(true)).setUseEstimatedTime(true);
                }
                else
                {
                    LeanTween.scaleY(gameObject, finalY, animationTime).setOnComplete(() => SizeChangeFollowup()).setUseEstimatedTime(true);
                }
            }
        }
        else
        {
            Outro();
        }
        // Runs right after scheduling, before the completion callback re-enters, so the callback
        // sees the next count.
        followupCount++;
    }

    /// <summary>
    /// Shared end of every run, reached from the last tween's completion.
    /// </summary>
    void Outro()
    {
        FinalInspection();

        if (onTop)
            transform.SetSiblingIndex(currPos);

        // Lets the next enable or script start re-apply the start state through Init.
        initDone = false;

        for (int i = 0; i < childToActivate.Length; i++)
        {
            childToActivate[i].SetActive(true);
        }

        // Fired last, after the final values are in place and the children are active.
        if (invokeEvent)
            myUnityEvent.Invoke();
    }

    /// <summary>
    /// Snaps exact final values in case tweens stopped short, using the same custom-value rules as
    /// SetValue.
    /// </summary>
    void FinalInspection()
    {
        if (animationType != ImageAnimationType.none)
        {
            if (animationType == ImageAnimationType.fadein)
            {
                if (GetComponent<CanvasGroup>() != null)
                    GetComponent<CanvasGroup>().alpha = customFinalAlpha > 0f ? customFinalAlpha : finalAlpha;
                else if (GetComponent<Text>() != null)
                    GetComponent<Text>().color = new Color(GetComponent<Text>().color.r, GetComponent<Text>().color.g, GetComponent<Text>().color.b, customFinalAlpha > 0f ? customFinalAlpha : finalAlpha);
                else
                    GetComponent<Image>().color = new Color(GetComponent<Image>().color.r, GetComponent<Image>().color.g, GetComponent<Image>().color.b, customFinalAlpha > 0f ? customFinalAlpha : finalAlpha);
            }
            else if (animationType == ImageAnimationType.openingwindow)
            {
                GetComponent<RectTransform>().localScale = new Vector2(customFinalX > 0f ? customFinalX : finalX, customFinalY > 0f ? customFinalY : finalY);
            }
            else if (animationType == ImageAnimationType.sizechange)
            {
                bounceScale = bounceToCustomScale ? customBounceScale : 1.2f;
                if (sizeChangeType == SizeChangeType.total)
                    GetComponent<RectTransform>().localScale = customFinalScale != 1f ? Vector3.one * customFinalScale : finalScale;
                else if (sizeChangeType == SizeChangeType.onlyX)
                    GetComponent<RectTransform>().localScale = new Vector2(customFinalScale > 0f ? customFinalScale : finalX, GetComponent<RectTransform>().localScale.y);
                else if (sizeChangeType == SizeChangeType.onlyY)
                    GetComponent<RectTransform>().localScale = new Vector2(GetComponent<RectTransform>().localScale.x, customFinalScale > 0f ? customFinalScale : finalY);
            }
            else if(animationType == ImageAnimationType.move)
            {
                // Restores the original anchors, size and anchored position, leaving the moved
                // object in its pre-animation layout.
                GetComponent<RectTransform>().anchoredPosition3D = new Vector3(finalX, finalY, GetComponent<RectTransform>().anchoredPosition3D.z);
                GetComponent<RectTransform>().sizeDelta = originalSize;
                GetComponent<RectTransform>().anchoredPosition3D = originalPos;

                GetComponent<RectTransform>().anchorMin = anchorMin;
                GetComponent<RectTransform>().anchorMax = anchorMax;
            }
            else if (animationType == ImageAnimationType.shake)
            {
                // Removes any drift left by the swings by returning to the captured position and Z
                // rotation.
                transform.localPosition = finalPos;
                transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, originalZRot);
            }
        }
    }

    /// <summary>
    /// Called by the delayed calls; SetActive(true) runs OnEnable again within this call.
    /// </summary>
    void DelayedActivation()
    {
        gameObject.SetActive(true);
    }
}
