/*
 * Holds the currency amounts from an inbox reward and merges rewards by summing each amount.
 */
namespace PriroNix.Inbox {
	public class InboxGift {
		public bool hasGift;
		public int gem;
		public int money;
		public int timewarp;

		public InboxGift() {

		}

		public void AddGiftFrom(InboxGift gift) {
			hasGift = hasGift || gift.hasGift;
			gem += gift.gem;
			money += gift.money;
			timewarp += gift.timewarp;
		}

		/// <summary>
		/// Unknown type strings change nothing, while known ones overwrite the amount rather than
		/// add to it.
		/// </summary>
		public void ParseData(int val, string type) {
			if(type == "GEM") {
				gem = val;
				hasGift = true;
			} else if(type == "MONEY") {
				money = val;
				hasGift = true;
			} else if(type == "TIMEWARP") {
				timewarp = val;
				hasGift = true;
			}
		}
	}
}
