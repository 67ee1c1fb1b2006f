/*
 * Holds the app's configuration values in two layers. The constructor fills fixed source values,
 * including production and development variants of the ad and Swrve IDs. Init then copies the
 * production set into the active fields that AppConfig reads, builds the store URL from the app
 * identifier, and decides whether the device is a tablet. The development variants are only
 * stored; Init never selects them.
 */
using System;
using UnityEngine;

namespace PriroNix.Config
{
	public class AppConfigData
	{
		/// <summary>
		/// Set only by Init; false until then.
		/// </summary>
		public bool isTablet;

		//MOPUB CONFIGS
		public string mopubBannerTablet;
		/// <summary>
		/// These active ad fields stay null until Init copies the production values into them.
		/// </summary>
		public string mopubBannerPhone;
		public string mopubInterstitialTablet;
		public string mopubInterstitialPhone;
		public string mopubRewardedVideoTablet;
		public string mopubRewardedVideoPhone;

		//SWRVE CONFIGS
		public int swrveID;
		/// <summary>
		/// Init fills the active Swrve fields from the Android production values on every platform.
		/// </summary>
		public string swrveAPIKey;
		public string swrveAppStoreType;

		public string storeURL;
		public string rateAppURL;
		/// <summary>
		/// Field name spelled as it stands; GetEmailRecipient returns it.
		/// </summary>
		public string emailRecepient;

		public string notificationTitle;

		public string awsAccessKey;
		public string awsSecretKey;

		public string tortadexAPIKey;
		public string tortadexEndpoint;
		public string appsflyerKey;
		public string privacyPolicyLink;

		public string helpshiftApiKey;
		public string helpshiftDomainName;

		public string appID;

		/// <summary>
		/// Source values only; Init copies this production set into the active fields above.
		/// </summary>
		public string productionMopubBanner_Tablet;
		public string productionMopubBanner_Phone;
		public string productionMopubInterstitial_Tablet;
		public string productionMopubInterstitial_Phone;
		public string productionMopubRewardedVideo_Tablet;
		public string productionMopubRewardedVideo_Phone;

		public string developmentMopubBanner_Tablet;
		public string developmentMopubBanner_Phone;
		public string developmentMopubInterstitial_Tablet;
		public string developmentMopubInterstitial_Phone;
		public string developmentMopubRewardedVideo_Tablet;
		public string developmentMopubRewardedVideo_Phone;

		public int productionSwrveID_Android;
		public string productionSwrveAPIKey_Android;

		public int developmentSwrveID_Android;
		public string developmentSwrveAPIKey_Android;

		public string swrveAppStoreType_Android;

		public string GCMSenderID;
		public string GCMPushTitle;

		public string googleBillingKey;

		public int notificationBackgroundColor;
		public string helpshiftAppId;


		/// <summary>
		/// Sets only source values; the active fields, the store URLs and isTablet keep their
		/// defaults until Init.
		/// </summary>
		public AppConfigData ()
		{
			emailRecepient = "info@studio.example";
			notificationTitle = "PriroNix Unity";

			awsAccessKey = "YOUR_AWS_ACCESS_KEY";
			awsSecretKey = "YOUR_AWS_SECRET_KEY";

			tortadexAPIKey = "YOUR_API_KEY";
			tortadexEndpoint = "https://lbadv.studio.example";
			appsflyerKey = "YOUR_APPSFLYER_DEV_KEY";
			privacyPolicyLink = "http://www.studio.example/privacyPolicy/";

			helpshiftApiKey = "YOUR_HELPSHIFT_API_KEY";
			helpshiftDomainName = "studio.helpshift.example";

			appID = "com.example.game";

			productionMopubBanner_Tablet  = "YOUR_MOPUB_BANNER_TABLET_ID";
			productionMopubBanner_Phone = "YOUR_MOPUB_BANNER_PHONE_ID";
			productionMopubInterstitial_Tablet = "YOUR_MOPUB_INTERSTITIAL_TABLET_ID";
			productionMopubInterstitial_Phone = "YOUR_MOPUB_INTERSTITIAL_PHONE_ID";
			productionMopubRewardedVideo_Tablet = "YOUR_MOPUB_REWARDED_VIDEO_TABLET_ID";
			productionMopubRewardedVideo_Phone = "YOUR_MOPUB_REWARDED_VIDEO_PHONE_ID";

			developmentMopubBanner_Tablet  = "YOUR_DEV_MOPUB_BANNER_TABLET_ID";
			developmentMopubBanner_Phone = "YOUR_DEV_MOPUB_BANNER_PHONE_ID";
			developmentMopubInterstitial_Tablet = "YOUR_DEV_MOPUB_INTERSTITIAL_TABLET_ID";
			developmentMopubInterstitial_Phone = "YOUR_DEV_MOPUB_INTERSTITIAL_PHONE_ID";
			developmentMopubRewardedVideo_Tablet = "YOUR_DEV_MOPUB_REWARDED_VIDEO_TABLET_ID";
			developmentMopubRewardedVideo_Phone = "YOUR_DEV_MOPUB_REWARDED_VIDEO_PHONE_ID";

			productionSwrveID_Android = 0;
			productionSwrveAPIKey_Android = "YOUR_SWRVE_API_KEY";

			developmentSwrveID_Android = 0;
			developmentSwrveAPIKey_Android = "YOUR_DEV_SWRVE_API_KEY";

			swrveAppStoreType_Android = "google";
			
			GCMSenderID = "YOUR_GCM_SENDER_ID";
			GCMPushTitle = "ADV";

			googleBillingKey = "YOUR_GOOGLE_BILLING_KEY";
			
			notificationBackgroundColor = 15162438;
			helpshiftAppId = "YOUR_HELPSHIFT_APP_ID";
		}

		public void Init ()
		{

			mopubBannerTablet = productionMopubBanner_Tablet;
			mopubBannerPhone = productionMopubBanner_Phone;
			mopubInterstitialTablet = productionMopubInterstitial_Tablet;
			mopubInterstitialPhone = productionMopubInterstitial_Phone;
			mopubRewardedVideoTablet = productionMopubRewardedVideo_Tablet;
			mopubRewardedVideoPhone = productionMopubRewardedVideo_Phone;
			
			swrveID = productionSwrveID_Android;
			swrveAPIKey = productionSwrveAPIKey_Android;
			swrveAppStoreType = swrveAppStoreType_Android;

			// Both URLs are the same store link, built from Application.identifier with the
			// Android market scheme on every platform.
			storeURL = rateAppURL = "market://details?id=" + Application.identifier;

			isTablet = false;
			// On iOS, a device counts as a tablet only when its model string contains "iPad".
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				if (SystemInfo.deviceModel.Contains ("iPad")) {
					isTablet = true;
				}
			} else if (Application.platform == RuntimePlatform.Android) {
				// Screen height divided by dpi gives the height in inches: 2400 px at 400 dpi is
				// 6.0, which is not a tablet because the value must exceed 6.0. Platforms other
				// than iOS and Android stay non-tablet.
				float screenInch = Screen.height / Screen.dpi;
				if (screenInch > 6.0f) {
					isTablet = true;
				}
			}
		}

	}
}
