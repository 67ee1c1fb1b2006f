// The JSON shapes of the game's request and response models (002_PriroNix/src/PriroNix/Online/*/
// *Models.cs, InboxItem, CloudSaveItem, LeaderboardItem, DailyEventItem, AppManager's getProject),
// copied plainly: the server does not reference the game.
using System.Collections.Generic;

// The request shapes are filled by the JSON reader.
#pragma warning disable CS0649

namespace Backend
{
	// getProject
	class InitRequest { public string country_code; public string force_country_code; }
	class InitResponse { public string api_url_ios; public string api_url_android; public string country_code; public string force_country_code; public bool data; }

	// Time and cloud save
	class GetTimeResponse { public string time; public long timestamp; }
	class CloudSaveItem { public int cloudsave_id; public string document_id; public string version_id; public string data; public string last_update; }
	class GetCloudSaveListRequest { public string document_id; }
	class GetCloudSaveListResponse { public List<CloudSaveItem> list; }
	class UpdateCloudSavePreviewRequest { public string document_id; public string version_id; public string data; }
	class UpdateCloudSavePreviewResponse { public int affected_row; public int error; public string message; }
	/// <summary>The object store's answer to an upload, and an entry of its version list.</summary>
	class CloudSaveVersion { public string version_id; public string last_update; }
	class CloudSaveVersionList { public string key; public List<CloudSaveVersion> versions; }

	// Referral
	class GetReferralLinkRequest { public string device_id; public string world; }
	class GetReferralLinkResponse
	{
		public int shorten_id; public string user_id; public string world; public string device_id;
		public string shorten_url_1; public string shorten_url_2; public string shorten_url_3; public string shorten_url_4;
		public int error; public string message;
	}
	class UpdateReferralRequest { public string user_id; public string shorten_id; public string url_type; }
	class UpdateReferralResponse { public string user_id; public string referrer; public string device_id; public string url_type; public int affected_row; public int error; public string message; }
	class GetReferralCountRequest { public string user_id; public int count_install; }
	class GetReferralCountResponse { public string user_id; public int count_install; public int error; public string message; }
	class ResetReferralCountRequest { public string user_id; }
	class ResetReferralCountResponse { public int affected_row; public int error; public string message; }

	// IAP validation
	class IAPSubscriptionStatusRequest { public string product_id; public string device_id; public string receipt_data; public string os; }
	class UpdateIAPReceiptRequest
	{
		public string transaction_id; public string product_id; public string product_type;
		public long product_value; public long interval_value; public string interval_unit;
		public string facebook_id; public string device_id; public string receipt_data; public string os;
		/// <summary>Not sent by the game: when the server recorded it.</summary>
		public string recorded_at;
	}
	class ErrorMessageResponse { public int error; public string message; }

	// Inbox and promo code
	class InboxItem
	{
		public int info_id; public int pinned; public int status;
		public string title; public string message;
		public string reward_1; public string reward_2; public string reward_3;
		public bool use_webview;
		public bool is_claimed; public bool is_read; public bool is_checked;
		public string url_scheme; public string link_url; public string video_url; public string image; public string survey_url;
		public string target_device; public string target_fb; public string os;
		public string valid_from; public string valid_to; public string device_id;
	}
	class GetInboxRequest { public string device_id; public string facebook_id; public string os; public string language; public int limit; }
	class GetInboxResponse { public string device_id; public string facebook_id; public string os; public List<InboxItem> inbox; }
	class UpdateInboxRequest { public string device_id; public string facebook_id; public int info_id; public int action; }
	class UpdateInboxResponse { public string device_id; public int info_id; public int action; public int affected_row; public int error; public string message; }
	class UpdateMultiInboxRequest { public string device_id; public string facebook_id; public int[] info_id; public int[] action; }
	class UpdateMultiInboxResponse { public string device_id; public string facebook_id; public int[] info_id; public int[] action; public int affected_row; public int error; public string message; }
	class ClaimPromoCodeRequest { public string user_id; public string promocode; public string os; }
	class ClaimPromoCodeResponse { public int affected_row; public int error; public string message; }
	/// <summary>A promo code of the server's table: limit 0 means any number of players.</summary>
	class PromoCode { public string promocode; public int limit; public string reward; public List<string> claimed_by = new List<string>(); }

	// Leaderboard
	class LeaderboardItem { public string facebook_id; public int world; public string country; public double score; public string display_name; public string last_update; public int ranking; }
	class GetLeaderboardRequest { public string facebook_id; public string country; public int limit; public int renew_cache; }
	class GetLeaderboardResponse { public string facebook_id; public string country; public int limit; public List<LeaderboardItem> global; public List<LeaderboardItem> region; public List<LeaderboardItem> friend; }
	class UpdateLeaderboardRequest { public string facebook_id; public string country; public double score; public string display_name; }
	class UpdateLeaderboardResponse { public string facebook_id; public string country; public double score; public string display_name; public int affected_row; public int error; public string message; }

	// Live ops
	class DailyEventItem
	{
		public int eventId; public int world; public int targetId; public double val;
		public string bannerImage; public string thumbnailImage; public string resultImage; public string typedName;
		public long timestamp;
	}
	class GetDailyEventRequest { public string version; public string device_id; public string swrve_id; public string os; public string language; }
	class GetDailyEventResponse { public DailyEventItem data; public int error; }
	class UpdateDailyEventRequest { public int event_id; public long event_value; public string device_id; public string swrve_id; public string os; }
	class UpdateDailyEventResponse { public int eventId; public int error; }
	class GetIAPConfigRequest { public string version; public string device_id; public string swrve_id; public string os; }

	// GDPR and log
	class UpdateGDPRAnalyticsRequest { public bool analytics_enabled; public string swrve_id; public string helpshift_id; }
	class UpdateGDPRFacebookRequest { public bool facebook_enabled; public string fb_id; }
	class LogErrorRequest { public string user_id; public string version; public string error_name; public string stack_trace; public string os; public string logged_at; }
	class LogErrorResponse { public string error; public string message; }

	/// <summary>A referral user: one per device, with its links' shorten id and its install count.</summary>
	class ReferralUser { public string user_id; public string device_id; public string world; public int shorten_id; public int count_install; }

	/// <summary>One stored version of a cloud save object.</summary>
	class CloudSaveObjectVersion { public int cloudsave_id; public string version_id; public string data; public string preview; public string last_update; }

	/// <summary>One player's claim, read, check and delete marks on one inbox item.</summary>
	class InboxMarks { public bool claimed; public bool read; public bool isChecked; public bool deleted; }
}
