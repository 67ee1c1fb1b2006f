/*
 * Keeps a local copy of inbox items fetched from the server, plus a saved queue of claim, delete,
 * read and check actions that the server has not yet confirmed. Each user action updates the local
 * item at once, appends to that queue, saves it and sends the action to the server. A confirmed
 * action is removed from the queue and the queue is saved again. SyncInbox first resends the whole
 * queue as one batch and, on success, fetches up to limit items in the current language, replacing
 * the local list. Init must run before any other method, because it creates the lists and loads
 * the saved queue.
 */
using System.Collections.Generic;

using UnityEngine;

namespace PriroNix.Inbox
{
    public class InboxManager
    {
        private string inboxKey;
        private bool initialized;
        private bool processing;
        private int limit;
        /// <summary>
        /// Replaced by a new list on each successful fetch, so a reference held elsewhere keeps the
        /// old list after a sync.
        /// </summary>
        public List<InboxItem> inboxItems;
        /// <summary>
        /// Saved under pendingInboxKey after every change, so queued actions survive a restart and
        /// are resent by the next SyncInbox.
        /// </summary>
        private PendingInboxWrapper pendingInbox;
        /// <summary>
        /// Scratch buffers for batch requests, paired by index: actionIds[i] goes with the action
        /// code actions[i]. AddPendingAction appends to them, and each batch method clears them
        /// first.
        /// </summary>
        private List<int> actionIds;
        private List<int> actions;
        private string pendingInboxKey;

        public void Init()
        {
            // Passed to ServerGetInbox as the number of items to request.
            limit = 100;
            processing = false;

            pendingInboxKey = "PendingInboxKey";
            pendingInbox = ADV.Save.GetData<PendingInboxWrapper>(pendingInboxKey);
            // When nothing usable was loaded, an empty queue with a list is made, so later Count
            // and Add calls have a list to work on.
            if (pendingInbox == null)
            {
                pendingInbox = new PendingInboxWrapper();
                pendingInbox.items = new List<PendingInbox>();
            }
            actionIds = new List<int>();
            actions = new List<int>();
            inboxItems = new List<InboxItem>();

            initialized = true;
        }

        public void SyncInbox()
        {
            // While a sync is running, further calls do nothing. The flag is cleared by the fetch
            // callback or by a failed batch upload.
            if (!processing)
            {
                int numEntries = pendingInbox.items.Count;
                if (numEntries != 0)
                {
                    // The buffers are rebuilt from the saved queue alone, dropping anything
                    // single-item calls such as Claim appended earlier.
                    actionIds.Clear();
                    actions.Clear();
                    for (int i = 0; i < numEntries; i++)
                    {
                        PendingInbox pendingEntry = pendingInbox.items[i];
                        int id = pendingEntry.id;
                        // The queue stores the enum, but the server receives the int code from
                        // GetActionAsInt.
                        int action = GetActionAsInt(pendingEntry.action);
                        actionIds.Add(id);
                        actions.Add(action);
                    }

                    if (actionIds.Count != 0)
                    {
                        ADV.Online.ServerUpdateMultiInbox(actionIds.ToArray(), actions.ToArray(), OnSyncFinished);
                    }
                }
                else
                {
                    // With an empty queue there is nothing to resend, so this goes straight to the
                    // fetch through OnSyncFinished with success and empty arrays.
                    OnSyncFinished(true, new int[0], new int[0]);
                }
                // The flag is set after the call, so a callback that returns synchronously is
                // still marked as processing. The inbox fetch's answer or a failed batch upload
                // clears it.
                processing = true;
            }
        }

        /// <summary>
        /// Returns a fresh InboxGift. When no local item has this id, the gift stays empty, nothing
        /// is queued and the server is not contacted.
        /// </summary>
        public InboxGift Claim(int inboxId)
        {
            InboxGift gift = new InboxGift();

            InboxItem item = GetInboxItem(inboxId);
            if (item != null)
            {
                item.is_claimed = true;
                gift.AddGiftFrom(item.gift);
                // Queued and saved before the request goes out. If the answer never comes or
                // fails, the entry stays queued and the next SyncInbox resends it.
                AddPendingAction(inboxId, PendingInboxAction.Claim);
                ADV.Online.ServerUpdateInbox(inboxId, GetActionAsInt(PendingInboxAction.Claim), OnUpdateInboxFinished);
            }

            return gift;
        }

        /// <summary>
        /// Claims every gift not claimed yet.
        /// </summary>
        public InboxGift ClaimAll()
        {
            InboxGift gift = new InboxGift();
            // Clearing first makes the batch hold only the claims made by this call.
            actionIds.Clear();
            actions.Clear();
            for (int i = 0, iend = inboxItems.Count; i < iend; i++)
            {
                InboxItem item = inboxItems[i];
                // Skips items with no gift, with a gift whose hasGift is false, or already
                // claimed.
                if (item.gift != null && item.gift.hasGift && !item.is_claimed)
                {
                    item.is_claimed = true;
                    gift.AddGiftFrom(item.gift);
                    AddPendingAction(item.info_id, PendingInboxAction.Claim);
                }
            }

            // When no item qualified, no request is sent and the returned gift is empty.
            if (actionIds.Count != 0)
            {
                ADV.Online.ServerUpdateMultiInbox(actionIds.ToArray(), actions.ToArray(), OnUpdateMultiInboxFinished);
            }

            return gift;
        }

        /// <summary>
        /// The delete is queued and sent even when the id is not in the local list.
        /// </summary>
        public void Delete(int inboxId)
        {
            InboxItem item = GetInboxItem(inboxId);
            if (item != null) inboxItems.Remove(item);

            AddPendingAction(inboxId, PendingInboxAction.Delete);
            ADV.Online.ServerUpdateInbox(inboxId, GetActionAsInt(PendingInboxAction.Delete), OnUpdateInboxFinished);
        }

        public void DeleteAll()
        {
            actionIds.Clear();
            actions.Clear();
            // Every item is queued for deletion whatever its state. The local list is cleared only
            // after the batch request is sent, because the loop needs the items.
            for (int i = 0, iend = inboxItems.Count; i < iend; i++)
            {
                InboxItem item = inboxItems[i];
                AddPendingAction(item.info_id, PendingInboxAction.Delete);
            }

            if (actionIds.Count != 0)
            {
                ADV.Online.ServerUpdateMultiInbox(actionIds.ToArray(), actions.ToArray(), OnUpdateMultiInboxFinished);
            }
            inboxItems.Clear();
        }

        public void Read(int inboxId)
        {
            InboxItem item = GetInboxItem(inboxId);
            if (item != null) item.is_read = true;

            AddPendingAction(inboxId, PendingInboxAction.Read);
            ADV.Online.ServerUpdateInbox(inboxId, GetActionAsInt(PendingInboxAction.Read), OnUpdateInboxFinished);
        }

        public void ReadAll()
        {
            actionIds.Clear();
            actions.Clear();
            // Marks and queues every item, including items already read.
            for (int i = 0, iend = inboxItems.Count; i < iend; i++)
            {
                InboxItem item = inboxItems[i];
                item.is_read = true;
                AddPendingAction(item.info_id, PendingInboxAction.Read);
            }

            if(actionIds.Count != 0)
            {
                ADV.Online.ServerUpdateMultiInbox(actionIds.ToArray(), actions.ToArray(), OnUpdateMultiInboxFinished);
            }
        }

        public void Check(int inboxId)
        {
            InboxItem item = GetInboxItem(inboxId);
            if (item != null) item.is_checked = true;

            AddPendingAction(inboxId, PendingInboxAction.Check);
            ADV.Online.ServerUpdateInbox(inboxId, GetActionAsInt(PendingInboxAction.Check), OnUpdateInboxFinished);
        }

        /// <summary>
        /// On failure the previous list is kept. In both cases processing is cleared, which ends
        /// the sync and lets SyncInbox run again.
        /// </summary>
        void OnInboxItemRetrieved(bool success, List<InboxItem> resultInboxDatas)
        {
            if (success)
            {
                inboxItems = resultInboxDatas;
                for (int i = 0, iend = inboxItems.Count; i < iend; i++)
                {
                    InboxItem item = inboxItems[i];
                    // Each item's three reward fields are passed in turn to ParseGift.
                    item.ParseGift(item.reward_1);
                    item.ParseGift(item.reward_2);
                    item.ParseGift(item.reward_3);
                }
            }
            processing = false;
        }

        void OnUpdateInboxFinished(bool success, int inboxId, int action)
        {
            if (success)
            {
                // Removes the entry with this id and action code. On failure the entry stays
                // queued for the next SyncInbox.
                pendingInbox.Remove(inboxId, action);
                SavePendingInbox();
            }
        }

        void OnSyncFinished(bool success, int[] inboxIds, int[] actions)
        {
            if (success)
            {
                // Confirmed batch entries are removed from the queue before the fresh list is
                // fetched.
                OnUpdateMultiInboxFinished(success, inboxIds, actions);
                string currentLanguage = ADV.Copy.GetCurrentLanguageString();
                ADV.Online.ServerGetInbox(limit, currentLanguage, OnInboxItemRetrieved);
            }
            else
            {
                // Clearing the flag here lets a later SyncInbox retry the upload.
                processing = false;
            }
        }

        void OnUpdateMultiInboxFinished(bool success, int[] inboxIds, int[] actions)
        {
            if (success)
            {
                // Walks both arrays by the same index. The actions array must be at least as long
                // as inboxIds.
                for (int i = 0, iend = inboxIds.Length; i < iend; i++)
                {
                    int id = inboxIds[i];
                    int action = actions[i];
                    pendingInbox.Remove(id, action);
                }
                SavePendingInbox();
            }
        }

        /// <summary>
        /// Linear search that returns the first item with a matching info_id, or null when none
        /// matches.
        /// </summary>
        InboxItem GetInboxItem(int inboxId)
        {
            InboxItem itemRef = null;
            for (int i = 0, iend = inboxItems.Count; i < iend; i++)
            {
                InboxItem item = inboxItems[i];
                if (item.info_id == inboxId)
                {
                    itemRef = item;
                    break;
                }
            }
            return itemRef;
        }

        int GetActionAsInt(PendingInboxAction action)
        {
            int result = 0;

            // Maps Claim to 0, Delete to 1, Read to 2 and Check to 3. Any other value keeps the
            // default 0.
            switch (action)
            {
                case PendingInboxAction.Claim:
                    result = 0;
                    break;
                case PendingInboxAction.Delete:
                    result = 1;
                    break;
                case PendingInboxAction.Read:
                    result = 2;
                    break;
                case PendingInboxAction.Check:
                    result = 3;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Appends to the batch buffers and to the saved queue, saving after each entry. For
        /// example, ReadAll over three items writes the save three times.
        /// </summary>
        void AddPendingAction(int id, PendingInboxAction action)
        {
            actionIds.Add(id);
            actions.Add(GetActionAsInt(action));

            PendingInbox pendingEntry = new PendingInbox(id, action);
            pendingInbox.items.Add(pendingEntry);
            SavePendingInbox();
        }

        void SavePendingInbox()
        {
            ADV.Save.SetData(pendingInboxKey, pendingInbox);
        }
    }
}
