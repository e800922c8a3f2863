/*
 * Drives the entrance animation of a comic UI element with LeanTween. Awake puts the element into
 * an offset, scaled or faded start state. Each enable tweens it back to its captured resting place
 * and then plays one action: a fade, a scale pulse or bounce, a shake, or a spline path. An
 * optional second action and an ending follow, and the ending either restarts the sequence or
 * disables listed objects. Steps are chained through tween completion callbacks, and the tweens
 * use estimated time so they ignore Time.timeScale; intro and follow-up stages share currentCount,
 * finalPos and originalZRot.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ComicPnlAnimationControl : MonoBehaviour
{
    /// <summary>
    /// When true, the action phase is scheduled actionDelay after the move starts instead of after
    /// it ends, so the two can overlap.
    /// </summary>
    public bool doMoveAndActTogether=false;
    [Header("Movement")]
    public float movementTime=1.0f;
    [Tooltip("ratio used = 1/slowMoRatio")]
    public float slowMoMovementRatio= 1.0f;
    /// <summary>
    /// Duration of the second, eased stage of a slow-motion move; movementTime covers only the
    /// first stage.
    /// </summary>
    public float slowMoTime=1.0f;
    /// <summary>
    /// Seconds to hold the object inactive after it is first enabled; 0 turns the delay off.
    /// </summary>
    public float selfActivationDelay = 0.0f;
	[SerializeField]
	public ComicActionType introMove=ComicActionType.none;
	[SerializeField]		
	public ComicMovementSource introSource=ComicMovementSource.left;
	[Tooltip("Movement Distance")]
	public int introMoveDist;
	[Tooltip("Move from custom position, note: anchor must be centered")]
	public Vector3 customTweenPos;
	public bool setMovementEase;
	[SerializeField]		
	public LeanTweenType movementEase;
	public bool slowMo;
	
	public float actionDelay=0.0f;
	public bool followupAction=false;
	
	[Header("Action")]
	public float actionTime=1.0f;
	
	public float introScale=1.0f;
	public float finalScale=1.0f;
	/// <summary>
	/// Scale captured before the intro scale is applied; the sizechange action tweens back to it.
	/// </summary>
	private Vector3 originalScale=new Vector3();
	/// <summary>
	/// Resting local position captured before the start offset is applied; every move ends here.
	/// </summary>
	private Vector3 finalPos=new Vector3();
	private Vector3 slowMoPos=new Vector3();
	private Vector3 bounceScale=new Vector3();
	public float introAlpha;
	private float finalAlpha;
	public bool onlyX = false;
	public bool onlyY = false;
	public bool sizechangeBounce=true;
	public bool bounceToFinalScale=false;
	private float originalZRot=0.0f;
	
	public int sizechangeFollowupAmount=0;//for sizechangeFollowup Anim
	/// <summary>
	/// Elapsed shake time, advanced in steps of shakeRate or fupShakeRate; both shake loops compare
	/// it against their own action time.
	/// </summary>
	private float currentCount=0.0f;
	public bool loop=false;
	public float sizechangeFollowupSize=1.0f;
	
	public GameObject[] paths;//for followPath
	public float shakeAmount;//for shake
	public float shakeRate=0.2f;
	public bool rotateShake=false;
	
	//Followup Action
	public bool delayTriggered = false;
	[Header("Followup Action")]
	public ComicActionType fupAction=ComicActionType.none;
	public bool followupActionDoTogether=false;
	/// <summary>
	/// Lets FollowupAction start only once per cycle; ContinueMovement resets it.
	/// </summary>
	public bool followupRunning=false;
	public float fupActionDelay;
	[Header("Action")]
	public float fupActionTime=1.0f;
	
	/// <summary>
	/// Ease for the movement tweens, chosen in OnEnable: easeOutQuart unless setMovementEase
	/// selects movementEase.
	/// </summary>
	private LeanTweenType tweenEase;
	
	public float fupIntroScale=1.0f;
	public float fupFinalScale=1.0f;
	private Vector3 fupOriginalScale=new Vector3();
	private Vector3 fupFinalPos=new Vector3();
	private Vector3 fupBounceScale=new Vector3();
	public float fupIntroAlpha;
	private float fupFinalAlpha;
	public bool fupOnlyX = false;
	public bool fupOnlyY = false;
	public bool fupSizechangeBounce=true;
	public bool fupBounceToFinalScale=false;
	private float fupOriginalZRot=0.0f;
	
	public float fupSizechangeFollowupSize=1.0f;//for sizechangeFollowup Anim
	public int fupSizechangeFollowupAmount=0;//for sizechangeFollowup Anim
	public GameObject[] fupPaths;//for followPath
	public float fupShakeAmount;//for shake
	public float fupShakeRate=0.2f;
	public bool fupRotateShake=false;
	
	[Header("Etc")]
	public bool isDone=false;
	/// <summary>
	/// While true, OnEnable switches the object straight back off; DelayedActivation or a parent's
	/// scheduled callback clears it.
	/// </summary>
	public bool deactivate=false;
	
	public GameObject[] childToDisableOnStart;	//child to disable before animating
	public GameObject[] childToDisableOnEnd;	//child to disable after ending animation
	public GameObject[] childToActivate;		//child to activate when starting animation
	
	/// <summary>
	/// Pulses done so far by SizeChangeFollowup; reset to 0 before each run.
	/// </summary>
	private int followupCount;
	private int fupFollowupCount;
	
	void Awake()
	{
		// StartInit runs only here, so the start state and resting values are captured once per
		// object; later enables and loops tween from wherever the object currently is.
		StartInit();
		
		// Setting deactivate before disabling makes any enable that arrives during the wait switch
		// the object off again, until DelayedActivation clears the flag and reactivates it.
		if(selfActivationDelay > 0.0f && !delayTriggered)
		{
			delayTriggered = true;
			deactivate =true;
			
			this.gameObject.SetActive(false);
			LeanTween.delayedCall(selfActivationDelay,()=>{ DelayedActivation(); }).setUseEstimatedTime(true);
		}
	}
	
	void OnEnable()
	{
		// The object is still waiting out its activation delay.
		if(deactivate)
		{
			this.gameObject.SetActive(false);
			return;
		}
		
		// Reached when the object is enabled after Awake without a pending delay. delayTriggered
		// stays true, so the re-enable from DelayedActivation skips this branch.
		if(selfActivationDelay > 0.0f && !delayTriggered)
		{
			this.gameObject.SetActive(false);
			LeanTween.delayedCall(selfActivationDelay,()=>{ DelayedActivation(); }).setUseEstimatedTime(true);
			delayTriggered = true;
			return;
		}
		
		followupRunning = false;
		
		tweenEase = LeanTweenType.easeOutQuart;
		if(setMovementEase)
		{
			tweenEase =  movementEase;
		}
		
		// Clearing the flag once the delayed enable has come through lets the next disable and
		// enable cycle delay again.
		if(delayTriggered)
		{
			delayTriggered= false;
		}
		
		StartAnim();
		
	}
	
	void StartInit()
	{
		currentCount = 0.0f;
		
		
		// The start alpha goes to the first of CanvasGroup, Image or Text found, and that
		// component's current alpha is kept as the fade target. Image and Text colours are set to
		// white, so their RGB is replaced.
		if(introMove == ComicActionType.alphachange)
		{
			if(GetComponent<CanvasGroup>()!=null)
			{
				finalAlpha = GetComponent<CanvasGroup>().alpha;
				
				
				
				GetComponent<CanvasGroup>().alpha = introAlpha;
			}
			else
			{
				if(GetComponent<Image>() != null)
				{
					finalAlpha = GetComponent<Image>().color.a;
					GetComponent<Image>().color = new Color(1.0f,1.0f,1.0f,introAlpha);
				}
				else
				{
					// With neither a CanvasGroup nor an Image, a Text component is expected here.
					finalAlpha = GetComponent<Text>().color.a;
					GetComponent<Text>().color = new Color(1.0f,1.0f,1.0f,introAlpha);
				}
			}
		}
		if(introMove == ComicActionType.sizechange)
		{
			originalScale = transform.localScale;
			
			// The two-argument Vector3 constructor leaves z at 0 in the onlyY and onlyX cases.
			if(onlyY)
			{
				transform.localScale = new Vector3(transform.localScale.x,introScale);
			}
			else
			if(onlyX)
			{
				transform.localScale = new Vector3(introScale,transform.localScale.y);
			}
			else
			{
				transform.localScale = Vector3.one *introScale;
			}
		}
		if(introSource != ComicMovementSource.none || introMove == ComicActionType.shake)
		{
			// Captured before the offset below is applied, so it holds the resting position.
			finalPos = transform.localPosition;
		}
		if(introMove == ComicActionType.shake)
		{
			originalZRot = transform.localEulerAngles.z;
		}
		
			
		// slowMoPos is the point where the fast part of the move ends. Example for left with x =
		// 300 and ratio 3: 300 - 300/3 = 200. The top and bottom cases offset y by y.
		if(slowMo)
		{
			if(introSource == ComicMovementSource.left)
			{
				slowMoPos =  new Vector3(transform.localPosition.x-transform.localPosition.x/slowMoMovementRatio,transform.localPosition.y,transform.localPosition.z);
			}
			else		
			if(introSource == ComicMovementSource.right)
			{
				// Right with x = 300 and ratio 3 gives 300 + 300/3 = 400, a point beyond the
				// resting x on the side the panel comes from.
				slowMoPos =  new Vector3(transform.localPosition.x+transform.localPosition.x/slowMoMovementRatio,transform.localPosition.y,transform.localPosition.z);
			}
			else		
			if(introSource == ComicMovementSource.top)
			{
				slowMoPos =  new Vector3(transform.localPosition.x,transform.localPosition.y+transform.localPosition.y/slowMoMovementRatio,transform.localPosition.z);
			}
			else		
			if(introSource == ComicMovementSource.bottom)
			{
				slowMoPos =  new Vector3(transform.localPosition.x,transform.localPosition.y-transform.localPosition.y/slowMoMovementRatio,transform.localPosition.z);
			}
		}
		
		//position at movement in start
		if(introSource == ComicMovementSource.left)
		{
			transform.localPosition =  new Vector3(transform.localPosition.x-introMoveDist,transform.localPosition.y,transform.localPosition.z);
		}
		else		
		if(introSource == ComicMovementSource.right)
		{
			transform.localPosition =  new Vector3(transform.localPosition.x+introMoveDist,transform.localPosition.y,transform.localPosition.z);
		}
		else		
		if(introSource == ComicMovementSource.top)
		{
			transform.localPosition =  new Vector3(transform.localPosition.x,transform.localPosition.y+introMoveDist,transform.localPosition.z);
		}
		else		
		if(introSource == ComicMovementSource.bottom)
		{
			transform.localPosition =  new Vector3(transform.localPosition.x,transform.localPosition.y-introMoveDist,transform.localPosition.z);
		}
		else 		
		if(introSource == ComicMovementSource.custom)
		{
			// customTweenPos replaces the position outright instead of offsetting it.
			transform.localPosition =  customTweenPos;
		}
	}
	
	
	/// <summary>
	/// Runs on each enable and again from Outro when looping, but StartInit does not run again
	/// before it.
	/// </summary>
	void StartAnim()
	{
		
		// A child with its own activation delay is not enabled here. It is flagged deactivate and
		// turned on by a delayed callback, which clears the flag first so that child's OnEnable
		// plays normally.
		for(int i=0;i<childToActivate.Length;i++)
		{
			
			ComicPnlAnimationControl anim = childToActivate[i].GetComponent<ComicPnlAnimationControl>();
			if(anim!=null)
			{
				if(anim.selfActivationDelay > 0.0f && !anim.delayTriggered)
				{
					anim.delayTriggered = true;
					anim.deactivate =true;
					
					LeanTween.delayedCall(anim.selfActivationDelay,(obj)=>{ 
						// The index travels as the on-complete parameter and picks the child back
						// out of childToActivate when the delay ends.
						GameObject theChild = childToActivate[(int)obj];
						theChild.GetComponent<ComicPnlAnimationControl>().deactivate = false; 
						theChild.SetActive(true); 
					}).setOnCompleteParam(i).setUseEstimatedTime(true);
				}
				else
				{
					childToActivate[i].SetActive(true);
				}
			}
			else
			{
				childToActivate[i].SetActive(true);
			}
			
			
			
			// Localizes the Text on the first child and on that child's first child, replacing a
			// text only when the lookup does not return "wordsnotfound".
			if(childToActivate[i].transform.childCount>0)
			{
				GameObject child = childToActivate[i].transform.GetChild(0).gameObject;
				Text theText = childToActivate[i].transform.GetChild(0).GetComponent<Text>();
				if(theText!=null && WordingControl.GetLocalizedString(theText.text)!="wordsnotfound")
				{
					theText.text = WordingControl.GetLocalizedString(theText.text);
				}
				
				if(child.transform.childCount>0)
				{
					theText = child.transform.GetChild(0).GetComponent<Text>();
					if(theText!=null && WordingControl.GetLocalizedString(theText.text)!="wordsnotfound" )
					{
						theText.text = WordingControl.GetLocalizedString(theText.text);
					}	
				}
			}
		}
		for(int i=0;i<childToDisableOnStart.Length;i++)
		{
			childToDisableOnStart[i].SetActive(false);
		}
		
		//start move first
		if(introSource != ComicMovementSource.none)
		{
			if(doMoveAndActTogether)
			{
				if(introSource == ComicMovementSource.custom)
				{
					if(slowMo)
					{
						// The first stage heads for finalPos scaled by (ratio-1)/ratio with the
						// default ease; e.g. ratio 3 and finalPos.x 300 give 200. The eased tween
						// to finalPos then follows over slowMoTime.
						LeanTween.moveLocalX(gameObject,finalPos.x * (float)((slowMoMovementRatio-1)/slowMoMovementRatio),movementTime).setUseEstimatedTime(true);
						LeanTween.moveLocalY(gameObject,finalPos.y * (float)((slowMoMovementRatio-1)/slowMoMovementRatio),movementTime).setUseEstimatedTime(true);
						// Only the Z tween carries the completion callback; all three share
						// movementTime, so they end together.
						LeanTween.moveLocalZ(gameObject,finalPos.z * (float)((slowMoMovementRatio-1)/slowMoMovementRatio),movementTime).setOnComplete(()=>{
							// These second-stage tweens use estimated time as well, so they ignore
							// Time.timeScale like the rest.
							LeanTween.moveLocalX(gameObject,finalPos.x,slowMoTime).setEase(tweenEase).setUseEstimatedTime(true);
							LeanTween.moveLocalY(gameObject,finalPos.y,slowMoTime).setEase(tweenEase).setUseEstimatedTime(true);
							LeanTween.moveLocalZ(gameObject,finalPos.z,slowMoTime).setEase(tweenEase).setUseEstimatedTime(true);
						}).setUseEstimatedTime(true);
					}
					else
					{
						LeanTween.moveLocalX(gameObject,finalPos.x,movementTime).setEase(tweenEase).setUseEstimatedTime(true);
						LeanTween.moveLocalY(gameObject,finalPos.y,movementTime).setEase(tweenEase).setUseEstimatedTime(true);
						LeanTween.moveLocalZ(gameObject,finalPos.z,movementTime).setEase(tweenEase).setUseEstimatedTime(true);
					}
				}
				else
				if(slowMo)
				{
					LeanTween.moveLocal(gameObject,slowMoPos,movementTime).setOnComplete(()=>{
						LeanTween.moveLocal(gameObject,finalPos,slowMoTime).setEase(tweenEase).setUseEstimatedTime(true);
					}).setUseEstimatedTime(true);
				}
				else
				{
					LeanTween.moveLocal(gameObject,finalPos,movementTime).setEase(tweenEase).setUseEstimatedTime(true);
				}
				
				// In this mode the action starts actionDelay after the move begins, whatever the
				// length of the move.
				LeanTween.delayedCall(actionDelay,()=>{}).setOnComplete(()=>{
					ContinueMovement();
				}).setUseEstimatedTime(true);

			}
			else
			{
				// In this mode ContinueMovement waits for the whole move, including any
				// slow-motion stage, and then for actionDelay.
				if(introSource == ComicMovementSource.custom)
				{           
					if(slowMo)
					{
						LeanTween.moveLocalX(gameObject,finalPos.x * (float)((slowMoMovementRatio-1)/slowMoMovementRatio),movementTime).setUseEstimatedTime(true);
						LeanTween.moveLocalY(gameObject,finalPos.y * (float)((slowMoMovementRatio-1)/slowMoMovementRatio),movementTime).setUseEstimatedTime(true);
						LeanTween.moveLocalZ(gameObject,finalPos.z * (float)((slowMoMovementRatio-1)/slowMoMovementRatio),movementTime).setOnComplete(()=>{
							LeanTween.moveLocalX(gameObject,finalPos.x,slowMoTime).setEase(tweenEase).setUseEstimatedTime(true);
							LeanTween.moveLocalY(gameObject,finalPos.y,slowMoTime).setEase(tweenEase).setUseEstimatedTime(true);
							LeanTween.moveLocalZ(gameObject,finalPos.z,slowMoTime).setEase(tweenEase).setOnComplete(()=>{
								LeanTween.delayedCall(actionDelay,()=>{}).setOnComplete(()=>{
									ContinueMovement();
								}).setUseEstimatedTime(true);
							}).setUseEstimatedTime(true);
						}).setUseEstimatedTime(true);
					}
					else
					{
						LeanTween.moveLocalZ(gameObject,finalPos.z,movementTime).setEase(tweenEase).setUseEstimatedTime(true);
						LeanTween.moveLocalY(gameObject,finalPos.y,movementTime).setEase(tweenEase).setUseEstimatedTime(true);
						// Completion is hooked on X, the last of three equal-length tweens.
						LeanTween.moveLocalX(gameObject,finalPos.x,movementTime).setEase(tweenEase).setOnComplete(()=>{
							LeanTween.delayedCall(actionDelay,()=>{}).setOnComplete(()=>{
								ContinueMovement();
							}).setUseEstimatedTime(true);
						}).setUseEstimatedTime(true);
					}
				}
				else
				if(slowMo)
				{
					LeanTween.moveLocal(gameObject,slowMoPos,movementTime).setOnComplete(()=>{
						LeanTween.moveLocal(gameObject,finalPos,slowMoTime).setEase(tweenEase).setOnComplete(()=>{
							LeanTween.delayedCall(actionDelay,()=>{}).setOnComplete(()=>{
								ContinueMovement();
							}).setUseEstimatedTime(true);
						}).setUseEstimatedTime(true);
					}).setUseEstimatedTime(true);
				}
				else
				{
					LeanTween.moveLocal(gameObject,finalPos,movementTime).setEase(tweenEase).setOnComplete(()=>{

						LeanTween.delayedCall(actionDelay,()=>{}).setOnComplete(()=>{
							ContinueMovement();
						}).setUseEstimatedTime(true);
						}).setUseEstimatedTime(true);
				}
			}
		}
		else		//not moving
		{
			// With no movement, the action still waits actionDelay.
			LeanTween.delayedCall(actionDelay,()=>{}).setOnComplete(()=>{
				ContinueMovement();
			}).setUseEstimatedTime(true);
		}
		
	}
	void DelayedActivation()
	{
		deactivate=false;
		// deactivate is cleared before SetActive so the OnEnable this triggers runs the animation
		// instead of disabling the object again.
		this.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Plays the intro action chosen by introMove. When it ends, control passes to FollowupAction
	/// if followupAction is set, otherwise to Outro.
	/// </summary>
	void ContinueMovement()
	{
		Debug.Log("kontinue" + gameObject.name);	
		// Reset each cycle so the follow-up can start again, e.g. after a loop.
		followupRunning = false;
		// With followupActionDoTogether the follow-up starts alongside the action, and the guard
		// in FollowupAction turns away the action's own later call.
		if(followupActionDoTogether)
		{	
			FollowupAction();
		}
			if(introMove == ComicActionType.alphachange)
		{
			
			// Fades from introAlpha back to the alpha captured in StartInit, on the component that
			// StartInit chose.
			if(GetComponent<CanvasGroup>()!=null)
			{
				LeanTween.alphaCanvas(GetComponent<CanvasGroup>(),finalAlpha,actionTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=>{
					if(followupAction)
					{
						FollowupAction();
					}
					else
					{
						Outro();	
					}
				}).setUseEstimatedTime(true);
			}
			else
			{
				if(GetComponent<Image>() != null)
				{
					LeanTween.color(GetComponent<RectTransform>(),new Color(1.0f,1.0f,1.0f,finalAlpha),actionTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=>{
						if(followupAction)
						{
							FollowupAction();
						}
						else
						{
							Outro();	
						}
					}).setUseEstimatedTime(true);
				}
				else
				{
					LeanTween.colorText(GetComponent<RectTransform>(),new Color(1.0f,1.0f,1.0f,finalAlpha),actionTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=>{
						if(followupAction)
						{
							FollowupAction();
						}
						else
						{
							Outro();	
						}
					}).setUseEstimatedTime(true);
				}
			}
		}
		else		//sizechange
		if(introMove == ComicActionType.sizechange)
		{
			Debug.Log(sizechangeFollowupAmount);
			// A positive pulse count takes precedence over the bounce setting.
			if(sizechangeFollowupAmount>0)
			{
				followupCount = 0;
				SizeChangeFollowup();
			}
			else
			if(!sizechangeBounce)
			{
				LeanTween.scale(gameObject,originalScale,actionTime).setOnComplete(()=>{
					if(followupAction)
					{
						FollowupAction();
					}
					else
					{
						Outro();	
					}
				}).setUseEstimatedTime(true);
			}
			else
			{
				
				if(bounceToFinalScale)
				{
					// bounceToFinalScale gives a uniform finalScale target. Otherwise the target
					// is the original scale plus a fifth, e.g. (1,1,1) becomes (1.2,1.2,1.2).
					bounceScale = Vector3.one *finalScale;
				}
				else
				{
					bounceScale = originalScale + (originalScale/5.0f);
				}
				// The up tween takes a third of actionTime and the return two thirds, so the
				// bounce totals actionTime; 0.9 s splits into 0.3 s and 0.6 s.
				LeanTween.scale(gameObject,bounceScale,actionTime/3.0f).setOnComplete(()=>{
					LeanTween.scale(gameObject,originalScale,actionTime/1.5f).setOnComplete(()=>{
						if(followupAction)
						{
							FollowupAction();
						}
						else
						{
							Outro();	
						}
					}).setUseEstimatedTime(true);
				}).setUseEstimatedTime(true);
			}
		}
		else		//shake
		if(introMove == ComicActionType.shake)
		{
			// Reset so the shake runs for actionTime from now.
			currentCount = 0.0f;
			Shake(false);
		}
		else		//followPath
		if(introMove == ComicActionType.followpath)
		{
			// World positions of the path objects, followed by the current position twice, so the
			// spline finishes where the panel rests.
			Vector3[] controlPoints = new Vector3[paths.Length+2];
			for(int i=0;i<paths.Length;i++)
			{
				controlPoints[i] = paths[i].transform.position;
			}
			
				controlPoints[paths.Length] = transform.position;
				controlPoints[paths.Length+1] = transform.position;
			
			// The panel first jumps to the first path object, so paths needs at least one entry.
			transform.position = paths[0].transform.position;
			LeanTween.moveSpline(gameObject,controlPoints,actionTime).setOnComplete(()=>{
				if(followupAction)
				{
					FollowupAction();
				}
				else
				{
					Outro();	
				}
			}).setUseEstimatedTime(true);
		}
		else		//none
		if(introMove == ComicActionType.none)
		{
			if(followupAction)
			{
				FollowupAction();
			}
			else
			{
				Outro();	
			}
		}
	}
	
	 int shakecount=0;
	/// <summary>
	/// Each call runs one back-and-forth of two shakeRate/2 tweens and, when that finishes, calls
	/// itself with the opposite direction. currentCount advances by shakeRate as soon as a cycle is
	/// scheduled. With actionTime 1 and shakeRate 0.2, cycles start at counts 0 up to about 1.0,
	/// roughly five or six depending on float rounding, before the finishing branch runs.
	/// </summary>
	void Shake(bool up)
	{
		shakecount++;
		if(currentCount <= actionTime)
		{
			if(up)
			{				
				if(rotateShake)
				{
					LeanTween.rotateAroundLocal(gameObject,Vector3.forward,shakeAmount,shakeRate/2.0f).setOnComplete(()=>{
						LeanTween.rotateAroundLocal(gameObject,Vector3.forward,-shakeAmount,shakeRate/2.0f).setOnComplete(()=>{
							Shake(false);
						}).setUseEstimatedTime(true);
					}).setUseEstimatedTime(true);
				}
				else
				{
					// The return target is read when the first tween ends, from the displaced
					// position, so each cycle ends where it started; the rotating branch likewise
					// turns by +shakeAmount and back.
					LeanTween.moveLocal(gameObject,transform.localPosition + new Vector3(shakeAmount,shakeAmount),shakeRate/2.0f).setOnComplete(()=>{
						LeanTween.moveLocal(gameObject,transform.localPosition - new Vector3(shakeAmount,shakeAmount),shakeRate/2.0f).setOnComplete(()=>{
							Shake(false);
						}).setUseEstimatedTime(true);
					}).setUseEstimatedTime(true);
				}
			}
			else
			{
				if(rotateShake)
				{
					LeanTween.rotateAroundLocal(gameObject,Vector3.forward,-shakeAmount,shakeRate/2.0f).setOnComplete(()=>{
						LeanTween.rotateAroundLocal(gameObject,Vector3.forward,shakeAmount,shakeRate/2.0f).setOnComplete(()=>{
							Shake(true);
						}).setUseEstimatedTime(true);
					}).setUseEstimatedTime(true);
				}
				else
				{
					LeanTween.moveLocal(gameObject,transform.localPosition - new Vector3(shakeAmount,shakeAmount),shakeRate/2.0f).setOnComplete(()=>{
						LeanTween.moveLocal(gameObject,transform.localPosition + new Vector3(shakeAmount,shakeAmount),shakeRate/2.0f).setOnComplete(()=>{
							Shake(true);
						}).setUseEstimatedTime(true);
					}).setUseEstimatedTime(true);
				}
			}
			
			
		}
		else
		{
			if(followupAction)
			{
				FollowupAction();
			}
			else
			{
				Outro();	
			}
		}
		currentCount += shakeRate;
	}
	
	/// <summary>
	/// Pulses up to a uniform sizechangeFollowupSize and back to originalScale. The &lt;= test
	/// gives sizechangeFollowupAmount + 1 pulses, each taking actionTime/amount up and half that
	/// down; amount 2 and actionTime 1 give three pulses of 0.5 s up and 0.25 s down. Callers start
	/// it only with a positive amount, which keeps the divisions away from zero.
	/// </summary>
	void SizeChangeFollowup()
	{
		if(followupCount <= sizechangeFollowupAmount)
		{
			LeanTween.scale(gameObject,Vector3.one*sizechangeFollowupSize,actionTime/sizechangeFollowupAmount).setOnComplete(()=>{
				LeanTween.scale(gameObject,originalScale,actionTime/sizechangeFollowupAmount/2.0f).setOnComplete(()=>{
					SizeChangeFollowup();
				}).setUseEstimatedTime(true);
			}).setUseEstimatedTime(true);
		}
		else				
		{
			if(followupAction)
			{
				FollowupAction();
			}
			else
			{
				Outro();	
			}
		}
		
		// Incremented right after the pulse is scheduled, so the callback sees the new value when
		// the pulse ends.
		followupCount++;
	}
	
	/// <summary>
	/// Runs the second effect on the current state. It can run only once per cycle,
	/// which stops the double start that comes with followupActionDoTogether.
	/// </summary>
	void FollowupAction()
	{
		if(followupRunning)
		{
			return;
		}
		
		followupRunning = true;
		
		
		//get final alpha for after anim
		if(fupAction == ComicActionType.alphachange)
		{
			// Reads from the same component the fade uses.
			if(GetComponent<CanvasGroup>()!=null)
			{
				fupFinalAlpha = GetComponent<CanvasGroup>().alpha;
			}
			else
			if(GetComponent<Image>() != null)
			{
				fupFinalAlpha = GetComponent<Image>().color.a;
			}
			else
			{
				fupFinalAlpha = GetComponent<Text>().color.a;
			}
		}
		
		//get final scale for after anim
		if(fupAction == ComicActionType.sizechange)
		{
			// The current scale becomes the target, then the follow-up intro scale is applied so
			// the tween can return to it.
			fupOriginalScale = transform.localScale;
			
			if(fupOnlyY)
			{
				transform.localScale = new Vector3(transform.localScale.x,fupIntroScale);
			}
			else
			if(fupOnlyX)
			{
				transform.localScale = new Vector3(fupIntroScale,transform.localScale.y);
			}
			else
			{
				transform.localScale = Vector3.one *fupIntroScale;
			}
		}
		
		//get the inital position if moving
		if(fupAction == ComicActionType.shake)
		{
			// These overwrite the values the intro captured with the current ones.
			finalPos = transform.localPosition;
			originalZRot = transform.localEulerAngles.z;
		}
		
		// Shared with the intro shake; this restarts the timer for FollowupShake.
		currentCount = 0;
		//then set the object back to starting points, to allow animating it to back to its original points
		if(fupAction == ComicActionType.alphachange)
		{
			if(GetComponent<CanvasGroup>()!=null)
			{
				GetComponent<CanvasGroup>().alpha = fupIntroAlpha ;
			
				LeanTween.alphaCanvas(GetComponent<CanvasGroup>(),fupFinalAlpha,fupActionTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=>{
					Outro();
				}).setUseEstimatedTime(true);
			}
			else
			{
				if(GetComponent<Image>() != null)
				{
					GetComponent<Image>().color = new Color(1.0f,1.0f,1.0f,fupIntroAlpha);
					LeanTween.color(GetComponent<RectTransform>(),new Color(1.0f,1.0f,1.0f,fupFinalAlpha),fupActionTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=>{
						Outro();
					}).setUseEstimatedTime(true);
				}
				else
				{
					GetComponent<Text>().color = new Color(1.0f,1.0f,1.0f,fupIntroAlpha);
					LeanTween.colorText(GetComponent<RectTransform>(),new Color(1.0f,1.0f,1.0f,fupFinalAlpha),fupActionTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=>{
						Outro();
					}).setUseEstimatedTime(true);
				}
			}
		}
		else		//sizechange
		if(fupAction == ComicActionType.sizechange)
		{
			// As in the intro, a positive pulse count takes precedence over the bounce setting.
			if(fupSizechangeFollowupAmount>0)
			{
				fupFollowupCount = 0;
				FUPSizeChangeFollowup();
			}
			else
			if(!fupSizechangeBounce)
			{
				LeanTween.scale(gameObject,fupOriginalScale,fupActionTime).setOnComplete(()=>{
					Outro();
				}).setUseEstimatedTime(true);
			}
			else
			{
				
				if(fupBounceToFinalScale)
				{
					fupBounceScale = Vector3.one * fupFinalScale;
				}
				else
				{
					fupBounceScale = fupOriginalScale + (fupOriginalScale/5.0f);
				}
				LeanTween.scale(gameObject,fupBounceScale,fupActionTime/3.0f).setOnComplete(()=>{
					LeanTween.scale(gameObject,fupOriginalScale,fupActionTime/1.5f).setOnComplete(()=>{
						Outro();
					}).setUseEstimatedTime(true);
				}).setUseEstimatedTime(true);
			}
		}
		else		//shake
		if(fupAction == ComicActionType.shake)
		{
			FollowupShake(false);
		}
		else		//followPath
		if(fupAction == ComicActionType.followpath)
		{
			// Same path construction as the intro, built from fupPaths; fupPaths needs at least
			// one entry because fupPaths[0] is read.
			Vector3[] controlPoints = new Vector3[fupPaths.Length+2];
			for(int i=0;i<fupPaths.Length;i++)
			{
				controlPoints[i] = fupPaths[i].transform.position;
			}
			
				controlPoints[fupPaths.Length] = transform.position;
				controlPoints[fupPaths.Length+1] = transform.position;
			
			transform.position = fupPaths[0].transform.position;
			LeanTween.moveSpline(gameObject,controlPoints,fupActionTime).setOnComplete(()=>{
				Outro();
			}).setUseEstimatedTime(true);
		}
		else		//none
		if(fupAction == ComicActionType.none)
		{
			Outro();
		}
	}
	int folloupShakecount=0;
	/// <summary>
	/// Mirror of Shake using the fup settings and fupActionTime. When time runs out it ends in
	/// Outro instead of another follow-up.
	/// </summary>
	void FollowupShake(bool up)
	{
		folloupShakecount++;
		if(currentCount <= fupActionTime)
		{
			if(up)
			{				
				if(fupRotateShake)
				{
					LeanTween.rotateAroundLocal(gameObject,Vector3.forward,fupShakeAmount,fupShakeRate/2.0f).setOnComplete(()=>{
						LeanTween.rotateAroundLocal(gameObject,Vector3.forward,-fupShakeAmount,fupShakeRate/2.0f).setOnComplete(()=>{
							FollowupShake(false);
						}).setUseEstimatedTime(true);
					}).setUseEstimatedTime(true);
				}
				else
				{
					LeanTween.moveLocal(gameObject,transform.localPosition + new Vector3(fupShakeAmount,fupShakeAmount),fupShakeRate/2.0f).setOnComplete(()=>{
						LeanTween.moveLocal(gameObject,transform.localPosition - new Vector3(fupShakeAmount,fupShakeAmount),fupShakeRate/2.0f).setOnComplete(()=>{
							FollowupShake(false);
						}).setUseEstimatedTime(true);
					}).setUseEstimatedTime(true);
				}
			}
			else
			{
				if(fupRotateShake)
				{
					LeanTween.rotateAroundLocal(gameObject,Vector3.forward,-fupShakeAmount,fupShakeRate/2.0f).setOnComplete(()=>{
						LeanTween.rotateAroundLocal(gameObject,Vector3.forward,fupShakeAmount,fupShakeRate/2.0f).setOnComplete(()=>{
							FollowupShake(true);
						}).setUseEstimatedTime(true);
					}).setUseEstimatedTime(true);
				}
				else
				{
					LeanTween.moveLocal(gameObject,transform.localPosition - new Vector3(fupShakeAmount,fupShakeAmount),fupShakeRate/2.0f).setOnComplete(()=>{
						LeanTween.moveLocal(gameObject,transform.localPosition + new Vector3(fupShakeAmount,fupShakeAmount),fupShakeRate/2.0f).setOnComplete(()=>{
							FollowupShake(true);
						}).setUseEstimatedTime(true);
					}).setUseEstimatedTime(true);
				}
			}
			
			
		}
		else
		{
			Outro();
		}
		currentCount += fupShakeRate;
	}
	
	void FUPSizeChangeFollowup()
	{
		// The count and the timing both use fupSizechangeFollowupAmount.
		if(fupFollowupCount <= fupSizechangeFollowupAmount)
		{
			// fupSizechangeFollowupAmount 3 and fupActionTime 1.2 give four pulses, each 0.4 s up
			// and 0.2 s down.
			LeanTween.scale(gameObject,Vector3.one*fupSizechangeFollowupSize,fupActionTime/fupSizechangeFollowupAmount).setOnComplete(()=>{
					LeanTween.scale(gameObject,fupOriginalScale,fupActionTime/fupSizechangeFollowupAmount/2.0f).setOnComplete(()=>{
						FUPSizeChangeFollowup();
					}).setUseEstimatedTime(true);
				}).setUseEstimatedTime(true);
		}		
		else
		{
			Outro();
		}
		
		fupFollowupCount++;
	}
	
	public void SkipAnim()
	{
		
	}
	
	/// <summary>
	/// Ends a cycle. With loop set it calls StartAnim directly, which re-runs child activation and
	/// the move from the current position. It also sets fupSizechangeFollowupAmount to 0, so later
	/// follow-up size changes take the bounce or plain scale branch. Without loop, each object in
	/// childToDisableOnEnd is disabled.
	/// </summary>
	void Outro()
	{
		isDone = true;
		if(loop)
		{
			followupCount = 0;
			fupSizechangeFollowupAmount = 0;
			Debug.Log("loop");
			StartAnim();
			return;	
		}
		else
		{
			
			for(int i=0;i<childToDisableOnEnd.Length;i++)
			{
				childToDisableOnEnd[i].SetActive(false);
			}
		}
	}
}
