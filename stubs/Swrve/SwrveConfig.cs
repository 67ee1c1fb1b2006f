// Stand-in for the Swrve SDK's configuration (SwrveConfig, AndroidChannel): plain holders of what
// the game sets before SwrveComponent.Init.
using System.Collections.Generic;

namespace SwrveUnity
{
    public class SwrveConfig
    {
        public string AppStore;
        public string AppVersion;
        public bool MessagingEnabled;
        public bool PushNotificationEnabled;
        public HashSet<string> PushNotificationEvents = new HashSet<string>();
        public bool AutoDownloadCampaignsAndResources = true;
        public AndroidPushProvider AndroidPushProvider;
        public string GCMSenderId;
        public string AndroidPushNotificationTitle;
        public string AndroidPushNotificationIconId;
        public string AndroidPushNotificationMaterialIconId;
        public int AndroidPushNotificationAccentColor;
        public AndroidChannel DefaultAndroidChannel;
    }

    public class AndroidChannel
    {
        public enum ImportanceLevel
        {
            High
        }

        /// <summary>
        /// All three arguments are ignored in this stub; Swrve's AndroidChannel keeps them to
        /// create the notification channel.
        /// </summary>
        public AndroidChannel(string id, string name, ImportanceLevel importance)
        {
        }
    }
}
