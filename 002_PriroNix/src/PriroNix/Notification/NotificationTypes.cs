/*
 * Data types for push handling: the classification enum, the media block parsed from a "_sw"
 * value, a cache entry pairing a parsed push with its hash, the serializable push record, and the
 * saved list of scheduled local notification ids.
 */
using System;
using System.Collections.Generic;

namespace PriroNix.Notification
{
    public enum PushNotifType
    {
        /// <summary>
        /// Ignored marks pushes that ParsePushData drops. The other values are cached and
        /// delivered.
        /// </summary>
        Ignored,
        None,
        URL,
        Gift,
        GiftURL,
        HelpshiftSupport
    }

    [Serializable]
    public class PushMediaData
    {
        public string title;
        public string body;
        public string subtitle;
    }

    public class PushCacheData
    {
        public PushNotifData data;
        /// <summary>
        /// First four bytes of the MD5 of data's JSON, compared to skip duplicates already cached.
        /// </summary>
        public int hashVal;
    }

    [Serializable]
    public class PushNotifData
    {
        public string giftID;
        public string url;
        public string gift;
        public string title;
        public string subtitle;
        public string message;
        public string origin;
        public PushMediaData mediaData;
        public PushNotifType type;

        public PushNotifData(string inGiftID, string inURL, string inGift, string inTitle, string inSubtitle, string inMessage, string inOrigin, PushNotifType inType)
        {
            this.giftID = inGiftID;
            this.url = inURL;
            this.gift = inGift;
            this.title = inTitle;
            this.subtitle = inSubtitle;
            this.message = inMessage;
            this.origin = inOrigin;
            this.type = inType;
        }
    }

    [Serializable]
    public class NotificationSchedule
    {
        public List<int> scheduledID;
    }
}
