/*
 * Queues and schedules local notifications, and turns incoming push payloads into typed data that
 * is handed to a callback. Initialize must run first: it loads the processed gift ids and the
 * scheduled notification ids from save, creates an empty batch and registers ProcessPushNotif with
 * Swrve. Local notifications are buffered by AddLocalNotification, sent as one batch by
 * ScheduleLocalNotifications and cancelled by id through CancelAllLocalNotifications. For pushes,
 * ProcessPushNotif flattens the payload, ParsePushData classifies it and caches it without
 * duplicates, and each Update offers every cached entry to onReceiveData until it is accepted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using PriroNix.Native;
using PriroNix.Swrve;

using UnityEngine;

namespace PriroNix.Notification
{
    public class NotificationManager
    {
        private static NotificationManager _instance = null;
        public static NotificationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NotificationManager();
                }

                return _instance;
            }
        }

        string localNotifIdKey;
        string pushNotifKey;
        string giftIDKey;
        string urlKey;
        string giftKey;
        string titleKey;
        string subtitleKey;
        string bodyKey;
        string originKey;
        bool initialized;
        /// <summary>
        /// Stays true until Update sees a non-empty device token, so the token is registered once
        /// per Initialize.
        /// </summary>
        bool waitingForToken;
        int notifIconColor;
        /// <summary>
        /// Used only to turn a push's JSON into a 32-bit fingerprint for spotting duplicates in
        /// cacheData.
        /// </summary>
        MD5 hasher;
        NotificationSchedule notificationSchedule;
        NotificationGift notificationGift;
        LocalNotificationWrapper localNotificationWrapper;
        /// <summary>
        /// Parsed pushes waiting to be accepted by onReceiveData. An entry stays here and is
        /// offered again on every Update until the callback returns true.
        /// </summary>
        List<PushCacheData> cacheData;
        OnReceiveData onReceiveData;
        NativeWrapper nativeWrapper;

        public void Initialize(NativeWrapper inNativeWrapper, OnReceiveData inOnReceiveData,
            int inNotifIconColor, string androidChannelId, string androidChannelName)
        {
            nativeWrapper = inNativeWrapper;

            localNotifIdKey = "LocalNotifKey";
            pushNotifKey = "PushNotifKey";
            giftIDKey = "giftID";
            urlKey = "url";
            giftKey = "gift";
            titleKey = "title";
            subtitleKey = "subtitle";
            originKey = "origin";
            bodyKey = "text";
            cacheData = new List<PushCacheData>();
            onReceiveData = inOnReceiveData;
            notifIconColor = inNotifIconColor;
            initialized = true;
            waitingForToken = true;
            // When nothing usable is loaded, an empty record with a list is created, so Contains
            // and Add calls have a list to work on.
            notificationGift = ADV.Save.GetData<NotificationGift>(pushNotifKey);
            
            if (notificationGift != null)
            {
                for (int i = 0; i < notificationGift.processedID.Count; i++)
                {
                }
            }
            else
            {
                notificationGift = new NotificationGift();
                notificationGift.processedID = new List<string>();
            }

            // Loaded the same way, so ids scheduled in an earlier session can still be cancelled.
            notificationSchedule = ADV.Save.GetData<NotificationSchedule>(localNotifIdKey);
            
            if (notificationSchedule != null)
            {
                for (int i = 0, iend = notificationSchedule.scheduledID.Count; i < iend; i++)
                {
                }
            }
            else
            {
                notificationSchedule = new NotificationSchedule();
                notificationSchedule.scheduledID = new List<int>();
            }

            localNotificationWrapper = new LocalNotificationWrapper();
            localNotificationWrapper.ids = new List<int>();
            localNotificationWrapper.types = new List<int>();
            localNotificationWrapper.titles = new List<string>();
            localNotificationWrapper.messages = new List<string>();
            localNotificationWrapper.delays = new List<double>();
            localNotificationWrapper.androidChannelId = androidChannelId;
            localNotificationWrapper.androidChannelName = androidChannelName;
            hasher = MD5.Create();

            // Registered last, after every field is set, so a push delivered through this callback
            // finds the cache, keys and hasher ready.
            ADV.Swrve.SetNotificationCallback(ProcessPushNotif);
        }

        /// <summary>
        /// The id is also saved to the schedule so that it can be cancelled later, even after a
        /// restart.
        /// </summary>
        public void AddLocalNotification(int id, int titleID, string title, string message, double delayInSecond)
        {
            // The same index in all five lists describes this notification, and titleID is stored
            // in the types list.
            localNotificationWrapper.ids.Add(id);
            localNotificationWrapper.types.Add(titleID);
            localNotificationWrapper.titles.Add(title);
            localNotificationWrapper.messages.Add(message);
            localNotificationWrapper.delays.Add(delayInSecond);
            notificationSchedule.scheduledID.Add(id);
            ADV.Save.SetData(localNotifIdKey, notificationSchedule);
        }

        public void ScheduleLocalNotifications()
        {
            // An empty batch makes no native call. After a send the five lists are cleared, but
            // scheduledID keeps the ids for later cancelling.
            if (localNotificationWrapper.titles.Count > 0)
            {
                nativeWrapper.ScheduleLocalNotifications(localNotificationWrapper, notifIconColor);
                localNotificationWrapper.ids.Clear();
                localNotificationWrapper.types.Clear();
                localNotificationWrapper.titles.Clear();
                localNotificationWrapper.messages.Clear();
                localNotificationWrapper.delays.Clear();
            }
        }

        public void CancelAllLocalNotifications()
        {
            // Cancels every recorded id, then saves the emptied list, so a second call cancels
            // nothing.
            for (int i = 0, iend = notificationSchedule.scheduledID.Count; i < iend; i++)
            {
                int id = notificationSchedule.scheduledID[i];
                nativeWrapper.CancelLocalNotificationWithId(id);
            }
            notificationSchedule.scheduledID.Clear();
            ADV.Save.SetData(localNotifIdKey, notificationSchedule);
        }

        public void Update()
        {
            // The push token is handed to Helpshift once, as soon as Swrve has one.
            if (waitingForToken && !String.IsNullOrEmpty(ADV.Swrve.GetDeviceToken()))
            {
                ADV.Tracking.RegisterHelpshiftNotification(ADV.Swrve.GetDeviceToken());
                waitingForToken = false;
            }

            // Accepted entries are collected first and removed after the loop, because removing
            // inside the index loop would shift later entries past the fixed iend bound.
            if (cacheData.Count > 0)
            {
                List<PushCacheData> removeList = new List<PushCacheData>();
                for (int i = 0, iend = cacheData.Count; i < iend; i++)
                {
                    PushCacheData cachedData = cacheData[i];
                    bool result = onReceiveData(cachedData.data);
                    if (result)
                    {
                        removeList.Add(cachedData);
                    }
                }

                for (int i = 0, iend = removeList.Count; i < iend; i++)
                {
                    PushCacheData data = removeList[i];
                    cacheData.Remove(data);
                }

                // Called once on each Update that began with a non-empty cache, whether or not any
                // entry was accepted.
                ADV.Swrve.ProcessPushNotif();
            }
        }

        /// <summary>
        /// Each value is turned into a string. A "_sw" value is also parsed as JSON into
        /// PushMediaData, and its title and subtitle are added under the title and subtitle keys;
        /// the "_sw" key is kept as well.
        /// </summary>
        public void ProcessPushNotif(Dictionary<string, object> notificationJson)
        {
            Dictionary<string, object> processedDictionary = new Dictionary<string, object>();
            // rebuild a new version of the notification json
            foreach (KeyValuePair<string, object> item in notificationJson)
            {
                string key = item.Key;
                string val = item.Value.ToString();
                if (key == "_sw")
                {
                    PushMediaData mediaData = JsonUtility.FromJson<PushMediaData>(val);
                    processedDictionary.Add(titleKey, mediaData.title);
                    processedDictionary.Add(subtitleKey, mediaData.subtitle);
                }
                processedDictionary.Add(key, val);
            }

            ParsePushData(processedDictionary);
        }

        /// <summary>
        /// Removes the saved record too, so gift ids claimed earlier count as new again for later
        /// pushes.
        /// </summary>
        public void ClearProcessedPushData()
        {
            notificationGift.processedID.Clear();
            ADV.Save.Remove(pushNotifKey);
        }

        /// <summary>
        /// An id is added and saved only once; a repeated id changes nothing.
        /// </summary>
        public void ClaimGiftID(string giftID)
        {
            if (!notificationGift.processedID.Contains(giftID))
            {
                notificationGift.processedID.Add(giftID);
                ADV.Save.SetData(pushNotifKey, notificationGift);
            }
        }

        /// <summary>
        /// A missing key yields an empty string. The cast to string holds because ProcessPushNotif
        /// stores every value as a string.
        /// </summary>
        string GetDataFromDictionary(Dictionary<string, object> data, string key)
        {
            return data.ContainsKey(key) ? (string)data[key] : string.Empty;
        }

        void ParsePushData(Dictionary<string, object> data)
        {
            string url = GetDataFromDictionary(data, urlKey);
            string id = GetDataFromDictionary(data, giftIDKey);
            string gift = GetDataFromDictionary(data, giftKey);
            string title = GetDataFromDictionary(data, titleKey);
            string subtitle = GetDataFromDictionary(data, subtitleKey);
            string message = GetDataFromDictionary(data, bodyKey);
            string origin = GetDataFromDictionary(data, originKey);

            bool hasID = id != string.Empty;
            bool hasUrl = url != string.Empty;
            bool isUsingHelpshiftPush = origin != string.Empty && origin.Equals("helpshift");

            PushNotifType type = PushNotifType.Ignored;

            // For example, a gift id with a url gives GiftURL only when the id is unclaimed; a
            // claimed id with a url stays Ignored and is not cached.
            if (hasID && hasUrl)
            {
                bool isNewID = !notificationGift.processedID.Contains(id);
                if (isNewID)
                {
                    type = PushNotifType.GiftURL;
                }
            }
            else if (hasID && !hasUrl)
            {
                bool isNewID = !notificationGift.processedID.Contains(id);

                if (isNewID)
                {
                    type = PushNotifType.Gift;
                }
            }
            else if (!hasID && hasUrl)
            {
                type = PushNotifType.URL;
            }
            else if (isUsingHelpshiftPush)
            {
                type = PushNotifType.HelpshiftSupport;
            }
            else
            {
                type = PushNotifType.None;
            }

            if (type != PushNotifType.Ignored)
            {
                PushNotifData pushData = new PushNotifData(id, url, gift, title, subtitle, message, origin, type);

                string json = JsonUtility.ToJson(pushData);

                // The fingerprint is the first four bytes of the MD5 of the push's JSON, so two
                // pushes with identical fields get the same value.
                byte[] hash = hasher.ComputeHash(Encoding.UTF8.GetBytes(json));
                int hashVal = BitConverter.ToInt32(hash, 0);

                bool notFound = true;
                for (int i = 0, iend = cacheData.Count; i < iend; i++)
                {
                    PushCacheData cachedData = cacheData[i];
                    if (cachedData.hashVal == hashVal)
                    {
                        notFound = false;
                        break;
                    }
                }

                // A duplicate is dropped only while its twin is still cached. Once onReceiveData
                // accepts the first one and it is removed, an identical push can be cached again.
                if (notFound)
                {
                    PushCacheData pushCacheData = new PushCacheData();
                    pushCacheData.data = pushData;
                    pushCacheData.hashVal = hashVal;
                    cacheData.Add(pushCacheData);
                }
            }
        }
    }
}
