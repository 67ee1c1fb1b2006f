/*
 * Wraps the Swrve SDK in a lazily created singleton that sets up messaging, push and resources and
 * passes SDK events to callbacks supplied by the game. Init must run first: it stores the callback
 * delegates, clones the Swrve prefab, configures and starts SwrveComponent, and registers this
 * object as the SDK's listener. The SDK then calls the listener methods, which invoke the stored
 * delegates. Resource updates reach OnSwrveResourceupdated, which sets the flag that
 * IsOnlineConfigRetrieved reports.
 */
using System.Collections.Generic;
using UnityEngine;


using PriroNix.Config;
using SwrveUnity.Messaging;


using SwrveUnity;
using System.Text;

namespace PriroNix.Swrve
{
	public class SwrveManager : ISwrvePushNotificationListener, ISwrveMessageListener, ISwrveCustomButtonListener
	{
		/// <summary>
		/// The instance is created on first access, and every later read returns that same object.
		/// </summary>
		public static SwrveManager Instance 
		{
			get
			{
				if (_instance == null) 
				{
					_instance = new SwrveManager ();
				}
				return _instance;
			}
		}

		// SwrveManager management
		public void Init(Transform parentTransform, string askPermissionNotificationEvent, string channelId, string channelName, 
			OnInAppMessageShown inOnInAppMessageShown, OnInAppMessageDismissed inOnInAppMessageDismissed, OnCustomActionPressed inOnCustomActionPressed, OnResourceResult inOnResourceResult, OnResourceUpdated inOnResourceUpdated)
		{
			onInAppMessageShown = inOnInAppMessageShown;
			onInAppMessageDismissed = inOnInAppMessageDismissed;
			onCustomActionPressed = inOnCustomActionPressed;
			onResourceResult = inOnResourceResult;
			onResourceUpdated = inOnResourceUpdated;
			// The flag is reset so that a repeated Init waits again for a resource result before
			// reporting the online config as retrieved.
			onlineConfigRetrieved = false;

			ADV.Prefab.GetClone ("__Plugin/Swrve/SwrvePrefab", parentTransform, string.Empty);
			// PushNotificationEvents holds askPermissionNotificationEvent, and the store type,
			// sender ID and push title come from AppConfig.
			SwrveConfig config = new SwrveConfig 
			{ 
				AppStore = AppConfig.Instance.GetSwrveStoreType(),
				MessagingEnabled = true,
				PushNotificationEnabled = true,
				PushNotificationEvents = new HashSet<string>() { askPermissionNotificationEvent },
				AutoDownloadCampaignsAndResources = true,
				AppVersion = Application.version,
				AndroidPushProvider = AndroidPushProvider.GOOGLE_FIREBASE,
				GCMSenderId = AppConfig.Instance.GetGCMSenderID (),
				AndroidPushNotificationTitle = AppConfig.Instance.GetGCMPushTitle (),
				AndroidPushNotificationIconId = "notify_icon_small",
				AndroidPushNotificationMaterialIconId = "notify_icon_small"
			};
            
            // The int color from AppConfig becomes the accent color, and pushes default to a
            // channel built from channelId and channelName with high importance.
            int backgroundColor = AppConfig.Instance.GetNotificationBackgroundColor();
		    config.DefaultAndroidChannel = new AndroidChannel(channelId, channelName, AndroidChannel.ImportanceLevel.High);
            config.AndroidPushNotificationAccentColor = backgroundColor;

			SwrveComponent.Instance.Init (AppConfig.Instance.GetSwrveGameId (), AppConfig.Instance.GetSwrveAPIKey (), config);
			
			// These SDK members are set only after SwrveComponent.Instance.Init, and registering
			// this object sends message, push and custom-button events to the methods below.
			SwrveComponent.Instance.SDK.ResourcesUpdatedCallback = OnSwrveResourceupdated;
			SwrveComponent.Instance.SDK.GlobalMessageListener = this;
			SwrveComponent.Instance.SDK.PushNotificationListener = this;
			SwrveComponent.Instance.SDK.GlobalCustomButtonListener = this;

            initialized = true;
		}

		public string GetDeviceToken ()
		{
			return SwrveComponent.Instance.SDK.GetFCM_DeviceToken ();
		}

		/// <summary>
		/// Raises the given name as a Swrve named event with no payload; passing the name given to
		/// Init as askPermissionNotificationEvent ties it to the config's push notification events.
		/// </summary>
		public void ShowPushNotifPermission (string pushNotifPermissionEvent)
		{
			SwrveComponent.Instance.SDK.NamedEvent (pushNotifPermissionEvent, null);
		}

		public bool IsOnlineConfigRetrieved()
		{
			return onlineConfigRetrieved;
		}

        public void UserUpdate(Dictionary<string, string> attributes)
        {
            StringBuilder attributesJson = new StringBuilder();
            attributesJson.Append("{");
            int count = 0;
            int attributesCount = attributes.Count;
            foreach (KeyValuePair<string, string> pair in attributes)
            {
                count++;
                attributesJson.AppendFormat("\"{0}\":\"{1}\"", pair.Key, pair.Value);
                if(count != attributesCount)
                {
                    attributesJson.Append(",");
                }
            }
            attributesJson.Append("}");
            SwrveComponent.Instance.SDK.UserUpdate(attributes);
        }
        
        public string GetSwrveUserID()
        {
            return SwrveComponent.Instance.SDK.UserId;
        }
		
		public void SendEngageEvent (string pushId)
		{
			// The push engaged event is sent only when AppConfig.Instance.isTrackingEnabled is
			// true; otherwise the call does nothing.
			if (AppConfig.Instance.isTrackingEnabled) 
			{
				SwrveComponent.Instance.SDK.SendPushEngagedEvent (pushId);
			}
		}

		public void ProcessPushNotif ()
		{
			
		}

		// ------------------------------------------- In-app messaging method implementation -------------------------------------------
		public void OnShow(SwrveMessageFormat format)
		{
            // The listener methods invoke their delegates without a null check, so Init must have
            // received non-null delegates before the SDK shows a message.
            onInAppMessageShown.Invoke();
		}
		
		public void OnShowing(SwrveMessageFormat format)
		{
		}

		public void OnDismiss(SwrveMessageFormat format)
		{
            onInAppMessageDismissed.Invoke();
		}

		public void OnAction(string customAction)
		{
            onCustomActionPressed.Invoke(customAction);
		}

        // Notification listener
        public void SetNotificationCallback(OnReceivePushNotification inOnReceivePushNotification)
        {
            // Both push callbacks below invoke this delegate, and Init does not set it, so it must
            // be set before a notification is received or opened.
            onReceivePushNotification = inOnReceivePushNotification;
        }
        
		public void OnNotificationReceived (Dictionary<string, object> notification)
		{
            onReceivePushNotification.Invoke(notification);
		}

		public void OnOpenedFromPushNotification (Dictionary<string, object> notification)
		{
            onReceivePushNotification.Invoke(notification);
		}

		// ------------------------------------------- Online configuration method implementation -------------------------------------------
		// Call on campaing/resources updated
		private void OnSwrveResourceupdated()
		{
            // onResourceUpdated runs on every update, while onResourceResult runs only until it
            // first returns true. For example, if it returns false on the first update, the flag
            // stays false, the next update calls it again and SetCustomerID runs again; once it
            // returns true, later updates call only onResourceUpdated.
            onResourceUpdated.Invoke(SwrveComponent.Instance.SDK.ResourceManager);
			if(!onlineConfigRetrieved)
			{
                onlineConfigRetrieved = onResourceResult.Invoke(SwrveComponent.Instance.SDK.ResourceManager);
                
                // set swrve user id to tracking
                string swrveUserId = GetSwrveUserID();
                ADV.Tracking.SetCustomerID(swrveUserId);
			}
		}

		// List of variables
		private static SwrveManager _instance = null;

		private OnInAppMessageShown onInAppMessageShown;
		private OnInAppMessageDismissed onInAppMessageDismissed;
        private OnCustomActionPressed onCustomActionPressed;
        private OnResourceResult onResourceResult;
        private OnResourceUpdated onResourceUpdated;
        private OnReceivePushNotification onReceivePushNotification;
        
		private bool initialized = false;
		private bool onlineConfigRetrieved = false;
    }
}
