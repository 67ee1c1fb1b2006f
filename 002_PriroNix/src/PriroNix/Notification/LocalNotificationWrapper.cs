/*
 * Holds one batch of local notifications as parallel lists, where index i in every list describes
 * one notification, plus the Android channel id and name.
 */
using System.Collections.Generic;

namespace PriroNix.Notification
{
    public class LocalNotificationWrapper
    {
        public List<int> ids;
        public List<int> types;
        public List<string> titles;
        public List<string> messages;
        public List<double> delays;
        public string androidChannelId;
        public string androidChannelName;
    }
}
