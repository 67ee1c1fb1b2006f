// Stand-in for the Helpshift SDK (Helpshift.HelpshiftSdk; the delegate interfaces and enums are the
// project's own, in 002_PriroNix/src/Helpshift): it records the push token, the metadata and each
// FAQ or conversation screen the game opens.
using System.Collections.Generic;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        private static HelpshiftSdk instance;

        public string DeviceToken { get; private set; }
        public Dictionary<string, object> MetaData { get; private set; }
        /// <summary>Each screen opened: "FAQs" or "Conversation".</summary>
        public readonly List<string> Screens = new List<string>();

        public static HelpshiftSdk getInstance()
        {
            if (instance == null)
            {
                instance = new HelpshiftSdk();
            }
            return instance;
        }

        public void install(string apiKey, string domainName, string appId, Dictionary<string, object> config)
        {
        }

        public void registerDelegates()
        {
        }

        public void login(string identifier, string name, string email)
        {
        }

        public void registerDeviceToken(string deviceToken)
        {
            DeviceToken = deviceToken;
        }

        public void updateMetaData(Dictionary<string, object> metaData)
        {
            MetaData = new Dictionary<string, object>(metaData);
        }

        public void showFAQs(Dictionary<string, object> configMap)
        {
            MetaData = new Dictionary<string, object>(configMap);
            Screens.Add("FAQs");
        }

        public void showConversation(Dictionary<string, object> configMap)
        {
            MetaData = new Dictionary<string, object>(configMap);
            Screens.Add("Conversation");
        }
    }
}
