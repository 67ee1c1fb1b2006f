/*
 * Serializable list of push gift ids already processed, saved between sessions.
 */
using System;
using System.Collections.Generic;

namespace PriroNix.Notification
{
    [Serializable]
    public class NotificationGift
    {
        public List<string> processedID;
    }
}
