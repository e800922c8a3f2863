/*
 * Plays a closing tween on a UI element, then deactivates it or its parent and can later restore
 * it. CloseAnimation first calls GetValue to record the starting alpha, scale or anchors once. It
 * can then close the listed children, recursing into their own ImageCloseAnimation, and can defer
 * itself by activationDelay. The chosen animationType runs a LeanTween fade, scale, bounce chain
 * or move, and each of these ends in Outro. Outro deactivates the element, schedules the restore
 * of the recorded values, reactivates the element and its children, and fires the UnityEvent.
 * Every tween and delay uses estimated time, so Time.timeScale does not slow them.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

using UnityEngine.Events;

public class ImageCloseAnimation : MonoBehaviour {
    
    
    [SerializeField]
    public ImageAnimationType animationType;
    
    public float animationTime;
    
    public float activationDelay;
    public bool dontDisable;
    public bool disableParentInstead;
    public float reactivateDelay;
    
    [Header("Animation Properties")]
    public float finalAlpha;
    
    public LeanTweenType alphaEase;
    
    [Header("Animation Properties")]                         
	public WindowOpeningType windowOpeningType;
    [Header("Animation Properties")]
    public float finalScale = 1f;
    public float finalX;
    public float finalY;

    public LeanTweenType xEase;
        public LeanTweenType yEase;
        public SizeChangeType sizeChangeType;
        public bool sizechangeBounce = true;
    public bool bounceToCustomScale;
    public int sizechangeFollowupAmount = 0;
    public bool customBounceTime = false;
    public float beforeBounceTime;
    public float bounceTime;

    public MovementDest movementDest;

        public float movementDist;
        public LeanTweenType movementEase;

    public GameObject [] childToDisable;
    public bool disableChildOnStart;
    public bool waitForChild;
    public float childReenableDelay;
    public bool invokeEvent;
    public UnityEvent myUnityEvent;
    /// <summary>
    /// Static, so every instance shares the first Canvas found under the root by the first Awake;
    /// width and height are then read from its sizeDelta.
    /// </summary>
    public static RectTransform canvas;
    Vector3 startingScale;
    Vector3 startingPos;
    Vector3 originalPos;
    Vector2 anchorMin;
    Vector2 anchorMax;
    Vector2 originalSize;
    Vector2 tweenSize;
    float startAlpha;
    float startingX;
    float startingY;
    float height = 1080;
    float width = 1920;
    public float customBounceScale = 1;
    float bounceScale;
    bool delayTriggered;
    bool getValue;
    int followupCount;
    void Awake()
    {
        if (canvas == null) {
            canvas = transform.root.GetComponentInChildren<Canvas>().gameObject.GetComponent<RectTransform>();
        }
        width = canvas.sizeDelta.x;
	        height = canvas.sizeDelta.y;
    }
	
	// Update is called once per frame
	void Update () {
	    
	}

        void GetValue()
        {
            // The getValue flag records the starting values only on the first close; later closes
            // restore to that same first snapshot.
            if (!getValue) {
                if (animationType != ImageAnimationType.none) {
                    if (animationType == ImageAnimationType.fadein) {
                        if (GetComponent<CanvasGroup>() != null) {
                            startAlpha = GetComponent<CanvasGroup>().alpha;
                        }
                        else if (GetComponent<Text>() != null) {
                            startAlpha = GetComponent<Text>().color.a;
                        }
                        else {
                            startAlpha = GetComponent<Image>().color.a;
                        }
                    }
                    else if (animationType == ImageAnimationType.openingwindow) {
                        startingX = GetComponent<RectTransform>().localScale.x;
                        startingY = GetComponent<RectTransform>().localScale.y;
                    }
                    else if (animationType == ImageAnimationType.sizechange) {
                    
                    
                        // The bounce peak is 1.2 unless bounceToCustomScale selects
                        // customBounceScale.
                        bounceScale = bounceToCustomScale?customBounceScale:1.2f;
                        startingScale = GetComponent<RectTransform>().localScale;
                    }
                    else if (animationType == ImageAnimationType.move) {
                    
                        // For move, the Inspector finalX/finalY are overwritten: anchored position
                        // plus the anchorMax offset from the canvas centre. E.g. height 1080,
                        // anchorMax.y 1, anchored y -100 gives -100 + 1080 - 540 = 440.
                        finalY = GetComponent<RectTransform>().anchoredPosition3D.y + height*GetComponent<RectTransform>().anchorMax.y - height/2;
                        finalX = GetComponent<RectTransform>().anchoredPosition3D.x + width*GetComponent<RectTransform>().anchorMax.x - width/2;
                         
                        // Anchors, size and position are stored so Outro can put the element back
                        // exactly after moving it away.
                        originalSize = GetComponent<RectTransform>().sizeDelta;
                        originalPos = GetComponent<RectTransform>().anchoredPosition3D;
                        anchorMin = GetComponent<RectTransform>().anchorMin;
                        anchorMax = GetComponent<RectTransform>().anchorMax;
                    }
                }
                getValue = true;
            }

        }

    /// <summary>
    /// Wraps the parameterless overload in a real-time delayed call.
    /// </summary>
    public void CloseAnimation(float delay)
    {
          LeanTween.delayedCall(delay, () => {CloseAnimation();}).setUseEstimatedTime(true);      
    }

        public void CloseAnimation()
        {
            GetValue();
            // Children are handled only on the first pass. With waitForChild, activationDelay is
            // raised to the longest child animationTime, and the raised value stays in the field
            // for later closes.
            if (disableChildOnStart && !delayTriggered) {
                for (int i = 0; i < childToDisable.Length; i++) {
                    if (childToDisable[i].GetComponent<ImageCloseAnimation>() != null) {
                        childToDisable[i].GetComponent<ImageCloseAnimation>().CloseAnimation();
                        if (waitForChild) {
                            if (childToDisable[i].GetComponent<ImageCloseAnimation>().animationTime > activationDelay) {
                                activationDelay = childToDisable[i].GetComponent<ImageCloseAnimation>().animationTime;
                            }
                        }
                    }
                    else {
                        // Children without an ImageCloseAnimation are switched off at once.
                        childToDisable[i].SetActive(false);
                    }
                }
            

            }
            // The first call with a delay schedules a second call and returns; the second call
            // clears the flag and runs the animation. Children are closed only on the first
            // pass.
            if (activationDelay > 0 && !delayTriggered) {
                LeanTween.delayedCall(activationDelay, () => {CloseAnimation();}).setUseEstimatedTime(true);       
                delayTriggered = true;
                return;
            }
            else if (activationDelay > 0 && delayTriggered) {
                delayTriggered = false;
            }

            // Every branch below finishes by calling Outro from the last tween's completion.
            if (animationType != ImageAnimationType.none) {
                if (animationType == ImageAnimationType.fadein) {
                    if (GetComponent<CanvasGroup>() != null) {
                        // The alpha target is chosen in the same order as in GetValue:
                        // CanvasGroup, then Text, then Image.
                        LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), finalAlpha, animationTime).setEase(alphaEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true); 
                
                    }
                    else if (GetComponent<Text>() != null) {
                        LeanTween.textAlpha(GetComponent<RectTransform>(), finalAlpha, animationTime).setEase(alphaEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true); 
                
                    }
                    else {
                        LeanTween.alpha(GetComponent<RectTransform>(), finalAlpha, animationTime).setEase(alphaEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true); 

                    }
                }
                else if (animationType == ImageAnimationType.openingwindow) {
                    if (windowOpeningType == WindowOpeningType.onlyX) {
                        // For openingwindow, finalX and finalY act as scale targets, not
                        // positions.
                        LeanTween.scaleX(gameObject, finalX, animationTime).setEase(xEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true); 

                    }
                    else if (windowOpeningType == WindowOpeningType.onlyY) {
                        LeanTween.scaleY(gameObject, finalY, animationTime).setEase(yEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true); 

                    }
                    else if (windowOpeningType == WindowOpeningType.XthenY) {
                        // The second axis starts in the first tween's completion, so the whole
                        // close takes twice animationTime.
                        LeanTween.scaleX(gameObject, finalX, animationTime).setEase(xEase).setOnComplete( () => { LeanTween.scaleY(gameObject, finalY, animationTime).setEase(yEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true);}).setUseEstimatedTime(true); 
                
                    }
                    else if (windowOpeningType == WindowOpeningType.YthenX) {
                        LeanTween.scaleY(gameObject, finalY, animationTime).setEase(yEase).setOnComplete( () => {LeanTween.scaleX(gameObject, finalX, animationTime).setEase(xEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true);}).setUseEstimatedTime(true); 
                
                    }
                    else if (windowOpeningType == WindowOpeningType.XYtogether) {
                        // Both axes run at once, and only the Y tween calls Outro.
                        LeanTween.scaleX(gameObject, finalX, animationTime).setEase(xEase).setUseEstimatedTime(true); 
                        LeanTween.scaleY(gameObject, finalY, animationTime).setEase(yEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true); 
                
                    }
                }
                else if (animationType == ImageAnimationType.sizechange) {
                    // Reset so a repeated close runs the full number of cycles again.
                    followupCount = 0;
                    SizeChangeFollowup();
                }
                else if (animationType == ImageAnimationType.move) {

                    if (movementDest == MovementDest.left) {
                        LeanTween.moveLocalX(gameObject, finalX - movementDist, animationTime).setEase(movementEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true); 
                
                    }
                    else if (movementDest == MovementDest.right) {
                        LeanTween.moveLocalX(gameObject, finalX + movementDist, animationTime).setEase(movementEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true); 
                
                    }
                    else if (movementDest == MovementDest.up) {
                        LeanTween.moveLocalY(gameObject, finalY + movementDist, animationTime).setEase(movementEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true); 
                
                    }
                    else if (movementDest == MovementDest.down) {
                        LeanTween.moveLocalY(gameObject, finalY - movementDist, animationTime).setEase(movementEase).setOnComplete( () => {Outro();}).setUseEstimatedTime(true); 
                
                    }
                }
            }
        }

/// <summary>
/// Runs sizechangeFollowupAmount + 1 scale cycles, each completion calling back here. With amount
/// 0, the first call sees count 0, starts a cycle and count becomes 1. Its completion call sees 1
/// &gt; 0 and runs Outro. The counter is incremented after the tween starts, so the callback always
/// sees the new value.
/// </summary>
void SizeChangeFollowup() {
    if (followupCount <= sizechangeFollowupAmount) {
        if (sizeChangeType == SizeChangeType.both) {
            if (sizechangeBounce) {
                // Scales up to bounceScale, then to finalScale. Without customBounceTime, the legs
                // take a third and two thirds of animationTime, e.g. 0.9 s gives 0.3 s and 0.6 s.
                // The scale is uniform, including z.
                LeanTween.scale(gameObject, (Vector3.one)*bounceScale, customBounceTime?beforeBounceTime:animationTime/3).setOnComplete( () => { LeanTween.scale(gameObject, (Vector3.one)*finalScale, customBounceTime?bounceTime:animationTime/1.5f).setOnComplete( () => {SizeChangeFollowup();}).setUseEstimatedTime(true);}).setUseEstimatedTime(true); 
            }
            else {
                LeanTween.scale(gameObject, (Vector3.one)*finalScale, animationTime).setOnComplete( () => {SizeChangeFollowup();}).setUseEstimatedTime(true); 
            }
        }
        else if (sizeChangeType == SizeChangeType.onlyX) {
            if (sizechangeBounce) {
                // Single-axis bounces use the full animationTime for each leg unless
                // customBounceTime is set, and they settle at finalX or finalY.
                LeanTween.scaleX(gameObject, bounceScale, customBounceTime?beforeBounceTime:animationTime).setOnComplete( () => { LeanTween.scaleX(gameObject, finalX, customBounceTime?bounceTime:animationTime).setOnComplete( () => {SizeChangeFollowup();}).setUseEstimatedTime(true);}).setUseEstimatedTime(true); 
            }
            else {
                LeanTween.scaleX(gameObject, finalX, animationTime).setOnComplete( () => {SizeChangeFollowup();}).setUseEstimatedTime(true); 
            }
        }
        else if (sizeChangeType == SizeChangeType.onlyY) {
            if (sizechangeBounce) {
                LeanTween.scaleY(gameObject, bounceScale, customBounceTime?beforeBounceTime:animationTime).setOnComplete( () => { LeanTween.scaleY(gameObject, finalY, customBounceTime?bounceTime:animationTime).setOnComplete( () => {SizeChangeFollowup();}).setUseEstimatedTime(true);}).setUseEstimatedTime(true); 
            }
            else {
                LeanTween.scaleY(gameObject, finalY, animationTime).setOnComplete( () => {SizeChangeFollowup();}).setUseEstimatedTime(true); 
            }
        }
    }
    else {
        Outro();
    }
    followupCount++;

}

       void Outro()
        {
            // With dontDisable the element stays active and no restore is scheduled, but
            // reactivation and the event below still run.
            if (!dontDisable) {
                if (disableParentInstead) {
                    transform.parent.gameObject.SetActive(false);
                }
                else {
                    gameObject.SetActive(false);
                }
                // After reactivateDelay, the recorded values are restored: fades and scales tween
                // back over 0.1 s.
                LeanTween.delayedCall(reactivateDelay, () => {
                    if (animationType != ImageAnimationType.none) {
                        if (animationType == ImageAnimationType.fadein) {
                            if (GetComponent<CanvasGroup>() != null) {
                                LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), startAlpha, 0.1f).setUseEstimatedTime(true);
                            }
                            else if (GetComponent<Text>() != null) {
                                LeanTween.textAlpha(GetComponent<RectTransform>(), startAlpha, 0.1f).setUseEstimatedTime(true);
                            }
                            else {
                                LeanTween.alpha(GetComponent<RectTransform>(), startAlpha, 0.1f).setUseEstimatedTime(true);
                            }
                        }
                        else if (animationType == ImageAnimationType.openingwindow) {
                            LeanTween.scale(GetComponent<RectTransform>(), new Vector3(startingX, startingY, 1), 0.1f).setUseEstimatedTime(true);
                        }
                        else if (animationType == ImageAnimationType.sizechange) {
                            if (sizeChangeType == SizeChangeType.both) {
                                LeanTween.scale(gameObject, startingScale, 0.1f).setUseEstimatedTime(true); 
                            }
                            else if (sizeChangeType == SizeChangeType.onlyX) {
                                LeanTween.scaleX(gameObject, startingScale.x, 0.1f).setUseEstimatedTime(true);
                            }
                            else if (sizeChangeType == SizeChangeType.onlyY) {
                                LeanTween.scaleY(gameObject, startingScale.y, 0.1f).setUseEstimatedTime(true);
                            }
                        } else if (animationType == ImageAnimationType.move) {
                        
                            // A move is undone instantly by resetting anchors, position and size.
                            GetComponent<RectTransform>().anchorMin = anchorMin;
                            GetComponent<RectTransform>().anchorMax = anchorMax;
                            GetComponent<RectTransform>().anchoredPosition3D = originalPos;
                            GetComponent<RectTransform>().sizeDelta = originalSize;
                        }
                    }
                 }).setUseEstimatedTime(true);
            }

           // With a positive reactivateDelay, the element and its children come back together.
           // Otherwise only the children are reactivated, after childReenableDelay, and the
           // element stays off.
           if (reactivateDelay > 0) {
                LeanTween.delayedCall(reactivateDelay, () => {DelayedActivation();}).setUseEstimatedTime(true);
                LeanTween.delayedCall(reactivateDelay, () => {ReactivateChild();}).setUseEstimatedTime(true);
            }
            else {
                LeanTween.delayedCall(childReenableDelay, () => {ReactivateChild();}).setUseEstimatedTime(true);
            }

            // The event fires at once, before any of the delayed restores.
            if (invokeEvent) {
                myUnityEvent.Invoke();
            }
        }
        /// <summary>
        /// The parent is re-enabled only when it was the object disabled.
        /// </summary>
        void DelayedActivation() {
            if (disableParentInstead && !dontDisable) {
                transform.parent.gameObject.SetActive(true);
            }
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Every listed child is activated, whether or not it was switched off.
        /// </summary>
        void ReactivateChild(){
            for (int i = 0; i < childToDisable.Length; i++) {
                childToDisable[i].SetActive(true);
            }
        }
    
}
