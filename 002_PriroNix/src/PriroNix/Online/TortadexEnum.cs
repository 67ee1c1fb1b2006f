/*
 * Declares the kinds of service and AWS requests and the delegate signatures that report each
 * request's outcome. Each result callback except OnWebViewShouldClose takes a success flag first,
 * followed by any data that request kind returns. Every service type except UpdateCloudSavePreview
 * has an OnServer...Finished delegate with a matching name.
 */
using System.Collections.Generic;

namespace PriroNix.Online
{
	/// <summary>
	/// Declaration order sets each service's numeric value. TortadexServiceTypeCount must stay last
	/// so that it equals the number of services.
	/// </summary>
	public enum TortadexServiceType
	{
		GetTime,
		GetCloudSaveList,
		UpdateCloudSavePreview,
		GetReferralLink,
		UpdateReferral,
		GetReferralCount,
		ResetReferralCount,
		IAPSubscriptionStatus,
		UpdateIAPReceipt,
		GetInbox,
		UpdateInbox,
		UpdateMultiInbox,
		ClaimPromoCode,
		GetLeaderboard,
		UpdateLeaderboard,
		GetDailyEvent,
		UpdateDailyEvent,
		GetIAPConfig,
		UpdateGDPRAnalytics,
		UpdateGDPRFacebook,
		LogError,
		/// <summary>
		/// Equals 21, one past LogError at 20, so it counts the services above it; adding a service
		/// before it raises the count by one.
		/// </summary>
		TortadexServiceTypeCount
	}

	public enum AWSRequestType
	{
		UploadCloudSave,
		DownloadCloudSave,
		ListCloudSaveVersions,
		/// <summary>
		/// Equals 3, the number of AWS request kinds declared before it.
		/// </summary>
		AWSRequestTypeCount
	}

	public delegate void OnServerGetTimeFinished(bool success, long time);
	public delegate void OnServerGetCloudListFinished(bool success, List<CloudSaveItem> result);
	public delegate void OnServerGetInboxFinished(bool success, List<PriroNix.Inbox.InboxItem> inboxDatas);
	/// <summary>
	/// Delivers three separate lists in one call: global, region and friend entries.
	/// </summary>
	public delegate void OnServerGetLeaderboardFinished(bool success, List<LeaderboardItem> global, List<LeaderboardItem> region, List<LeaderboardItem> friend);
	public delegate void OnServerGetDailyEventFinished(bool success, DailyEventItem data);
	public delegate void OnServerGetReferralLinkFinished(bool success, string userId, string[] links);
	public delegate void OnServerGetReferralCountFinished(bool success, int installedCount);
	public delegate void OnServerGetIAPConfigFinished(bool success, string iapConfigs);
	/// <summary>
	/// The outcome arrives as a plain int, not as a typed enum value.
	/// </summary>
	public delegate void OnServerClaimPromoCodeFinished(bool success, int code);
	public delegate void OnServerIAPSubscriptionStatusFinished(bool success, string message);

	public delegate void OnServerUpdateDailyEventFinished(bool success, int eventId, int statusCode);
	public delegate void OnServerUpdateIAPReceiptFinished(bool success, string message);
	public delegate void OnServerUpdateInboxFinished(bool success, int inboxId, int action);
	public delegate void OnServerUpdateMultiInboxFinished(bool success, int[] inboxIds, int[] actions);
	public delegate void OnServerUpdateReferralFinished(bool success);
	public delegate void OnServerResetReferralCountFinished(bool success);
	public delegate void OnServerUpdateLeaderboardFinished(bool success, double score, string name);
	public delegate void OnServerUpdateGDPRAnalyticsFinished(bool success);
	public delegate void OnServerUpdateGDPRFacebookFinished(bool success);
	public delegate void OnServerLogErrorFinished(bool success, string message);

	/// <summary>
	/// One delegate serves every AWS request kind, so its result comes back as a single string
	/// whatever the request was.
	/// </summary>
	public delegate void OnAWSRequestFinished(bool success, string result);
	public delegate void OnWebViewShouldClose();
}
