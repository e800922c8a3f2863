/*
 * Wraps the IronSource ad SDK in one Unity component that persists across scenes and handles
 * rewarded videos and interstitials. Awake keeps the first instance in the static _current and
 * destroys later copies. Start runs only for that instance: it configures and initializes the SDK
 * and subscribes the handlers below. Rewarded videos report completion through a caller-supplied
 * delegate. Interstitials go through a load, poll and show loop driven by Invoke once per second,
 * and errors are routed to MenuControl or GameControl by active scene name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class AdManager : MonoBehaviour {
    /// <summary>
    /// Passed to IronSource.Agent.init in Start; static, so every instance shares it.
    /// </summary>
    public static string appKey = "YOUR_IRONSOURCE_APP_KEY";
    /// <summary>
    /// Assigned in Awake to the first instance; later instances compare against it to destroy
    /// themselves.
    /// </summary>
    public static AdManager _current;
    public delegate void InterstitialCompleteDelegate();
    /// <summary>
    /// Set through SetInterstitialShownListener and called when an interstitial closes; it is never
    /// cleared, so it stays in effect for later closes.
    /// </summary>
    private InterstitialCompleteDelegate interCompleteListener;
    public delegate void VideoCompleteDelegate();
    /// <summary>
    /// Replaced on each ShowRewardedVideo call and invoked when the SDK reports a reward.
    /// </summary>
    private VideoCompleteDelegate vidCompleteListener;

    public GameObject ironSourceEvent;
    /// <summary>
    /// Static so the event object is instantiated once, even when a scene reload brings a new
    /// AdManager copy.
    /// </summary>
    public static GameObject instantiatedIronSourceEvent;


    bool isUpdate = false;
    /// <summary>
    /// Counts ShowInterstitial attempts that did not bail out; once it exceeds 10 the next call
    /// resets it and gives up.
    /// </summary>
    int ShowInterstitialTries = 0;
    /// <summary>
    /// Marks a pending show request; cleared only after a successful show and read by
    /// RewardedVideoAvailabilityChangedEvent.
    /// </summary>
    private bool shouldShowInterstitial;
    /// <summary>
    /// Set when a load is requested, not when the SDK reports ready, and cleared after a show.
    /// </summary>
    private bool interstitialLoaded;

    void Start () {
        // Keeps a duplicate that Awake marked for destruction from initializing the SDK or
        // subscribing handlers a second time.
        if (_current != this) {
            return;
        }
        Debug.Log("dis stat");
        DontDestroyOnLoad(this.gameObject);

        if (instantiatedIronSourceEvent == null) {
            instantiatedIronSourceEvent = Instantiate(ironSourceEvent);
        }

        Debug.Log("MyAppStart Start called " + appKey);

        // SDK init
        IronSource.Agent.reportAppStarted();
        IronSourceConfig.Instance.setClientSideCallbacks (true);
        string advertisingId = IronSource.Agent.getAdvertiserId();
        Debug.Log("unity version" + IronSource.unityVersion());
        Debug.Log("IronSource.Agent.validateIntegration");
        IronSource.Agent.setAdaptersDebug(true);
        IronSource.Agent.shouldTrackNetworkState(true);  
        // SaveData._current must already exist here; the user id is set before init.
        string userIdStr = SaveData._current.userid;
        IronSource.Agent.setUserId(userIdStr);
        IronSource.Agent.init (appKey,IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);

        //Ironsource

        //Add Rewarded Video Events

        IronSourceEvents.onRewardedVideoAdOpenedEvent +=  _current.RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += _current.RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += _current.RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += _current.RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += _current.RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent +=  _current.RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += _current.RewardedVideoAdShowFailedEvent;
        //Add Interstitial Events

        IronSourceEvents.onInterstitialAdReadyEvent += _current.InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent +=  _current.InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += _current.InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += _current.InterstitialAdShowFailEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += _current.InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += _current.InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += _current.InterstitialAdClosedEvent;
        IronSourceEvents.onInterstitialAdRewardedEvent += _current.InterstitialAdRewardedEvent;
    }

    void Awake()
    {
    
        // Destroy is deferred to the end of the frame, so the early return keeps the duplicate
        // from overwriting _current.
        if (_current != null && _current != this) {
            Destroy(this.gameObject);
            return;
        }
        _current = this;
    }

    void Update () {       
        if (!isUpdate) {
          
            isUpdate = true;
        }
    }

    /// <summary>
    /// Forwards the pause state to the SDK.
    /// </summary>
    void OnApplicationPause(bool isPaused) {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    public void SetInterstitialShownListener(InterstitialCompleteDelegate del) {
        interCompleteListener = del;
    }

    public void SetVidShownListener(VideoCompleteDelegate del) {
        vidCompleteListener = del;
    }

    /// <summary>
    /// Show Rewarded Video
    /// </summary>
    public void ShowRewardedVideo(VideoCompleteDelegate del) {
        // The listener is replaced even when no video is available, so a previous callback is
        // dropped either way.
        SetVidShownListener(del);

        Debug.Log("available "+IronSource.Agent.isRewardedVideoAvailable());
        Debug.Log("capped "+IronSource.Agent.isRewardedVideoPlacementCapped("DefaultRewardedVideo"));

        if (IronSource.Agent.isRewardedVideoAvailable()) {
            IronSource.Agent.showRewardedVideo("DefaultRewardedVideo");
        }
        else {

            // Scenes other than "MainMenu" and "battle" get no error message.
            if (SceneManager.GetActiveScene().name.Equals("MainMenu"))
            {
                MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("VID_UNAVAIL"), 0);
            }
            else if (SceneManager.GetActiveScene().name.Equals("battle"))
            {
                GameControl._current.ShowError(null, WordingControl.GetLocalizedString("VID_UNAVAIL"), 0);
            }

        
        }
     
    }

    public void ShowInterstitial() {
        
        // Example: starting from 0, eleven failed calls raise the count to 11; the twelfth sees 11
        // > 10, resets it to 0 and returns, leaving shouldShowInterstitial true.
        if (ShowInterstitialTries > 10) {
            ShowInterstitialTries = 0;
            return;
        }
        shouldShowInterstitial = true;
        Debug.Log("try show interstitial");
        // Chooses a branch from SDK readiness combined with the local load flag.
        if (IronSource.Agent.isInterstitialReady() && interstitialLoaded)
        {
            IronSource.Agent.showInterstitial ();
            ShowInterstitialTries = 0;
            shouldShowInterstitial = false;
            interstitialLoaded = false;
        }
        else if (IronSource.Agent.isInterstitialReady() && interstitialLoaded == false)
        {
            Debug.Log("Interstitial not is loaded but ready");
            // LoadInterStitial schedules another ShowInterstitial one second later, which closes
            // the retry loop.
            LoadInterStitial();
          
        }
        else if (!IronSource.Agent.isInterstitialReady() && interstitialLoaded)
        {
            Debug.Log("Interstitial isloaded but not ready");
            // Waits one second and retries without requesting another load.
            Invoke("ShowInterstitial", 1f);
            
            
        }

        else
        {
            Debug.Log("Interstitial not is loaded and not ready");
            LoadInterStitial();
        }
        // Also runs after the success branch reset the count, so a successful show leaves it at 1.
        ShowInterstitialTries++ ;
    }




    public void LoadInterStitial() {
        IronSource.Agent.loadInterstitial();
        interstitialLoaded = true;
        // Re-enters ShowInterstitial, which checks readiness again and counts the attempt.
        Invoke("ShowInterstitial", 1f);
        
    }

    /// <summary>
    /// Preloads an interstitial without scheduling a show; a later ShowInterstitial can use it at
    /// once if the SDK reports ready.
    /// </summary>
    public void LoadInterStitialWithoutShow()
    {
        IronSource.Agent.loadInterstitial();
        interstitialLoaded = true;

    }
    #region Rewarded Video ironsource

    void RewardedVideoAvailabilityChangedEvent(bool canShowAd)
    {
        Debug.Log("I got RewardedVideoAvailabilityChangedEvent, value = " + canShowAd);
        // When a show is pending, a rewarded-video availability change also marks the interstitial
        // loaded and retries the show.
        if (shouldShowInterstitial && canShowAd)
        {
            interstitialLoaded = true;
            ShowInterstitial();
        }
    }

  void RewardedVideoAdOpenedEvent() {
        Debug.Log("ad open");
    } 

    

    void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp) {
        Debug.Log("ad rewarded"+ssp.getPlacementName());

        Debug.Log("raaweaweaw");
        Debug.Log("ad rewarded" + ssp.getPlacementName());
        // Runs the delegate passed to the most recent ShowRewardedVideo call.
        vidCompleteListener();
    } 

    void RewardedVideoAdClosedEvent() {
        Debug.Log("ad closed");
    } 

    void RewardedVideoAdStartedEvent() {
        Debug.Log("ad started");
    } 

    void RewardedVideoAdEndedEvent() {
        Debug.Log("ad ended");
    } 

    /// <summary>
    /// Uses the same scene-based routing as ShowRewardedVideo, with the SDK error code and
    /// description in the message.
    /// </summary>
    void RewardedVideoAdShowFailedEvent(IronSourceError error) {
        if (SceneManager.GetActiveScene().name.Equals("MainMenu"))
        {
            MenuControl._current.ShowError(null, "Ad failed code :  "+ error.getCode()+ ", description : "+ error.getDescription(), 0);
        }
        else if (SceneManager.GetActiveScene().name.Equals("battle"))
        {
            GameControl._current.ShowError(null, "Ad failed code :  " + error.getCode() + ", description : " + error.getDescription(), 0);
        }

    } 

    #endregion

  

    #region Interstitial ironsource

    void InterstitialAdReadyEvent() {
        Debug.Log("I got InterstitialAdReadyEvent");
    } 

    void InterstitialAdLoadFailedEvent(IronSourceError error) {
        Debug.Log("I got InterstitialAdLoadFailedEvent, code: "+ error.getCode()+ ", description : " + error.getDescription());
    } 

    void InterstitialAdShowSucceededEvent() {

        Debug.Log("I got InterstitialAdShowSucceededEvent");
    } 

    void InterstitialAdShowFailEvent(IronSourceError error) {
        Debug.Log("I got InterstitialAdShowFailEvent, code :  "+ error.getCode()+ ", description : " + error.getDescription());

        // Re-enters the retry loop; the attempt counter bounds how often this repeats.
        ShowInterstitial();
    }

    void InterstitialAdClickedEvent() {
        Debug.Log("I got InterstitialAdClickedEvent");
    } 

    void InterstitialAdOpenedEvent() 
    {
        Debug.Log("I got InterstitialAdOpenedEvent");
    } 

    void InterstitialAdClosedEvent() {
        Debug.Log("I got InterstitialAdClosedEvent");

        // With no listener set, MenuControl's RefreshDetail is stored as the listener and the
        // method calls itself once to invoke it. Later closes reuse that listener.
        if (interCompleteListener != null)
        {
            interCompleteListener();
        }
        else {
            interCompleteListener = new InterstitialCompleteDelegate(MenuControl._current.RefreshDetail);
            InterstitialAdClosedEvent();
        }
    } 

    void InterstitialAdRewardedEvent() 
    {
        Debug.Log("I got InterstitialAdRewardedEvent");
    }
    #endregion



}
