// Stand-in for the MoPub ads SDK's calls (MoPubAndroid, and MoPub over it): loads succeed; a shown
// interstitial fires shown then dismissed; a shown rewarded video plays to its end: it fires shown,
// its received-reward event, then closed (closed without the reward when a test has set
// MoPub.CloseNextVideoEarly). Each event comes a frame after its cause (see MoPubManager). Every
// call is recorded in Calls.
using System.Collections.Generic;
using UnityEngine;

public class MoPubAndroid : MoPubBase
{
    /// <summary>Test switch: the user closes the next rewarded video shown before its end (then it turns off).</summary>
    public static bool CloseNextVideoEarly;
    public static string RewardLabel = "reward";
    public static float RewardAmount = 1f;

    /// <summary>Every call made, in order, as "Method adUnitId [argument]".</summary>
    public static readonly List<string> Calls = new List<string>();
    public static bool BannerVisible;

    private static readonly HashSet<string> loaded = new HashSet<string>();

    public static class PartnerApi
    {
        public static bool ConsentGranted;

        public static void GrantConsent()
        {
            ConsentGranted = true;
            Record("GrantConsent", "");
        }

        public static void RevokeConsent()
        {
            ConsentGranted = false;
            Record("RevokeConsent", "");
        }
    }

    public static void InitializeSdk(SdkConfiguration configuration)
    {
        Record("InitializeSdk", configuration != null ? configuration.AdUnitId : "");
    }

    public static void LoadBannerPluginsForAdUnit(string adUnitId)
    {
        Record("LoadBannerPluginsForAdUnit", adUnitId);
    }

    public static void LoadInterstitialPluginsForAdUnit(string adUnitId)
    {
        Record("LoadInterstitialPluginsForAdUnit", adUnitId);
    }

    public static void LoadRewardedVideoPluginsForAdUnit(string adUnitId)
    {
        Record("LoadRewardedVideoPluginsForAdUnit", adUnitId);
    }

    /// <summary>The banner loads and shows.</summary>
    public static void CreateBanner(string adUnitId, AdPosition position)
    {
        Record("CreateBanner", adUnitId + " " + position);
        BannerVisible = true;
        MoPubManager.Later(() => MoPubManager.BannerLoaded(adUnitId));
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        Record("ShowBanner", adUnitId + " " + shouldShow);
        BannerVisible = shouldShow;
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords, string userDataKeywords)
    {
        Record("RequestInterstitialAd", adUnitId);
        MoPubManager.Later(() =>
        {
            loaded.Add(adUnitId);
            MoPubManager.InterstitialLoaded(adUnitId);
        });
    }

    /// <summary>A loaded ad fires shown, then dismissed a frame later; an unloaded one fails.</summary>
    public static void ShowInterstitialAd(string adUnitId)
    {
        Record("ShowInterstitialAd", adUnitId);
        if (!loaded.Remove(adUnitId))
        {
            MoPubManager.Later(() => MoPubManager.InterstitialFailed(adUnitId, "no ad loaded"));
            return;
        }
        MoPubManager.Later(() =>
        {
            MoPubManager.InterstitialShown(adUnitId);
            MoPubManager.Later(() => MoPubManager.InterstitialDismissed(adUnitId));
        });
    }

    public static void RequestRewardedVideo(string adUnitId, List<MediationSetting> mediationSettings, string keywords, string userDataKeywords, double latitude, double longitude, string customerId)
    {
        Record("RequestRewardedVideo", adUnitId);
        MoPubManager.Later(() =>
        {
            loaded.Add(adUnitId);
            MoPubManager.RewardedVideoLoaded(adUnitId);
        });
    }

    /// <summary>A loaded video fires shown; a frame later the reward (unless CloseNextVideoEarly is
    /// set) and closed. An unloaded one fails to play.</summary>
    public static void ShowRewardedVideo(string adUnitId, string customData)
    {
        Record("ShowRewardedVideo", adUnitId);
        if (!loaded.Remove(adUnitId))
        {
            MoPubManager.Later(() => MoPubManager.RewardedVideoFailedToPlay(adUnitId, "no ad loaded"));
            return;
        }
        MoPubManager.Later(() =>
        {
            MoPubManager.RewardedVideoShown(adUnitId);
            MoPubManager.Later(() =>
            {
                if (!CloseNextVideoEarly)
                {
                    Record("RewardGranted", adUnitId + " " + RewardLabel + " " + RewardAmount);
                    MoPubManager.RewardedVideoReceivedReward(adUnitId, RewardLabel, RewardAmount);
                }
                CloseNextVideoEarly = false;
                MoPubManager.RewardedVideoClosed(adUnitId);
            });
        });
    }

    private static void Record(string method, string detail)
    {
        string call = method + " " + detail;
        Calls.Add(call);
        Debug.Log("[MoPub] " + call);
    }
}

/// <summary>The SDK's face for every platform; here the Android one.</summary>
public class MoPub : MoPubAndroid
{
}
