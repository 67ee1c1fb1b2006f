using System.Collections.Generic;

namespace SwrveUnity {
public interface ISwrvePushNotificationListener {
    
#if (UNITY_ANDROID && !UNITY_EDITOR) || SWRVE_ANDROID

    void OnNotificationReceived(Dictionary<string,object> notificationJson);

    void OnOpenedFromPushNotification(Dictionary<string,object> notificationJson);

#endif

}
}
