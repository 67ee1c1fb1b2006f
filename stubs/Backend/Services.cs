// The server stand-in's services and what it holds, all in memory: referral users per device with
// their install counts, inbox items with each player's claim/read/check/delete marks, promo codes,
// leaderboard scores, IAP config, IAP receipts, the daily event, GDPR flags, the error log and the
// cloud saves per user with their versions. It starts with what a live server would hold: one
// welcome inbox item, a promo code table, the game's three IAP packs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Backend
{
	class Services
	{
		/// <summary>The inbox action codes, as InboxManager sends them.</summary>
		const int Claim = 0, Delete = 1, Read = 2, Check = 3;

		/// <summary>ClaimPromoCodeResponseCode, in the game's order.</summary>
		const int PromoSuccess = 0, PromoUserIdEmpty = 1, PromoCodeEmpty = 2, PromoAlreadyClaimed = 3, PromoReachedLimit = 4, PromoInvalid = 5;

		readonly object gate = new object();
		readonly string baseUrl;
		readonly bool affectedArea;

		readonly Dictionary<string, ReferralUser> referralByDevice = new Dictionary<string, ReferralUser>();
		readonly Dictionary<string, string> referredBy = new Dictionary<string, string>();
		int nextShortenId = 1001;

		readonly List<InboxItem> inbox = new List<InboxItem>();
		readonly Dictionary<string, InboxMarks> inboxMarks = new Dictionary<string, InboxMarks>();
		int nextInboxId = 1;

		readonly Dictionary<string, PromoCode> promoCodes = new Dictionary<string, PromoCode>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, LeaderboardItem> leaderboard = new Dictionary<string, LeaderboardItem>();
		JArray iapConfig;
		readonly List<UpdateIAPReceiptRequest> receipts = new List<UpdateIAPReceiptRequest>();
		readonly Dictionary<string, long> dailyEventValues = new Dictionary<string, long>();
		readonly Dictionary<string, UpdateGDPRAnalyticsRequest> gdprAnalytics = new Dictionary<string, UpdateGDPRAnalyticsRequest>();
		readonly Dictionary<string, UpdateGDPRFacebookRequest> gdprFacebook = new Dictionary<string, UpdateGDPRFacebookRequest>();
		readonly List<LogErrorRequest> errors = new List<LogErrorRequest>();
		readonly Dictionary<string, List<CloudSaveObjectVersion>> cloudSaves = new Dictionary<string, List<CloudSaveObjectVersion>>();
		int nextCloudSaveId = 1;

		public Services(string inBaseUrl, bool inAffectedArea)
		{
			baseUrl = inBaseUrl;
			affectedArea = inAffectedArea;

			DateTime now = DateTime.UtcNow;
			AddInboxItem(new InboxItem
			{
				title = "Welcome to the airport!",
				message = "Thanks for flying with us. Here is a gift to start with.",
				reward_1 = "100,MONEY",
				status = 1,
				valid_from = Stamp(now.AddDays(-1)),
				valid_to = Stamp(now.AddYears(1)),
			});
			AddPromoCode(new PromoCode { promocode = "WELCOME", limit = 0, reward = "100,GEM" });
			AddPromoCode(new PromoCode { promocode = "LAUNCH", limit = 100, reward = "1000,MONEY" });
			iapConfig = JArray.FromObject(new[]
			{
				IAPPack("IAPType1", "iappack_cons_02", "iappack_cons_02_sale", "Consumable", 10),
				IAPPack("IAPType2", "iappack_noncons_02", "iappack_noncons_02_sale", "NonConsumable", 20),
				IAPPack("IAPType3", "iappack_nonrenewsub_02", "iappack_nonrenewsub_02_sale", "Subscription", 30),
			});
		}

		static object IAPPack(string iapType, string defaultId, string discountId, string unityIapType, int amount)
		{
			return new
			{
				iapType, defaultId, discountId, unityIapType, amount, amount2 = 0, amount3 = 0, extraPercentage = 0,
				isDiscount = false, isLiveOps = false, saleTag = "None"
			};
		}

		static string Stamp(DateTime time)
		{
			return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		// getProject: the API lives on this server; data is the GDPR affected-area flag (the start option).
		public InitResponse GetProject(InitRequest req)
		{
			string country = string.IsNullOrEmpty(req.force_country_code) ? req.country_code : req.force_country_code;
			return new InitResponse
			{
				api_url_android = baseUrl + Server.ApiPath,
				api_url_ios = baseUrl + Server.ApiPath,
				country_code = string.IsNullOrEmpty(country) ? "US" : country,
				force_country_code = req.force_country_code ?? string.Empty,
				data = affectedArea,
			};
		}

		public GetTimeResponse GetTime()
		{
			DateTime now = DateTime.UtcNow;
			return new GetTimeResponse { time = Stamp(now), timestamp = new DateTimeOffset(now).ToUnixTimeSeconds() };
		}

		#region Cloud save

		public CloudSaveVersion PutCloudSave(string key, string data)
		{
			lock (gate)
			{
				List<CloudSaveObjectVersion> versions;
				if (!cloudSaves.TryGetValue(key, out versions))
				{
					versions = cloudSaves[key] = new List<CloudSaveObjectVersion>();
				}
				CloudSaveObjectVersion version = new CloudSaveObjectVersion
				{
					cloudsave_id = nextCloudSaveId++,
					version_id = Guid.NewGuid().ToString("N"),
					data = data,
					last_update = Stamp(DateTime.UtcNow),
				};
				versions.Insert(0, version);
				return new CloudSaveVersion { version_id = version.version_id, last_update = version.last_update };
			}
		}

		/// <summary>The data of that version, or of the latest when versionId is empty; null if none.</summary>
		public string GetCloudSave(string key, string versionId)
		{
			lock (gate)
			{
				List<CloudSaveObjectVersion> versions;
				if (!cloudSaves.TryGetValue(key, out versions) || versions.Count == 0)
				{
					return null;
				}
				CloudSaveObjectVersion version = string.IsNullOrEmpty(versionId) ? versions[0] : versions.FirstOrDefault(v => v.version_id == versionId);
				return version == null ? null : version.data;
			}
		}

		public CloudSaveVersionList ListCloudSaveVersions(string key, int limit)
		{
			lock (gate)
			{
				List<CloudSaveObjectVersion> versions;
				cloudSaves.TryGetValue(key, out versions);
				IEnumerable<CloudSaveObjectVersion> list = versions ?? new List<CloudSaveObjectVersion>();
				if (limit > 0)
				{
					list = list.Take(limit);
				}
				return new CloudSaveVersionList
				{
					key = key,
					versions = list.Select(v => new CloudSaveVersion { version_id = v.version_id, last_update = v.last_update }).ToList(),
				};
			}
		}

		public UpdateCloudSavePreviewResponse UpdateCloudSavePreview(UpdateCloudSavePreviewRequest req)
		{
			lock (gate)
			{
				List<CloudSaveObjectVersion> versions;
				CloudSaveObjectVersion version = null;
				if (req.document_id != null && cloudSaves.TryGetValue(req.document_id, out versions))
				{
					version = versions.FirstOrDefault(v => v.version_id == req.version_id);
				}
				if (version == null)
				{
					return new UpdateCloudSavePreviewResponse { error = 1, message = "no such version" };
				}
				version.preview = req.data;
				return new UpdateCloudSavePreviewResponse { affected_row = 1, message = "ok" };
			}
		}

		public GetCloudSaveListResponse GetCloudSaveList(GetCloudSaveListRequest req)
		{
			lock (gate)
			{
				List<CloudSaveObjectVersion> versions;
				List<CloudSaveItem> list = new List<CloudSaveItem>();
				if (req.document_id != null && cloudSaves.TryGetValue(req.document_id, out versions))
				{
					list = versions.Select(v => new CloudSaveItem
					{
						cloudsave_id = v.cloudsave_id, document_id = req.document_id, version_id = v.version_id, data = v.preview, last_update = v.last_update,
					}).ToList();
				}
				return new GetCloudSaveListResponse { list = list };
			}
		}

		#endregion

		#region Referral

		/// <summary>One referral user per device: its id and four links that carry its shorten id.</summary>
		public GetReferralLinkResponse GetReferralLink(GetReferralLinkRequest req)
		{
			if (string.IsNullOrEmpty(req.device_id))
			{
				return new GetReferralLinkResponse { error = 1, message = "device_id empty" };
			}
			lock (gate)
			{
				ReferralUser user;
				if (!referralByDevice.TryGetValue(req.device_id, out user))
				{
					int shortenId = nextShortenId++;
					user = new ReferralUser { shorten_id = shortenId, user_id = (1000000 + shortenId).ToString(), device_id = req.device_id, world = req.world };
					referralByDevice[req.device_id] = user;
				}
				string link = baseUrl + "/r/" + user.shorten_id + "/";
				return new GetReferralLinkResponse
				{
					shorten_id = user.shorten_id, user_id = user.user_id, world = user.world, device_id = user.device_id,
					shorten_url_1 = link + "1", shorten_url_2 = link + "2", shorten_url_3 = link + "3", shorten_url_4 = link + "4",
					message = "ok",
				};
			}
		}

		/// <summary>user_id installed through a link with shorten_id: its owner's count grows, once per user.</summary>
		public UpdateReferralResponse UpdateReferral(UpdateReferralRequest req)
		{
			if (string.IsNullOrEmpty(req.user_id))
			{
				return new UpdateReferralResponse { error = 1, message = "user_id empty" };
			}
			lock (gate)
			{
				int shortenId;
				int.TryParse(req.shorten_id, out shortenId);
				ReferralUser owner = referralByDevice.Values.FirstOrDefault(u => u.shorten_id == shortenId);
				if (owner == null)
				{
					return new UpdateReferralResponse { user_id = req.user_id, error = 2, message = "unknown shorten_id" };
				}
				if (owner.user_id == req.user_id)
				{
					return new UpdateReferralResponse { user_id = req.user_id, error = 3, message = "self referral" };
				}
				if (referredBy.ContainsKey(req.user_id))
				{
					return new UpdateReferralResponse { user_id = req.user_id, referrer = referredBy[req.user_id], error = 4, message = "already referred" };
				}
				referredBy[req.user_id] = owner.user_id;
				owner.count_install++;
				return new UpdateReferralResponse
				{
					user_id = req.user_id, referrer = owner.user_id, device_id = owner.device_id, url_type = req.url_type, affected_row = 1, message = "ok",
				};
			}
		}

		/// <summary>A count_install of 0 or more overrides the count first.</summary>
		public GetReferralCountResponse GetReferralCount(GetReferralCountRequest req)
		{
			lock (gate)
			{
				ReferralUser user = referralByDevice.Values.FirstOrDefault(u => u.user_id == req.user_id);
				if (user == null)
				{
					return new GetReferralCountResponse { user_id = req.user_id, error = 1, message = "unknown user_id" };
				}
				if (req.count_install >= 0)
				{
					user.count_install = req.count_install;
				}
				return new GetReferralCountResponse { user_id = user.user_id, count_install = user.count_install, message = "ok" };
			}
		}

		public ResetReferralCountResponse ResetReferralCount(ResetReferralCountRequest req)
		{
			lock (gate)
			{
				ReferralUser user = referralByDevice.Values.FirstOrDefault(u => u.user_id == req.user_id);
				if (user == null)
				{
					return new ResetReferralCountResponse { error = 1, message = "unknown user_id" };
				}
				user.count_install = 0;
				return new ResetReferralCountResponse { affected_row = 1, message = "ok" };
			}
		}

		#endregion

		#region IAP

		public string GetIAPConfig(GetIAPConfigRequest req)
		{
			lock (gate)
			{
				return iapConfig.ToString(Newtonsoft.Json.Formatting.None);
			}
		}

		public void SetIAPConfig(JArray config)
		{
			lock (gate)
			{
				iapConfig = config;
			}
		}

		public ErrorMessageResponse UpdateIAPReceipt(UpdateIAPReceiptRequest req)
		{
			if (string.IsNullOrEmpty(req.transaction_id) || string.IsNullOrEmpty(req.product_id))
			{
				return new ErrorMessageResponse { error = 1, message = "transaction_id or product_id empty" };
			}
			lock (gate)
			{
				if (receipts.Any(r => r.transaction_id == req.transaction_id))
				{
					return new ErrorMessageResponse { error = 2, message = "already recorded" };
				}
				req.recorded_at = Stamp(DateTime.UtcNow);
				receipts.Add(req);
				return new ErrorMessageResponse { message = "recorded" };
			}
		}

		/// <summary>"active", "expired" or "not_subscribed", from the device's latest subscription receipt of that product.</summary>
		public ErrorMessageResponse IAPSubscriptionStatus(IAPSubscriptionStatusRequest req)
		{
			if (string.IsNullOrEmpty(req.product_id))
			{
				return new ErrorMessageResponse { error = 1, message = "product_id empty" };
			}
			lock (gate)
			{
				UpdateIAPReceiptRequest receipt = receipts.LastOrDefault(r => r.product_id == req.product_id && r.device_id == req.device_id && r.interval_value > 0);
				if (receipt == null)
				{
					return new ErrorMessageResponse { message = "not_subscribed" };
				}
				DateTime start = DateTime.ParseExact(receipt.recorded_at, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				DateTime end = receipt.interval_unit == "month" ? start.AddMonths((int)receipt.interval_value) : start.AddDays(receipt.interval_value);
				return new ErrorMessageResponse { message = DateTime.UtcNow < end ? "active" : "expired" };
			}
		}

		#endregion

		#region Inbox and promo code

		public InboxItem AddInboxItem(InboxItem item)
		{
			lock (gate)
			{
				item.info_id = nextInboxId++;
				inbox.Add(item);
				return item;
			}
		}

		/// <summary>The device's items (targeted to it or to everyone, valid now, not deleted), pinned first, newest first.</summary>
		public GetInboxResponse GetInbox(GetInboxRequest req)
		{
			lock (gate)
			{
				string now = Stamp(DateTime.UtcNow);
				List<InboxItem> items = new List<InboxItem>();
				foreach (InboxItem item in inbox.OrderByDescending(i => i.pinned).ThenByDescending(i => i.info_id))
				{
					InboxMarks marks = Marks(req.device_id, item.info_id);
					bool forPlayer = (string.IsNullOrEmpty(item.target_device) || item.target_device == req.device_id)
						&& (string.IsNullOrEmpty(item.target_fb) || item.target_fb == req.facebook_id)
						&& (string.IsNullOrEmpty(item.os) || item.os == req.os);
					bool valid = (string.IsNullOrEmpty(item.valid_from) || string.CompareOrdinal(item.valid_from, now) <= 0)
						&& (string.IsNullOrEmpty(item.valid_to) || string.CompareOrdinal(now, item.valid_to) <= 0);
					if (!forPlayer || !valid || marks.deleted)
					{
						continue;
					}
					InboxItem copy = (InboxItem)JObject.FromObject(item).ToObject(typeof(InboxItem));
					copy.is_claimed = marks.claimed;
					copy.is_read = marks.read;
					copy.is_checked = marks.isChecked;
					copy.device_id = req.device_id;
					items.Add(copy);
					if (req.limit > 0 && items.Count >= req.limit)
					{
						break;
					}
				}
				return new GetInboxResponse { device_id = req.device_id, facebook_id = req.facebook_id, os = req.os, inbox = items };
			}
		}

		public UpdateInboxResponse UpdateInbox(UpdateInboxRequest req)
		{
			lock (gate)
			{
				int affected;
				int error = Mark(req.device_id, req.info_id, req.action, out affected);
				return new UpdateInboxResponse
				{
					device_id = req.device_id, info_id = req.info_id, action = req.action, affected_row = affected, error = error, message = error == 0 ? "ok" : "unknown action",
				};
			}
		}

		public UpdateMultiInboxResponse UpdateMultiInbox(UpdateMultiInboxRequest req)
		{
			int[] ids = req.info_id ?? new int[0];
			int[] actions = req.action ?? new int[0];
			UpdateMultiInboxResponse resp = new UpdateMultiInboxResponse { device_id = req.device_id, facebook_id = req.facebook_id, info_id = ids, action = actions };
			if (ids.Length != actions.Length)
			{
				resp.error = 1;
				resp.message = "info_id and action differ in length";
				return resp;
			}
			lock (gate)
			{
				for (int i = 0; i < ids.Length; i++)
				{
					int affected;
					if (Mark(req.device_id, ids[i], actions[i], out affected) != 0)
					{
						resp.error = 1;
						resp.message = "unknown action " + actions[i];
						return resp;
					}
					resp.affected_row += affected;
				}
			}
			resp.message = "ok";
			return resp;
		}

		/// <summary>Marks an item for a device; an unknown item changes nothing (affected 0). Answers the error code.</summary>
		int Mark(string deviceId, int infoId, int action, out int affected)
		{
			affected = 0;
			if (action < Claim || action > Check)
			{
				return 1;
			}
			if (!inbox.Any(i => i.info_id == infoId))
			{
				return 0;
			}
			InboxMarks marks = Marks(deviceId, infoId);
			inboxMarks[deviceId + "/" + infoId] = marks;
			if (action == Claim) marks.claimed = true;
			else if (action == Delete) marks.deleted = true;
			else if (action == Read) marks.read = true;
			else marks.isChecked = true;
			affected = 1;
			return 0;
		}

		InboxMarks Marks(string deviceId, int infoId)
		{
			InboxMarks marks;
			return inboxMarks.TryGetValue(deviceId + "/" + infoId, out marks) ? marks : new InboxMarks();
		}

		public PromoCode AddPromoCode(PromoCode code)
		{
			lock (gate)
			{
				promoCodes[code.promocode] = code;
				return code;
			}
		}

		/// <summary>error is the game's ClaimPromoCodeResponseCode; a claim answers the reward as its message.</summary>
		public ClaimPromoCodeResponse ClaimPromoCode(ClaimPromoCodeRequest req)
		{
			if (string.IsNullOrEmpty(req.user_id))
			{
				return new ClaimPromoCodeResponse { error = PromoUserIdEmpty, message = "user_id empty" };
			}
			if (string.IsNullOrEmpty(req.promocode))
			{
				return new ClaimPromoCodeResponse { error = PromoCodeEmpty, message = "promocode empty" };
			}
			lock (gate)
			{
				PromoCode code;
				if (!promoCodes.TryGetValue(req.promocode, out code))
				{
					return new ClaimPromoCodeResponse { error = PromoInvalid, message = "invalid promo code" };
				}
				if (code.claimed_by.Contains(req.user_id))
				{
					return new ClaimPromoCodeResponse { error = PromoAlreadyClaimed, message = "already claimed" };
				}
				if (code.limit > 0 && code.claimed_by.Count >= code.limit)
				{
					return new ClaimPromoCodeResponse { error = PromoReachedLimit, message = "limit reached" };
				}
				code.claimed_by.Add(req.user_id);
				return new ClaimPromoCodeResponse { error = PromoSuccess, affected_row = 1, message = code.reward };
			}
		}

		#endregion

		#region Leaderboard

		/// <summary>Keeps the last score sent for each player.</summary>
		public UpdateLeaderboardResponse UpdateLeaderboard(UpdateLeaderboardRequest req)
		{
			if (string.IsNullOrEmpty(req.facebook_id))
			{
				return new UpdateLeaderboardResponse { error = 1, message = "facebook_id empty", score = req.score, display_name = req.display_name };
			}
			lock (gate)
			{
				leaderboard[req.facebook_id] = new LeaderboardItem
				{
					facebook_id = req.facebook_id, country = req.country, score = req.score, display_name = req.display_name, last_update = Stamp(DateTime.UtcNow),
				};
				return new UpdateLeaderboardResponse
				{
					facebook_id = req.facebook_id, country = req.country, score = req.score, display_name = req.display_name, affected_row = 1, message = "ok",
				};
			}
		}

		/// <summary>The top scores of everyone, of the player's country, and of the player's friends (the server knows
		/// no friends, so that board holds the player alone), each ranked from 1.</summary>
		public GetLeaderboardResponse GetLeaderboard(GetLeaderboardRequest req)
		{
			lock (gate)
			{
				List<LeaderboardItem> all = leaderboard.Values.OrderByDescending(e => e.score).ToList();
				return new GetLeaderboardResponse
				{
					facebook_id = req.facebook_id, country = req.country, limit = req.limit,
					global = Ranked(all, req.limit),
					region = Ranked(all.Where(e => e.country == req.country), req.limit),
					friend = Ranked(all.Where(e => e.facebook_id == req.facebook_id), req.limit),
				};
			}
		}

		static List<LeaderboardItem> Ranked(IEnumerable<LeaderboardItem> entries, int limit)
		{
			List<LeaderboardItem> list = (limit > 0 ? entries.Take(limit) : entries).ToList();
			List<LeaderboardItem> ranked = new List<LeaderboardItem>();
			for (int i = 0; i < list.Count; i++)
			{
				LeaderboardItem e = list[i];
				ranked.Add(new LeaderboardItem
				{
					facebook_id = e.facebook_id, world = e.world, country = e.country, score = e.score, display_name = e.display_name, last_update = e.last_update, ranking = i + 1,
				});
			}
			return ranked;
		}

		#endregion

		#region Daily event

		/// <summary>Today's (UTC) event, numbered yyyyMMdd, ending at midnight; val is what the device sent for it.</summary>
		public GetDailyEventResponse GetDailyEvent(GetDailyEventRequest req)
		{
			lock (gate)
			{
				DateTime today = DateTime.UtcNow.Date;
				int eventId = TodayEventId();
				long val;
				dailyEventValues.TryGetValue(req.device_id + "/" + eventId, out val);
				return new GetDailyEventResponse
				{
					data = new DailyEventItem
					{
						eventId = eventId, val = val, typedName = "Daily Flights", bannerImage = "", thumbnailImage = "", resultImage = "",
						timestamp = new DateTimeOffset(today.AddDays(1)).ToUnixTimeSeconds(),
					},
				};
			}
		}

		public UpdateDailyEventResponse UpdateDailyEvent(UpdateDailyEventRequest req)
		{
			lock (gate)
			{
				if (req.event_id != TodayEventId())
				{
					return new UpdateDailyEventResponse { eventId = req.event_id, error = 1 };
				}
				dailyEventValues[req.device_id + "/" + req.event_id] = req.event_value;
				return new UpdateDailyEventResponse { eventId = req.event_id };
			}
		}

		static int TodayEventId()
		{
			return int.Parse(DateTime.UtcNow.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
		}

		#endregion

		#region GDPR and log

		public object UpdateGDPRAnalytics(UpdateGDPRAnalyticsRequest req)
		{
			lock (gate)
			{
				gdprAnalytics[req.swrve_id ?? string.Empty] = req;
				return new { };
			}
		}

		public object UpdateGDPRFacebook(UpdateGDPRFacebookRequest req)
		{
			lock (gate)
			{
				gdprFacebook[req.fb_id ?? string.Empty] = req;
				return new { };
			}
		}

		public LogErrorResponse LogError(LogErrorRequest req)
		{
			lock (gate)
			{
				req.logged_at = Stamp(DateTime.UtcNow);
				errors.Add(req);
				return new LogErrorResponse { error = "0", message = "logged " + errors.Count };
			}
		}

		#endregion

		/// <summary>What the server holds, for GET /admin/{table}; null for an unknown table.</summary>
		public object Held(string table)
		{
			lock (gate)
			{
				object held = null;
				switch (table)
				{
					case "iapconfig": held = iapConfig; break;
					case "gdpr": held = new { analytics = gdprAnalytics, facebook = gdprFacebook }; break;
					case "errors": held = errors; break;
				}
				// Copied while locked, as the lists keep changing.
				return held == null ? null : JToken.FromObject(held);
			}
		}
	}
}
