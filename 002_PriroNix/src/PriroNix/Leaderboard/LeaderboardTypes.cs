/*
 * Defines the two leaderboard kinds and a serializable record for one leaderboard row, holding the
 * player, world, country, scores, display name, picture and ranking.
 */
using System;

namespace PriroNix.Leaderboard
{
    public enum LeaderboardType
    {
        Billionaire,
        World
    }

    [Serializable]
    public class LeaderboardData
    {
        public string facebook_id;
        public int world;
        public string country;
        public long score;
        public int score1;
        public int score2;
        public string display_name;
        public string last_update;
        public string picture_url;
        public int ranking;

        /// <summary>
        /// Parameter names differ from the fields they fill: inLifetime goes to score,
        /// inTotalBuildingLevel to score1, and inPrestigeLevel to score2.
        /// </summary>
        public LeaderboardData(string inFacebookId, int inWorld, string inCountry, long inLifetime, int inTotalBuildingLevel, int inPrestigeLevel, string inDisplayName, string inLastUpdate, string inPictureUrl, int inRanking)
        {
            this.facebook_id = inFacebookId;
            this.world = inWorld;
            this.country = inCountry;
            this.score = inLifetime;
            this.score1 = inTotalBuildingLevel;
            this.score2 = inPrestigeLevel;
            this.display_name = inDisplayName;
            this.last_update = inLastUpdate;
            this.picture_url = inPictureUrl;
            this.ranking = inRanking;
        }
    }
}
