/*
 * Request shapes for switching analytics and Facebook consent on or off, sent with the related
 * IDs; both response classes have no fields.
 */
using System;

namespace PriroNix.Online.GDPR
{
	[Serializable] 
	public class UpdateGDPRAnalyticsRequest
	{
		public bool analytics_enabled;
		public string swrve_id;
		public string helpshift_id;
	}

	[Serializable] 
	public class UpdateGDPRFacebookRequest
	{
		public bool facebook_enabled;
		public string fb_id;
	}

	[Serializable] 
	public class UpdateGDPRAnalyticsResponse
	{
	}

	[Serializable] 
	public class UpdateGDPRFacebookResponse
	{
	}
}
