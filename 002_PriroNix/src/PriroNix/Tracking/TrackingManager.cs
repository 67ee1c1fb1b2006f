/*
 * Sets up and fronts the app's analytics, attribution, crash reporting and support SDKs through
 * one lazily created shared instance. Init must run first: it creates the dictionaries the other
 * methods reuse, hooks the Unity log stream, subscribes the AppsFlyer callbacks before starting
 * AppsFlyer, and installs Helpshift before logging in. Each Track method does nothing unless
 * AppConfig.Instance.isTrackingEnabled is true. Receipt validation is a round trip:
 * TrackAppsflyerIAPValidation queues the product ID and sends the receipt, and the AppsFlyer
 * callbacks later take an ID off that queue and report the result as valid or invalid. The
 * Helpshift calls and the log handler share one config map guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using Helpshift;
using Fabric.Crashlytics;
using Fabric.Answers;
using PriroNix.Config;
using PriroNix.Transaction;

namespace PriroNix.Tracking
{
    public class TrackingManager
    {
        // Appsflyer
        private OnReceivedConversionData onReceivedConversionData;

        // AppsFlyer registration params
        private Dictionary<string, string> iapPayload;
        // To properly track IAP purchases with AppsFlyer, we keep a queue to save IAP validations
        // That way we can track a queue of valid/invalid IAPs in the proper order
        public List<string> toValidateIAPIds;

        // Helpshift
        private Dictionary<string, object> helpshiftConfigMap;
        /// <summary>
        /// Custom issue fields keyed by field name, each value a two-element array of a type tag
        /// and a value; this same instance is stored in helpshiftConfigMap under
        /// hs-custom-issue-field, so clearing it also empties that entry.
        /// </summary>
        private Dictionary<string, string[]> helpshiftCustomIssueFields;
        private HelpshiftSdk helpshift;

        // to ensure all items, IAP etc are setup before anything awesome happens
        private bool initialized = false;

        // Singleton
        private static TrackingManager _instance = null;
        /// <summary>
        /// Created on first access without any locking; the constructor does no setup, so Init must
        /// still be called before the other methods.
        /// </summary>
        public static TrackingManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TrackingManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Call once: a second call adds the log handler and every AppsFlyer callback again, so
        /// each event would then be handled twice.
        /// </summary>
        public void Init(Transform parentTransform, OnReceivedConversionData inOnReceivedConversionData)
        {
            // Store the callback
            onReceivedConversionData = inOnReceivedConversionData;

            // setup params to avoid garbage creation and fragmentation
            iapPayload = new Dictionary<string, string>();

            helpshiftConfigMap = new Dictionary<string, object>();
            // Contact Us is offered only after FAQs are viewed; SetConfigMap and ErrorHandler
            // later add their keys to this same map.
            helpshiftConfigMap.Add("enableContactUs", "after_viewing_faqs");

            helpshiftCustomIssueFields = new Dictionary<string, string[]>();

            // queue to keep track of what product we're trying to validate for validation verification
            toValidateIAPIds = new List<string>();

            // The threaded log event can fire off the main thread, so ErrorHandler and the
            // Helpshift calls lock the Helpshift dictionaries.
            Application.logMessageReceivedThreaded += ErrorHandler;

            // Fabric and Crashlytics prefabs are cloned under parentTransform and Fabric is
            // started only with GDPR analytics consent; without consent AppsFlyer device tracking
            // is also disabled below.
            if (ADV.GDPR.data.analyticsEnabled) {
                var fabricPrefab              = ADV.Prefab.GetClone("__Plugin/Fabric/FabricPrefab", parentTransform, string.Empty);
                var crashlyticsPrefab         = ADV.Prefab.GetClone("__Plugin/Fabric/CrashlyticsPrefab", parentTransform, string.Empty);
                Fabric.Runtime.Fabric.Initialize();
            }

            // The object's name matches the string passed to loadConversionData and
            // createValidateInAppListener below; the handlers are static events subscribed before
            // AppsFlyer is started.
            AppsFlyerTrackerCallbacks callback = new GameObject("AppsFlyerTrackerCallbacks", typeof(AppsFlyerTrackerCallbacks)).GetComponent<AppsFlyerTrackerCallbacks>();
            AppsFlyerTrackerCallbacks.onReceiveConversionData += OnConversionDataReceived;
            AppsFlyerTrackerCallbacks.onReceiveConversionDataWithError += OnConversionDataReceivedWithError;
            AppsFlyerTrackerCallbacks.onFinishValidateReceipt += OnFinishValidateReceipt;
            AppsFlyerTrackerCallbacks.onFinishValidateReceiptWithError += OnFinishValidateReceiptWithError;
            AppsFlyerTrackerCallbacks.onOpenAttribution += OnOpenAttribution;
            AppsFlyerTrackerCallbacks.onOpenAttributionFailure += OnOpenAttributionFailure;
            AppsFlyerTrackerCallbacks.onIAPBillingSuccess += OnIAPBillingSuccess;
            AppsFlyerTrackerCallbacks.onIAPBillingFailure += OnIAPBillingFailure;

            AppsFlyer.setDeviceTrackingDisabled(!ADV.GDPR.data.analyticsEnabled);

            AppsFlyer.setIsDebug(AppConfig.Instance.isAppsFlyerDebug);
            string key = AppConfig.Instance.GetAppsflyerDevKey();

            AppsFlyer.setAppID(AppConfig.Instance.GetAppsFlyerAppId());
            // The debug flag and app ID are set before init starts the SDK with the dev key.
            AppsFlyer.init(key);

            // Sets the GCM sender ID from AppConfig.
            RegisterUninstall(null);
            AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
            // Names the success and failure methods on the callbacks object that receive in-app
            // validation results.
            AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");

            // Helpshift setup
            helpshift = HelpshiftSdk.getInstance();

            Dictionary<string, object> config = new Dictionary<string, object>();
            config.Add("notificationIcon", "notify_icon_small");
            config.Add("enableLogging", "yes");

            // Installs Helpshift with the AppConfig credentials, a small notification icon and
            // logging turned on.
            helpshift.install(
                AppConfig.Instance.GetHelpshiftApiKey(),
                AppConfig.Instance.GetHelpshiftDomainName(),
                AppConfig.Instance.GetHelpshiftAppId(),
                config
            );

            // Register all our delegates
            helpshift.registerDelegates();

            //The login function must be called after the HelpshiftSdk install, if the API is enabled. 
            //Even if at that time you don’t have the proper user credentials, 
            //you can call login again later with the proper data once you have it.
            helpshift.login(SystemInfo.deviceUniqueIdentifier, string.Empty, string.Empty);

            // Set last, after every SDK has been set up.
            initialized = true;
        }

        /// <summary>
        /// Gives AppsFlyer and Crashlytics the same user ID so reports from both can be matched;
        /// this runs whatever isTrackingEnabled says.
        /// </summary>
        public void SetCustomerID(string userId)
        {
            AppsFlyer.setCustomerUserID(userId);
            Crashlytics.SetUserIdentifier(userId);
        }

        /// <summary>
        /// Subscribed to logMessageReceivedThreaded, so it can run on any thread. Errors go to
        /// Crashlytics as custom exceptions; exceptions are only stored as Helpshift issue fields,
        /// replacing earlier ones, and reach Helpshift with the next ShowFAQs, ShowConversations or
        /// UpdateHelpshiftMetaData call. Other log types are ignored.
        /// </summary>
        private void ErrorHandler(string condition, string stackTrace, LogType type)
        {
            switch (type)
            {
                case LogType.Error:
                    Crashlytics.RecordCustomException("Unity Log Error", condition, stackTrace);
                    break;

                case LogType.Exception:
                    // Locks the same object the Helpshift methods lock, so a threaded log cannot
                    // change the fields while one of them reads the map.
                    lock (helpshiftConfigMap)
                    {
                        // attach a custom field to all issues for tracking
                        helpshiftCustomIssueFields["exception"] = new string[] { "sl", condition };
                        helpshiftCustomIssueFields["stack_trace"] = new string[] { "ml", stackTrace };
                        helpshiftConfigMap["hs-custom-issue-field"] = helpshiftCustomIssueFields;
                    }
                    break;

                default:
                    break;
            }
        }

        /* Swrve Start *************************************************/

        public void TrackSwrveEvent(string eventName)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                SwrveComponent.Instance.SDK.NamedEvent(eventName, null);
            }
        }

        /// <summary>
        /// Passes payload to Swrve along with the event; payload must be non-null because its Count
        /// is read before the loop.
        /// </summary>
        public void TrackSwrveEvent(string eventName, Dictionary<string, string> payload)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("{");
                var count = 0;
                var size = payload.Count;
                foreach (KeyValuePair<string, string> kvp in payload)
                {
                    count++;

                    sb.AppendFormat("\"{0}\":\"{1}\"", kvp.Key, kvp.Value);

                    if (count != size)
                    {
                        sb.Append(",");
                    }
                }

                sb.Append("}");
                SwrveComponent.Instance.SDK.NamedEvent(eventName, payload);
            }
        }

        /// <summary>
        /// Sends each name as a separate event with no payload, in array order; an empty array
        /// sends nothing.
        /// </summary>
        public void TrackSwrveEvent(params string[] eventNames)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                for (int i = 0; i < eventNames.Length; i++)
                {
                    SwrveComponent.Instance.SDK.NamedEvent(eventNames[i], null);
                }
            }
        }

        /// <summary>
        /// Records a purchase of itemUID paid in currency, passing cost and quantity straight to
        /// Swrve's Purchase call.
        /// </summary>
        public void TrackSwrveVirtualItem(string itemUID, string currency, int cost, int quantity)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                SwrveComponent.Instance.SDK.Purchase(itemUID, currency, cost, quantity);
            }
        }

        /// <summary>
        /// Single-reward form: one currency and its amount are packed into IapRewards. With
        /// validateIAP the receipt payload is parsed as a Google Play receipt and its json and
        /// signature go to Swrve, with no quantity; otherwise the plain Iap call carries quantity.
        /// </summary>
        public void TrackIAP(bool validateIAP, int quantity, IAPTransaction transaction, string rewardsCurrency, long rewardsCurrencyAmmount)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                IapRewards rewards = new IapRewards(rewardsCurrency, rewardsCurrencyAmmount);

                if (validateIAP)
                {
                    ReceiptData receiptData = transaction.receiptData;
                    GooglePlayReceiptPayload payload = 
                        JsonUtility.FromJson<GooglePlayReceiptPayload>(receiptData.Payload);

                    SwrveComponent.Instance.SDK.IapGooglePlay(transaction.productID, (double)transaction.productPrice, 
                        transaction.currency, rewards, payload.json, payload.signature);
                }
                else
                {
                    SwrveComponent.Instance.SDK.Iap(quantity, transaction.productID, (double)transaction.productPrice, 
                        transaction.currency, rewards);
                }
            }
        }

        /// <summary>
        /// Sends the same names and amounts either as currency rewards or as item rewards, as
        /// isRewardsCurrency picks, through the overload with optional arrays.
        /// </summary>
        public void TrackIAP(bool validateIAP, int quantity, IAPTransaction iapTransaction, string[] rewards, 
            long[] rewardsAmount, bool isRewardsCurrency)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                if (isRewardsCurrency)
                {
                    TrackIAP(validateIAP, quantity, iapTransaction, rewards, rewardsAmount, null, null);
                }
                else
                {
                    TrackIAP(validateIAP, quantity, iapTransaction, null, null, rewards, rewardsAmount);
                }
            }
        }

        /// <summary>
        /// Builds IapRewards from parallel name and amount arrays; a pair is used only when both
        /// arrays are non-null, and each amount array must be at least as long as its name array or
        /// indexing throws. Example: rewardsCurrency {"gold","gems"} with amounts {100, 5} adds
        /// gold 100, then gems 5. The validateIAP branches match the single-reward overload.
        /// </summary>
        public void TrackIAP(bool validateIAP, int quantity, IAPTransaction transaction, 
            string[] rewardsCurrency = null, long[] rewardsCurrencyAmount = null, 
            string[] rewardsItem = null, long[] rewardsItemAmount = null)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                IapRewards rewards = new IapRewards();

                if (rewardsCurrency != null && rewardsCurrencyAmount != null)
                {
                    int rewardsCurrencyLength = rewardsCurrency.Length;
                    for (int i=0;i< rewardsCurrencyLength; i++)
                    {
                        rewards.AddCurrency(rewardsCurrency[i], rewardsCurrencyAmount[i]);
                    }
                }
                if (rewardsItem != null && rewardsItemAmount != null)
                {
                    int rewardsItemLength = rewardsItem.Length;
                    for (int i = 0; i < rewardsItemLength; i++)
                    {
                        rewards.AddItem(rewardsItem[i], rewardsItemAmount[i]);
                    }
                }

                if (validateIAP)
                {
                    GooglePlayReceiptPayload payload =
                        JsonUtility.FromJson<GooglePlayReceiptPayload>(transaction.receiptData.Payload);
                    SwrveComponent.Instance.SDK.IapGooglePlay(transaction.productID, (double)transaction.productPrice,
                        transaction.currency, rewards, payload.json, payload.signature);
                }
                else
                {
                    SwrveComponent.Instance.SDK.Iap(quantity, transaction.productID, (double)transaction.productPrice,
                        transaction.currency, rewards);
                }
            }
        }

        /* Swrve End *************************************************/

        /* Appsflyer Start *************************************************/

        public string GetAppsflyerID()
        {
            return AppsFlyer.getAppsFlyerId();
        }

        public void AppsflyerSetCurrencyCode(string currencyCode)
        {
            AppsFlyer.setCurrencyCode(currencyCode);
        }

        /// <summary>
        /// Starts an asynchronous receipt check. The product ID is queued first so the failure
        /// callbacks, which get no product ID, can name it later. The receipt goes out with the
        /// Google billing key, price string "0" and an empty extra-parameter map, and the result
        /// comes back through the AppsFlyer callbacks.
        /// </summary>
        public void TrackAppsflyerIAPValidation(IAPTransaction iapTransaction)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                // IAP is being validated add it to the queue
                toValidateIAPIds.Add(iapTransaction.productID);

                ReceiptData receiptData = iapTransaction.receiptData;
                GooglePlayReceiptPayload payload = JsonUtility.FromJson<GooglePlayReceiptPayload>(receiptData.Payload);

                AppsFlyer.validateReceipt(AppConfig.Instance.GetGoogleBillingKey(), 
                    payload.json, payload.signature, "0", iapTransaction.currency, new Dictionary<string, string>());
            }
        }

        /// <summary>
        /// Drops the product's ID from the queue, then reports success three ways: a Swrve event
        /// such as appsflyer_IAP_gems_valid carrying IAPID, a Facebook purchase log with the price
        /// and currency from ADV.IAP, and an AppsFlyer rich event named by the product ID with
        /// currency, revenue and a quantity of 1.
        /// </summary>
        public void TrackAppsflyerIAPValid(string productID)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                // IAP validation was successful remove it from the queue
                if (toValidateIAPIds.Count > 0)
                {
                    // List.Remove drops only the first occurrence, so a product queued twice stays
                    // in the queue once.
                    if (toValidateIAPIds.Contains(productID))
                    {
                        toValidateIAPIds.Remove(productID);
                    }
                }

                string eventName = string.Format("appsflyer_IAP_{0}_valid", productID);

                iapPayload.Clear();
                iapPayload.Add("IAPID", productID);

                string currencyCode = ADV.IAP.GetCurrencyCode(productID);
                decimal revenue = ADV.IAP.GetPrice(productID);

                TrackSwrveEvent(eventName, iapPayload);
                ADV.Facebook.LogPurchase(productID, revenue, currencyCode);

                // track as a purchase event
                AppsflyerSetCurrencyCode(currencyCode);

                // The same dictionary is refilled for AppsFlyer after the Swrve event has been
                // sent.
                iapPayload.Clear();
                iapPayload["af_currency"] = currencyCode;
                // Revenue is written with a point whatever the device's culture, e.g. "4.99".
                iapPayload["af_revenue"] = revenue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                iapPayload["af_quantity"] = "1";
                TrackAppsflyerRichEvent(productID, iapPayload);
            }
        }

        /// <summary>
        /// The failure text carries no product ID, so the oldest queued ID is taken. Example: the
        /// queue [gems, gold] reports gems and leaves [gold]; an empty queue reports Unknown
        /// Product.
        /// </summary>
        public void TrackAppsflyerIAPInvalid(string errorDesc)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                // IAP validation failed remove it from the queue
                string productID = "Unknown Product";
                if (toValidateIAPIds.Count > 0)
                {
                    productID = toValidateIAPIds[0];
                    toValidateIAPIds.RemoveAt(0);
                }

                string eventName = string.Format("appsflyer_IAP_{0}_invalid", productID);

                iapPayload.Clear();
                iapPayload.Add("IAPID", productID);
                iapPayload.Add("errorDescription", errorDesc);

                TrackSwrveEvent(eventName, iapPayload);
            }
        }
        // Track rich events
        public void TrackAppsflyerRichEvent(string eventName, Dictionary<string, string> richEvent)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                AppsFlyer.trackRichEvent(eventName, richEvent);
            }
        }

        /* Appsflyer End *************************************************/

        public void TrackFacebookEvent(string eventName, Dictionary<string, string> parameters)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                // LogAppEvent takes object values, so the string map is copied into a new
                // dictionary; parameters must not be null. No value to sum is sent.
                var dict = parameters.ToDictionary(pair => pair.Key, pair => (object)pair.Value);
                Facebook.Unity.FB.LogAppEvent(eventName, null, dict);
            }
        }

        /// <summary>
        /// Same conversion as TrackFacebookEvent, with val sent as the event's value to sum.
        /// </summary>
        public void TrackFacebookEventWithVal(string eventName, float val, Dictionary<string, string> parameters)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                var dict = parameters.ToDictionary(pair => pair.Key, pair => (object)pair.Value);
                Facebook.Unity.FB.LogAppEvent(eventName, val, dict);
            }
        }

        /// <summary>
        /// Sets the AppsFlyer GCM project number from AppConfig; Init calls this with null.
        /// </summary>
        public void RegisterUninstall(byte[] token)
        {
            AppsFlyer.setGCMProjectNumber(AppConfig.Instance.GetGCMSenderID());
        }

        /// <summary>
        /// Test hook that sends a non-fatal report to Crashlytics.
        /// </summary>
        public void TestException()
        {
            Crashlytics.ThrowNonFatal();
        }

        /// <summary>
        /// Test hook that makes Crashlytics crash the app.
        /// </summary>
        public void TestCrash()
        {
            Crashlytics.Crash();
        }

        /* Helpshift Start *************************************************/

        public void RegisterHelpshiftNotification(string pushToken)
        {
            // helpshift is assigned in Init, so this needs Init to have run.
            helpshift.registerDeviceToken(pushToken);
        }

        /// <summary>
        /// Refreshes the paid flag and custom metadata and sends the whole config map; unlike the
        /// show calls it keeps any stored exception fields.
        /// </summary>
        public void UpdateHelpshiftMetaData(Dictionary<string, object> customMap, bool paidUser)
        {
            lock (helpshiftConfigMap)
            {
                SetConfigMap(customMap, paidUser);
                helpshift.updateMetaData(helpshiftConfigMap);
            }
        }

        /// <summary>
        /// Shows FAQs with the current fields, then clears the issue fields so a stored exception
        /// goes out with this one screen only; the next SetConfigMap adds paid_user back.
        /// </summary>
        public void ShowFAQs(Dictionary<string, object> customMap, bool paidUser)
        {
            lock (helpshiftConfigMap)
            {
                SetConfigMap(customMap, paidUser);
                helpshift.showFAQs(helpshiftConfigMap);
                helpshiftCustomIssueFields.Clear();
            }
        }

        /// <summary>
        /// Works like ShowFAQs but opens a conversation.
        /// </summary>
        public void ShowConversations(Dictionary<string, object> customMap, bool paidUser)
        {            
            lock (helpshiftConfigMap)
            {
                SetConfigMap(customMap, paidUser);
                helpshift.showConversation(helpshiftConfigMap);
                helpshiftCustomIssueFields.Clear();
            }
        }

        /// <summary>
        /// Must run inside the helpshiftConfigMap lock, as all its callers do. Writes paid_user
        /// into the shared field map and points hs-custom-issue-field at it; customMap replaces any
        /// earlier metadata.
        /// </summary>
        private void SetConfigMap(Dictionary<string, object> customMap, bool paidUser)
        {
            // attach a custom field to all issues
            helpshiftCustomIssueFields["paid_user"] = new string[] { "b", paidUser ? "true" : "false" };
            helpshiftConfigMap["hs-custom-issue-field"] = helpshiftCustomIssueFields;
            helpshiftConfigMap["hs-custom-metadata"] = customMap;
        }

        /* Helpshift End *************************************************/

        private void OnConversionDataReceived(string conversionData)
        {
            // Only the campaign field of the parsed JSON is forwarded.
            AppsFlyerConversionData jsonObj = JsonUtility.FromJson<AppsFlyerConversionData>(conversionData);

            onReceivedConversionData(jsonObj.campaign);
        }

        private void OnConversionDataReceivedWithError(string error)
        {
        }

        // Mark AppsFlyer CallBacks


        private void OnFinishValidateReceipt(string result)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                // The product_id from the result JSON picks which queued ID TrackAppsflyerIAPValid
                // removes.
                AppsFlyerValidatedJSON jsonObj = JsonUtility.FromJson<AppsFlyerValidatedJSON>(result);
                TrackAppsflyerIAPValid(jsonObj.product_id);
            }
        }

        private void OnFinishValidateReceiptWithError(string error)
        {
            // TrackAppsflyerIAPInvalid checks isTrackingEnabled itself.
            TrackAppsflyerIAPInvalid(error);
        }
        
        private void OnOpenAttribution(string validateResult)
        {
        }
        
        private void OnOpenAttributionFailure(string error)
        {
        }

        /// <summary>
        /// The success callback has no product ID, so the oldest queued one is reported;
        /// TrackAppsflyerIAPValid then removes it from the queue.
        /// </summary>
        private void OnIAPBillingSuccess()
        {
            if (AppConfig.Instance.isTrackingEnabled && toValidateIAPIds.Count > 0)
            {
                // Fallback get product ID from the queue for validation result
                var productID = toValidateIAPIds[0];
                TrackAppsflyerIAPValid(productID);
            }
        }

        /// <summary>
        /// Reports the oldest queued product as invalid, with the error text.
        /// </summary>
        private void OnIAPBillingFailure(string error)
        {
            if (AppConfig.Instance.isTrackingEnabled)
            {
                TrackAppsflyerIAPInvalid(error);
            }
        }
    }
}
