/*
 * Wraps the game's backend: cloud save storage requests, the Tortadex services, and a full screen
 * web view. Each Server method fills a request model, SendService turns it into a URL and a JSON
 * body for ADV.Web, and SendService<T> parses the answer into a response model that the method
 * reduces to its callback's arguments. Cloud save calls instead register an AWSOnlineRequest in
 * awsRequests. The web callbacks only mark that request done, and the caller's callback runs later
 * from Update, so Update must be called regularly. Init must run before any request, because every
 * URL and call reads the endpoints, bucket and timeout it sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PriroNix.Config;
using PriroNix.Online.CloudSave;
using PriroNix.Online.GDPR;
using PriroNix.Online.IAPValidation;
using PriroNix.Online.Inbox;
using PriroNix.Online.Leaderboard;
using PriroNix.Online.LiveOps;
using PriroNix.Online.Log;
using PriroNix.Online.Referral;

namespace PriroNix.Online
{
	/// <summary>
	/// The backend calls, all sent through ADV.Web with the Tortadex API key header. A Tortadex
	/// service is a POST of its request model as JSON to endpoint + "/" + the service's name (GET
	/// for getTime, which has no request model); its callback is answered from the response model,
	/// and a request that fails, or an answer that does not parse, answers success = false.
	/// The cloud save keeps one object per user at endpoint + "/" + bucket + "/" + path + "/" +
	/// user: a POST of the save adds a version, a GET answers the latest (or ?versionId=), and
	/// ?versions lists them, newest first. Cloud save requests are kept as AWSOnlineRequests and
	/// answered from Update.
	/// </summary>
	public class OnlineManager
	{
		/// <summary>
		/// Created on the first read of Instance; the shown code never resets it.
		/// </summary>
		static OnlineManager _instance = null;

		/// <summary>
		/// The object that the web view is parented to. When it is null, the view is created
		/// without a parent.
		/// </summary>
		GameObject parent;
		/// <summary>
		/// The bucket segment that GetCloudSaveURL places between the Tortadex endpoint and the
		/// cloud save key.
		/// </summary>
		string s3BucketName;
		/// <summary>
		/// The prefix of every cloud save key: GetCloudSaveKey joins it to the user id with a
		/// slash.
		/// </summary>
		string s3Endpoint;
		/// <summary>
		/// Stored without trailing slashes, so appending "/" and a service name never doubles the
		/// separator. It stays null until Init runs.
		/// </summary>
		string tortadexEndpoint;
		/// <summary>
		/// Passed unchanged to every ADV.Web call.
		/// </summary>
		float requestTimeout;

		/// <summary>
		/// Indexed by TortadexServiceType value. Each slot holds the URL segment of that service
		/// and is filled once in the constructor.
		/// </summary>
		TortadexServiceItem[] tortadexServices;
		/// <summary>
		/// Cloud save requests not yet delivered to their callbacks. An entry leaves this list only
		/// in Update, after it has been marked done.
		/// </summary>
		List<AWSOnlineRequest> awsRequests;
		/// <summary>
		/// The view opened by ShowWebView, or null when none is open. Only one view is tracked at a
		/// time.
		/// </summary>
		UniWebView webView;

		/// <summary>
		/// The cloud save server's answer to an upload, and one entry of its version list.
		/// </summary>
		[Serializable]
		class CloudSaveVersion
		{
			/// <summary>
			/// An empty or missing id makes an upload count as failed.
			/// </summary>
			public string version_id;
			public string last_update;
		}

		/// <summary>
		/// The shape of the ?versions answer. ListVersions reads only its first entry.
		/// </summary>
		[Serializable]
		class CloudSaveVersionList
		{
			public List<CloudSaveVersion> versions;
		}

		/// <summary>
		/// The constructor fills only the service table, so Init is still needed after the first
		/// use.
		/// </summary>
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

		/// <summary>
		/// Every TortadexServiceType below the count needs a SetServiceName call here, because
		/// SendService reads the name from that type's slot.
		/// </summary>
		public OnlineManager()
		{
			awsRequests = new List<AWSOnlineRequest>();

			// The Count member sizes the table, so a type added before it gets a slot
			// automatically but still needs a name set below.
			tortadexServices = new TortadexServiceItem[(int)TortadexServiceType.TortadexServiceTypeCount];
			SetServiceName(TortadexServiceType.GetTime, "getTime");
			SetServiceName(TortadexServiceType.GetCloudSaveList, "getCloudSaveList");
			SetServiceName(TortadexServiceType.UpdateCloudSavePreview, "updateCloudSavePreview");
			SetServiceName(TortadexServiceType.GetReferralLink, "getReferralLink");
			SetServiceName(TortadexServiceType.UpdateReferral, "updateReferral");
			SetServiceName(TortadexServiceType.GetReferralCount, "getReferralCount");
			SetServiceName(TortadexServiceType.ResetReferralCount, "resetReferralCount");
			SetServiceName(TortadexServiceType.IAPSubscriptionStatus, "iapSubscriptionStatus");
			SetServiceName(TortadexServiceType.UpdateIAPReceipt, "updateIAPReceipt");
			SetServiceName(TortadexServiceType.GetInbox, "getInbox");
			SetServiceName(TortadexServiceType.UpdateInbox, "updateInbox");
			SetServiceName(TortadexServiceType.UpdateMultiInbox, "updateMultiInbox");
			SetServiceName(TortadexServiceType.ClaimPromoCode, "claimPromoCode");
			SetServiceName(TortadexServiceType.GetLeaderboard, "getLeaderboard");
			SetServiceName(TortadexServiceType.UpdateLeaderboard, "updateLeaderboard");
			SetServiceName(TortadexServiceType.GetDailyEvent, "getDailyEvent");
			SetServiceName(TortadexServiceType.UpdateDailyEvent, "updateDailyEvent");
			SetServiceName(TortadexServiceType.GetIAPConfig, "getIAPConfig");
			SetServiceName(TortadexServiceType.UpdateGDPRAnalytics, "updateGDPRAnalytics");
			SetServiceName(TortadexServiceType.UpdateGDPRFacebook, "updateGDPRFacebook");
			SetServiceName(TortadexServiceType.LogError, "logError");
		}

		/// <summary>
		/// Must run before any request. Until it does, the endpoints and the bucket are null, and
		/// every URL is built from them.
		/// </summary>
		public void Init(GameObject inParent, string inS3BucketName, string inS3Endpoint, string inTortadexEndpoint, float inRequestTimeout, int inOSVersion)
		{
			parent = inParent;
			s3BucketName = inS3BucketName;
			s3Endpoint = inS3Endpoint;
			// A null or empty endpoint becomes empty, so service URLs then start with "/". A value
			// ending in "//" loses both slashes.
			tortadexEndpoint = string.IsNullOrEmpty(inTortadexEndpoint) ? string.Empty : inTortadexEndpoint.TrimEnd('/');
			requestTimeout = inRequestTimeout;
		}

		/// <summary>
		/// Answers the cloud save requests that have finished, in the order they were made.
		/// </summary>
		public void Update()
		{
			// Finished requests are collected first so that awsRequests is not changed while it is
			// scanned. A callback that starts a new request adds to awsRequests, not to this list,
			// so the new request is delivered on a later Update.
			List<AWSOnlineRequest> finishedRequests = new List<AWSOnlineRequest>();
			for (int i = 0, iend = awsRequests.Count; i < iend; i++)
			{
				AWSOnlineRequest request = awsRequests[i];
				if (request.done)
				{
					finishedRequests.Add(request);
				}
			}

			for (int i = 0, iend = finishedRequests.Count; i < iend; i++)
			{
				AWSOnlineRequest request = finishedRequests[i];
				// Removed before its callback runs. If a callback throws, this request is not
				// delivered again, but the finished requests after it stay in awsRequests until
				// the next Update.
				awsRequests.Remove(request);
				// A null callback is allowed; the request is then simply dropped.
				if (request.onAWSRequestFinished != null)
				{
					request.onAWSRequestFinished(request.success, request.data);
				}
			}
		}

		#region Cloud Save

		/// <summary>
		/// Stores data as a new version, then sends previewData as that version's preview; answers
		/// the new version's id.
		/// </summary>
		public void UploadCloudSave(string data, string previewData, string userID, OnAWSRequestFinished onFinished)
		{
			// Registered before the empty check, so even a refused upload answers through Update
			// and never synchronously.
			AWSOnlineRequest request = AddAWSRequest(AWSRequestType.UploadCloudSave, userID, onFinished);

			// An empty body would be sent as a GET, so an empty save is refused here.
			if (string.IsNullOrEmpty(data))
			{
				FinishAWSRequest(request, false, string.Empty);
				return;
			}

			// Runs when the POST succeeds. The request finishes only after the preview call
			// answers, so it stays pending across two web calls.
			Action<string> onSuccessAction = result =>
			{
				CloudSaveVersion version = Parse<CloudSaveVersion>(result);
				if (version == null || string.IsNullOrEmpty(version.version_id))
				{
					FinishAWSRequest(request, false, string.Empty);
					return;
				}

				// request.key is both the storage key and the preview's document id. The success
				// reported here comes only from the preview call: a failed preview reports false
				// although the version was stored, and the new version id is still returned.
				UpdateCloudSavePreview(request.key, version.version_id, previewData, success =>
				{
					FinishAWSRequest(request, success, version.version_id);
				});
			};

			// data is the POST body. On a transport failure, the request finishes as failed with
			// empty data.
			ADV.Web.GetAPIContent(GetCloudSaveURL(request.key), data, GetHeaders(), requestTimeout, onSuccessAction, () => FinishAWSRequest(request, false, string.Empty));
		}

		/// <summary>
		/// Answers the saved data of customVersion, or of the latest version when it is empty.
		/// </summary>
		public void DownloadCloudSave(string userID, string customVersion, OnAWSRequestFinished onFinished)
		{
			AWSOnlineRequest request = AddAWSRequest(AWSRequestType.DownloadCloudSave, userID, onFinished);

			// The key's segments are escaped in GetCloudSaveURL; the version id is escaped
			// separately here. For example, "a+b" becomes "a%2Bb".
			string url = GetCloudSaveURL(request.key);
			if (!string.IsNullOrEmpty(customVersion))
			{
				url += "?versionId=" + Uri.EscapeDataString(customVersion);
			}

			// Any answer that arrives counts as success, and its whole text is returned as the
			// save data without parsing.
			ADV.Web.GetAPIContent(url, string.Empty, GetHeaders(), requestTimeout,
				result => FinishAWSRequest(request, true, result),
				() => FinishAWSRequest(request, false, string.Empty));
		}

		/// <summary>
		/// Lists at most limit versions and answers the latest version's id (empty when the user has
		/// no save).
		/// </summary>
		public void ListVersions(string userID, int limit, OnAWSRequestFinished onFinished)
		{
			AWSOnlineRequest request = AddAWSRequest(AWSRequestType.ListCloudSaveVersions, userID, onFinished);

			// The versions flag has no value. For example, limit 5 ends the URL with
			// "?versions&limit=5". limit is not checked, so zero or a negative number goes to the
			// server as it is.
			string url = GetCloudSaveURL(request.key) + "?versions&limit=" + limit;

			Action<string> onSuccessAction = result =>
			{
				// An answer without a versions array fails. An empty array succeeds with an empty
				// id, which tells a user with no save apart from a failed call.
				CloudSaveVersionList list = Parse<CloudSaveVersionList>(result);
				if (list == null || list.versions == null)
				{
					FinishAWSRequest(request, false, string.Empty);
				}
				else if (list.versions.Count == 0)
				{
					FinishAWSRequest(request, true, string.Empty);
				}
				else
				{
					FinishAWSRequest(request, true, list.versions[0].version_id);
				}
			};

			ADV.Web.GetAPIContent(url, string.Empty, GetHeaders(), requestTimeout, onSuccessAction, () => FinishAWSRequest(request, false, string.Empty));
		}

		#endregion

		#region Tortadex

		public void ServerGetTime(OnServerGetTimeFinished onFinished)
		{
			// getTime has no request model, so the body is empty. A failed call reports timestamp
			// 0.
			SendService<GetTimeResponse>(TortadexServiceType.GetTime, null,
				resp =>
				{
					if (resp != null)
					{
						onFinished(true, resp.timestamp);
					}
					else
					{
						onFinished(false, 0);
					}
				});
		}

		public void ServerGetCloudList(string userID, OnServerGetCloudListFinished onFinished)
		{
			GetCloudSaveListRequest req = new GetCloudSaveListRequest();
			// The list is requested by the same key that the cloud save uses, which is also the
			// document id that UploadCloudSave stores previews under.
			req.document_id = GetCloudSaveKey(userID);

			SendService<GetCloudSaveListResponse>(TortadexServiceType.GetCloudSaveList, req,
				resp =>
				{
					// A parsed answer without a list counts as failed.
					if (resp != null && resp.list != null)
					{
						onFinished(true, resp.list);
					}
					else
					{
						onFinished(false, null);
					}
				});
		}

		public void ServerGetReferralLink(string userID, OnServerGetReferralLinkFinished onFinished)
		{
			GetReferralLinkRequest req = new GetReferralLinkRequest();
			// The link request identifies the player by device id only. userID is used only as the
			// echo on failure.
			req.device_id = GetDeviceID();
			req.world = string.Empty;

			SendService<GetReferralLinkResponse>(TortadexServiceType.GetReferralLink, req,
				resp =>
				{
					if (resp != null && resp.error == 0)
					{
						// On success the callback always gets an array of four links, in server
						// order, even if some are empty.
						string[] links = new string[] { resp.shorten_url_1, resp.shorten_url_2, resp.shorten_url_3, resp.shorten_url_4 };
						onFinished(true, resp.user_id, links);
					}
					else
					{
						onFinished(false, userID, null);
					}
				});
		}

		public void ServerUpdateReferral(string referralIds, string userID, OnServerUpdateReferralFinished onFinished)
		{
			UpdateReferralRequest req = new UpdateReferralRequest();
			req.user_id = userID;
			// referralIds is sent as the shortened id, and url_type is sent empty.
			req.shorten_id = referralIds;
			req.url_type = string.Empty;

			SendService<UpdateReferralResponse>(TortadexServiceType.UpdateReferral, req,
				resp =>
				{
					onFinished(resp != null && resp.error == 0);
				});
		}

		/// <summary>
		/// An overrideCount of 0 or more sets the server's count (a debug aid); -1 only reads it.
		/// </summary>
		public void ServerGetReferralCount(string userID, int overrideCount, OnServerGetReferralCountFinished onFinished)
		{
			GetReferralCountRequest req = new GetReferralCountRequest();
			req.user_id = userID;
			req.count_install = overrideCount;

			SendService<GetReferralCountResponse>(TortadexServiceType.GetReferralCount, req,
				resp =>
				{
					if (resp != null && resp.error == 0)
					{
						// A failed call reports a count of 0, which only the success flag tells
						// apart from a real zero.
						onFinished(true, resp.count_install);
					}
					else
					{
						onFinished(false, 0);
					}
				});
		}

		public void ServerResetReferralCount(string userID, OnServerResetReferralCountFinished onFinished)
		{
			ResetReferralCountRequest req = new ResetReferralCountRequest();
			req.user_id = userID;

			SendService<ResetReferralCountResponse>(TortadexServiceType.ResetReferralCount, req,
				resp =>
				{
					// Success means a parsed answer with error 0.
					onFinished(resp != null && resp.error == 0);
				});
		}

		public void ServerIAPSubscriptionStatus(string productID, OnServerIAPSubscriptionStatusFinished onFinished)
		{
			IAPSubscriptionStatusRequest req = new IAPSubscriptionStatusRequest();
			req.product_id = productID;
			req.device_id = GetDeviceID();
			// No receipt is sent; the request carries only the product, the device id and the OS.
			req.receipt_data = string.Empty;
			req.os = GetOS();

			SendService<IAPSubscriptionStatusResponse>(TortadexServiceType.IAPSubscriptionStatus, req,
				resp =>
				{
					if (resp != null && resp.error == 0)
					{
						onFinished(true, resp.message);
					}
					else
					{
						// On failure, the server's message is still passed on whenever an answer
						// was parsed.
						onFinished(false, resp != null ? resp.message : string.Empty);
					}
				});
		}

		public void ServerUpdateIAPReceipt(string userID, PriroNix.Transaction.IAPReceiptWrapper receiptWrapper, OnServerUpdateIAPReceiptFinished onFinished)
		{
			UpdateIAPReceiptRequest req = new UpdateIAPReceiptRequest();
			// Without a product, the transaction id and product id keep the model's defaults, and
			// only the wrapper's other values are sent.
			if (receiptWrapper.product != null)
			{
				req.transaction_id = receiptWrapper.product.transactionID;
				req.product_id = receiptWrapper.product.definition.id;
			}
			// A positive interval marks a subscription. For example, intervalValue 1 sends
			// "subscription" and 0 sends "product".
			req.product_type = receiptWrapper.intervalValue > 0 ? "subscription" : "product";
			req.product_value = receiptWrapper.productValue;
			req.interval_value = receiptWrapper.intervalValue;
			req.interval_unit = receiptWrapper.intervalUnit;
			// The user id is sent in the facebook_id field.
			req.facebook_id = userID;
			req.device_id = GetDeviceID();
			req.receipt_data = receiptWrapper.receiptData;
			req.os = GetOS();

			SendService<UpdateIAPReceiptResponse>(TortadexServiceType.UpdateIAPReceipt, req,
				resp =>
				{
					if (resp != null && resp.error == 0)
					{
						onFinished(true, resp.message);
					}
					else
					{
						onFinished(false, resp != null ? resp.message : string.Empty);
					}
				});
		}

		public void ServerGetInbox(int limit, string language, OnServerGetInboxFinished onFinished)
		{
			GetInboxRequest req = new GetInboxRequest();
			req.device_id = GetDeviceID();
			// facebook_id is sent empty, so the device id is the only player identity in this
			// request.
			req.facebook_id = string.Empty;
			req.os = GetOS();
			req.language = language;
			req.limit = limit;

			SendService<GetInboxResponse>(TortadexServiceType.GetInbox, req,
				resp =>
				{
					// Success needs only a parsed inbox list; the answer's error code is not read.
					if (resp != null && resp.inbox != null)
					{
						onFinished(true, resp.inbox);
					}
					else
					{
						onFinished(false, null);
					}
				});
		}

		public void ServerUpdateInbox(int inboxId, int action, OnServerUpdateInboxFinished onFinished)
		{
			UpdateInboxRequest req = new UpdateInboxRequest();
			req.device_id = GetDeviceID();
			req.facebook_id = string.Empty;
			req.info_id = inboxId;
			req.action = action;

			SendService<UpdateInboxResponse>(TortadexServiceType.UpdateInbox, req,
				resp =>
				{
					if (resp != null && resp.error == 0)
					{
						onFinished(true, resp.info_id, resp.action);
					}
					else
					{
						// On failure, the caller's own id and action come back so it can match the
						// answer to its request.
						onFinished(false, inboxId, action);
					}
				});
		}

		public void ServerUpdateMultiInbox(int[] inboxIds, int[] actions, OnServerUpdateMultiInboxFinished onFinished)
		{
			UpdateMultiInboxRequest req = new UpdateMultiInboxRequest();
			req.device_id = GetDeviceID();
			req.facebook_id = string.Empty;
			req.info_id = inboxIds;
			req.action = actions;

			SendService<UpdateMultiInboxResponse>(TortadexServiceType.UpdateMultiInbox, req,
				resp =>
				{
					// Besides error 0, both arrays must be present and of equal length. Otherwise
					// the caller's own arrays come back with false.
					if (resp != null && resp.error == 0 && resp.info_id != null && resp.action != null && resp.info_id.Length == resp.action.Length)
					{
						onFinished(true, resp.info_id, resp.action);
					}
					else
					{
						onFinished(false, inboxIds, actions);
					}
				});
		}

		/// <summary>
		/// A claim that the server refuses still succeeds as a request: code is the server's
		/// ClaimPromoCodeResponseCode.
		/// </summary>
		public void ServerClaimPromoCode(string userID, string promoCode, OnServerClaimPromoCodeFinished onFinished)
		{
			ClaimPromoCodeRequest req = new ClaimPromoCodeRequest();
			req.user_id = userID;
			req.promocode = promoCode;
			req.os = GetOS();

			SendService<ClaimPromoCodeResponse>(TortadexServiceType.ClaimPromoCode, req,
				resp =>
				{
					if (resp != null)
					{
						// The server's error code is passed on as the claim result. A failed
						// request also answers 0 there.
						onFinished(true, resp.error);
					}
					else
					{
						onFinished(false, 0);
					}
				});
		}

		public void ServerGetLeaderboard(string userID, string countryCode, int limit, OnServerGetLeaderboardFinished onFinished)
		{
			GetLeaderboardRequest req = new GetLeaderboardRequest();
			req.facebook_id = userID;
			req.country = countryCode;
			req.limit = limit;
			// renew_cache is always sent as 0 from here.
			req.renew_cache = 0;

			SendService<GetLeaderboardResponse>(TortadexServiceType.GetLeaderboard, req,
				resp =>
				{
					// Any parsed answer succeeds; the error code is not read.
					if (resp != null)
					{
						onFinished(true, resp.global, resp.region, resp.friend);
					}
					else
					{
						onFinished(false, null, null, null);
					}
				});
		}

		public void ServerUpdateLeaderboard(string userID, string countryCode, double score, string name, OnServerUpdateLeaderboardFinished onFinished)
		{
			UpdateLeaderboardRequest req = new UpdateLeaderboardRequest();
			req.facebook_id = userID;
			req.country = countryCode;
			req.score = score;
			req.display_name = name;

			SendService<UpdateLeaderboardResponse>(TortadexServiceType.UpdateLeaderboard, req,
				resp =>
				{
					if (resp != null && resp.error == 0)
					{
						onFinished(true, resp.score, resp.display_name);
					}
					else
					{
						// On failure, the caller's score and name are echoed back.
						onFinished(false, score, name);
					}
				});
		}

		public void ServerGetDailyEvent(string appVersion, string swrveUserID, string languageCode, OnServerGetDailyEventFinished onFinished)
		{
			GetDailyEventRequest req = new GetDailyEventRequest();
			req.version = appVersion;
			req.device_id = GetDeviceID();
			req.swrve_id = swrveUserID;
			req.os = GetOS();
			req.language = languageCode;

			SendService<GetDailyEventResponse>(TortadexServiceType.GetDailyEvent, req,
				resp =>
				{
					// Success needs error 0 and a data object in the answer.
					if (resp != null && resp.error == 0 && resp.data != null)
					{
						onFinished(true, resp.data);
					}
					else
					{
						onFinished(false, null);
					}
				});
		}

		/// <summary>
		/// statusCode is the server's error code (0 when the value was kept).
		/// </summary>
		public void ServerUpdateDailyEvent(int eventId, long val, string swrveUserID, OnServerUpdateDailyEventFinished onFinished)
		{
			UpdateDailyEventRequest req = new UpdateDailyEventRequest();
			req.event_id = eventId;
			req.event_value = val;
			req.device_id = GetDeviceID();
			req.swrve_id = swrveUserID;
			req.os = GetOS();

			SendService<UpdateDailyEventResponse>(TortadexServiceType.UpdateDailyEvent, req,
				resp =>
				{
					if (resp != null)
					{
						// A parsed answer passes its error code on as statusCode and succeeds only
						// on 0. A failed request reports false with statusCode 0.
						onFinished(resp.error == 0, resp.eventId, resp.error);
					}
					else
					{
						onFinished(false, eventId, 0);
					}
				});
		}

		/// <summary>
		/// The IAP config has no response model: the server's answer is handed on as it came.
		/// </summary>
		public void ServerGetIAPConfig(string appVersion, string swrveUserID, OnServerGetIAPConfigFinished onFinished)
		{
			GetIAPConfigRequest req = new GetIAPConfigRequest();
			req.version = appVersion;
			req.device_id = GetDeviceID();
			req.swrve_id = swrveUserID;
			req.os = GetOS();

			// Uses the untyped SendService: an empty answer counts as failure, and anything else
			// is passed on as raw text.
			SendService(TortadexServiceType.GetIAPConfig, req,
				result => onFinished(!string.IsNullOrEmpty(result), result),
				() => onFinished(false, string.Empty));
		}

		public void ServerUpdateGDPRAnalytics(bool analyticsEnabled, string swrveID, string helpshiftInstallID, OnServerUpdateGDPRAnalyticsFinished onFinished)
		{
			UpdateGDPRAnalyticsRequest req = new UpdateGDPRAnalyticsRequest();
			req.analytics_enabled = analyticsEnabled;
			req.swrve_id = swrveID;
			req.helpshift_id = helpshiftInstallID;

			// Success means only that the answer parsed as the response model; no error code is
			// read.
			SendService<UpdateGDPRAnalyticsResponse>(TortadexServiceType.UpdateGDPRAnalytics, req,
				resp => onFinished(resp != null));
		}

		public void ServerUpdateGDPRFacebook(bool facebookEnabled, string userID, OnServerUpdateGDPRFacebookFinished onFinished)
		{
			UpdateGDPRFacebookRequest req = new UpdateGDPRFacebookRequest();
			req.facebook_enabled = facebookEnabled;
			req.fb_id = userID;

			SendService<UpdateGDPRFacebookResponse>(TortadexServiceType.UpdateGDPRFacebook, req,
				resp => onFinished(resp != null));
		}

		public void ServerLogError(string userID, string version, string errorName, string stackTrace, OnServerLogErrorFinished onFinished)
		{
			LogErrorRequest req = new LogErrorRequest();
			req.user_id = userID;
			req.version = version;
			req.error_name = errorName;
			req.stack_trace = stackTrace;
			req.os = GetOS();

			SendService<LogErrorResponse>(TortadexServiceType.LogError, req,
				resp =>
				{
					// Here error is a string, and both an empty value and "0" mean success.
					if (resp != null && (string.IsNullOrEmpty(resp.error) || resp.error == "0"))
					{
						onFinished(true, resp.message);
					}
					else
					{
						onFinished(false, resp != null ? resp.message : string.Empty);
					}
				});
		}

		#endregion

		#region Web View

		/// <summary>
		/// Opens url in a full screen web view on the parent given at Init, in place of any view
		/// still open. When the user closes the view, onShouldClose is called.
		/// </summary>
		public void ShowWebView(string url, OnWebViewShouldClose onShouldClose, UniWebView.PageFinishedDelegate onPageFinished, UniWebView.MessageReceivedDelegate onMessageReceived)
		{
			// Closing first destroys any previous view without calling that view's onShouldClose.
			CloseWebView();

			GameObject webViewObject = new GameObject("WebView");
			if (parent != null)
			{
				webViewObject.transform.SetParent(parent.transform, false);
			}

			webView = webViewObject.AddComponent<UniWebView>();
			// The frame is set to the screen size once, when the view opens, and is not updated
			// here afterwards.
			webView.Frame = new Rect(0, 0, Screen.width, Screen.height);
			webView.OnPageFinished += onPageFinished;
			webView.OnMessageReceived += onMessageReceived;
			// On a user close, webView is cleared only if it still points at this view, so a newer
			// view opened meanwhile stays tracked. The closing object is destroyed, the caller is
			// told, and true is returned.
			webView.OnShouldClose += closingView =>
			{
				if (webView == closingView)
				{
					webView = null;
				}
				UnityEngine.Object.Destroy(closingView.gameObject);
				if (onShouldClose != null)
				{
					onShouldClose();
				}
				return true;
			};

			webView.Load(url);
			webView.Show();
		}

		public void CloseWebView()
		{
			// Does nothing when no view is open; a view closed this way calls no onShouldClose.
			if (webView != null)
			{
				webView.Hide();
				UnityEngine.Object.Destroy(webView.gameObject);
				webView = null;
			}
		}

		#endregion

		#region Private

		void SetServiceName(TortadexServiceType type, string name)
		{
			TortadexServiceItem item = new TortadexServiceItem();
			item.name = name;
			tortadexServices[(int)type] = item;
		}

		/// <summary>
		/// POSTs request as JSON, or GETs when there is no request model.
		/// </summary>
		void SendService(TortadexServiceType type, object request, Action<string> onSuccess, Action onFailed)
		{
			// For example, endpoint "E" and GetTime give "E/getTime".
			string url = tortadexEndpoint + "/" + tortadexServices[(int)type].name;
			string jsonString = request != null ? JsonUtility.ToJson(request) : string.Empty;

			ADV.Web.GetAPIContent(url, jsonString, GetHeaders(), requestTimeout, onSuccess, onFailed);
		}

		/// <summary>
		/// Answers with the response model, or null when the request failed or the answer is not
		/// that model.
		/// </summary>
		void SendService<T>(TortadexServiceType type, object request, Action<T> onAnswer) where T : class
		{
			// A failed parse and a failed transport both reach onAnswer as null, so callers cannot
			// tell them apart.
			SendService(type, request, result => onAnswer(Parse<T>(result)), () => onAnswer(null));
		}

		/// <summary>
		/// The same headers as AppManager's getProject.
		/// </summary>
		Dictionary<string, string> GetHeaders()
		{
			// The key is read on every call, so a changed AppConfig value applies from the next
			// request.
			string apiKey = AppConfig.Instance.GetTortadexAPIKey();
			return new Dictionary<string, string> {
				{ "x-api-key", apiKey },
				{ "Content-Type", "application/json" }
			};
		}

		/// <summary>
		/// Null when the answer is not a JSON object of that model.
		/// </summary>
		T Parse<T>(string json) where T : class
		{
			T returnValue = null;
			try
			{
				// JsonUtility throws on text that is not valid JSON, and that case becomes null.
				returnValue = JsonUtility.FromJson<T>(json);
			}
			catch (Exception)
			{
				returnValue = null;
			}
			return returnValue;
		}

		AWSOnlineRequest AddAWSRequest(AWSRequestType type, string userID, OnAWSRequestFinished onFinished)
		{
			AWSOnlineRequest request = new AWSOnlineRequest();
			request.key = GetCloudSaveKey(userID);
			request.type = type;
			// Starts undone and failed with empty data, so Update does not deliver it until
			// FinishAWSRequest marks it done.
			request.done = false;
			request.success = false;
			request.data = string.Empty;
			request.onAWSRequestFinished = onFinished;

			awsRequests.Add(request);
			return request;
		}

		/// <summary>
		/// Only marks the request; its callback runs from the next Update, not from here.
		/// </summary>
		void FinishAWSRequest(AWSOnlineRequest request, bool success, string data)
		{
			request.success = success;
			request.data = data;
			request.done = true;
		}

		void UpdateCloudSavePreview(string documentID, string versionID, string previewData, Action<bool> onFinished)
		{
			UpdateCloudSavePreviewRequest req = new UpdateCloudSavePreviewRequest();
			req.document_id = documentID;
			req.version_id = versionID;
			req.data = previewData;

			SendService<UpdateCloudSavePreviewResponse>(TortadexServiceType.UpdateCloudSavePreview, req,
				resp =>
				{
					onFinished(resp != null && resp.error == 0);
				});
		}

		/// <summary>
		/// The user's save object, e.g. "prironix/cloudsave/1234"; also the document id of its
		/// previews.
		/// </summary>
		string GetCloudSaveKey(string userID)
		{
			return s3Endpoint + "/" + userID;
		}

		string GetCloudSaveURL(string key)
		{
			// Each segment is escaped on its own so that the '/' separators survive. For example,
			// key "p q/7" becomes "p%20q/7".
			string[] parts = key.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = Uri.EscapeDataString(parts[i]);
			}
			return tortadexEndpoint + "/" + s3BucketName + "/" + string.Join("/", parts);
		}

		string GetDeviceID()
		{
			// Unity's device identifier, used as device_id in the referral, IAP, inbox, daily
			// event and IAP config requests.
			return SystemInfo.deviceUniqueIdentifier;
		}

		string GetOS()
		{
			// Every platform other than iPhone reports "android", including the editor.
			string returnValue = "android";
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				returnValue = "ios";
			}
			return returnValue;
		}

		#endregion
	}
}
