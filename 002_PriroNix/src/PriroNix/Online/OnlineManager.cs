using UnityEngine;

namespace PriroNix.Online
{
	/// <summary>
	/// The backend calls: cloud save on S3, and the Tortadex services. No call reaches a server
	/// yet: each call answers failure through its callback at once, and no web view is shown.
	/// </summary>
	public class OnlineManager
	{
		static OnlineManager _instance = null;

		GameObject parent;
		string s3BucketName;
		string s3Endpoint;
		string tortadexEndpoint;
		float requestTimeout;
		int osVersion;

		public static OnlineManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new OnlineManager();
				}
				return _instance;
			}
		}

		public void Init(GameObject inParent, string inS3BucketName, string inS3Endpoint, string inTortadexEndpoint, float inRequestTimeout, int inOSVersion)
		{
			parent = inParent;
			s3BucketName = inS3BucketName;
			s3Endpoint = inS3Endpoint;
			tortadexEndpoint = inTortadexEndpoint;
			requestTimeout = inRequestTimeout;
			osVersion = inOSVersion;
		}

		public void Update()
		{
		}

		public void UploadCloudSave(string data, string previewData, string userID, OnAWSRequestFinished onFinished)
		{
			onFinished(false, string.Empty);
		}

		public void DownloadCloudSave(string userID, string customVersion, OnAWSRequestFinished onFinished)
		{
			onFinished(false, string.Empty);
		}

		public void ListVersions(string userID, int limit, OnAWSRequestFinished onFinished)
		{
			onFinished(false, string.Empty);
		}

		public void ServerGetTime(OnServerGetTimeFinished onFinished)
		{
			onFinished(false, 0);
		}

		public void ServerGetCloudList(string userID, OnServerGetCloudListFinished onFinished)
		{
			onFinished(false, null);
		}

		public void ServerGetReferralLink(string userID, OnServerGetReferralLinkFinished onFinished)
		{
			onFinished(false, userID, null);
		}

		public void ServerUpdateReferral(string referralIds, string userID, OnServerUpdateReferralFinished onFinished)
		{
			onFinished(false);
		}

		public void ServerGetReferralCount(string userID, int overrideCount, OnServerGetReferralCountFinished onFinished)
		{
			onFinished(false, 0);
		}

		public void ServerResetReferralCount(string userID, OnServerResetReferralCountFinished onFinished)
		{
			onFinished(false);
		}

		public void ServerIAPSubscriptionStatus(string productID, OnServerIAPSubscriptionStatusFinished onFinished)
		{
			onFinished(false, string.Empty);
		}

		public void ServerUpdateIAPReceipt(string userID, PriroNix.Transaction.IAPReceiptWrapper receiptWrapper, OnServerUpdateIAPReceiptFinished onFinished)
		{
			onFinished(false, string.Empty);
		}

		public void ServerGetInbox(int limit, string language, OnServerGetInboxFinished onFinished)
		{
			onFinished(false, null);
		}

		public void ServerUpdateInbox(int inboxId, int action, OnServerUpdateInboxFinished onFinished)
		{
			onFinished(false, inboxId, action);
		}

		public void ServerUpdateMultiInbox(int[] inboxIds, int[] actions, OnServerUpdateMultiInboxFinished onFinished)
		{
			onFinished(false, inboxIds, actions);
		}

		public void ServerClaimPromoCode(string userID, string promoCode, OnServerClaimPromoCodeFinished onFinished)
		{
			onFinished(false, 0);
		}

		public void ServerGetLeaderboard(string userID, string countryCode, int limit, OnServerGetLeaderboardFinished onFinished)
		{
			onFinished(false, null, null, null);
		}

		public void ServerUpdateLeaderboard(string userID, string countryCode, double score, string name, OnServerUpdateLeaderboardFinished onFinished)
		{
			onFinished(false, score, name);
		}

		public void ServerGetDailyEvent(string appVersion, string swrveUserID, string languageCode, OnServerGetDailyEventFinished onFinished)
		{
			onFinished(false, null);
		}

		public void ServerUpdateDailyEvent(int eventId, long val, string swrveUserID, OnServerUpdateDailyEventFinished onFinished)
		{
			onFinished(false, eventId, 0);
		}

		public void ServerGetIAPConfig(string appVersion, string swrveUserID, OnServerGetIAPConfigFinished onFinished)
		{
			onFinished(false, string.Empty);
		}

		public void ServerUpdateGDPRAnalytics(bool analyticsEnabled, string swrveID, string helpshiftInstallID, OnServerUpdateGDPRAnalyticsFinished onFinished)
		{
			onFinished(false);
		}

		public void ServerUpdateGDPRFacebook(bool facebookEnabled, string userID, OnServerUpdateGDPRFacebookFinished onFinished)
		{
			onFinished(false);
		}

		public void ServerLogError(string userID, string version, string errorName, string stackTrace, OnServerLogErrorFinished onFinished)
		{
			onFinished(false, string.Empty);
		}

		public void ShowWebView(string url, OnWebViewShouldClose onShouldClose, UniWebView.PageFinishedDelegate onPageFinished, UniWebView.MessageReceivedDelegate onMessageReceived)
		{
		}

		public void CloseWebView()
		{
		}
	}
}
