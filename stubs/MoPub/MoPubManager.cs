// Stand-in for the MoPub ads SDK's event hub (MoPubManager): the SDK's events, raised from a
// MonoBehaviour's Update a frame after the call that causes them, as the phone's native side
// answers later.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubManager : MonoBehaviour
{
    /// <summary>
    /// None of OnAdFailedEvent, OnAdClickedEvent, OnAdExpandedEvent, OnAdCollapsedEvent, the
    /// interstitial expired and clicked events, or the rewarded-video failed, expired, clicked and
    /// leaving-application events is raised in this stub, unlike the SDK, which raises each from
    /// its native callback.
    /// </summary>
    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent;
    public static event Action<string> OnAdExpandedEvent;
    public static event Action<string> OnAdCollapsedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;

    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string> OnRewardedVideoClickedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoLeavingApplicationEvent;

    private static readonly List<Action> queue = new List<Action>();
    private static MoPubManager instance;

    /// <summary>Raises, in order, the events waiting now (those they cause wait for the next frame).</summary>
    private void Update()
    {
        Action[] due = queue.ToArray();
        queue.Clear();
        foreach (Action a in due)
        {
            a();
        }
    }

    internal static void Later(Action raise)
    {
        queue.Add(raise);
        if (instance == null)
        {
            instance = new GameObject("MoPubManager").AddComponent<MoPubManager>();
        }
    }

    internal static void BannerLoaded(string adUnitId)
    {
        // The banner height is always 50 in this stub, unlike the SDK, which passes the loaded
        // banner's height.
        OnAdLoadedEvent?.Invoke(adUnitId, 50f);
    }

    internal static void InterstitialLoaded(string adUnitId)
    {
        OnInterstitialLoadedEvent?.Invoke(adUnitId);
    }

    internal static void InterstitialShown(string adUnitId)
    {
        OnInterstitialShownEvent?.Invoke(adUnitId);
    }

    internal static void InterstitialDismissed(string adUnitId)
    {
        OnInterstitialDismissedEvent?.Invoke(adUnitId);
    }

    internal static void InterstitialFailed(string adUnitId, string error)
    {
        OnInterstitialFailedEvent?.Invoke(adUnitId, error);
    }

    internal static void RewardedVideoLoaded(string adUnitId)
    {
        OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
    }

    internal static void RewardedVideoShown(string adUnitId)
    {
        OnRewardedVideoShownEvent?.Invoke(adUnitId);
    }

    internal static void RewardedVideoFailedToPlay(string adUnitId, string error)
    {
        OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, error);
    }

    internal static void RewardedVideoReceivedReward(string adUnitId, string label, float amount)
    {
        OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount);
    }

    internal static void RewardedVideoClosed(string adUnitId)
    {
        OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    }
}
