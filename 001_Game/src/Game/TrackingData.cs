/*
 * Holds the saved tracking counters and timestamps for one install, and builds the user-attribute
 * dictionary that is sent to the analytics backend. TrackingData keeps times as Unix seconds.
 * SetStartTime adds the wall-clock gap since the last stamp to total play time, then restarts the
 * clock. UserProperties keeps a reference to a TrackingData and the game support services. Its
 * Init fills the dictionary with device facts and placeholders, and UpdateProperties later
 * overwrites the values that are only known at run time, such as IDs and first-session play time.
 * Consent-related keys are added only when tracking is enabled in the app config.
 */
using System;
using System.Collections.Generic;
using PriroNix;
using PriroNix.Config;
using PriroNix.Native;
using Facebook.Unity;

namespace Game
{
    /// <summary>
    /// Serializable, so the whole object is saved and loaded as one unit. A freshly constructed one
    /// has every counter at zero and startingTime at 0.
    /// </summary>
    [Serializable]
    public class TrackingData
    {
        /// <summary>
        /// Seconds of in-app frame time, added in whole-second chunks by TrackingHandler.Update.
        /// Total play time below counts wall-clock time instead.
        /// </summary>
        public int playTimeActiveInSeconds;
        public int playTimeTotalInSeconds;

        public int watchVideoCount;
        public int watchInterstitialCount;

        public int virtualItemSpendCount;
        
        /// <summary>
        /// Set once, from active play time, at the end of the first session. Until then it stays
        /// 0.0 and is reported as 0.000.
        /// </summary>
        public double playTimeFirstSessionInMinutes;

        /// <summary>
        /// Unix seconds of the last stamp. A value of 0 means no stamp has been taken yet, and
        /// SetStartTime uses this to skip adding a gap.
        /// </summary>
        public long startingTime;
        public long installTime;

        public int iapOrder;
        public bool boughtFirstIAP;
        /// <summary>
        /// Guards the one-time firstSession event in TrackingHandler.TrackSessionEnd.
        /// </summary>
        public bool sentFirstSession;

        /// <summary>
        /// Incremented on every event that goes through TrackingHandler's private TrackSwrveEvent.
        /// </summary>
        public int sendTrackEventOrder;

        public string installBuildVersion;

        public TrackingData()
        {

        }

        /// <summary>
        /// Resets every counter and flag for a new install, records the install build and time,
        /// then takes the first stamp. startingTime is not cleared here, so the gap is skipped only
        /// when it was already 0.
        /// </summary>
        public void Init( string inInstallBuildVersion )
        {
            iapOrder = 0;
            boughtFirstIAP = false;
            sentFirstSession = false;
            
            playTimeFirstSessionInMinutes = 0.0;

            playTimeActiveInSeconds = 0;
            playTimeTotalInSeconds = 0;

            watchVideoCount = 0;
            watchInterstitialCount = 0;

            virtualItemSpendCount = 0;

            sendTrackEventOrder = 0;

            installBuildVersion = inInstallBuildVersion;
            installTime = GetCurrentTime();
            
            SetStartTime();
        }

        public void SetStartTime()
        {
            long currentTime = GetCurrentTime();
            // Example: a last stamp of 1000 and a current time of 1030 give a delta of 30. That 30
            // is added to total play time, and the stamp moves to 1030.
            int delta = (int)(currentTime - startingTime);

            // Without an earlier stamp, the delta would be the whole time since the epoch, so it
            // is added only when a stamp exists.
            if( startingTime != 0L )
                playTimeTotalInSeconds += delta;

            startingTime = currentTime;
        }

        public long GetCurrentTime()
        {
            // Subtracting the Unix epoch from the UTC clock gives Unix time. The cast drops any
            // fraction of a second.
            TimeSpan t = (DateTime.UtcNow - new DateTime( 1970, 1, 1 ));
            return (long)t.TotalSeconds;
        }
    }

    /**
    * https://developers.swrve.com/general/user-attributes-and-location/
    */
    public class UserProperties
    {   
        /// <summary>
        /// Keys are attribute names prefixed with user_. Every value is a string, including
        /// booleans and the literal text null for IDs that are not known yet.
        /// </summary>
        public Dictionary<string, string> data;

        private GameSupport gameSupport;
        private TrackingData trackingData;

        public UserProperties()
        {

        }

        /// <summary>
        /// Must run after the TrackingData is loaded or created, because it copies
        /// installBuildVersion and the first-session play time at this moment. Each call builds a
        /// new dictionary.
        /// </summary>
        public void Init( GameSupport inGameSupport, TrackingData inTrackingData )
        {
            gameSupport = inGameSupport;
            trackingData = inTrackingData;

            NativeWrapper nw = gameSupport.nativeWrapper;

            data = new Dictionary<string, string>();
            data.Clear();

            data["user_QADevice"] = AppConfig.Instance.isQADevice.ToString();
            data["user_installBuildVersion"] = trackingData.installBuildVersion;
            data["user_buildVersion"] = nw.GetBundleAppVersion();
            data["user_jailbrokenIOS"] = nw.GetJailbreakStatus().ToString();
            // Placeholder until UpdateProperties reads the real ID.
            data["user_swrveID"] = "null";

            // With tracking disabled, only the five device keys above exist, and UpdateProperties
            // also leaves the other keys out.
            if ( AppConfig.Instance.isTrackingEnabled )
            {
                data["user_playtimeFirstSession"] = string.Format( "{0:0.000}", trackingData.playTimeFirstSessionInMinutes );
                data["user_fbID"] = "null";
                data["user_isConnectFB"] = "false";
                data["user_appsflyerID"] = "null";
                data["user_gdprArea"] = ADV.GDPR.data.affectedArea.ToString();
                data["user_analyticsEnabled"] = ADV.GDPR.data.analyticsEnabled.ToString();
                data["user_supportEnabled"] = ADV.GDPR.data.supportEnabled.ToString();
                data["user_advertisingEnabled"] = ADV.GDPR.data.advertisingEnabled.ToString();
                data["user_facebookEnabled"] = ADV.GDPR.data.facebookEnabled.ToString();
            }
        }

        /// <summary>
        /// Refreshes the values that change during a run and reuses the dictionary from Init, which
        /// must have been called first. The Facebook ID is read only when logged in; otherwise the
        /// literal null is written, and isConnectFB reports the same check.
        /// </summary>
        public void UpdateProperties( FBHandler fbHandler )
        {
            data["user_swrveID"] = gameSupport.swrveHandler.GetSwrveUserID();

            if ( AppConfig.Instance.isTrackingEnabled )
            {
                data["user_playtimeFirstSession"] = string.Format( "{0:0.000}", trackingData.playTimeFirstSessionInMinutes );

                bool isLoggedIn = fbHandler.IsLoggedIn();
                if( isLoggedIn )
                    data["user_fbID"] = fbHandler.profile.userID;
                else
                    data["user_fbID"] = "null";

                data["user_gdprArea"] = ADV.GDPR.data.affectedArea.ToString();
                data["user_analyticsEnabled"] = ADV.GDPR.data.analyticsEnabled.ToString();
                data["user_supportEnabled"] = ADV.GDPR.data.supportEnabled.ToString();
                data["user_advertisingEnabled"] = ADV.GDPR.data.advertisingEnabled.ToString();
                data["user_facebookEnabled"] = ADV.GDPR.data.facebookEnabled.ToString();
                data["user_isConnectFB"] = isLoggedIn.ToString();
                data["user_appsflyerID"] = gameSupport.trackingHandler.GetAppsflyerID();
            }
        }
    }
}
