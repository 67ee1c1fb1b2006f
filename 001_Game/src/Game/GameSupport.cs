/*
 * Creates and owns the platform service handlers and runs the start-up sequence that waits for
 * online configuration before gameplay begins. Init builds the handlers, stores the internet state
 * on main, initializes the handlers in a fixed order and signals that app initialization has
 * finished. Update waits until the online config arrives or three seconds pass, runs the one-time
 * start-up, and ticks five of the handlers every frame. HasAnyProcess reports whether a purchase,
 * native alert, ad, Facebook call or share is in progress.
 */
using PriroNix;
using PriroNix.BaseClass;
using PriroNix.Native;
using System;

namespace Game
{
    public class GameSupport
    {
        public NativeWrapper nativeWrapper = null;
        public SwrveHandler swrveHandler = null;
        public NotificationHandler notificationHandler = null;
        public TrackingHandler trackingHandler = null;
        public IAPHandler iapHandler = null;
        public AdsHandler adsHandler = null;
        public FBHandler fbHandler = null;
        public ShareHandler shareHandler = null;
        public OnlineHandler onlineHandler = null;

        Main main;

        bool doOnce = false;
        float dtBuff = 0;
        float swrveConfigWaitTime = 0;

        public GameSupport()
        {
        }

        public void Init(Main inMain, Action<string> inOnInternetAvailabilityChanged)
        {
            main = inMain;
            dtBuff = 0;
            swrveConfigWaitTime = 3;
            doOnce = false;

            nativeWrapper = new NativeWrapper();

            swrveHandler = new SwrveHandler();
            notificationHandler = new NotificationHandler();
            trackingHandler = new TrackingHandler();
            iapHandler = new IAPHandler();
            adsHandler = new AdsHandler();
            fbHandler = new FBHandler();
            shareHandler = new ShareHandler();
            onlineHandler = new OnlineHandler();

            nativeWrapper.Init(main, inOnInternetAvailabilityChanged);
            // Stored on main before any handler's Init, so handlers that check
            // main.internetAvailable see a value from the start.
            main.internetAvailable = nativeWrapper.IsInternetAvailable();

            // Tracking is initialized first: IAPHandler.Init reads its trackingData and
            // AdsHandler.Init stores a reference to it.
            trackingHandler.Init(main);
            swrveHandler.Init(main);
            notificationHandler.Init(main);
            iapHandler.Init(main);
            adsHandler.Init(main);
            fbHandler.Init(main);
            shareHandler.Init(main);
            onlineHandler.Init(main);

            AppManager.Instance.FinishInitialize();
        }

        public void Update(float dtSec)
        {
            dtBuff += dtSec;

            bool retrieved = swrveHandler.IsOnlineConfigRetrieved();
            // Example: if the config has not arrived, the block runs once dtBuff reaches 3 seconds
            // and loads cached resources instead. If the config arrives sooner, the cache load is
            // skipped.
            if (dtBuff >= swrveConfigWaitTime || retrieved)
            {
                // doOnce makes sign-in, InitAds and InitGameplay run a single time. InitAds runs
                // only after the config wait has ended.
                if (!doOnce)
                {
                    if (!retrieved)
                    {
                        swrveHandler.LoadCachedResources();
                    }

                    nativeWrapper.SignInToPlatformService(false);

                    adsHandler.InitAds();

                    doOnce = true;
                    dtBuff = 0;

                    main.InitGameplay();
                }
            }

            notificationHandler.Update(dtSec);
            trackingHandler.Update(dtSec);
            onlineHandler.Update(dtSec);
            adsHandler.Update(dtSec);
            iapHandler.Update(dtSec);
        }

        public bool HasAnyProcess()
        {
            return iapHandler.IsProcessingIAP() ||
                    nativeWrapper.IsShowingNativeAlert() ||
                    adsHandler.IsShowingAds() ||
                    fbHandler.IsProcessingFB() ||
                    shareHandler.IsProcessingShare();
        }
    }
}
