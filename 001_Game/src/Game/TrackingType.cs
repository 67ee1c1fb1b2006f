/*
 * Enumerates tracking events with implicit values counting up from SessionStart = 1, so SessionEnd
 * is 2, Tutorial 21 and TrackingTypeCount 26.
 */
using UnityEngine;

namespace Game
{
    public enum TrackingType
    {
        //Must be in order
        PlayTimeActive = 0,
        SessionStart = 1,
        SessionEnd,
        Retained,
        GameplayReady,
        //Custom hooks
        FirstSession,
        FirstBuyIAP,
        
        InitiatePurchase,
        BuyIAP,
        BuyIAPCancelled,

        RewardedVideoRequest,
        RewardedVideoSuccess,
        RewardedVideoFailed,
        RewardedVideoFailedToPlay,
        RewardedVideoShown,
        RewardedVideoClicked,
        WatchVideo,
        WatchInterstitial,
        
        UnlockLevel,
        AppsflyerRichEvent,
        AppsflyerIAPValid,
        Tutorial,
        /// <summary>
        /// TrackingTypeVirtualCoin (22) and TrackingTypeVirtualCoinCount (25) bracket VirtualCoin1
        /// (23) and VirtualCoin2 (24), so inserting a member above shifts all four.
        /// </summary>
        TrackingTypeVirtualCoin,
        VirtualCoin1,
        VirtualCoin2,
        TrackingTypeVirtualCoinCount,

        /// <summary>
        /// Equals 26, the number of members declared before it.
        /// </summary>
        TrackingTypeCount,
    }
}
