/*
 * Boots one game for the whole test process and checks its services against it. ServiceGame starts
 * a Backend.Server on a free port, points the game at it and at a fresh data folder through
 * environment variables, starts the scene with Host.Scene and pumps frames until the start's
 * requests are answered. xUnit hands the same ServiceGame to every class in the ServiceGame
 * collection, which runs without parallelism, so tests share singletons, save data and server
 * state and must put back what they change. ServiceTests drives each service through its public
 * calls and reads the outcome from what AndroidDevice, Swrve, AppsFlyer, Facebook, MoPub and the
 * store recorded. Run and Frames advance the game by calling Engine.RunFrame in a loop with short
 * sleeps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Facebook.Unity;
using Game;
using Helpshift;
using PriroNix;
using PriroNix.Audio;
using PriroNix.Copy;
using PriroNix.GDPR;
using PriroNix.Native;
using PriroNix.Notification;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One game for the whole test process, booted once as the Host boots it, against the server stand-in
/// on a free port, with its own data folder, and shared by ServiceTests, OnlineTests and
/// FrameworkTests: its singletons live as long as the process, as in an app. The device says the app
/// was opened from local notification 2.
/// </summary>
public class ServiceGame : IDisposable
{
    /// <summary>
    /// Created and started once in the constructor and disposed with the fixture, so the server's
    /// address stays the same for the whole process.
    /// </summary>
    public readonly Backend.Server Server;
    public readonly string ServerUrl;
    public readonly Main Main;
    /// <summary>
    /// Static, so every admin call of every instance goes through this one client.
    /// </summary>
    private static readonly HttpClient http = new HttpClient();

    public ServiceGame()
    {
        int port = FreePort();
        Server = new Backend.Server(port);
        Server.Start();
        ServerUrl = "http://127.0.0.1:" + port;
        // Set before the scene starts, so the game reads this server's address. OnlineTests swaps
        // this variable for one test and then puts it back.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", ServerUrl);
        // A new folder under the temp path for each process, so the save starts empty.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "service-tests-" + Guid.NewGuid().ToString("N")));
        // Reloaded after GAME_DATA_DIR is set, so the save is read from the new folder and not
        // from one loaded earlier.
        PlayerPrefs.Reload();

        // Set before the start; the game shows it at gameplay start and clears it to 0, as
        // NativeCallbacksOnMainAnswerTheGame checks.
        AndroidDevice.LaunchedFromNotificationType = 2;

        // Starts the scene from the repository root and takes the Main component from anywhere
        // under the returned root.
        Main = Host.Scene.Start(Host.Scene.FindRepoRoot()).GetComponentInChildren<Main>();
        // Started: ready, and what the start asks the server for (the inbox, the referral link, the IAP config) answered.
        Run(() => Main.gameReady && GameManager.Instance.isInit && ADV.Inbox.inboxItems.Count > 0
            && !string.IsNullOrEmpty(Main.userData.referralData.userId) && !Support.onlineHandler.retrievingIAPConfig, 30);
    }

    /// <summary>
    /// Read through Main each time, so it always follows Main.gameSupport.
    /// </summary>
    public GameSupport Support { get { return Main.gameSupport; } }

    public void Dispose()
    {
        // Runs once, after every test of the collection has finished.
        Server.Dispose();
    }

    /// <summary>
    /// Binding port 0 on the loopback lets the system pick an unused port, which is read and
    /// released for the caller to bind.
    /// </summary>
    public static int FreePort()
    {
        TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Runs frames until done, for at most the given seconds.</summary>
    public static void Run(Func<bool> done, double seconds = 10)
    {
        // The limit is wall-clock time, so slow frames use it up like any other time.
        DateTime limit = DateTime.UtcNow.AddSeconds(seconds);
        // done is checked before each frame, so Run returns without running a frame when done
        // already holds.
        while (!done() && DateTime.UtcNow < limit)
        {
            Engine.RunFrame();
            // The 5 ms sleep between frames gives the server and other threads time to answer.
            System.Threading.Thread.Sleep(5);
        }
        // done runs once more here, so a condition with side effects, such as sending a request on
        // each pass, runs one extra time. On a timeout the message names the limit in seconds.
        Assert.True(done(), "not reached in " + seconds + " s");
    }

    /// <summary>Runs frames for the given seconds.</summary>
    public static void Frames(double seconds)
    {
        // Runs frames for the full time whatever happens, for checks that something did not
        // change.
        DateTime limit = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < limit)
        {
            Engine.RunFrame();
            System.Threading.Thread.Sleep(5);
        }
    }

    /// <summary>Waits until no purchase, alert, ad, Facebook call or share is in progress.</summary>
    public void Idle()
    {
        // NativeMessages must also be empty, so every pending native message has been delivered
        // before the next step.
        Run(() => !Support.HasAnyProcess() && NativeMessages.Count == 0);
    }

    /// <summary>The app goes to the background and comes back, as the Host's pause and resume do.</summary>
    public void Pause()
    {
        // Broadcasts Unity's OnApplicationPause message with true to the scene. The pause writes
        // the save and schedules local notifications, as tests below check.
        Engine.Broadcast("OnApplicationPause", true);
    }

    public void Resume()
    {
        // The same message with false; the resume cancels the scheduled notifications.
        Engine.Broadcast("OnApplicationPause", false);
    }

    /// <summary>The server stand-in's admin side, as JSON: what it holds of a table, or (with json) what a test seeds.</summary>
    public string Admin(string table, string json = null)
    {
        // table is appended to /admin/ as it is given.
        string url = ServerUrl + "/admin/" + table;
        // Blocks on Result. Without json this is a read; with json the row is posted as UTF-8
        // JSON.
        HttpResponseMessage response = json == null ? http.GetAsync(url).Result
            : http.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).Result;
        // A non-success status throws here, before the body is read, so a bad admin call fails the
        // calling test.
        response.EnsureSuccessStatusCode();
        return response.Content.ReadAsStringAsync().Result;
    }
}

/// <summary>
/// No parallel runs, because every class in the collection drives the same game from the test
/// thread.
/// </summary>
[CollectionDefinition("ServiceGame", DisableParallelization = true)]
public class ServiceGameCollection : ICollectionFixture<ServiceGame>
{
}

// Jobs 11 to 24: each service from its public call in the started game, through the stand-ins.
[Collection("ServiceGame")]
public class ServiceTests
{
    private readonly ServiceGame game;
    /// <summary>
    /// Taken from the fixture in each instance; xUnit builds a new instance of the class for every
    /// test.
    /// </summary>
    private readonly GameSupport support;

    public ServiceTests(ServiceGame inGame)
    {
        game = inGame;
        support = inGame.Support;
        // Each test starts only after the previous test's purchases, alerts, ads, Facebook calls,
        // shares and native messages have ended.
        game.Idle();
    }

    /// <summary>
    /// The SDK object of the Swrve component singleton; the checks below read its recorded events,
    /// user id and properties.
    /// </summary>
    private static SwrveSDK Swrve { get { return SwrveComponent.Instance.SDK; } }

    /// <summary>What the Swrve SDK hands a push to (its listener methods are Android-only).</summary>
    private static PriroNix.Swrve.SwrveManager PushListener
    {
        // The cast holds only while the game's SwrveManager is the registered push listener.
        get { return (PriroNix.Swrve.SwrveManager)Swrve.PushNotificationListener; }
    }

    private static bool SwrveHas(string eventName)
    {
        // Only entries of type "event" count; purchase and iap entries have their own types.
        return Swrve.Events.Any(e => e.Type == "event" && e.Name == eventName);
    }

    private static bool AppsFlyerHas(string eventName)
    {
        // AppsFlyer events are recorded as the name, a space, then the values in braces. Matching
        // the name plus " {" keeps sessionStart from also matching a longer name that starts the
        // same way.
        return AppsFlyer.Events.Any(e => e.StartsWith(eventName + " {"));
    }

    private static bool FacebookHas(string eventName)
    {
        // Facebook app events are recorded as the name followed by a space, so the prefix matches
        // whole names only.
        return FacebookStandIn.AppEvents.Any(e => e.StartsWith(eventName + " "));
    }

    private static void Native(string method, string value)
    {
        // Sends a message to the object named Main, as the Android side does; it is handled in a
        // later frame, so callers wait for its effect.
        NativeMessages.Send("Main", method, value);
    }

    private void AlertAfter(Action action, string alert)
    {
        // Counts the alerts first, so only an alert raised after the action ends the wait, even if
        // the same text was shown earlier.
        int before = AndroidDevice.Alerts.Count;
        action();
        ServiceGame.Run(() => AndroidDevice.Alerts.Skip(before).Contains(alert));
    }

    // Job 11 -----------------------------------------------------------------------------------

    [Fact]
    public void NativeCallbacksOnMainAnswerTheGame()
    {
        // Opened from local notification 2: shown at gameplay start, then cleared.
        Assert.Contains("Local Notification: 2", AndroidDevice.Alerts);
        // Cleared to 0 once the game has shown the alert for the launch notification.
        Assert.Equal(0, AndroidDevice.LaunchedFromNotificationType);

        // Each change of connectivity is answered both by an alert and by Main.internetAvailable.
        AlertAfter(() => AndroidDevice.SetOnline(false), "Internet Status: Unavailable");
        Assert.False(game.Main.internetAvailable);
        AlertAfter(() => AndroidDevice.SetOnline(true), "Internet Status: Available");
        Assert.True(game.Main.internetAvailable);

        // An alert holds the game's processes until the player closes it.
        support.nativeWrapper.ShowAlert("Test", "Showing Alert");
        // The alert is open right after ShowAlert. Idle waits until no process is running, and
        // here that means until the alert has been closed.
        Assert.True(support.nativeWrapper.IsShowingNativeAlert());
        game.Idle();
        Assert.False(support.nativeWrapper.IsShowingNativeAlert());

        AlertAfter(() => Native("OnBackButtonPressed", "1"), "Android: Pressed back button");
        AlertAfter(() => Native("OnReceivedSilentPush", "{\"k\":\"v\"}"), "Silent Push Notif: {\"k\":\"v\"}");
        AlertAfter(() => Native("OnReceivedLocalNotification", "1"), "Local Notification: 1");

        // The slot written here is read back with the same content, while a slot never written
        // answers with the no-data failure.
        AlertAfter(() => support.nativeWrapper.WriteGoogleCloudSave("slot", "{\"val\":1}"), "Google Cloud Save: Upload success");
        AlertAfter(() => support.nativeWrapper.LoadGoogleCloudSave("slot"), "Google Cloud Save: {\"val\":1}");
        AlertAfter(() => support.nativeWrapper.LoadGoogleCloudSave("none"), "Google Cloud Save: Download failed no data");
    }

    // Job 12 -----------------------------------------------------------------------------------

    [Fact]
    public void SessionsAndGameplayReadyReachSwrveAppsFlyerAndFacebook()
    {
        // Both events must have reached Swrve at start; the name is passed as the assert's
        // message, so a failure tells which one is missing.
        foreach (string name in new[] { "sessionStart", "gameplayReady" })
        {
            Assert.True(SwrveHas(name), name);
        }
        Assert.True(AppsFlyerHas("sessionStart"));
        Assert.True(FacebookHas("sessionStart"));

        // Counts before the pause, so only events from this pause and resume are checked.
        int swrveBefore = Swrve.Events.Count;
        int appsFlyerBefore = AppsFlyer.Events.Count;
        // One pause followed by a resume ends the session: Swrve gets sessionEnd and
        // playTimeActive, and AppsFlyer gets sessionEnd.
        game.Pause();
        game.Resume();
        List<string> sent = Swrve.Events.Skip(swrveBefore).Select(e => e.Name).ToList();
        Assert.Contains("sessionEnd", sent);
        Assert.Contains("playTimeActive", sent);
        Assert.Contains(AppsFlyer.Events.Skip(appsFlyerBefore), e => e.StartsWith("sessionEnd {"));

        // The session end also sends the user properties, with Swrve's own user id.
        Assert.Equal(Swrve.UserId, Swrve.UserProperties["user_swrveID"]);
        // User properties are kept as strings, so the analytics flag reads "True".
        Assert.Equal("True", Swrve.UserProperties["user_analyticsEnabled"]);
        // The first session has been marked as sent in the tracking data.
        Assert.True(support.trackingHandler.trackingData.sentFirstSession);

        // A spend of 20 goes to Swrve as a purchase entry with cost "20", to AppsFlyer as
        // player_spendVCurrency_virtualCoin1, and to Facebook as SpentCredits.
        support.trackingHandler.TrackVirtualItem(TrackingType.VirtualCoin1, 20);
        Assert.Contains(Swrve.Events, e => e.Type == "purchase" && e.Name == "virtualCoin1" && e.Payload["cost"] == "20");
        Assert.True(AppsFlyerHas("player_spendVCurrency_virtualCoin1"));
        Assert.True(FacebookHas(AppEventName.SpentCredits));

        // Of two ad views one is no milestone: no event without a name goes out.
        support.trackingHandler.TrackWatchAds(TrackingType.WatchInterstitial, 0);
        // An event with an empty name would be recorded with a leading space, so the two checks
        // below find any nameless event.
        support.trackingHandler.TrackWatchAds(TrackingType.WatchInterstitial, 0);
        Assert.DoesNotContain(AppsFlyer.Events, e => e.StartsWith(" {"));
        Assert.DoesNotContain(FacebookStandIn.AppEvents, e => e.StartsWith(" "));
    }

    [Fact]
    public void PlayTimeCountsTimeInTheAppAsActiveAndEachSecondOnceInTotal()
    {
        TrackingHandler tracking = support.trackingHandler;
        TrackingData data = tracking.trackingData;
        // A first Update gives a known starting point before the counts are read; the check below
        // shows that each Update(5f) adds 5 s of active time.
        tracking.Update(5f);
        int active = data.playTimeActiveInSeconds;
        int total = data.playTimeTotalInSeconds;

        // 3 s in the background, then a tick of frame time in the app.
        game.Pause();
        // Three seconds in the background, which must count toward the total but not toward active
        // time.
        System.Threading.Thread.Sleep(3000);
        game.Resume();
        tracking.Update(5f);
        // Active time grows only by the 5 s passed to Update, not by the time in the background.
        Assert.Equal(active + 5, data.playTimeActiveInSeconds);
        // The total grows by 3 to 5 s, not by 3 plus 5: the background seconds and the tick
        // overlap, and each second is counted once.
        Assert.InRange(data.playTimeTotalInSeconds - total, 3, 5);
    }

    [Fact]
    public void RetentionIsTrackedOnlyOnItsDays()
    {
        TrackingData data = support.trackingHandler.trackingData;
        long installTime = data.installTime;
        try
        {
            // Install time moved back 3 days and one minute, so the session falls on day 3; the
            // extra minute keeps the day count from hanging on timing.
            data.installTime = data.GetCurrentTime() - 3 * 86400L - 60;
            support.trackingHandler.TrackSessionStart();
            Assert.True(AppsFlyerHas("retained_3day"));
            Assert.True(FacebookHas("retained_3day"));

            // Day 4 is not a retention day, so no retained_4day event goes out.
            data.installTime = data.GetCurrentTime() - 4 * 86400L - 60;
            support.trackingHandler.TrackSessionStart();
            Assert.False(AppsFlyerHas("retained_4day"));
        }
        finally
        {
            // The real install time is put back for the other tests, even when an assert fails.
            data.installTime = installTime;
        }
    }

    // Job 13 -----------------------------------------------------------------------------------

    [Fact]
    public void SuspendSchedulesSixNotificationsWithCopyTextsAndResumeCancelsThem()
    {
        // Pausing schedules the notifications on the device; they are sorted by id here, so the
        // checks can compare them in order.
        game.Pause();
        List<ScheduledNotification> scheduled = AndroidDevice.Notifications.OrderBy(n => n.id).ToList();
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, scheduled.Select(n => n.id));
        // Delays of 1, 3, 5, 7, 14 and 30 days in seconds: the first fires 86400 s after the pause
        // and the last 2592000 s after it.
        Assert.Equal(new[] { 1, 3, 5, 7, 14, 30 }.Select(d => d * 86400.0), scheduled.Select(n => n.delaySeconds));
        Assert.Equal(new[] { 1, 1, 1, 2, 2, 2 }, scheduled.Select(n => n.type));
        Assert.All(scheduled, n => Assert.Equal(Application.productName, n.title));
        // The messages come from the copy texts; CopyTextsFollowTheLanguage checks the 1-day key
        // in two languages.
        Assert.Equal("Your passengers are waiting! Come back and collect your earnings.", scheduled[0].message);
        Assert.Equal("A month has passed! New passengers are waiting to travel.", scheduled[5].message);

        game.Resume();
        Assert.Empty(AndroidDevice.Notifications);
        // The resume also empties the ids kept in the save under LocalNotifKey, so the next pause
        // starts from none.
        Assert.Empty(ADV.Save.GetData<NotificationSchedule>("LocalNotifKey").scheduledID);
    }

    // Job 14 -----------------------------------------------------------------------------------

    [Fact]
    public void SwrvePushIsHandedToTheGameAndItsGiftClaimedOnce()
    {
        // _sw holds the title and subtitle as JSON text; giftID names the gift, so it can be
        // claimed only once, and gift holds its amount.
        Dictionary<string, object> push = new Dictionary<string, object>
        {
            { "_p", "123" },
            { "_sw", "{\"title\":\"Gift\",\"subtitle\":\"For you\"}" },
            { "text", "Take this" },
            { "giftID", "gift-1" },
            { "gift", "5" }
        };
        // The alert the game raises for this push: its title, subtitle, body, type and gift
        // amount.
        string alert = "Gift: Subtitle: For you Body: Take this Type: Received Push Notif Gift 5";

        AlertAfter(() => PushListener.OnNotificationReceived(push), alert);
        // Claimed gift ids are kept in the save under PushNotifKey.
        NotificationGift claimed = ADV.Save.GetData<NotificationGift>("PushNotifKey");
        Assert.Contains("gift-1", claimed.processedID);

        // The same gift again is ignored, after a restart too; a plain push still reaches the game.
        int before = AndroidDevice.Alerts.Count;
        // The push is opened again; the check at the end shows that this also raises no second
        // gift alert.
        PushListener.OnOpenedFromPushNotification(push);
        // Reload and Init read the saved ids again, as a restart would, before the same push
        // arrives once more.
        PlayerPrefs.Reload();
        support.notificationHandler.Init(game.Main);
        PushListener.OnNotificationReceived(push);
        // A push with only a text gives empty title and subtitle, and it still reaches the game
        // with its own type.
        AlertAfter(() => PushListener.OnNotificationReceived(new Dictionary<string, object> { { "text", "Hi" } }),
            ": Subtitle:  Body: Hi Type: Received Push Notif Type Notif only");
        // Over all of the steps above, the gift alert did not appear a second time.
        Assert.DoesNotContain(alert, AndroidDevice.Alerts.Skip(before));

        // Swrve's push token goes to Helpshift.
        Assert.Equal(Swrve.GetFCM_DeviceToken(), HelpshiftSdk.getInstance().DeviceToken);
    }

    // Job 15 -----------------------------------------------------------------------------------

    [Fact]
    public void SwrveRemoteConfigIsAppliedCachedAndReadBack()
    {
        // The ads flags and the reward of 75 come from Swrve's remote config as the game applied
        // it at start.
        AdsConfig ads = game.Main.gameConfig.adsConfig;
        Assert.True(ads.footerBannerAdsEnabled && ads.interstitialAdsEnabled && ads.watchVideoEnabled);
        Assert.Equal(75, ads.watchVideoReward);
        Assert.True(support.swrveHandler.IsOnlineConfigRetrieved());

        // The applied config is cached in the save under cachedGameConfig, with its three IAP
        // packs.
        GameConfig cached = ADV.Save.GetData<GameConfig>("cachedGameConfig");
        Assert.Equal(75, cached.adsConfig.watchVideoReward);
        Assert.Equal(3, cached.iapConfigs.Length);

        // The next start without an online config reads the cache back.
        cached.adsConfig.watchVideoReward = 90;
        // The cache is changed to 90, so reading it back can be told apart from the live 75.
        ADV.Save.SetData("cachedGameConfig", cached);
        try
        {
            // Reads the cache into Main.gameConfig, as a start without an online config would; the
            // IAP packs come back along with the ads config.
            support.swrveHandler.LoadCachedResources();
            Assert.Equal(90, game.Main.gameConfig.adsConfig.watchVideoReward);
            Assert.Equal(cached.iapConfigs[0].defaultId, game.Main.gameConfig.iapConfigs[0].defaultId);
        }
        finally
        {
            // 75 is put back in the live config and saved to the cache again, so the cache matches
            // what the game uses for the other tests.
            game.Main.gameConfig.adsConfig.watchVideoReward = 75;
            support.swrveHandler.SaveCacheConfig();
        }
    }

    [Fact]
    public void SwrveMessagesButtonsAndPushPermission()
    {
        // gameplay_ready is both sent and listed as an event that triggers the push-permission
        // request.
        Assert.True(SwrveHas("gameplay_ready"));
        Assert.Contains("gameplay_ready", Swrve.Config.PushNotificationEvents);

        // Showing and dismissing a message each raise an alert; Idle waits for the alert to close
        // before the next step.
        AlertAfter(() => Swrve.ShowMessage("offer"), "IAM: IAM Shown");
        game.Idle();
        AlertAfter(() => Swrve.DismissMessage(), "IAM: IAM Dismissed");
        game.Idle();

        Swrve.ShowMessage("store");
        AlertAfter(() => Swrve.PressCustomButton("adv://openStore"), "DeepLink: Opening Store from IAM");
        game.Idle();
        Swrve.ShowMessage("site");
        Swrve.PressCustomButton("https://www.studio.example/news");
        Assert.Equal("https://www.studio.example/news", Application.openedURLs.Last());
    }

    // Job 16 -----------------------------------------------------------------------------------

    [Fact]
    public void StoreInitializesAfterSignInAndAnUnpaidPurchaseIsCancelled()
    {
        // The store is initialized only after the Google sign-in, and the alert log records that
        // sign-in.
        Assert.True(AndroidDevice.SignedIn);
        Assert.Contains("Google Status: Sign in successful", AndroidDevice.Alerts);
        Assert.True(ADV.IAP.IsInitialized());
        // The item's price text comes from the store's product data.
        Assert.Equal(StandInStore.PriceString, support.iapHandler.iapItems[0].normalPrice);

        int testVal = game.Main.userData.testVal;
        // PayNextPurchases is off, so this purchase is started and then cancelled.
        support.iapHandler.PurchaseIAP(IAPType.IAPType1);
        Assert.True(support.iapHandler.IsProcessingIAP());
        Assert.True(SwrveHas("initiatePurchase"));
        // The wait needs both the end of processing and Swrve's cancel event.
        ServiceGame.Run(() => !support.iapHandler.IsProcessingIAP() && SwrveHas("IAP_iappack_cons_02_Cancelled"));
        Assert.Equal("iappack_cons_02 cancelled", StandInStore.Purchases.Last());
        Assert.True(AppsFlyerHas("IAP_iappack_cons_02_Cancelled"));
        Assert.True(FacebookHas("fb_mobile_purchase_cancelled"));
        // Frames keep running for 1.2 s after the cancel, so a late reward would show up in
        // testVal; it must stay unchanged.
        ServiceGame.Frames(1.2);
        Assert.Equal(testVal, game.Main.userData.testVal);
    }

    [Fact]
    public void PaidPurchasesAreConfirmedTrackedAndRewarded()
    {
        UserData user = game.Main.userData;
        // The reward of IAPType1 in testVal units, taken from the pack the iapHandler holds.
        int amount = support.iapHandler.iapItems[0].config.amount;
        int testVal = user.testVal;
        int confirmed = StandInStore.Confirmed.Count;
        IAPConfig pack = support.iapHandler.iapItems[0].config;
        // The pack's discount id is kept, so the finally block can restore it.
        string discountId = pack.discountId;
        StandInStore.PayNextPurchases = true;
        try
        {
            support.iapHandler.PurchaseIAP(IAPType.IAPType1);
            // The reward is applied when testVal has grown by exactly the pack's amount.
            ServiceGame.Run(() => user.testVal == testVal + amount);
            Assert.Equal(confirmed + 1, StandInStore.Confirmed.Count);
            Assert.True(SwrveHas("buyIAP") && SwrveHas("IAP_iappack_cons_02"));
            Assert.Contains(Swrve.Events, e => e.Type == "iap" && e.Name == "iappack_cons_02" && e.Payload["store"] == "google");
            // The AppsFlyer validation event arrives after Swrve's purchase events, so it has its
            // own wait.
            ServiceGame.Run(() => SwrveHas("appsflyer_IAP_iappack_cons_02_valid"));

            // On a phone whose decimal separator is a comma the revenue still goes with a point.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // id-ID writes decimals with a comma; the revenue in the event must still read 0.99
            // with a point.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("id-ID");
            try { ADV.Tracking.TrackAppsflyerIAPValid("iappack_cons_02"); }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            // The comma after 0.99 here is the separator between the event's values.
            Assert.Contains("af_revenue=0.99,", AppsFlyer.Events.Last());
            Assert.True(support.trackingHandler.trackingData.boughtFirstIAP);

            // A non-consumable is granted and remembered as owned.
            support.iapHandler.PurchaseIAP(IAPType.IAPType2);
            // The non-consumable sets adsRemoved and is kept in the save under its product id with
            // the value 1.
            ServiceGame.Run(() => user.adsRemoved);
            Assert.Equal(1, ADV.Save.GetInteger("iappack_noncons_02"));

            // A discount sold under a store ID that does not hold the default ID rewards its own pack.
            pack.isDiscount = true;
            // This store id does not contain iappack_cons_02, so the reward must come from the
            // IAPType1 pack itself: testVal must grow by amount again.
            pack.discountId = "iappack_nonrenewsub_02_sale";
            testVal = user.testVal;
            support.iapHandler.PurchaseIAP(IAPType.IAPType1);
            // Waits for any change and then checks that it is exactly the amount, so a wrong
            // reward fails on the assert instead of timing out.
            ServiceGame.Run(() => user.testVal != testVal);
            Assert.Equal(testVal + amount, user.testVal);
        }
        finally
        {
            // Payment and the pack's discount fields are restored in every case, since the pack
            // and the flag are shared with the other tests.
            StandInStore.PayNextPurchases = false;
            pack.isDiscount = false;
            pack.discountId = discountId;
        }
        game.Idle();
        // After Idle the saved user data hold the same testVal, so the rewards have been written
        // to the save.
        Assert.Equal(user.testVal, ADV.Save.GetData<UserData>(Parameter.USERDATA_KEY).testVal);
    }

    // Job 17 -----------------------------------------------------------------------------------

    [Fact]
    public void BannerInterstitialAndRewardedVideoShowWithTheirTracking()
    {
        // At start the game loaded the banner plugins, created a banner and passed the consent on
        // to MoPub.
        Assert.Contains(MoPubAndroid.Calls, c => c.StartsWith("LoadBannerPluginsForAdUnit"));
        Assert.Contains(MoPubAndroid.Calls, c => c.StartsWith("CreateBanner"));
        Assert.True(MoPubAndroid.PartnerApi.ConsentGranted);
        ServiceGame.Run(() => support.adsHandler.IsAdsAvailable(PriroNix.Advertising.AdsType.AdsBanner));
        support.adsHandler.SetBannerVisibility(true);
        Assert.True(MoPubAndroid.BannerVisible);

        // A player who bought ad removal gets no banner at the next start.
        UserData user = game.Main.userData;
        // Kept, so the flag can be put back right after the InitAds call.
        bool adsRemoved = user.adsRemoved;
        int banners = MoPubAndroid.Calls.Count(c => c.StartsWith("CreateBanner"));
        user.adsRemoved = true;
        // InitAds again with adsRemoved set creates no new banner; the count of CreateBanner calls
        // must stay the same.
        support.adsHandler.InitAds();
        user.adsRemoved = adsRemoved;
        Assert.Equal(banners, MoPubAndroid.Calls.Count(c => c.StartsWith("CreateBanner")));

        ServiceGame.Run(() => support.adsHandler.IsAdsAvailable(PriroNix.Advertising.AdsType.AdsInterstitial));
        // The interstitial count before showing, which must grow by exactly one.
        int interstitials = support.trackingHandler.trackingData.watchInterstitialCount;
        support.adsHandler.ShowInterstitial();
        // IsShowingAds is true right after the call and turns false once the ad has closed.
        Assert.True(support.adsHandler.IsShowingAds());
        ServiceGame.Run(() => !support.adsHandler.IsShowingAds());
        Assert.Equal(interstitials + 1, support.trackingHandler.trackingData.watchInterstitialCount);
        Assert.True(SwrveHas("interstitialVideo") && AppsFlyerHas("interstitialVideo"));

        ServiceGame.Run(() => support.adsHandler.IsAdsAvailable(PriroNix.Advertising.AdsType.AdsRewardedVideo));
        // The request and success events were tracked when the video loaded.
        Assert.True(SwrveHas("rewardedVideo_request") && SwrveHas("rewardedVideo_success"));
        int videos = support.trackingHandler.trackingData.watchVideoCount;
        support.adsHandler.ShowRewardedVideo();
        ServiceGame.Run(() => !support.adsHandler.IsShowingAds());
        Assert.Equal(videos + 1, support.trackingHandler.trackingData.watchVideoCount);
        Assert.True(SwrveHas("rewardedVideo_shown") && SwrveHas("watchVideo"));
        Assert.True(FacebookHas("watchVideoRewarded"));

        // The reward is handed on between shown and closed, only when the video plays to its end.
        foreach (bool grant in new[] { false, true })
        {
            // The closed video asks for the next one.
            ServiceGame.Run(() => support.adsHandler.IsAdsAvailable(PriroNix.Advertising.AdsType.AdsRewardedVideo));
            // Records the order of the callbacks, so the check can see where the reward falls.
            List<string> events = new List<string>();
            // On the first pass the video closes before its end and gives no reward; on the second
            // it plays through.
            MoPub.CloseNextVideoEarly = !grant;
            ADV.Ads.ShowRewardedVideo(id => events.Add("shown"), (label, amount) => events.Add("reward " + label + " " + amount),
                id => events.Add("closed"), error => events.Add("failed"));
            ServiceGame.Run(() => events.Contains("closed"));
            // A video played through gives shown, then the reward with MoPub's label and amount,
            // then closed; a video closed early gives only shown and closed.
            Assert.Equal(grant ? new[] { "shown", "reward " + MoPub.RewardLabel + " " + MoPub.RewardAmount, "closed" } : new[] { "shown", "closed" }, events);
            Assert.False(support.adsHandler.IsShowingAds());
        }
    }

    // Job 18 -----------------------------------------------------------------------------------

    [Fact]
    public void FacebookLoginProfileFriendsShareInviteAndLogout()
    {
        // The shared FBHandler; this test ends logged out.
        FBHandler fb = support.fbHandler;
        Assert.True(FB.IsInitialized);
        // Logged out first, so the share and the Init below see no login.
        fb.Logout();
        AlertAfter(() => fb.Share("https://www.studio.example/"), "Not Logged In: FB is not logged in");
        bool? kept = null;
        // Init's callback tells whether a login was kept; after the logout it answers false.
        ADV.Facebook.Init(loggedIn => kept = loggedIn, new[] { "public_profile" });
        ServiceGame.Run(() => kept.HasValue);
        Assert.False(kept);

        fb.Login();
        // Processing from the login until the profile is in, as the wait and the next assert show.
        Assert.True(fb.IsProcessingFB());
        ServiceGame.Run(() => fb.IsLoggedIn() && fb.profile.lastName == FacebookStandIn.LastName);
        Assert.False(fb.IsProcessingFB());
        Assert.Equal(FacebookStandIn.UserId, fb.profile.userID);
        Assert.Equal(FacebookStandIn.FirstName + " " + FacebookStandIn.LastName, fb.GetUserFullName());
        Assert.Equal(FacebookStandIn.Email, fb.profile.email);
        // The profile picture is saved in the persistent data path as the user id followed by
        // _.jpg.
        string picture = Path.Combine(Application.persistentDataPath, FacebookStandIn.UserId + "_.jpg");
        ServiceGame.Run(() => File.Exists(picture));
        // The login updates the Facebook consent on the server.
        ServiceGame.Run(() => game.Admin("gdpr").Contains(FacebookStandIn.UserId));

        // GetFriends sends a Graph call to me/friends.
        fb.GetFriends();
        Assert.Contains("GET me/friends", FacebookStandIn.GraphCalls);

        // The share carries the link, the title and the description, in that order.
        fb.Share("https://www.studio.example/");
        ServiceGame.Run(() => !fb.IsProcessingFB());
        Assert.StartsWith("https://www.studio.example/ | Share Title | Share Description", FacebookStandIn.Shares.Last());

        fb.InviteFriends();
        ServiceGame.Run(() => !fb.IsProcessingFB());
        // The invite request carries its message and every friend id, joined by commas.
        Assert.Equal("Test Invite Friends | " + string.Join(",", FacebookStandIn.Friends.Select(f => f.id)), FacebookStandIn.Requests.Last());

        // A login kept from an earlier session is taken up at init, profile and picture included.
        fb.Init(game.Main);
        // Init while still logged in fetches the profile again and asks for the picture at 125 by
        // 125.
        ServiceGame.Run(() => fb.profile.firstName == FacebookStandIn.FirstName);
        Assert.Equal(FacebookStandIn.UserId, fb.profile.userID);
        Assert.Contains("GET " + FacebookStandIn.UserId + "/picture?width=125&height=125", FacebookStandIn.GraphCalls);

        // The support metadata carries the Facebook account only while logged in.
        support.shareHandler.UpdateHelpshiftMetaData();
        // While logged in, the support metadata holds the Facebook user id under FacebookID; after
        // the logout the key is removed.
        Assert.Equal(FacebookStandIn.UserId, support.shareHandler.customMetaDataMap["FacebookID"]);
        fb.Logout();
        Assert.False(fb.IsLoggedIn());
        support.shareHandler.UpdateHelpshiftMetaData();
        Assert.False(support.shareHandler.customMetaDataMap.ContainsKey("FacebookID"));
    }

    // Job 19 -----------------------------------------------------------------------------------

    [Fact]
    public void NativeShareShareLinkMailAndHelpshift()
    {
        ShareHandler share = support.shareHandler;
        // The device records the share with type code 2, the title, the text and the image path.
        share.ShareTo(ShareType.Twitter, "Title", "Share via Twitter", "/tmp/shot.png");
        Assert.True(share.IsProcessingShare());
        ServiceGame.Run(() => !share.IsProcessingShare());
        Assert.Equal("2 | Title | Share via Twitter | /tmp/shot.png", AndroidDevice.Shares.Last());

        // A link share is recorded with type code 6, the title and the link.
        share.ShareLink("Test Title", "http://www.studio.example");
        ServiceGame.Run(() => !share.IsProcessingShare());
        Assert.Equal("6 | Test Title | http://www.studio.example", AndroidDevice.Shares.Last());

        // The mail's subject is the product name, Android and the app version; its recipient comes
        // from AppConfig.
        share.SendSupportMail();
        Assert.Equal(Application.productName + " - Android " + Application.version + " | "
            + PriroNix.Config.AppConfig.Instance.GetEmailRecipient(), AndroidDevice.Mails.Last());

        support.trackingHandler.ShowFAQs();
        support.trackingHandler.ShowConversations();
        HelpshiftSdk helpshift = HelpshiftSdk.getInstance();
        // The last two screens shown are FAQs and then Conversation.
        Assert.Equal(new[] { "FAQs", "Conversation" }, helpshift.Screens.Skip(helpshift.Screens.Count - 2));
        Dictionary<string, object> meta = (Dictionary<string, object>)helpshift.MetaData["hs-custom-metadata"];
        // The Helpshift custom metadata carries Swrve's user id.
        Assert.Equal(Swrve.UserId, meta["SwrveID"]);
    }

    [Fact]
    public void AFailedShareEndsTheShareSoThePauseStillSaves()
    {
        ShareHandler share = support.shareHandler;
        share.ShareLink("Test Title", "http://www.studio.example");
        // ShareLink sets the share as in progress until the device answers.
        Assert.True(share.IsProcessingShare());
        // The device answers that the share failed, before its usual success answer comes.
        game.Main.OnShareFailed("6");
        // OnShareFailed with the same code 6 ends the share at once, without frames.
        Assert.False(share.IsProcessingShare());
        game.Idle();

        // The changed testVal must reach the save through the pause below, as the last check
        // shows.
        game.Main.userData.testVal += 1;
        game.Pause();
        game.Resume();
        Assert.Equal(game.Main.userData.testVal, ADV.Save.GetData<UserData>(Parameter.USERDATA_KEY).testVal);
    }

    // Job 20 -----------------------------------------------------------------------------------

    [Fact]
    public void OnlineHandlerAppliesTheServersIAPConfigAndReferralLink()
    {
        ReferralData referral = game.Main.userData.referralData;
        // The referral user id and its four links came from the server during the start.
        Assert.False(string.IsNullOrEmpty(referral.userId));
        Assert.Equal(4, referral.links.Length);

        // Three packs with amounts 15, 20 and 30, built by Pack.
        string config = "[" + string.Join(",", new[]
        {
            Pack("IAPType1", "iappack_cons_02", "Consumable", 15),
            Pack("IAPType2", "iappack_noncons_02", "NonConsumable", 20),
            Pack("IAPType3", "iappack_nonrenewsub_02", "Subscription", 30)
        }) + "]";
        string original = null;
        try
        {
            // Read inside the try block, so the finally block restores only a value that was
            // actually read.
            original = game.Admin("iapconfig");
            game.Admin("iapconfig", config);
            OnlineHandler online = support.onlineHandler;
            // Waits out any request already running, so the next call starts a new one; the flag
            // then turns true at once.
            ServiceGame.Run(() => !online.retrievingIAPConfig);
            online.ServerGetIAPConfig();
            Assert.True(online.retrievingIAPConfig);
            ServiceGame.Run(() => !online.retrievingIAPConfig);
            // The amount 15 reaches the IAP item, the game config and the cached config.
            Assert.Equal(15, support.iapHandler.iapItems[0].config.amount);
            Assert.Equal(15, game.Main.gameConfig.iapConfigs[0].amount);
            Assert.Equal(15, ADV.Save.GetData<GameConfig>("cachedGameConfig").iapConfigs[0].amount);
        }
        finally
        {
            if (original != null)
            {
                game.Admin("iapconfig", original);
            }
            // Asks again after the restore, so the game's packs and its cache come back to the
            // server's own.
            support.onlineHandler.ServerGetIAPConfig();
            ServiceGame.Run(() => !support.onlineHandler.retrievingIAPConfig);
        }
    }

    /// <summary>
    /// Builds one pack: discountId is the id plus _sale, the extra amounts and the percentage are
    /// 0, discount and live ops are off, and saleTag is None.
    /// </summary>
    private static string Pack(string type, string id, string productType, int amount)
    {
        return "{\"iapType\":\"" + type + "\",\"defaultId\":\"" + id + "\",\"discountId\":\"" + id + "_sale\",\"unityIapType\":\""
            + productType + "\",\"amount\":" + amount + ",\"amount2\":0,\"amount3\":0,\"extraPercentage\":0,\"isDiscount\":false,\"isLiveOps\":false,\"saleTag\":\"None\"}";
    }

    // Job 21 -----------------------------------------------------------------------------------

    [Fact]
    public void GDPRConsentIsKeptAndReadByTheServices()
    {
        GDPRData data = ADV.GDPR.data;
        // The shared game did not start in an affected area, so every consent is on, and the saved
        // GDPRKey equals the live data.
        Assert.False(data.affectedArea);
        Assert.True(data.analyticsEnabled && data.advertisingEnabled && data.supportEnabled && data.facebookEnabled);
        Assert.Equal(JsonUtility.ToJson(data), JsonUtility.ToJson(ADV.Save.GetData<GDPRData>("GDPRKey")));
        Assert.True(game.Main.initialized);
        // With consent on, AppsFlyer device tracking stays enabled and Fabric is initialized.
        Assert.False(AppsFlyer.DeviceTrackingDisabled);
        Assert.True(Fabric.Runtime.Fabric.Initialized);
    }

    [Fact]
    public void GDPRConsentFollowsTheAreaIsSavedOnlyWhenTheServerAnsweredAndKeptAcrossARestart()
    {
        int started = 0;
        try
        {
            // The saved consent is removed, so the first Init runs as on a new install.
            ADV.Save.Remove("GDPRKey");
            GDPRManager offline = new GDPRManager();
            // With both last arguments false, the data come out as outside the area with
            // everything allowed, and nothing is written to the save.
            offline.Init(() => started++, null, false, false);
            Assert.Equal(new[] { false, true, true, true, true }, Flags(offline.data));
            Assert.False(ADV.Save.HasKey("GDPRKey"));

            // In the affected area nothing is allowed; a saved consent stays as it is, whatever the area.
            GDPRManager affected = new GDPRManager();
            // With both last arguments true, everything is off in the affected area, and this
            // consent is saved.
            affected.Init(() => started++, null, true, true);
            Assert.Equal(new[] { true, false, false, false, false }, Flags(affected.data));
            // Reload reads the save back, as a restart would; the next Init with the last argument
            // false keeps the saved consent.
            PlayerPrefs.Reload();
            GDPRManager next = new GDPRManager();
            next.Init(() => started++, null, true, false);
            Assert.Equal(new[] { true, false, false, false, false }, Flags(next.data));
            // The start callback ran once for each Init, three times in all.
            Assert.Equal(3, started);
        }
        finally
        {
            // The shared game's own consent is written back, since this test removed and replaced
            // the saved key.
            ADV.Save.SetData("GDPRKey", ADV.GDPR.data);
        }
    }

    /// <summary>
    /// The flags in a fixed order: affected area, analytics, advertising, support, Facebook.
    /// </summary>
    private static bool[] Flags(GDPRData data)
    {
        return new[] { data.affectedArea, data.analyticsEnabled, data.advertisingEnabled, data.supportEnabled, data.facebookEnabled };
    }

    // Job 22 -----------------------------------------------------------------------------------

    [Fact]
    public void CopyTextsFollowTheLanguage()
    {
        try
        {
            // The default language is ENG; ChangeLanguage switches the texts to IND.
            Assert.Equal("ENG", ADV.Copy.GetCurrentLanguageString());
            Assert.Equal("Your passengers are waiting! Come back and collect your earnings.", ADV.Copy.GetCopy("STR_PN_1DAY(S)"));
            ADV.Copy.ChangeLanguage(LangSupport.IND);
            Assert.Equal("IND", ADV.Copy.GetCurrentLanguageString());
            Assert.Equal("Penumpangmu sedang menunggu! Ayo kembali dan kumpulkan penghasilanmu.", ADV.Copy.GetCopy("STR_PN_1DAY(S)"));
            // A key with no text gives the key itself back.
            Assert.Equal("STR_NO_SUCH_KEY", ADV.Copy.GetCopy("STR_NO_SUCH_KEY"));
        }
        finally
        {
            // ENG is restored even when an assert fails, because the other tests compare English
            // texts.
            ADV.Copy.ChangeLanguage(LangSupport.ENG);
        }
    }

    // Job 23 -----------------------------------------------------------------------------------

    [Fact]
    public void AudioBundlesPrefabsWebRequestsVideoAndInbox()
    {
        // Audio on/off is kept in the save data.
        try
        {
            // SFX off leaves BGM on; the setting goes into the save and is written to
            // PlayerPrefs.json on disk.
            ADV.Audio.SetAudio(false, AudioType.SFX);
            Assert.False(ADV.Audio.IsAudioEnabled(AudioType.SFX));
            Assert.True(ADV.Audio.IsAudioEnabled(AudioType.BGM));
            Assert.False(ADV.Save.GetData<AudioSetting>("audioSettingKey").SFXEnabled);
            Assert.Contains("audioSettingKey", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
        }
        finally
        {
            ADV.Audio.SetAudio(true, AudioType.SFX);
        }

        // An asset bundle's text.
        string bundlePath = Path.Combine(Application.persistentDataPath, "texts.bundle");
        File.WriteAllText(bundlePath, "{\"greeting\":\"Welcome aboard\"}");
        Assert.True(ADV.Asset.LoadBundle("texts", bundlePath));
        // Loading a name that is already loaded returns false.
        Assert.False(ADV.Asset.LoadBundle("texts", bundlePath));
        Assert.Equal("Welcome aboard", ADV.Asset.GetText("texts", "greeting").text);
        Assert.True(ADV.Asset.UnloadBundle("texts", true));
        // After unloading, the name no longer counts as loaded.
        Assert.False(ADV.Asset.IsAssetLoaded("texts"));

        // A prefab cloned under a parent.
        GameObject clone = ADV.Prefab.GetClone("Passenger", game.Main.transform, "PassengerClone");
        // The clone carries the given name and sits under Main's transform, and it is not the
        // prefab object itself.
        Assert.Equal("PassengerClone", clone.name);
        Assert.Same(game.Main.transform, clone.transform.parent);
        Assert.NotNull(clone.GetComponent<Passenger>());
        Assert.NotSame(ADV.Prefab.GetPrefab("Passenger"), clone);
        // Destroyed, so the scene the other tests share is left without it.
        UnityEngine.Object.Destroy(clone);

        // A web request answered by the server stand-in.
        string answer = null;
        // Calls getTime under the game's endpoint with a header and a 5 s timeout; the failure
        // callback sets "failed", so the wait ends either way.
        ADV.Web.GetAPIContent(PriroNix.Config.AppConfig.Instance.GetTortadexEndpoint() + "/getTime", null,
            new Dictionary<string, string> { { "x-api-key", "k" } }, 5f, r => answer = r, () => answer = "failed");
        ServiceGame.Run(() => answer != null);
        Assert.Contains("timestamp", answer);

        // A download or an upload that the server answers with an error status (404) fails.
        string downloaded = null, uploaded = null;
        // The server answers both paths with 404, so both requests end in their failure callbacks.
        ADV.Web.DownloadFile(game.ServerUrl + "/missing.bin", 5f, data => downloaded = "ok", p => { }, () => downloaded = "failed");
        ADV.Web.UploadFile(game.ServerUrl + "/upload", "file", new byte[] { 1 }, "a.bin", 5f, () => uploaded = "ok", p => { }, () => uploaded = "failed");
        ServiceGame.Run(() => downloaded != null && uploaded != null);
        Assert.Equal("failed", downloaded);
        Assert.Equal("failed", uploaded);

        // A video that cannot be prepared (no such file) ends, and one that can plays to its end.
        bool finished = false;
        // A file that cannot be prepared still ends the coroutine through the finish callback.
        game.Main.StartCoroutine(ADV.Video.PlayVideo(game.Main.gameObject, Path.Combine(Application.persistentDataPath, "missing.mp4"), null, () => finished = true));
        ServiceGame.Run(() => finished);
        finished = false;
        // Given a RawImage, the video sets its texture on it, which the assert after the wait
        // checks.
        RawImage screen = new GameObject("VideoScreen").AddComponent<RawImage>();
        game.Main.StartCoroutine(ADV.Video.PlayVideo(game.Main.gameObject, "http://videos.example/a.mp4", screen, () => finished = true));
        ServiceGame.Run(() => finished);
        Assert.NotNull(screen.texture);
        finished = false;
        // Without a target image the video still plays to its end.
        game.Main.StartCoroutine(ADV.Video.PlayVideo(game.Main.gameObject, "http://videos.example/b.mp4", null, () => finished = true));
        ServiceGame.Run(() => finished);

        // The inbox synced from the server at the start.
        Assert.NotEmpty(ADV.Inbox.inboxItems);
    }

    // Job 24 -----------------------------------------------------------------------------------

    [Fact]
    public void DebugOverlayRegistersShowsAndRunsGameData()
    {
        // The GAME DATA tab holds seven items with an inspector and exactly one with an action.
        List<PriroNix.Utilities.DebugItem> items = ADV.Debug.tabs["GAME DATA"];
        Assert.Equal(7, items.Count(i => i.inspector != null));
        PriroNix.Utilities.DebugItem cheat = items.Single(i => i.action != null);
        Assert.Equal("Cheat Money add 1mill", cheat.name);

        ADV.Debug.Show(true);
        // OnGUI refreshes the inspector texts, so Current Money shows 2500 as
        // Util.CurrencyToString formats it.
        game.Main.userData.currentMoney = 2500;
        ADV.Debug.OnGUI();
        Assert.Equal(Util.CurrencyToString(2500), items.Single(i => i.name == "Current Money").text);

        cheat.action();
        // The cheat adds one million: 2500 + 1000000 = 1002500.
        Assert.Equal(1002500, game.Main.userData.currentMoney);
        // After Show(true), ToggleDebug hides the overlay again.
        ADV.Debug.ToggleDebug();
        Assert.False(ADV.Debug.showDebug);
    }
}
