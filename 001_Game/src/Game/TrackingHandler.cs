/*
 * Sends game analytics events to the tracking backends through ADV.Tracking and keeps the saved
 * counters those events report. Init registers one reusable TrackingItem (an event name plus a
 * payload dictionary) per TrackingType, loads or creates the TrackingData, builds the user
 * properties and starts the tracking service with a conversion-data callback. Each Track method
 * looks up its item and writes payload keys from its arguments and the counters. It then sends
 * either to Swrve, Appsflyer and Facebook together through TrackGeneric, or to a chosen subset
 * under its own event names. Update advances play time each frame, and TrackSessionEnd pushes
 * refreshed user properties.
 */
using System;
using System.Collections.Generic;
using PriroNix;
using Facebook.Unity;
using UnityEngine;

namespace Game
{
    public class TrackingHandler
    {
        /// <summary>
        /// The same object is stored by UserProperties, so counters changed here show up in the
        /// next property update.
        /// </summary>
        public TrackingData trackingData;
        public string virtualItemCurrency;
        private GameSupport gameSupport;
        private UserData userData;

        /// <summary>
        /// Indexed by the integer value of TrackingType. Each slot is filled once in Init, and its
        /// payload dictionary is reused across calls, so keys written by one call stay until they
        /// are overwritten.
        /// </summary>
        private TrackingItem[] trackingItems;
        private UserProperties userProperties;

        /// <summary>
        /// Seconds of frame time to collect before active play time and the wall-clock stamp are
        /// updated.
        /// </summary>
        private float updateTick;
        private float dtBuff;

        /// <summary>
        /// Milestone counts for ad views. Reaching exactly one of these counts sends an extra
        /// watchVideo_Ntimes or interstitialVideo_Ntimes event.
        /// </summary>
        private int[] adsCounter;

        public TrackingHandler()
        {

        }

        /// <summary>
        /// Needs main.gameSupport and main.userData to be set. Items must be registered before any
        /// GetTrackingItem call, and trackingData must exist before userProperties.Init reads it.
        /// </summary>
        public void Init( Main main )
        {
            gameSupport = main.gameSupport;
            userData = main.userData;

            updateTick = 5f;
            dtBuff = 0f;

            adsCounter = new int[8] { 1, 5, 10, 15, 20, 30, 40, 50 };

            // The array size comes from the enum's count member. A new TrackingType also needs an
            // InitTrackingItem call here, or its slot stays null.
            int totalItems = (int)TrackingType.TrackingTypeCount;

            // Create an array size based on events type.
            trackingItems = new TrackingItem[totalItems];

            // Initialize tracking items.
            InitTrackingItem( TrackingType.PlayTimeActive, "playTimeActive" );
            InitTrackingItem( TrackingType.SessionStart, "sessionStart" );
            InitTrackingItem( TrackingType.SessionEnd, "sessionEnd" );
            InitTrackingItem( TrackingType.Retained, "retained" );
            InitTrackingItem( TrackingType.GameplayReady, "gameplayReady" );
            InitTrackingItem( TrackingType.FirstSession, "firstSession" );
            InitTrackingItem( TrackingType.FirstBuyIAP, "firstBuyIAP" );
            InitTrackingItem( TrackingType.InitiatePurchase, "initiatePurchase" );
            InitTrackingItem( TrackingType.BuyIAP, "buyIAP" );
            InitTrackingItem( TrackingType.BuyIAPCancelled, "buyIAPCancelled" );
            InitTrackingItem( TrackingType.RewardedVideoRequest, "rewardedVideo_request" );
            InitTrackingItem( TrackingType.RewardedVideoSuccess, "rewardedVideo_success" );
            InitTrackingItem( TrackingType.RewardedVideoFailed, "rewardedVideo_failed" );
            InitTrackingItem( TrackingType.RewardedVideoFailedToPlay, "rewardedVideo_failedToPlay" );
            InitTrackingItem( TrackingType.RewardedVideoShown, "rewardedVideo_shown" );
            InitTrackingItem( TrackingType.RewardedVideoClicked, "rewardedVideo_clicked" );
            InitTrackingItem( TrackingType.WatchVideo, "watchVideo" );
            InitTrackingItem( TrackingType.WatchInterstitial, "interstitialVideo" );
            InitTrackingItem( TrackingType.UnlockLevel, "unlockLevel" );
            InitTrackingItem( TrackingType.AppsflyerRichEvent, "appsflyerRichEvent" );
            InitTrackingItem( TrackingType.AppsflyerIAPValid, "appsflyerIAPValid" );
            InitTrackingItem( TrackingType.Tutorial, "Tutorial" );
            InitTrackingItem( TrackingType.VirtualCoin1, "virtualCoin1" );
            InitTrackingItem( TrackingType.VirtualCoin2, "virtualCoin2" );

            userProperties = new UserProperties();
            
            virtualItemCurrency = "coin";

            // Load tracking data.
            trackingData = ADV.Save.GetData<TrackingData>( Parameter.TRACKINGDATA_KEY );

            // This handles the case where no tracking data was saved yet.
            if( trackingData == null )
            {
                // A fresh TrackingData has startingTime 0, so the SetStartTime inside Init only
                // takes the first stamp.
                trackingData = new TrackingData();

                string buildVersion = gameSupport.nativeWrapper.GetBundleAppVersion();
                trackingData.Init( buildVersion );
            }
            else
            {
                // Existing data: fold the time since the last saved stamp into total play time
                // before restarting the clock.
                trackingData.SetStartTime();
            }

            userProperties.Init( gameSupport, trackingData );

            // The callback passes attribution data to userData for referral IDs.
            ADV.Tracking.Init( main.gameObject.transform, OnReceivedConversionData );
        }

        /// <summary>
        /// Every updateTick (5 s) of frame time in the app, adds that time to active play time;
        /// total play time gets the wall-clock seconds since the last stamp, so each counts once.
        /// </summary>
        public void Update( float dtSec )
        {
            dtBuff += dtSec;

            if( dtBuff >= updateTick )
            {
                // The cast keeps whole seconds: a buffer of 5.7 adds 5, and then the buffer is
                // cleared.
                trackingData.playTimeActiveInSeconds += (int)dtBuff;
                // Stamping on every tick keeps playTimeTotalInSeconds within about one tick of
                // wall-clock time.
                trackingData.SetStartTime();
                
                dtBuff = 0f;
            }
        }

        #region Tracking Events
        /// <summary>
        /// Sends the type's event to all three backends, with the given text under val. The payload
        /// also carries any keys that earlier calls left on the same item.
        /// </summary>
        public void TrackEvent( TrackingType type, string val = "" )
        {
            TrackingItem trackingItem = GetTrackingItem( type );
            trackingItem.payload["val"] = val;

            TrackGeneric( trackingItem.eventName, trackingItem.payload );
        }

        /// <summary>
        /// The spend count is raised before it is written, so the first spend reports orderSpend 1.
        /// Swrve gets both a virtual-item record and a spend event, for example
        /// player_spendVCurrency_virtualCoin1. Facebook gets the standard spent-credits name
        /// instead.
        /// </summary>
        public void TrackVirtualItem( TrackingType type, int cost, int quantity = 1, int level = 1 )
        {
            trackingData.virtualItemSpendCount += 1;

            TrackingItem trackingItem = GetTrackingItem( type );
            trackingItem.payload["fb_level"] = level.ToString();
            trackingItem.payload["orderSpend"] = trackingData.virtualItemSpendCount.ToString();
            trackingItem.payload["itemSpend"] = trackingItem.eventName;

            string item_id = trackingItem.eventName;
            ADV.Tracking.
                TrackSwrveVirtualItem( item_id, virtualItemCurrency, cost, quantity );

            string eventName = string.Format( "player_spendVCurrency_{0}", item_id );
            TrackSwrveEvent( eventName, trackingItem.payload );
            ADV.Tracking.
                TrackAppsflyerRichEvent( eventName, trackingItem.payload );

            string eventNameFB = AppEventName.SpentCredits;
            ADV.Tracking.
                TrackFacebookEvent( eventNameFB, trackingItem.payload );
        }

        /// <summary>
        /// Adds only IAP fields here, with no play-time keys. Facebook receives the event under the
        /// standard initiated-checkout name.
        /// </summary>
        public void TrackInitiatePurchase( IAPDataItem iapData )
        {
            TrackingItem trackingItem = GetTrackingItem( TrackingType.InitiatePurchase );
            FillPayloadIAP( trackingItem.payload, iapData );

            TrackSwrveEvent( trackingItem.eventName, trackingItem.payload );
            ADV.Tracking.
                TrackAppsflyerRichEvent( trackingItem.eventName, trackingItem.payload );

            string eventNameFB = AppEventName.InitiatedCheckout;
            ADV.Tracking.
                TrackFacebookEvent( eventNameFB, trackingItem.payload );
        }

        /// <summary>
        /// The order is fixed. The one-time firstBuyIAP event goes out before the regular buyIAP
        /// event. The same payload is then sent again under IAP_ plus the product ID, for example
        /// IAP_gems_1.
        /// </summary>
        public void TrackIAP( IAPDataItem iapData )
        {
            string iapEventName = string.Format( "IAP_{0}", iapData.GetCurrentId() );

            // Track first buy
            if( !trackingData.boughtFirstIAP )
            {
                TrackingItem trackingItemFirstIAP = GetTrackingItem( TrackingType.FirstBuyIAP );
                FillPayloadBasic( trackingItemFirstIAP.payload );
                FillPayloadIAP( trackingItemFirstIAP.payload, iapData );
                TrackGeneric( trackingItemFirstIAP.eventName, trackingItemFirstIAP.payload );

                // Set only after the first-purchase event has gone out, so that event fires at
                // most once per TrackingData.
                trackingData.boughtFirstIAP = true;
            }

            TrackingItem trackingItem = GetTrackingItem( TrackingType.BuyIAP );
            FillPayloadBasic( trackingItem.payload );
            FillPayloadIAP( trackingItem.payload, iapData );
            
            TrackSwrveEvent( trackingItem.eventName, trackingItem.payload );
            ADV.Tracking.
                TrackAppsflyerRichEvent( trackingItem.eventName, trackingItem.payload );

            TrackSwrveEvent( iapEventName, trackingItem.payload );
            ADV.Tracking.
                TrackAppsflyerRichEvent( iapEventName, trackingItem.payload );

            string eventNameFB = "fb_mobile_purchase";
            ADV.Tracking.
                TrackFacebookEvent( eventNameFB, trackingItem.payload );
        }

        public void TrackIAPCancelled( IAPDataItem iapData )
        {
            TrackingItem trackingItem = GetTrackingItem( TrackingType.BuyIAPCancelled );
            FillPayloadIAP( trackingItem.payload, iapData );

            // A product ID of gems_1 gives IAP_gems_1_Cancelled. The buyIAPCancelled item name
            // itself is not sent.
            string eventName = string.Format( "IAP_{0}_Cancelled", iapData.GetCurrentId() );
            TrackSwrveEvent( eventName, trackingItem.payload );
            ADV.Tracking.
                TrackAppsflyerRichEvent( eventName, trackingItem.payload );

            string eventNameFB = "fb_mobile_purchase_cancelled";
            ADV.Tracking.
                TrackFacebookEvent( eventNameFB, trackingItem.payload );
        }

        /// <summary>
        /// Sends sessionStart to all backends, then checks for a retention milestone based on whole
        /// days since install.
        /// </summary>
        public void TrackSessionStart()
        {
            TrackingItem trackingItem = GetTrackingItem( TrackingType.SessionStart );
            FillPayloadBasic( trackingItem.payload );

            TrackGeneric( trackingItem.eventName, trackingItem.payload );

            // A zero or negative difference, such as when the clock reads earlier than
            // installTime, skips the retention check.
            long secondsSinceInstall = trackingData.GetCurrentTime() - trackingData.installTime;
            if( secondsSinceInstall > 0L )
            {
                // Integer division drops partial days: 7.5 days is 648000 seconds, which gives 7
                // and sends retained_7day. Nothing records that a milestone was sent, so every
                // session start on that day sends it again, and only Appsflyer and Facebook
                // receive it.
                int daysSinceInstall = (int)(secondsSinceInstall / 86400L);

                // track daily session since install.
                int[] trackDays = {
                    1,
                    3,
                    7,
                    14,
                    30,
                    60,
                    90
                };

                for( int i = 0; i < trackDays.Length; ++i )
                {
                    int td = trackDays[i];

                    if( daysSinceInstall == td )
                    {
                        string eventName = string.Format( "retained_{0}day", td );
                        TrackingItem trackingItemRetained = GetTrackingItem( TrackingType.Retained );

                        ADV.Tracking.
                            TrackAppsflyerRichEvent( eventName, trackingItemRetained.payload );

                        ADV.Tracking.
                            TrackFacebookEvent( eventName, trackingItemRetained.payload );

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sent to Swrve only, with play-time keys.
        /// </summary>
        public void TrackGameplayReady()
        {
            TrackingItem trackingItem = GetTrackingItem( TrackingType.GameplayReady );
            FillPayloadBasic( trackingItem.payload );

            TrackSwrveEvent( trackingItem.eventName, trackingItem.payload );
        }

        /// <summary>
        /// The first call converts active seconds to minutes for the first-session figure (450 s
        /// gives 7.5) and sends firstSession to Swrve once. Every call then sends playTimeActive
        /// and sessionEnd to all backends and pushes user properties, which by then include the
        /// first-session value.
        /// </summary>
        public void TrackSessionEnd()
        {
            if( !trackingData.sentFirstSession )
            {
                double secondsInMinute = 60.0;
                double playTimeMinutes = trackingData.playTimeActiveInSeconds / secondsInMinute;
                trackingData.playTimeFirstSessionInMinutes = playTimeMinutes;

                TrackingItem trackingItem = GetTrackingItem( TrackingType.FirstSession );
                FillPayloadBasic( trackingItem.payload );

                TrackSwrveEvent( trackingItem.eventName, trackingItem.payload );

                trackingData.sentFirstSession = true;
            }

            TrackingItem trackingItemPlayTimeActive = GetTrackingItem( TrackingType.PlayTimeActive );
            FillPayloadBasic( trackingItemPlayTimeActive.payload );
            TrackGeneric( trackingItemPlayTimeActive.eventName, trackingItemPlayTimeActive.payload );

            TrackingItem trackingItemSessionEnd = GetTrackingItem( TrackingType.SessionEnd );
            TrackGeneric( trackingItemSessionEnd.eventName, trackingItemSessionEnd.payload );

            UpdateUserProperties();
        }

        /// <summary>
        /// Level 3 with score 120 sends unlockLevel_3 to all three backends. Facebook also gets a
        /// second event with the same payload under the standard achieved-level name. levelOrder
        /// repeats the level number.
        /// </summary>
        public void TrackUnlockLevel( int level, int score )
        {
            string unlockLevelEventName = string.Format( "unlockLevel_{0}", level );

            TrackingItem trackingItemUnlockLevel = GetTrackingItem( TrackingType.UnlockLevel );
            trackingItemUnlockLevel.payload["fb_level"] = level.ToString();
            trackingItemUnlockLevel.payload["score"] = score.ToString();
            trackingItemUnlockLevel.payload["levelOrder"] = level.ToString();

            TrackSwrveEvent( unlockLevelEventName, trackingItemUnlockLevel.payload );
            ADV.Tracking.
                TrackAppsflyerRichEvent( unlockLevelEventName, trackingItemUnlockLevel.payload );
                
            ADV.Tracking.
                TrackFacebookEvent( unlockLevelEventName, trackingItemUnlockLevel.payload );

            string eventNameFB = AppEventName.AchievedLevel;
            ADV.Tracking.
                TrackFacebookEvent( eventNameFB, trackingItemUnlockLevel.payload );
        }

        /// <summary>
        /// Counts the view, then sends the type's own event to all backends, an optional milestone
        /// event to Appsflyer and Facebook, and a separate Facebook event. For types other than
        /// WatchVideo and WatchInterstitial, no counter changes and no milestone or Facebook name
        /// is set.
        /// </summary>
        public void TrackWatchAds( TrackingType trackingType, int level )
        {
            // When the count is not a milestone, eventName stays empty and no milestone event is
            // sent.
            string eventName = string.Empty;
            string eventNameFB = string.Empty;

            // All three lookups return the same TrackingItem. Keys written through any of them,
            // such as level and fb_level, end up in the one payload that every send below uses.
            TrackingItem trackingItem = GetTrackingItem( trackingType );
            TrackingItem trackingItemAF = GetTrackingItem( trackingType );
            TrackingItem trackingItemFB = GetTrackingItem( trackingType );

            if( trackingType == TrackingType.WatchVideo )
            {
                trackingData.watchVideoCount += 1;

                for( int i = 0; i < adsCounter.Length; ++i )
                {
                    int c = adsCounter[i];

                    // Only an exact match counts: the 10th video sends watchVideo_10times, the
                    // 11th sends nothing, and counts past 50 never send a milestone.
                    if( c == trackingData.watchVideoCount )
                    {
                        eventName = string.Format( "watchVideo_{0}times", c );
                        break;
                    }
                }

                string levelText = level.ToString();
                string orderVideo = trackingData.watchVideoCount.ToString();
                
                FillPayloadBasic( trackingItem.payload );
                trackingItem.payload["fb_level"] = levelText;
                trackingItem.payload["orderVideo"] = orderVideo;

                eventNameFB = "watchVideoRewarded";
                trackingItemFB.payload["level"] = levelText;
                trackingItemFB.payload["orderVideo"] = orderVideo;
            }
            else if( trackingType == TrackingType.WatchInterstitial )
            {
                // Unlike the video branch, this branch adds no play-time keys.
                trackingData.watchInterstitialCount += 1;
                
                for( int i = 0; i < adsCounter.Length; ++i )
                {
                    int c = adsCounter[i];

                    if( c == trackingData.watchInterstitialCount )
                    {
                        eventName = string.Format( "interstitialVideo_{0}times", c );
                        break;
                    }
                }

                string levelText = level.ToString();
                string orderInterstitial = trackingData.watchInterstitialCount.ToString();

                trackingItem.payload["fb_level"] = levelText;
                trackingItem.payload["orderInterstitial"] = orderInterstitial;

                eventNameFB = "watchInterstitial";
                trackingItemFB.payload["level"] = levelText;
                trackingItemFB.payload["orderInterstitial"] = orderInterstitial;
            }            

            TrackGeneric( trackingItem.eventName, trackingItem.payload );
            ADV.Tracking.
                TrackAppsflyerRichEvent( trackingItemAF.eventName, trackingItemAF.payload );

            // Milestone events skip Swrve and reuse the same payload.
            if( !String.IsNullOrEmpty( eventName ) )
            {
                ADV.Tracking.
                    TrackAppsflyerRichEvent( eventName, trackingItemAF.payload );

                ADV.Tracking.
                    TrackFacebookEvent( eventName, trackingItemAF.payload );
            }

            ADV.Tracking.
                TrackFacebookEvent( eventNameFB, trackingItemFB.payload );
        }

        /// <summary>
        /// Sets af_success to 1 and sends to Appsflyer and Facebook under their standard
        /// tutorial-completion names, while Swrve gets the item's Tutorial name.
        /// </summary>
        public void TrackTutorial( int tutorialOrder, string tutorialName )
        {
            TrackingItem trackingItem = GetTrackingItem( TrackingType.Tutorial );
            trackingItem.payload["af_success"] = "1";
            trackingItem.payload["tutorialOrder"] = tutorialOrder.ToString();
            trackingItem.payload["tutorialName"] = tutorialName;

            TrackSwrveEvent( trackingItem.eventName, trackingItem.payload );
            ADV.Tracking.
                TrackAppsflyerRichEvent( "af_tutorial_completion", trackingItem.payload );

            string eventNameFB = "fb_mobile_tutorial_completion";
            ADV.Tracking.
                TrackFacebookEvent( eventNameFB, trackingItem.payload );
        }
        #endregion

        #region Core Functions
        /// <summary>
        /// Every Swrve send goes through here, so sendTrackEventOrder counts them all.
        /// </summary>
        private void TrackSwrveEvent( string eventName, Dictionary<string, string> payload )
        {
            ADV.Tracking.TrackSwrveEvent( eventName, payload );
            trackingData.sendTrackEventOrder += 1;
        }
        #endregion

        #region User ID
        /// <summary>
        /// Refreshes the property values first, then sends the whole dictionary to Swrve.
        /// </summary>
        public void UpdateUserProperties()
        {
            userProperties.UpdateProperties( gameSupport.fbHandler );
            ADV.Swrve.
                UserUpdate( userProperties.data );
        }
        #endregion

        #region Appsflyer
        /// <summary>
        /// An empty or missing ID becomes the text null, matching the placeholder that
        /// UserProperties uses.
        /// </summary>
        public string GetAppsflyerID()
        {
            string appsflyerID = ADV.Tracking.GetAppsflyerID();

            if( String.IsNullOrEmpty( appsflyerID ) )
                appsflyerID = "null";

            return appsflyerID;
        }
        #endregion

        #region Crashlytics / Firebase Analytics
        public void TestCrash()
        {
            ADV.Tracking.TestCrash();
        }

        public void TestException()
        {
            ADV.Tracking.TestException();
        }
        #endregion

        #region Helpshift
        /// <summary>
        /// Passes whether a first purchase has been made, together with the caller's metadata.
        /// </summary>
        public void UpdateHelpshiftMetaData( Dictionary<string, object> configMap )
        {
            ADV.Tracking.
                UpdateHelpshiftMetaData( configMap, trackingData.boughtFirstIAP );
        }

        /// <summary>
        /// The share handler's metadata map is rebuilt first, so the FAQ view gets current values.
        /// </summary>
        public void ShowFAQs()
        {
            gameSupport.shareHandler.
                UpdateHelpshiftMetaData();

            ADV.Tracking.
                ShowFAQs( 
                    gameSupport.shareHandler.customMetaDataMap,
                    trackingData.boughtFirstIAP
                );
        }

        public void ShowConversations()
        {
            gameSupport.shareHandler.
                UpdateHelpshiftMetaData();

            ADV.Tracking.
                ShowConversations( 
                    gameSupport.shareHandler.customMetaDataMap,
                    trackingData.boughtFirstIAP 
                );
        }
        #endregion

        /// <summary>
        /// Returns the shared item, not a copy, and callers write into its payload directly. An
        /// unregistered type returns null.
        /// </summary>
        private TrackingItem GetTrackingItem( TrackingType trackingType )
        {
            return trackingItems[(int)trackingType];
        }

        // Initialize event types and attach required info.
        private void InitTrackingItem( TrackingType trackingType, string inEventName )
        {
            // Each type gets a new item with an empty payload. Calling this again for the same
            // type would drop any keys already stored.
            trackingItems[(int)trackingType] = new TrackingItem();

            TrackingItem trackingItem = trackingItems[(int)trackingType];
            trackingItem.eventName = inEventName;
            trackingItem.payload = new Dictionary<string, string>();
            trackingItem.payload.Clear();
        }

        /// <summary>
        /// Sends the same name and payload to Swrve, Appsflyer and Facebook, in that order.
        /// </summary>
        private void TrackGeneric( string eventName, Dictionary<string, string> payload )
        {
            TrackSwrveEvent( eventName, payload );
            ADV.Tracking.
                TrackAppsflyerRichEvent( eventName, payload );

            ADV.Tracking.
                TrackFacebookEvent( eventName, payload );
        }

        /// <summary>
        /// Play times are reported in hours with three decimals: 5400 active seconds become 1.500.
        /// </summary>
        private void FillPayloadBasic( Dictionary<string, string> payload )
        {
            double secondsInHours = 3600.0;

            double playTimeActiveHours = trackingData.playTimeActiveInSeconds / secondsInHours;
            double playTimeTotalHours = trackingData.playTimeTotalInSeconds / secondsInHours;

            payload["playTimeActive"] = string.Format( "{0:0.000}", playTimeActiveHours );
            payload["playTimeTotal"] = string.Format( "{0:0.000}", playTimeTotalHours );
        }

        /// <summary>
        /// IAPOrder reports trackingData.iapOrder as stored. The currency code is looked up from
        /// the IAP handler by product ID.
        /// </summary>
        private void FillPayloadIAP( Dictionary<string, string> payload, IAPDataItem iapData )
        {
            string iapId = iapData.GetCurrentId();
            string iapPrice = iapData.GetCurrentPrice();
            string iapCurrency = gameSupport.iapHandler.GetCurrencyCode( iapId );

            payload["IAPID"] = iapId;
            payload["price"] = iapPrice;
            payload["currency"] = iapCurrency;
            payload["IAPOrder"] = trackingData.iapOrder.ToString();
        }

        /// <summary>
        /// Called by the tracking service when attribution data arrives.
        /// </summary>
        private void OnReceivedConversionData( string conversionData )
        {
            userData.SetReferralIds( conversionData );
        }
    }
}
