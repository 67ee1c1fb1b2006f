/*
 * The four actions that a pending inbox update can carry.
 */
namespace PriroNix.Inbox {
	public enum PendingInboxAction {
		Claim,
		Delete,
		Read,
		Check
	}
}
