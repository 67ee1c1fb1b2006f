/*
 * Provides one lazily created shared instance of the app's service and ad settings, read from an
 * AppConfigData. Init must run before any getter, because appConfigData is null until then. The
 * three ad-ID getters return the tablet or the phone variant according to the isTablet value that
 * AppConfigData.Init works out for the device. The other getters pass single fields through, and
 * only the endpoint can be changed after Init.
 */
using UnityEngine;

namespace PriroNix.Config
{
	public class AppConfig
	{
		/**
		 * Constant Global Value
		*/
		public const int swrve_resource_timeout = 5;

		/// <summary>
		/// Init resets these four flags; they are public so that other code can read or override
		/// them afterwards.
		/// </summary>
		public bool isTrackingEnabled;
		public bool isAppsFlyerDebug;
		public bool isQADevice;
		public bool isIAPSandbox;

		/// <summary>
		/// Created on the first read of Instance; the public constructor still allows separate
		/// instances that do not share this data.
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
			return appConfigData.isTablet;
		}
		
		public string GetMoPubBannerID ()
		{
			string returnValue = string.Empty;
			
			bool isTablet = appConfigData.isTablet;
			// On an iPad, for example, isTablet is true and the tablet banner ID is returned.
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
			return appConfigData.appsflyerKey;
		}

		public string GetAppsFlyerAppId ()
		{
			return appConfigData.appID;
		}

		public int GetSwrveGameId ()
		{
			return appConfigData.swrveID;
		}

		public string GetSwrveAPIKey ()
		{
			return appConfigData.swrveAPIKey;
		}

		public string GetSwrveStoreType ()
		{
			return appConfigData.swrveAppStoreType;
		}

		public string GetGCMSenderID ()
		{
			return appConfigData.GCMSenderID;
		}

		public string GetGCMPushTitle ()
		{
			return appConfigData.GCMPushTitle;
		}

		public string GetGoogleBillingKey ()
		{
			return appConfigData.googleBillingKey;
		}

		public string GetStoreURL ()
		{
			return appConfigData.storeURL;
		}

		public string GetRateAppURL () 
		{
			return appConfigData.rateAppURL;
		}

		public string GetEmailRecipient ()
		{
			return appConfigData.emailRecepient;
		}

		public string GetPrivacyPolicyLink ()
		{
			return appConfigData.privacyPolicyLink;
		}

		public string GetNotificationTitle ()
		{
			return appConfigData.notificationTitle;
		}
		
		public int GetNotificationBackgroundColor ()
		{
			return appConfigData.notificationBackgroundColor;
		}

		public string GetAWSAccessKey () 
		{
			return appConfigData.awsAccessKey;
		}

		public string GetAWSSecretKey ()
		{
			return appConfigData.awsSecretKey;
		}

		public string GetHelpshiftApiKey ()
		{
			return appConfigData.helpshiftApiKey;
		}

		public string GetHelpshiftDomainName ()
		{
			return appConfigData.helpshiftDomainName;
		}

		public string GetHelpshiftAppId ()
		{
			return appConfigData.helpshiftAppId;
		}

		public string GetTortadexAPIKey ()
		{
			return appConfigData.tortadexAPIKey;
		}

		public string GetTortadexEndpoint ()
		{
			return appConfigData.tortadexEndpoint;
		}

		/// <summary>
		/// The override lasts only until the next Init, which rebuilds appConfigData.
		/// </summary>
		public void SetTortadexEndpoint (string tortadexEndpoint)
		{
			appConfigData.tortadexEndpoint = tortadexEndpoint;
		}


	}
}
