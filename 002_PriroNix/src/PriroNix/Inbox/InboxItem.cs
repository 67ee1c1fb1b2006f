/*
 * Carries one inbox message as deserialized fields, turns its validity strings into dates and
 * folds reward strings into a single shared InboxGift.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace PriroNix.Inbox {
	[System.Serializable]
	public class InboxItem {
		public int info_id;
		public int pinned;
		public int status;

		public string title;
		public string message;
		public string reward_1;
		public string reward_2;
		public string reward_3;
		public bool use_webview;
        
		public bool is_claimed;
		public bool is_read;
		public bool is_checked;

		public string url_scheme;
		public string link_url;
		public string video_url;
		public string image;
		public string survey_url;
		public string target_device;
		public string target_fb;
		public string os;
        public string valid_from;
		public string valid_to;
		public string device_id;

		public InboxGift gift;

		public InboxItem() {

		}

		/// <summary>
		/// Values shorter than the 19 characters of the format give null, and any text that does
		/// not match the format exactly makes ParseExact throw.
		/// </summary>
		public DateTime? ValidFrom {
			get {
				if(valid_from == null || valid_from.Length < 19) {
					return null;
				}
				return DateTime.ParseExact(valid_from, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			}
		}

		public DateTime? ValidTo {
			get {
				if(valid_to == null || valid_to.Length < 19) {
					return null;
				}
				return DateTime.ParseExact(valid_to, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// A reward such as "50,GEM" yields 50 gems. Extra comma parts are ignored, a single part
		/// leaves gift created but empty, and a non-numeric first part throws.
		/// </summary>
		public void ParseGift(string reward) {
			if(!string.IsNullOrEmpty(reward)) {
				string[] split = reward.Split(new string[] { "," }, StringSplitOptions.None);
				if(gift == null) {
					gift = new InboxGift();
				}
				if(split.Length >= 2) {
					int val = System.Convert.ToInt32(split[0]);
					string type = split[1];
					gift.ParseData(val, type);
				}
			}
		}
	}
}
