/*
 * Declares callbacks for Swrve resource results and updates, push notification payloads, custom
 * button actions, and in-app message shown and dismissed events.
 */
using SwrveUnity.ResourceManager;
using SwrveUnity.Messaging;

namespace PriroNix.Swrve {
	public delegate bool OnResourceResult(SwrveResourceManager resource);
	public delegate void OnReceivePushNotification(System.Collections.Generic.Dictionary<string,object> remoteNotif);
	public delegate void OnResourceUpdated(SwrveResourceManager resource);
	public delegate void OnCustomActionPressed(string customAction);
	public delegate void OnInAppMessageShown();
	public delegate void OnInAppMessageDismissed();
}
