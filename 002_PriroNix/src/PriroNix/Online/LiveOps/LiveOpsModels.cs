/*
 * Shapes for the daily live-ops event: fetching the current event by version, device, Swrve ID, os
 * and language, and reporting a value for an event. DailyEventItem sits in the global namespace
 * and is the single event held in GetDailyEventResponse.data.
 */
using System;

[Serializable]
public class DailyEventItem
{
    public int eventId;
    public int world;
    public int targetId;
    public double val;
    public string bannerImage;
    public string thumbnailImage;
    public string resultImage;
    public string typedName;
    public long timestamp;
}

namespace PriroNix.Online.LiveOps
{
	[Serializable] 
	public class GetDailyEventRequest
	{
		public string version;
		public string device_id;
		public string swrve_id;
		public string os;
        public string language;
    }

	[Serializable] 
	public class GetDailyEventResponse
	{
		public DailyEventItem data;
		public int error;

	}

	[Serializable] 
	public class UpdateDailyEventRequest
	{
		public int event_id;
		public long event_value;
		public string device_id;
		public string swrve_id;
		public string os;
	}

	[Serializable] 
	public class UpdateDailyEventResponse
	{
		/// <summary>
		/// The response spells the ID eventId while the request uses event_id, and both names are
		/// kept exactly as written.
		/// </summary>
		public int eventId;
		public int error;
	}

	[Serializable] 
	public class GetIAPConfigRequest
	{
		public string version;
		public string device_id;
		public string swrve_id;
		public string os;
	}

	public class GetIAPConfigResponse
	{
		
	}
}
