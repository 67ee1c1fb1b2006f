/*
 * Receives campaign unread-message counts and notices that a session began or ended.
 */
namespace Helpshift {
	public interface IHelpshiftCampaignsDelegate {
		void didReceiveUnreadMessagesCount(int count);
		void sessionBegan ();
		void sessionEnded ();
	}
}
