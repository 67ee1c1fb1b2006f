/*
 * Wraps the ADV.Ads layer for the game. Init wires the tracking callbacks and sets a 30-second
 * reload period. InitAds later reads the ads config and the user's ads-removed flag to decide
 * which ad kinds to enable. Update reloads interstitial and rewarded video ads each time that
 * period passes. The show methods check availability before asking the ads layer to present an ad,
 * and the show, failure and load-complete callbacks report events to the tracking handler. Init
 * must run before InitAds, which reads the config and user data that Init stores.
 */
using PriroNix;
using PriroNix.Advertising;

namespace Game
{
    public class AdsHandler
    {
        DebugHandler debugHandler;
        GameSupport gameSupport;
        UserData userData;
        GameConfig gameConfig;
        TrackingHandler trackingHandler;

        /// <summary>
        /// InitAds sets these from the config; until then Update reloads nothing. Unlike the
        /// banner, they ignore the user's ads-removed flag.
        /// </summary>
        bool withInterstitial = false;
        bool withRewardedVideo = false;

        /// <summary>
        /// Seconds counted since the last reload; Update compares this with requestTimeLimit.
        /// </summary>
        float dtBuff = 0;
        float requestTimeLimit = 0;

        public AdsHandler()
        {
        }

        public void Init(Main inMain)
        {
            debugHandler = inMain.debugHandler;
            gameSupport = inMain.gameSupport;
            gameConfig = inMain.gameConfig;
            userData = inMain.userData;
            trackingHandler = inMain.gameSupport.trackingHandler;

            dtBuff = 0;
            // Reload period in seconds. Update loads the enabled ad kinds again once 30 seconds
            // have built up.
            requestTimeLimit = 30;

            ADV.Ads.Init(OnRewardedVideoRequested, OnRewardedVideoClicked, OnAdsComplete);
        }

        public void InitAds()
        {
            AdsConfig adsConfig = gameConfig.adsConfig;
            bool isAdsRemoved = userData.adsRemoved;
            // The ads-removed flag suppresses only the banner. Example: with adsRemoved true and
            // the footer banner enabled in config, enableBanner is false, while interstitial and
            // rewarded video still follow the config.
            bool enableBanner = !isAdsRemoved && adsConfig.footerBannerAdsEnabled;
            withInterstitial = adsConfig.interstitialAdsEnabled;
            withRewardedVideo = adsConfig.watchVideoEnabled;

            ADV.Ads.InitAds(enableBanner, withInterstitial, withRewardedVideo);
        }

        public void Update(float dtSec)
        {
            dtBuff += dtSec;
            // Example: with dtSec near 0.0167 (60 frames per second), about 1800 frames pass
            // before a reload. The buffer then resets to 0 and does not carry the overshoot.
            if (dtBuff >= requestTimeLimit)
            {
                if (withInterstitial)
                    ADV.Ads.LoadAds(AdsType.AdsInterstitial);

                if (withRewardedVideo)
                    ADV.Ads.LoadAds(AdsType.AdsRewardedVideo);

                dtBuff = 0;
            }
        }

        public bool IsShowingAds()
        {
            return ADV.Ads.showingAds;
        }

        /// <summary>
        /// Any type without a case here, such as AdsCount, falls to default and reports false.
        /// </summary>
        public bool IsAdsAvailable(AdsType type)
        {
            bool ret = false;
            switch (type)
            {
                case AdsType.AdsBanner:
                    ret = ADV.Ads.banner.available;
                    break;
                case AdsType.AdsInterstitial:
                    ret = ADV.Ads.interstitial.available;
                    break;
                case AdsType.AdsRewardedVideo:
                    ret = ADV.Ads.rewardedVideo.available;
                    break;
                default:
                    break;
            }

            return ret;
        }

        public void SetBannerVisibility(bool val)
        {
            ADV.Ads.SetBannerVisibility(val);
        }

        public void ShowInterstitial()
        {
            // Both the ads layer's availability and the debug handler's flag must be true.
            // Otherwise the call does nothing and no callback fires.
            bool doShow = IsAdsAvailable(AdsType.AdsInterstitial) && debugHandler.DEBUGShouldShowInterstitial;
            if (doShow)
            {
                ADV.Ads.ShowInterstitialAd(OnInterstitialShown, OnInterstitialDismissed);
            }
        }

        public void ShowRewardedVideo()
        {
            // If no rewarded video is loaded, nothing is shown and none of the four callbacks run,
            // so the caller gets no signal that the ad was skipped.
            if (IsAdsAvailable(AdsType.AdsRewardedVideo))
            {
                ADV.Ads.ShowRewardedVideo(OnRewardedVideoShown, OnRewardedVideoReceivedReward, OnRewardedVideoClosed, OnRewardedVideoFailedToPlay);
            }
        }

        #region private function

        void OnInterstitialShown(string adUnitId)
        {
            trackingHandler.TrackWatchAds(TrackingType.WatchInterstitial, 0);
        }

        void OnInterstitialDismissed(string adUnitId)
        {
        }

        void OnRewardedVideoRequested(string adUnitId)
        {
            trackingHandler.TrackEvent(TrackingType.RewardedVideoRequest, string.Empty);
        }

        void OnRewardedVideoClicked(string adUnitId)
        {
            trackingHandler.TrackEvent(TrackingType.RewardedVideoClicked, string.Empty);
        }

        void OnRewardedVideoShown(string adUnitId)
        {
            trackingHandler.TrackEvent(TrackingType.RewardedVideoShown, string.Empty);
            trackingHandler.TrackWatchAds(TrackingType.WatchVideo, 0);

        }

        void OnRewardedVideoReceivedReward(string currencyType, float amount)
        {
        }

        void OnRewardedVideoClosed(string adUnitId)
        {
        }

        /// <summary>
        /// Requests a new load at once instead of waiting for the next Update period, then records
        /// the failure.
        /// </summary>
        void OnRewardedVideoFailedToPlay(string errorMsg)
        {
            ADV.Ads.LoadAds(AdsType.AdsRewardedVideo);
            trackingHandler.TrackEvent(TrackingType.RewardedVideoFailedToPlay, string.Empty);
        }

        /// <summary>
        /// Receives load results from the ads layer. Only rewarded video loads are tracked, as
        /// success or failure according to the loaded flag.
        /// </summary>
        void OnAdsComplete(bool loaded, AdsType adsType)
        {
            switch (adsType)
            {
                case AdsType.AdsBanner:
                    break;
                case AdsType.AdsInterstitial:
                    break;
                case AdsType.AdsRewardedVideo:
                    if (loaded)
                        trackingHandler.TrackEvent(TrackingType.RewardedVideoSuccess, string.Empty);
                    else
                        trackingHandler.TrackEvent(TrackingType.RewardedVideoFailed, string.Empty);

                    break;
                case AdsType.AdsCount:
                    break;
                default:
                    break;
            }
        }

        void OnOfferwallReceivedReward(int val)
        {
            string msg = string.Format("Offerwall received reward " + val);

            // Shows the reward value in a native alert; nothing is credited to the user here.
            gameSupport.nativeWrapper.ShowAlert("Offerwall", msg);
        }

        #endregion private function
    }
}
