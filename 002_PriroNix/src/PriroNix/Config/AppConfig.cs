using UnityEngine;

namespace PriroNix.Config
{
	/// <summary>
	/// Process-wide settings holder reached through Instance; Init must run before any getter,
	/// because every getter reads appConfigData, which stays null until then.
	/// </summary>
	public class AppConfig
	{
		/**
		 * Constant Global Value
		*/
		public const int swrve_resource_timeout = 5;

		public bool isTrackingEnabled;
		public bool isAppsFlyerDebug;
		public bool isQADevice;
		public bool isIAPSandbox;

		/// <summary>
		/// Created lazily on first access with no locking, so first use is expected from one
		/// thread.
		/// </summary>
		private static AppConfig _instance = null;
		public static AppConfig Instance {
			get {
				if (_instance == null) {
					_instance = new AppConfig ();
				}
				return _instance;
			}
		}

		private AppConfigData appConfigData;

		public AppConfig ()
		{

		}

		/// <summary>
		/// Resets the four flags to their defaults and rebuilds appConfigData, so calling it again
		/// also discards any endpoint set through SetTortadexEndpoint.
		/// </summary>
		public void Init ()
		{
			isTrackingEnabled = true;
			isAppsFlyerDebug = false;
			isQADevice = false;
			isIAPSandbox = false;
			
			appConfigData = new AppConfigData ();
			appConfigData.Init ();
		}

		public bool IsTablet ()
		{
			bool returnValue = appConfigData.isTablet;
			return returnValue;
		}
		
		/// <summary>
		/// The three ad unit getters pick the tablet or phone ID from the isTablet flag computed in
		/// AppConfigData.Init.
		/// </summary>
		public string GetMoPubBannerID ()
		{
			string returnValue = string.Empty;
			
			bool isTablet = appConfigData.isTablet;
			if (isTablet) {
				returnValue = appConfigData.mopubBannerTablet;
			} else {
				returnValue = appConfigData.mopubBannerPhone;
			}
			return returnValue;
		}

		public string GetMoPubInterstitialID() 
		{
			string returnValue = string.Empty;
			
			bool isTablet = appConfigData.isTablet;
			if (isTablet) {
				returnValue = appConfigData.mopubInterstitialTablet;
			} else {
				returnValue = appConfigData.mopubInterstitialPhone;
			}
			return returnValue;
		}

		public string GetMoPubRewardedVideoID() 
		{
			string returnValue = string.Empty;
			
			bool isTablet = appConfigData.isTablet;
			if (isTablet) {
				returnValue = appConfigData.mopubRewardedVideoTablet;
			} else {
				returnValue = appConfigData.mopubRewardedVideoPhone;
			}
			return returnValue;
		}
		
		public string GetAppsflyerDevKey ()
		{
			string returnValue = appConfigData.appsflyerKey;
			return returnValue;
		}

		public string GetAppsFlyerAppId ()
		{
			string returnValue = appConfigData.appID;
			return returnValue;
		}

		public int GetSwrveGameId ()
		{
			int returnValue = appConfigData.swrveID;
			return returnValue;
		}

		public string GetSwrveAPIKey ()
		{
			string returnValue = appConfigData.swrveAPIKey;
			return returnValue;
		}

		public string GetSwrveStoreType ()
		{
			string returnValue = appConfigData.swrveAppStoreType;
			return returnValue;
		}

		public string GetGCMSenderID ()
		{
			string returnValue = appConfigData.GCMSenderID;
			return returnValue;
		}

		public string GetGCMPushTitle ()
		{
			string returnValue = appConfigData.GCMPushTitle;
			return returnValue;
		}

		public string GetGoogleBillingKey ()
		{
			string returnValue = appConfigData.googleBillingKey;
			return returnValue;
		}

		public string GetStoreURL ()
		{
			string returnValue = appConfigData.storeURL;
			return returnValue;
		}

		public string GetRateAppURL () 
		{
			string returnValue = appConfigData.rateAppURL;
			return returnValue;
		}

		public string GetEmailRecipient ()
		{
			string returnValue = appConfigData.emailRecepient;
			return returnValue;
		}

		public string GetPrivacyPolicyLink ()
		{
			string returnValue = appConfigData.privacyPolicyLink;
			return returnValue;
		}

		public string GetNotificationTitle ()
		{
			string returnValue = appConfigData.notificationTitle;
			return returnValue;
		}
		
		/// <summary>
		/// Returned as a packed integer; the caller decides how to turn it into a colour.
		/// </summary>
		public int GetNotificationBackgroundColor ()
		{
			int returnValue = appConfigData.notificationBackgroundColor;
			return returnValue;
		}

		public string GetAWSAccessKey () 
		{
			string returnValue = appConfigData.awsAccessKey;
			return returnValue;
		}

		public string GetAWSSecretKey ()
		{
			string returnValue = appConfigData.awsSecretKey;
			return returnValue;
		}

		public string GetHelpshiftApiKey ()
		{
			string returnValue = appConfigData.helpshiftApiKey;
			return returnValue;
		}

		public string GetHelpshiftDomainName ()
		{
			string returnValue = appConfigData.helpshiftDomainName;
			return returnValue;
		}

		public string GetHelpshiftAppId ()
		{
			string returnValue = appConfigData.helpshiftAppId;
			return returnValue;
		}

		public string GetTortadexAPIKey ()
		{
			string returnValue = appConfigData.tortadexAPIKey;
			return returnValue;
		}

		public string GetTortadexEndpoint ()
		{
			string returnValue = appConfigData.tortadexEndpoint;
			return returnValue;
		}

		/// <summary>
		/// Changes only the in-memory value; nothing here persists it, so it lasts until the next
		/// Init.
		/// </summary>
		public void SetTortadexEndpoint (string tortadexEndpoint)
		{
			appConfigData.tortadexEndpoint = tortadexEndpoint;
		}


	}
}
