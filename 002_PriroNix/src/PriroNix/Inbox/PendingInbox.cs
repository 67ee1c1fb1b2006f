/*
 * Records inbox actions not yet carried out, and removes one record by its inbox id and action.
 */
using System;
using System.Collections.Generic;

namespace PriroNix.Inbox {
	[System.Serializable]
	public class PendingInbox {
		public int id;
		public PendingInboxAction action;

		public PendingInbox(int inId, PendingInboxAction inAction) {
			id = inId;
			action = inAction;
		}
	}

	public class PendingInboxWrapper {
		public List<PendingInbox> items;

		public PendingInboxWrapper() {
		}

		/// <summary>
		/// Only the first entry matching both id and action value is removed, and no match leaves
		/// the list as is.
		/// </summary>
		public void Remove(int inboxId, int action) {
			int len = items.Count;
			PendingInbox pendingInbox = null;
			for(int i = 0; i < len; i++) {
				PendingInbox p = items[i];
				if(p.id == inboxId && (int) p.action == action) {
					pendingInbox = p;
					break;
				}
			}
			if(pendingInbox != null) {
				items.Remove(pendingInbox);
			}
		}
	}
}
