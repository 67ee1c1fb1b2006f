/*
 * Shapes for reading and writing leaderboard scores keyed by facebook_id and country.
 * LeaderboardItem lives in the global namespace and fills the three lists of
 * GetLeaderboardResponse: global, region and friend.
 */
using System;
using System.Collections.Generic;

[Serializable] 
public class LeaderboardItem
{
    public string facebook_id;
    public int world;
    public string country;
    public double score;
    public string display_name;
    public string last_update;
    public int ranking;
}

namespace PriroNix.Online.Leaderboard
{
	[Serializable] 
	public class GetLeaderboardRequest
	{
		public string facebook_id;
		public string country;
		public int limit;
		/// <summary>
		/// renew_cache is an int rather than a bool, so a number is sent.
		/// </summary>
		public int renew_cache;
	}

	[Serializable] 
	public class GetLeaderboardResponse
	{
		public string facebook_id;
		public string country;
		public int limit;
		public List<LeaderboardItem> global;
		public List<LeaderboardItem> region;
		public List<LeaderboardItem> friend;
	}

	[Serializable] 
	public class UpdateLeaderboardRequest
	{
		public string facebook_id;
		public string country;
		/// <summary>
		/// Score is a double here, the same type as LeaderboardItem.score and the score echoed back
		/// in UpdateLeaderboardResponse.
		/// </summary>
		public double score;
		public string display_name;
	}

	[Serializable] 
	public class UpdateLeaderboardResponse
	{
		public string facebook_id;
		public string country;
		public double score;
		public string display_name;
		public int affected_row;
		public int error;
		public string message;
	}
}
