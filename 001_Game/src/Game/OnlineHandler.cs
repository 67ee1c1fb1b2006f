/*
 * Wraps the PriroNix online service for the game. Init configures it with the cloud-save bucket,
 * the endpoints, a timeout and the OS version, then requests the IAP config at once; Update
 * forwards a once-a-second tick. Each public request method checks main.internetAvailable and
 * issues one call with a private callback. When offline, ServerGetIAPConfig marks the config check
 * as done and every other request method shows the no-internet popup. Callbacks arrive later and
 * write results here (leaderboards), into userData (referral links) or into gameConfig (IAP
 * config).
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PriroNix;

namespace Game
{
	/// <summary>
	/// The server's IAP config array, as the field JsonUtility reads it from.
	/// </summary>
	[System.Serializable]
	public class IAPConfigList
	{
		/// <summary>
		/// The field name must stay items to match the wrapper text built in
		/// OnServerGetIAPConfigFinished.
		/// </summary>
		public IAPConfig[] items;
	}

	public class OnlineHandler
	{
        /// <summary>
        /// These lists are null until the first successful leaderboard fetch. They are replaced
        /// together on success and left unchanged on failure.
        /// </summary>
        public List<LeaderboardItem> globalLeaderboard;
        public List<LeaderboardItem> regionLeaderboard;
        public List<LeaderboardItem> friendLeaderboard;

        /// <summary>
        /// Becomes true once an IAP config attempt ends, whether it succeeded, failed or was
        /// skipped; only Init sets it back to false.
        /// </summary>
        public bool iapConfigCheck;
        /// <summary>
        /// Prevents overlapping IAP config requests. It is set before the request is sent and
        /// cleared in its callback.
        /// </summary>
        public bool retrievingIAPConfig;

        Main main;
        GameSupport gameSupport;
        GameConfig gameConfig;

        UserData userData;

        /// <summary>
        /// Given once to the online layer in Init.
        /// </summary>
        float requestTimeout;
        /// <summary>
        /// Update forwards a tick when dtBuff reaches this value and then resets dtBuff to zero,
        /// dropping any overshoot.
        /// </summary>
        float updateTick;
        float dtBuff;

        /// <summary>
        /// Cloud-save storage location and service endpoint, passed to the online layer only in
        /// Init.
        /// </summary>
        string s3BucketName;
        string s3Endpoint;
        string tortadexEndpoint;

        public OnlineHandler()
		{

		}

        public void Init (Main inMain)
        {
            main = inMain;
            gameSupport = inMain.gameSupport;
            gameConfig = inMain.gameConfig;

            userData = inMain.userData;

            updateTick = 1.0f;
            dtBuff = 0.0f;

            requestTimeout = 60.0f;

            iapConfigCheck = false;
            retrievingIAPConfig = false;

            s3BucketName = "tortadex-www";
            s3Endpoint = "prironix/cloudsave";
            tortadexEndpoint = PriroNix.Config.AppConfig.Instance.GetTortadexEndpoint();
            int osVersion = gameSupport.nativeWrapper.GetOSVersion();

            PriroNix.ADV.Online.Init
            (
                main.gameObject,
                s3BucketName,
                s3Endpoint,
                tortadexEndpoint,
                requestTimeout,
                osVersion
            );

            // Requested right after setup, so iapConfigCheck turns true when this request's
            // callback runs, or at once when offline.
            ServerGetIAPConfig();
        }

        public void Update (float dtSec)
        {
            dtBuff += dtSec;

            if(dtBuff >= updateTick)
            {
                PriroNix.ADV.Online.Update();
                dtBuff = 0f;
            }
        }

        public void UploadCloudSave(string data, string previewData)
        {
            if (main.internetAvailable)
            {
                // Cloud save is keyed by the Facebook user id.
                string userID = GetFBUserID();

                // Because GetFBUserID returns an empty id when logged out, an upload then carries
                // no user id. The result arrives in OnUploadFinished.
                PriroNix.ADV.Online.UploadCloudSave(data, previewData, userID, OnUploadFinished);
            }   
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void DownloadCloudSave()
        {
            if (main.internetAvailable)
            {
                string userID = GetFBUserID();
                // No custom version is passed to the download.
                string customVersion = string.Empty;

                PriroNix.ADV.Online.DownloadCloudSave(userID, customVersion, OnDownloadFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ListCloudDataVersions()
        {
            if (main.internetAvailable)
            {
                string userID = GetFBUserID();
                // Requests at most five saved versions.
                int limit = 5;

                PriroNix.ADV.Online.ListVersions(userID, limit, OnListVersionsFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerGetTime()
        {
            if(main.internetAvailable)
            {
                PriroNix.ADV.Online.ServerGetTime(OnServerGetTimeFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerGetCloudList()
        {
            if(main.internetAvailable)
            {
                string userID = GetFBUserID();
                PriroNix.ADV.Online.ServerGetCloudList(userID, OnServerGetCloudListFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerUpdateCloudSavePreview()
        {
            if (main.internetAvailable)
            {

            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerGetReferralLink()
        {
            if(main.internetAvailable)
            {
                // An empty user id is sent; OnServerGetReferralLinkFinished stores the id the
                // server returns together with the links.
                string userID = string.Empty;
                PriroNix.ADV.Online.ServerGetReferralLink(userID, OnServerGetReferralLinkFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerUpdateReferral()
        {
            if (main.internetAvailable)
            {
                // Sends only when referral ids are stored. With none stored nothing is sent, and
                // unlike the offline case no popup is shown.
                if (!string.IsNullOrEmpty(userData.referralData.referralIds))
                {
                    PriroNix.ADV.Online.ServerUpdateReferral(
                        userData.referralData.referralIds, 
                        userData.referralData.userId, 
                        OnServerUpdateReferralFinished
                    );
                }
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerGetReferralCount(int overrideCount = -1)
        {
            if (main.internetAvailable)
            {
                // overrideCount defaults to -1 and is forwarded unchanged. The request uses the
                // referral user id from userData, not the Facebook id.
                PriroNix.ADV.Online.ServerGetReferralCount(userData.referralData.userId, overrideCount, OnServerGetReferralCountFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerResetReferralCount()
        {
            if (main.internetAvailable)
            {
                PriroNix.ADV.Online.ServerResetReferralCount(userData.referralData.userId, OnServerResetReferralCountFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerIAPSubscriptionStatus(string productId)
        {
            if (main.internetAvailable)
            {
                PriroNix.ADV.Online.ServerIAPSubscriptionStatus(productId, OnServerIAPSubscriptionStatusFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerUpdateIAPReceipt(PriroNix.Transaction.IAPReceiptWrapper receiptWrapper)
        {
            if (main.internetAvailable)
            {
                string userID = GetFBUserID();

                PriroNix.ADV.Online.ServerUpdateIAPReceipt(userID, receiptWrapper, OnServerUpdateIAPReceiptFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerClaimPromoCode(string promoCode)
        {
            if (main.internetAvailable)
            {
                // The promo code is claimed under the referral user id; the result code comes back
                // in OnServerClaimPromoCodeFinished.
                PriroNix.ADV.Online.ServerClaimPromoCode(userData.referralData.userId, promoCode, OnServerClaimPromoCodeFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerGetLeaderboard(int limit)
        {
            if(main.internetAvailable)
            {
                string userID = GetFBUserID();
                // Both leaderboard calls send the device country code along with the Facebook id.
                string countryCode = gameSupport.nativeWrapper.GetCountryCode();

                PriroNix.ADV.Online.ServerGetLeaderboard(userID, countryCode, limit, OnServerGetLeaderboardFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerUpdateLeaderboard(double score)
        {
            if(main.internetAvailable)
            {
                string userID = GetFBUserID();
                string countryCode = gameSupport.nativeWrapper.GetCountryCode();
                // The score is sent with the full name from the Facebook profile.
                string name = gameSupport.fbHandler.GetUserFullName();

                PriroNix.ADV.Online.ServerUpdateLeaderboard(userID, countryCode, score, name, OnServerUpdateLeaderboardFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerGetDailyEvent()
        {
            if (main.internetAvailable)
            {
                string appVersion = Application.version;
                string swrveUserID = gameSupport.swrveHandler.GetSwrveUserID();
                // Daily events are requested per app version, Swrve user id and current language
                // code.
                string languageCode = PriroNix.ADV.Copy.GetCurrentLanguageString();

                PriroNix.ADV.Online.ServerGetDailyEvent(appVersion, swrveUserID, languageCode, OnServerGetDailyEventFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerUpdateDailyEvent(int eventId, long val)
        {
            if (main.internetAvailable)
            {
                string swrveUserID = gameSupport.swrveHandler.GetSwrveUserID();

                PriroNix.ADV.Online.ServerUpdateDailyEvent(eventId, val, swrveUserID, OnServerUpdateDailyEventFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerGetIAPConfig()
        {
            // If a request is already pending, none is started, and iapConfigCheck is set to true
            // at once, just as when offline.
            if (main.internetAvailable && !retrievingIAPConfig)
            {
                retrievingIAPConfig = true;
                string appVersion = Application.version;
                string swrveUserID = gameSupport.swrveHandler.GetSwrveUserID();

                PriroNix.ADV.Online.ServerGetIAPConfig(appVersion, swrveUserID, OnServerGetIAPConfigFinished);
            }
            else
            {
                iapConfigCheck = true;
            }
        }

        public void ServerUpdateGDPRAnalytics()
        {
            if (main.internetAvailable)
            {
                bool gdprEnabled = ADV.GDPR.data.analyticsEnabled;
                string swrveID = gameSupport.swrveHandler.GetSwrveUserID();
                // The install id is sent as the literal text "null".
                string helpshiftInstallID = "null";

                ADV.Online.ServerUpdateGDPRAnalytics(gdprEnabled, swrveID, helpshiftInstallID, OnServerUpdateGDPRAnalyticsFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerUpdateGDPRFacebook()
        {
            if (main.internetAvailable)
            {
                // Sends the stored Facebook consent flag together with the Facebook id, which is
                // empty when logged out.
                bool gdprEnabled = ADV.GDPR.data.facebookEnabled;
                string userID = GetFBUserID();

                ADV.Online.ServerUpdateGDPRFacebook(gdprEnabled, userID, OnServerUpdateGDPRFacebookFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ServerLogError(string version, string errorName, string stackTrace)
        {
            if (main.internetAvailable)
            {
                string userID = GetFBUserID();

                ADV.Online.ServerLogError(userID, version, errorName, stackTrace, OnServerLogErrorFinished);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void ShowWebView(string url)
        {
            if (main.internetAvailable)
            {
                // Three callbacks are registered, but only OnWebViewMessageReceived acts.
                PriroNix.ADV.Online.ShowWebView(url, OnWebViewShouldClose, OnWebViewFinished, OnWebViewMessageReceived);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        private void OnUploadFinished(bool success, string response)
        {
            switch (response)
            {
                default:
                    break;
            }
            
        }

        private void OnDownloadFinished(bool success, string response)
        {
            if (success)
            {

            }
            else
            {

            }
        }

        private void OnListVersionsFinished(bool success, string latestVersion)
        {

        }

        private void OnServerGetTimeFinished(bool success, long time)
        {

        }

        private void OnServerGetCloudListFinished(bool success, List<CloudSaveItem> result)
        {
            if (success)
            {
                int count = result.Count;

                for (int i = 0; i < count; ++i)
                {
                    CloudSaveItem item = result[i];
                }
            }
            else
            {

            }
        }

        private void OnServerGetReferralLinkFinished(bool success, string userId, string[] links)
        {
            if (success)
            {
                // On success the returned id and links are stored in userData; on failure nothing
                // changes.
                userData.SetReferralData(userId, links);
            }
            else
            {
                return;
            }
        }

        private void OnServerUpdateReferralFinished(bool success)
        {
            if (success)
            {
            }
            else
            {
            }
        }

        private void OnServerGetReferralCountFinished(bool success, int installedCount)
        {
            if (success)
            {
            }
            else
            {
            }
        }

        private void OnServerResetReferralCountFinished(bool success)
        {
            if (success)
            {
            }
            else
            {
            }
        }

        private void OnServerIAPSubscriptionStatusFinished(bool success, string message)
        {
            if (success)
            {
                switch(message)
                {
                    default:
                        break;
                }
                
            }
            else
            {
            }
        }

        private void OnServerUpdateIAPReceiptFinished(bool success, string message)
        {
            if (success)
            {
                switch(message)
                {
                    default:
                        break;
                }
            }
            else
            {

            }
        }

        private void OnServerClaimPromoCodeFinished(bool success, int errorCode)
        {
            if (success)
            {
                switch ((PriroNix.Online.Inbox.ClaimPromoCodeResponseCode)errorCode)
                {
                    case PriroNix.Online.Inbox.ClaimPromoCodeResponseCode.UserIdEmpty:

                        break;
                    case PriroNix.Online.Inbox.ClaimPromoCodeResponseCode.AlreadyClaimed:

                        break;
                    case PriroNix.Online.Inbox.ClaimPromoCodeResponseCode.ReachedLimit:

                        break;
                    case PriroNix.Online.Inbox.ClaimPromoCodeResponseCode.InvalidPromoCode:

                        break;
                    case PriroNix.Online.Inbox.ClaimPromoCodeResponseCode.PromoCodeEmpty:

                        break;
                    case PriroNix.Online.Inbox.ClaimPromoCodeResponseCode.Success:

                        break;
                }
            }
        }

        private void OnServerGetLeaderboardFinished(bool success, List<LeaderboardItem> global, List<LeaderboardItem> region, List<LeaderboardItem> friend)
        {
            if(success)
            {
                // The three lists are swapped in as one set from a single response.
                globalLeaderboard = global;
                regionLeaderboard = region;
                friendLeaderboard = friend;
            }
        }

        private void OnServerUpdateLeaderboardFinished(bool success, double score, string name)
        {
            if (success)
            {

            }
        }

        private void OnServerGetDailyEventFinished(bool success, DailyEventItem data)
        {
            if (success)
            {
            }
            else
            {
            }
        }

        private void OnServerUpdateDailyEventFinished(bool success, int eventId, int statusCode)
        {
            if (success)
            {
            }
            else
            {
            }
        }

        private void OnServerGetIAPConfigFinished(bool success, string result)
        {
            if (success)
            {
                // The server answers a top-level JSON array, which JsonUtility cannot read, so it
                // is read as the items field of a wrapper object.
                IAPConfig[] iapConfigs = JsonUtility.FromJson<IAPConfigList>("{\"items\":" + result + "}").items;
                // Replaces the IAP list and saves the whole gameConfig to the cache, so
                // SwrveHandler.LoadCachedResources can restore it on a later start.
                gameConfig.iapConfigs = iapConfigs;

                gameSupport.swrveHandler.SaveCacheConfig();
            }

            // Runs on failure too, so IAP setup goes ahead with whatever iapConfigs gameConfig
            // already holds.
            IAPHandler iapHandler = gameSupport.iapHandler;
            iapHandler.InitWithOnlineConfig(gameConfig);

            // Both flags are updated last, after IAP init, which allows a new request.
            iapConfigCheck = true;
            retrievingIAPConfig = false;
        }

        private void OnServerUpdateGDPRAnalyticsFinished(bool success)
        {
            if (success)
            {

            }
        }

        private void OnServerUpdateGDPRFacebookFinished(bool success)
        {
            if (success)
            {

            }
        }

        private void OnServerLogErrorFinished(bool success, string message)
        {
            if(success)
            {

            }
        }

        private void OnWebViewFinished(UniWebView webView, int statusCode, string url)
        {

        }

        private void OnWebViewShouldClose()
        {
            
        }

        private void OnWebViewMessageReceived(UniWebView webView, UniWebViewMessage message)
        {
            // Closes the web view when a page sends either survey path; all other messages are
            // ignored.
            if (message.Path == "done-survey" || message.Path == "exit-survey")
            {
                PriroNix.ADV.Online.CloseWebView();
            }
        }

        /// <summary>
        /// The profile id while the user is logged in, else an empty id.
        /// </summary>
        private string GetFBUserID()
        {
            return gameSupport.fbHandler.IsLoggedIn() ? gameSupport.fbHandler.profile.userID : string.Empty;
        }


    }
}
