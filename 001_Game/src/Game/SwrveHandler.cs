/*
 * Connects the game to Swrve through PriroNix.ADV.Swrve, with Init registering callbacks for
 * in-app messages, custom actions and remote resources. When resources arrive while online,
 * OnResourceRetrieved copies the adsConfig attributes into gameConfig, applies the online config
 * and saves gameConfig locally; LoadCachedResources restores that saved copy on a later start.
 * InitOnlineConfigs takes effect at most once per Init, whether the cache or live resources come
 * first, and it sets up IAP and the footer banner. Custom actions from in-app messages are sent to
 * NotificationHandler.ParseDeepLinkData as non-push links.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PriroNix;
using UnityEngine.UI;

namespace Game
{
    public class SwrveHandler
    {
        Main main;
        GameSupport gameSupport;

        GameConfig gameConfig;
        UserData userData;

        /// <summary>
        /// Ensures InitOnlineConfigs applies IAP init and banner visibility only once. Later
        /// resources still update gameConfig but are not reapplied here.
        /// </summary>
        bool onlineConfigInitialized;

        GameConfig cachedGameConfig;
        /// <summary>
        /// Save key shared by LoadCachedResources and SaveCacheConfig.
        /// </summary>
        string cachedGameConfigKey;

        string askPermissionNotificationEvent;

        string channelId;
        string channelName;

        public SwrveHandler ()
        {

        }

        public void Init (Main inMain)
        {
            main = inMain;
            gameSupport = inMain.gameSupport;

            gameConfig = inMain.gameConfig;
            userData = inMain.userData;

            onlineConfigInitialized = false;

            // The same event name is passed to Init and to ShowPushNotifPermission.
            askPermissionNotificationEvent = "gameplay_ready";

            cachedGameConfigKey = "cachedGameConfig";

            channelId = "prironix.channel.id";
            channelName = "prironix";
            PriroNix.ADV.Swrve.Init
            (
                main.gameObject.transform,
                askPermissionNotificationEvent,
                channelId,
                channelName,
                OnInAppMessageShown,
                OnInAppMessageDismissed,
                OnCustomActionPressed,
                OnResourceRetrieved,
                OnResourceUpdated
            );
        }

        public void ShowPushNotifPermission()
        {
            PriroNix.ADV.Swrve.ShowPushNotifPermission(askPermissionNotificationEvent);
        }

        public bool IsOnlineConfigRetrieved()
        {
            return PriroNix.ADV.Swrve.IsOnlineConfigRetrieved();
        }

        public string GetSwrveUserID()
        {
            string answer = PriroNix.ADV.Swrve.GetSwrveUserID();

            // A null or empty id becomes the text "null", so callers always receive a non-empty
            // string.
            if(string.IsNullOrEmpty(answer))
            {
                answer = "null";
            }

            return answer;
        }

        public void LoadCachedResources()
        {
            // Does nothing when no cached config exists. Otherwise it copies the cache into
            // gameConfig and applies the online config.
            cachedGameConfig = PriroNix.ADV.Save.GetData<GameConfig>(cachedGameConfigKey);

            if (cachedGameConfig != null)
            {
                gameConfig.InitFromCachedData(cachedGameConfig);
                InitOnlineConfigs();
            }
        }

        private void OnInAppMessageShown()
        {
            gameSupport.nativeWrapper.ShowAlert("IAM", "IAM Shown");
        }

        private void OnInAppMessageDismissed()
        {
            gameSupport.nativeWrapper.ShowAlert("IAM", "IAM Dismissed");
        }

        private bool OnResourceRetrieved(SwrveUnity.ResourceManager.SwrveResourceManager resource)
        {
            bool ret = false;

            // Returns true only when online with a resource manager. In that case the config is
            // applied and cached even when there is no adsConfig resource.
            if (main.internetAvailable && resource != null)
            {
                // The "adsConfig" resource's attributes, named as AdsConfig's fields, override the
                // ads settings; a missing attribute keeps its value.
                SwrveUnity.ResourceManager.SwrveResource adsResource = GetResourceFrom(resource, "adsConfig");
                if (adsResource != null)
                {
                    AdsConfig adsConfig = gameConfig.adsConfig;
                    adsConfig.footerBannerAdsEnabled = GetValueFor(adsResource, "footerBannerAdsEnabled", adsConfig.footerBannerAdsEnabled);
                    adsConfig.interstitialAdsEnabled = GetValueFor(adsResource, "interstitialAdsEnabled", adsConfig.interstitialAdsEnabled);
                    adsConfig.watchVideoEnabled = GetValueFor(adsResource, "watchVideoEnabled", adsConfig.watchVideoEnabled);
                    // Integer attributes are read directly, with the current value as the default.
                    adsConfig.watchVideoDurationDelay = adsResource.GetAttribute<int>("watchVideoDurationDelay", adsConfig.watchVideoDurationDelay);
                    adsConfig.watchVideoQuantityInOneDay = adsResource.GetAttribute<int>("watchVideoQuantityInOneDay", adsConfig.watchVideoQuantityInOneDay);
                    adsConfig.watchVideoReward = adsResource.GetAttribute<int>("watchVideoReward", adsConfig.watchVideoReward);
                }

                InitOnlineConfigs();

                // Saved after the merge, so the cache holds the updated ads values.
                SaveCacheConfig();

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Also called by OnlineHandler after a new IAP config arrives, so the cache holds both ads
        /// and IAP values.
        /// </summary>
        public void SaveCacheConfig()
        {
            ADV.Save.SetData<GameConfig>(cachedGameConfigKey, gameConfig);
        }

        private void InitOnlineConfigs()
        {
            if (!onlineConfigInitialized)
            {
                gameSupport.iapHandler.InitWithOnlineConfig(gameConfig);

                // The banner is shown only when it is enabled and ads were not removed. If it is
                // enabled but ads were removed, visibility is left unchanged.
                if (gameConfig.adsConfig.footerBannerAdsEnabled)
                {
                    if (!userData.adsRemoved)
                    {
                        gameSupport.adsHandler.SetBannerVisibility(true);
                    }
                }
                else
                {
                    gameSupport.adsHandler.SetBannerVisibility(false);
                }

                onlineConfigInitialized = true;
            }
        }

        private SwrveUnity.ResourceManager.SwrveResource GetResourceFrom(SwrveUnity.ResourceManager.SwrveResourceManager resource, string resourceName)
        {
            return resource.GetResource(resourceName);
        }

        private void OnResourceUpdated(SwrveUnity.ResourceManager.SwrveResourceManager resource)
        {
            if (main.internetAvailable && resource != null)
            {

            }
        }

        private void OnCustomActionPressed(string customAction)
        {
            // false marks the link as coming from an in-app message rather than a push.
            gameSupport.notificationHandler.ParseDeepLinkData(customAction, false);
        }

        private bool GetValueFor(SwrveUnity.ResourceManager.SwrveResource resource, string attributeName, bool defaultValue)
        {
            // The attribute is stored as 0 or 1; the default is defaultValue. Any other stored
            // number reads as false.
            int val = resource.GetAttribute<int>(attributeName, (defaultValue ? 1 : 0));
            return val == 1;
        }

        /// <summary>
        /// Builds a flat JSON object of string pairs. A null or empty dictionary gives an empty
        /// string, not "{}".
        /// </summary>
        private string CreateJsonFromDictionary(Dictionary<string, string> dict)
        {
            if (dict == null)
            {
                return string.Empty;
            }

            if (dict.Count == 0)
            {
                return string.Empty;
            }

            string ret = "{";

            int iter = 0;
            int max = dict.Count;

            foreach (KeyValuePair<string, string> pair in dict)
            {
                ret += "\"" + pair.Key + "\":\"" + pair.Value + "\"";

                ++iter;

                // A comma follows every pair except the last; two entries give {"a":"1","b":"2"}.
                if (iter < max)
                    ret += ",";
            }

            ret.TrimEnd(new char[] { ',' });

            ret += "}";

            return ret;
        }
    }
}
