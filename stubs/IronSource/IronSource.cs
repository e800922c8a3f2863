// Stand-in for the IronSource ads SDK: no network; a rewarded video is always available and a loaded interstitial is ready; their events come on later frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSource
{
	static readonly IronSource agent = new IronSource();
	public static IronSource Agent { get { return agent; } }
	public static string unityVersion() { return "7.0.0"; }

	bool interstitialReady;

	public void reportAppStarted() { }
	public string getAdvertiserId() { return ""; }
	/// <summary>
	/// This call, shouldTrackNetworkState, setUserId and onApplicationPause have empty bodies here,
	/// while the SDK acts on each of them.
	/// </summary>
	public void setAdaptersDebug(bool enabled) { }
	public void shouldTrackNetworkState(bool track) { }
	public void setUserId(string id) { }
	/// <summary>
	/// Uses the app key for nothing and only posts a rewarded-video availability of true when that
	/// unit is listed, unlike the SDK, which initialises every listed unit with the key.
	/// </summary>
	public void init(string appKey, params string[] adUnits)
	{
		if (Array.IndexOf(adUnits, IronSourceAdUnits.REWARDED_VIDEO) >= 0)
			IronSourceEvents.PostAvailability(true);
	}
	public void onApplicationPause(bool isPaused) { }

	public bool isRewardedVideoAvailable() { return true; }
	/// <summary>
	/// Always false here, whatever the placement; the SDK reports whether that placement has
	/// reached its cap.
	/// </summary>
	public bool isRewardedVideoPlacementCapped(string placementName) { return false; }
	public void showRewardedVideo(string placementName)
	{
		IronSourceEvents.PostRewardedVideoShown(new IronSourcePlacement(placementName));
	}

	public void loadInterstitial()
	{
		// Loading never fails here, so onInterstitialAdLoadFailedEvent is never raised, while in
		// the SDK a load can fail and raise it.
		IronSourceEvents.PostInterstitialLoaded(() => interstitialReady = true);
	}
	public bool isInterstitialReady() { return interstitialReady; }
	public void showInterstitial()
	{
		if (!interstitialReady)
		{
			IronSourceEvents.PostInterstitialShowFailed(new IronSourceError(509, "No ads to show"));
			return;
		}
		interstitialReady = false;
		IronSourceEvents.PostInterstitialShown();
	}
}

public class IronSourceConfig
{
	static readonly IronSourceConfig instance = new IronSourceConfig();
	public static IronSourceConfig Instance { get { return instance; } }
	public void setClientSideCallbacks(bool status) { }
}

public static class IronSourceAdUnits
{
	public static string REWARDED_VIDEO { get { return "rewardedvideo"; } }
	public static string INTERSTITIAL { get { return "interstitial"; } }
}

public class IronSourcePlacement
{
	private readonly string placementName;
	public IronSourcePlacement(string placementName) { this.placementName = placementName; }
	public string getPlacementName() { return placementName; }
}

public class IronSourceError
{
	private readonly int code;
	private readonly string description;
	public IronSourceError(int errorCode, string errorDescription) { code = errorCode; description = errorDescription; }
	public int getCode() { return code; }
	public string getDescription() { return description; }
}

// The SDK's events, raised one a frame from a hidden object (made again if the engine destroyed it).
public class IronSourceEvents : MonoBehaviour
{
	public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
	public static event Action onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent,
		onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent, onInterstitialAdRewardedEvent;
	public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;

	internal static void PostAvailability(bool available)
	{
		Post(() => Raise(onRewardedVideoAvailabilityChangedEvent, available));
	}
	internal static void PostRewardedVideoShown(IronSourcePlacement placement)
	{
		Post(() => Raise(onRewardedVideoAdOpenedEvent));
		Post(() => Raise(onRewardedVideoAdStartedEvent));
		Post(() => Raise(onRewardedVideoAdEndedEvent));
		Post(() => Raise(onRewardedVideoAdRewardedEvent, placement));
		Post(() => Raise(onRewardedVideoAdClosedEvent));
	}
	internal static void PostInterstitialLoaded(Action setReady)
	{
		Post(() => { setReady(); Raise(onInterstitialAdReadyEvent); });
	}
	internal static void PostInterstitialShowFailed(IronSourceError error)
	{
		Post(() => Raise(onInterstitialAdShowFailedEvent, error));
	}
	internal static void PostInterstitialShown()
	{
		Post(() => Raise(onInterstitialAdOpenedEvent));
		Post(() => Raise(onInterstitialAdShowSucceededEvent));
		Post(() => Raise(onInterstitialAdClosedEvent));
	}

	// Handlers of objects the engine destroyed (e.g. by EngineHost.Reset) are left out.
	static void Raise(Action e)
	{
		if (e == null) return;
		foreach (Action h in e.GetInvocationList())
			if (!(h.Target is UnityEngine.Object o) || o != null) h();
	}
	static void Raise<T>(Action<T> e, T arg)
	{
		if (e == null) return;
		foreach (Action<T> h in e.GetInvocationList())
			if (!(h.Target is UnityEngine.Object o) || o != null) h(arg);
	}

	static void Post(Action raise) { StandInAnswers.Post(raise); }
}
