/*
 * Request and response shapes for the inbox: fetching entries for a device or Facebook ID with os,
 * language and a limit, marking one or several entries with an action, and claiming a promo code.
 * The update and claim responses report affected_row with an int error and a message, while the
 * fetch response returns a list of InboxItem.
 */
using System;
using System.Collections.Generic;
using PriroNix.Inbox;

namespace PriroNix.Online.Inbox
{
	[Serializable] 
	public class GetInboxRequest
	{
		public string device_id;
		public string facebook_id;
		public string os;
	    public string language;
		public int limit;
	}

	[Serializable] 
	public class UpdateInboxRequest
	{
		public string device_id;
		public string facebook_id;
		public int info_id;
		public int action;
	}

	[Serializable] 
	public class UpdateMultiInboxRequest
	{
		public string device_id;
		public string facebook_id;
		/// <summary>
		/// info_id and action are separate arrays, so pairing them by position is left to the code
		/// that fills them; the response echoes both arrays back.
		/// </summary>
		public int[] info_id;
		public int[] action;
	}

	[Serializable] 
	public class ClaimPromoCodeRequest
	{
		public string user_id;
		public string promocode;
		public string os;
	}

	[Serializable] 
	public class GetInboxResponse
	{
		public string device_id;
		public string facebook_id;
		public string os;
		/// <summary>
		/// InboxItem comes from PriroNix.Inbox, so that type's fields decide what inbox entries can
		/// be parsed.
		/// </summary>
		public List<InboxItem> inbox;
	}

	[Serializable] 
	public class UpdateInboxResponse
	{
		public string device_id;
		public int info_id;
		public int action;
		public int affected_row;
		public int error;
		public string message;
	}

	[Serializable] 
	public class UpdateMultiInboxResponse
	{
		public string device_id;
		public string facebook_id;
		public int[] info_id;
		public int[] action;
		public int affected_row;
		public int error;
		public string message;
	}

	[Serializable] 
	public class ClaimPromoCodeResponse
	{
		public int affected_row;
		public int error;
		public string message;
	}
}
