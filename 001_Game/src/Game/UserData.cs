/*
 * Holds the serializable player save: ad status, referral details, airport state, money and timing
 * values, and version bookkeeping. Init fills in defaults on a first play, then compares the
 * stored version with the running one to set the updateUser flag.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Game {
    [Serializable]
    public class ReferralData {
        public string userId;
        public string referralIds;
        public string[] links;
    }

    [Serializable]
    public class UserData {
        public bool updateUser;
        public string lastVersion;

        public bool adsRemoved;
        public ReferralData referralData;
        public AirportData airportData;

        public double currentMoney;
        public double moneyPerSec;

        public long lastPlayedTime;
        public long sessionTime;

        public int testVal;

        /// <summary>
        /// On a first play lastVersion is set to currentVersion before the comparison, so
        /// updateUser ends false. On a later run with stored "A" and current "B", updateUser
        /// becomes true and lastVersion becomes "B". When the versions match, updateUser keeps its
        /// stored value.
        /// </summary>
        public void Init(bool firstTimePlaying, string currentVersion) {
            if (firstTimePlaying) {
                adsRemoved = false;

                testVal = 0;

                referralData = new ReferralData();
                referralData.userId = string.Empty;
                referralData.referralIds = string.Empty;
                airportData = new AirportData();

                currentMoney = 0;
                moneyPerSec = 0;

                SetVersionStatus(false, currentVersion);
            }

            if (lastVersion != currentVersion) {
                SetVersionStatus(true, currentVersion);
            }
        }

        private void SetVersionStatus(bool inUpdateUser, string currentVersion) {
            updateUser = inUpdateUser;
            lastVersion = currentVersion;
        }

        /// <summary>
        /// Needs referralData to be non-null, which Init sets up on a first play.
        /// </summary>
        public void SetReferralIds(string referralIds) {
            this.referralData.referralIds = referralIds;
        }

        public void SetReferralData(string userId, string[] links)
        {
            this.referralData.userId = userId;
            this.referralData.links = links;
        }
    }

    [Serializable]
    public class AirportData
    {
        public CounterItem[] counters;
        public TransportStationItem transportStation;
        public RocketStationItem rocketStation;
    }
}
