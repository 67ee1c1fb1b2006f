/*
 * Shapes for referral links and install counts: getting shortened links for a device and world,
 * recording which link a user came from, and reading or resetting a user's install count. Each
 * response carries an int error and a message.
 */
using System;

namespace PriroNix.Online.Referral
{
	[Serializable] 
	public class GetReferralLinkRequest
	{
		public string device_id;
		public string world;
	}

	[Serializable] 
	public class UpdateReferralRequest
	{
		public string user_id;
		public string shorten_id;
		public string url_type;
	}

	[Serializable] 
	public class GetReferralCountRequest
	{
		public string user_id;
		public int count_install;
	}

	[Serializable] 
	public class ResetReferralCountRequest
	{
		public string user_id;
	}

	[Serializable] 
	public class GetReferralLinkResponse
	{
		/// <summary>
		/// shorten_id is an int in this response but a string in UpdateReferralRequest, so moving a
		/// value from one to the other needs a conversion.
		/// </summary>
		public int shorten_id;
		public string user_id;
		public string world;
		public string device_id;
		public string shorten_url_1;
		public string shorten_url_2;
		public string shorten_url_3;
		public string shorten_url_4;
		public int error;
		public string message;
	}

	[Serializable] 
	public class UpdateReferralResponse
	{
		public string user_id;
		public string referrer;
		public string device_id;
		public string url_type;
		public int affected_row;
		public int error;
		public string message;
	}

	[Serializable] 
	public class GetReferralCountResponse
	{
		public string user_id;
		public int count_install;
		public int error;
		public string message;
	}

	[Serializable] 
	public class ResetReferralCountResponse
	{
		public int affected_row;
		public int error;
		public string message;
	}
}
