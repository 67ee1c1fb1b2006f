using System;
using System.Collections.Generic;
using Facebook.Unity;
using PriroNix;
using PriroNix.Copy;
using PriroNix.GDPR;
using PriroNix.Inbox;
using PriroNix.Notification;
using PriroNix.Social;
using PriroNix.Transaction;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static ServiceGame;

// The PriroNix services through their own public calls, over the stand-ins, in the shared game's framework.
[Collection("ServiceGame")]
public class FrameworkTests : IDisposable
{
    const string PackId = "iappack_cons_02"; // the game's first pack
    readonly ServiceGame game;

    public FrameworkTests(ServiceGame inGame)
    {
        game = inGame;
        game.Idle();
    }

    /// <summary>After each test the game's own consent is saved again, and its Facebook and push handlers take their SDKs back.</summary>
    public void Dispose()
    {
        ADV.Save.SetData("GDPRKey", ADV.GDPR.data);
        FacebookManager.Instance.Logout();
        game.Support.fbHandler.Init(game.Main);
        game.Support.notificationHandler.Init(game.Main);
    }

    [Serializable]
    public class Progress
    {
        public int level;
        public double money;
        public List<string> stations;
    }

    public class NoFields
    {
    }

    [Fact]
    public void GdprConsentIsKeptAcrossARestartAndStartsTheGame()
    {
        ADV.Save.Remove("GDPRKey");
        bool started = false;
        GDPRManager gdpr = new GDPRManager();
        gdpr.Init(() => started = true, null, true, true);
        Assert.True(started);
        Assert.Equal(new[] { true, false, false, false, false }, Flags(gdpr.data));

        PlayerPrefs.Reload();
        started = false;
        GDPRManager next = new GDPRManager();
        next.Init(() => started = true, null, true, false);
        Assert.True(started);
        Assert.Equal(new[] { true, false, false, false, false }, Flags(next.data));
    }

    [Fact]
    public void GdprFirstConsentIsSavedOnlyWhenTheServerAnswered()
    {
        ADV.Save.Remove("GDPRKey");
        GDPRManager offline = new GDPRManager();
        offline.Init(() => { }, null, false, true);
        Assert.Equal(new[] { true, false, false, false, false }, Flags(offline.data));
        Assert.False(ADV.Save.HasKey("GDPRKey"));

        GDPRManager outside = new GDPRManager();
        outside.Init(() => { }, null, true, false);
        Assert.Equal(new[] { false, true, true, true, true }, Flags(outside.data));
        Assert.True(ADV.Save.HasKey("GDPRKey"));
    }

    static bool[] Flags(GDPRData data)
    {
        return new[] { data.affectedArea, data.analyticsEnabled, data.advertisingEnabled, data.supportEnabled, data.facebookEnabled };
    }

    [Fact]
    public void CopyGivesTheTextOfTheCurrentLanguage()
    {
        CopyManager copy = new CopyManager();
        copy.Init();
        Assert.Equal("ENG", copy.GetCurrentLanguageString());
        Assert.Equal("It has been a week! The rocket is ready for launch.", copy.GetCopy("STR_PN_7DAY(S)"));

        copy.ChangeLanguage(LangSupport.IND);
        Assert.Equal("IND", copy.GetCurrentLanguageString());
        Assert.Equal("Sudah seminggu! Roketnya siap diluncurkan.", copy.GetCopy("STR_PN_7DAY(S)"));
    }

    [Fact]
    public void SaveDataOutlivesARestart()
    {
        ADV.Save.SetData("fw.progress", new Progress { level = 7, money = 1234.5, stations = new List<string> { "train", "rocket" } });
        ADV.Save.SetInteger("fw.sound", 1);
        ADV.Save.SetString("fw.name", "Ann");

        PlayerPrefs.Reload();
        Progress progress = ADV.Save.GetData<Progress>("fw.progress");
        Assert.Equal(7, progress.level);
        Assert.Equal(1234.5, progress.money);
        Assert.Equal(new[] { "train", "rocket" }, progress.stations);
        Assert.Equal(1, ADV.Save.GetInteger("fw.sound"));
        Assert.Equal("Ann", ADV.Save.GetString("fw.name"));

        ADV.Save.Remove("fw.progress");
        PlayerPrefs.Reload();
        Assert.Null(ADV.Save.GetData<Progress>("fw.progress"));
    }

    [Fact]
    public void MissingEntriesFallBack()
    {
        Assert.Equal(0, ADV.Save.GetInteger("fw.missing"));
        Assert.Equal(string.Empty, ADV.Save.GetString("fw.missing"));
        Assert.Null(ADV.Save.GetData<Progress>("fw.missing"));
        ADV.Save.SetData("fw.empty", new NoFields());
        Assert.Null(ADV.Save.GetData<NoFields>("fw.empty"));

        CopyManager copy = new CopyManager();
        copy.Init();
        Assert.Equal("STR_NOT_THERE", copy.GetCopy("STR_NOT_THERE"));
    }

    [Fact]
    public void FacebookLogsInAndCallsTheGraph()
    {
        FacebookManager.Instance.Logout();
        bool? wasLoggedIn = null;
        FacebookManager.Instance.Init(loggedIn => wasLoggedIn = loggedIn, new[] { "public_profile", "user_friends" });
        Run(() => wasLoggedIn.HasValue);
        Assert.False(wasLoggedIn);

        bool? login = null;
        string fbId = null;
        FacebookManager.Instance.Login((ok, id) => { login = ok; fbId = id; });
        Assert.True(FacebookManager.Instance.processingFB);
        Run(() => login.HasValue);
        Assert.True(login);
        Assert.Equal(FacebookStandIn.UserId, fbId);
        Assert.False(FacebookManager.Instance.processingFB);
        Assert.True(FacebookManager.Instance.IsLoggedIn());

        IGraphResult me = null;
        FacebookManager.Instance.API("me?fields=id,name", HttpMethod.GET, result => me = result);
        Run(() => me != null);
        Assert.Null(me.Error);
        Assert.Equal(FacebookStandIn.FirstName + " " + FacebookStandIn.LastName, me.ResultDictionary["name"]);
    }

    [Fact]
    public void FacebookCancelledLoginAndGraphWithoutLoginFail()
    {
        FacebookManager.Instance.Logout();
        FacebookManager.Instance.Init(loggedIn => { }, new[] { "public_profile" });
        bool? login = null;
        string fbId = null;
        FacebookStandIn.CancelNextLogin = true;
        FacebookManager.Instance.Login((ok, id) => { login = ok; fbId = id; });
        Run(() => login.HasValue);
        Assert.False(login);
        Assert.Equal(string.Empty, fbId);
        Assert.False(FacebookManager.Instance.processingFB);
        Assert.False(FacebookManager.Instance.IsLoggedIn());

        IGraphResult me = null;
        FacebookManager.Instance.API("me", HttpMethod.GET, result => me = result);
        Run(() => me != null);
        Assert.False(string.IsNullOrEmpty(me.Error));
    }

    // The game's own store and ads, which it starts once the player has signed in.
    static void EnsureStore()
    {
        Run(() => IAPManager.Instance.IsInitialized());
    }

    [Fact]
    public void PurchaseIsAnsweredUnpaid()
    {
        EnsureStore();
        StandInStore.PayNextPurchases = false;
        IAPTransaction paid = null;
        string failedId = null;
        PurchaseFailureReason? reason = null;
        IAPManager.Instance.PurchaseIAP(PackId, t => paid = t, (id, r) => { failedId = id; reason = r; }, id => { }, (valid, id, receipt, code) => { });
        Assert.True(IAPManager.Instance.processingIAP);
        Run(() => reason.HasValue);
        Assert.Equal(PurchaseFailureReason.UserCancelled, reason);
        Assert.Equal(PackId, failedId);
        Assert.Null(paid);
        Assert.False(IAPManager.Instance.processingIAP);
        Assert.Equal(PackId + " cancelled", StandInStore.Purchases[StandInStore.Purchases.Count - 1]);
    }

    [Fact]
    public void PurchaseWhileOneIsPendingIsRefused()
    {
        EnsureStore();
        StandInStore.PayNextPurchases = false;
        List<PurchaseFailureReason> reasons = new List<PurchaseFailureReason>();
        IAPManager.Instance.PurchaseIAP(PackId, t => { }, (id, r) => reasons.Add(r), id => { }, (valid, id, receipt, code) => { });
        IAPManager.Instance.PurchaseIAP(PackId, t => { }, (id, r) => reasons.Add(r), id => { }, (valid, id, receipt, code) => { });
        Assert.Equal(new[] { PurchaseFailureReason.ExistingPurchasePending }, reasons);
        Run(() => reasons.Count == 2);
        Assert.Equal(PurchaseFailureReason.UserCancelled, reasons[1]);
        Assert.False(IAPManager.Instance.processingIAP);
    }

    static void EnsureAdsLoaded()
    {
        Run(() => ADV.Ads.interstitial.available && ADV.Ads.rewardedVideo.available);
    }

    [Fact]
    public void AdsFireTheirEventsAndRewardOnlyWhenGranted()
    {
        EnsureAdsLoaded();
        Assert.True(ADV.Ads.banner.available);
        List<string> events = new List<string>();
        ADV.Ads.ShowInterstitialAd(id => events.Add("shown"), id => events.Add("dismissed"));
        Assert.True(ADV.Ads.showingAds);
        Run(() => events.Contains("dismissed"));
        Assert.Equal(new[] { "shown", "dismissed" }, events);
        Assert.False(ADV.Ads.showingAds);

        foreach (bool grant in new[] { false, true })
        {
            EnsureAdsLoaded();
            events.Clear();
            MoPub.CloseNextVideoEarly = !grant;
            ADV.Ads.ShowRewardedVideo(id => events.Add("shown"), (label, amount) => events.Add("reward " + label + " " + amount),
                id => events.Add("closed"), error => events.Add("failed"));
            Run(() => events.Contains("closed"));
            Assert.Equal(grant ? new[] { "shown", "reward " + MoPub.RewardLabel + " " + MoPub.RewardAmount, "closed" } : new[] { "shown", "closed" }, events);
            Assert.False(ADV.Ads.showingAds);
        }
    }

    [Fact]
    public void RewardedVideoWithoutALoadedAdFailsToPlay()
    {
        EnsureAdsLoaded();
        List<string> events = new List<string>();
        ADV.Ads.ShowRewardedVideo(id => events.Add("shown"), (label, amount) => events.Add("reward"), id => events.Add("closed"), error => events.Add("failed " + error));
        Run(() => events.Contains("closed"));

        // The next video is requested on close and has not loaded yet.
        events.Clear();
        ADV.Ads.ShowRewardedVideo(id => events.Add("shown"), (label, amount) => events.Add("reward"), id => events.Add("closed"), error => events.Add("failed " + error));
        Run(() => events.Count > 0);
        Assert.Equal(new[] { "failed no ad loaded" }, events);
        Assert.False(ADV.Ads.showingAds);
    }

    void StartNotifications(OnReceiveData onReceiveData)
    {
        ADV.Notif.Initialize(game.Support.nativeWrapper, onReceiveData, 0, "channel", "Channel");
    }

    static Dictionary<string, object> Push(string giftId, string url)
    {
        return new Dictionary<string, object>
        {
            { "giftID", giftId }, { "url", url }, { "gift", "coins:100" }, { "text", "A gift for you" },
            { "_sw", "{\"title\":\"Gift\",\"subtitle\":\"Open me\"}" }
        };
    }

    [Fact]
    public void PushIsProcessedHandedToTheGameAndItsGiftClaimedOnce()
    {
        List<PushNotifData> received = new List<PushNotifData>();
        StartNotifications(data => { received.Add(data); return true; });
        string giftId = "gift-" + Guid.NewGuid().ToString("N");
        ADV.Swrve.OnNotificationReceived(Push(giftId, string.Empty));
        Assert.Empty(received);

        ADV.Notif.Update();
        ADV.Notif.Update();
        PushNotifData push = Assert.Single(received);
        Assert.Equal(PushNotifType.Gift, push.type);
        Assert.Equal(new[] { giftId, "coins:100", "Gift", "Open me", "A gift for you" }, new[] { push.giftID, push.gift, push.title, push.subtitle, push.message });

        // Once claimed, the same gift is ignored, after a restart too.
        ADV.Notif.ClaimGiftID(giftId);
        PlayerPrefs.Reload();
        StartNotifications(data => { received.Add(data); return true; });
        ADV.Swrve.OnNotificationReceived(Push(giftId, "https://example.com/gift"));
        ADV.Notif.Update();
        Assert.Single(received);
    }

    [Fact]
    public void PushDeclinedStaysCachedAndRepeatsComeOnce()
    {
        List<PushNotifData> received = new List<PushNotifData>();
        bool accept = false;
        StartNotifications(data => { received.Add(data); return accept; });
        ADV.Swrve.OnNotificationReceived(Push(string.Empty, "https://example.com/sale"));
        ADV.Swrve.OnOpenedFromPushNotification(Push(string.Empty, "https://example.com/sale"));

        ADV.Notif.Update();
        Assert.Equal(PushNotifType.URL, Assert.Single(received).type);
        accept = true;
        ADV.Notif.Update();
        ADV.Notif.Update();
        Assert.Equal(2, received.Count);
    }

    [Fact]
    public void InboxActionsStayPendingWhileTheServerIsAway()
    {
        string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + FreePort());
        try
        {
            ADV.Save.Remove("PendingInboxKey");
            InboxManager inbox = new InboxManager();
            inbox.Init();
            inbox.Read(5);
            inbox.Delete(7);
            inbox.Check(5);

            // The server's failures come back before the saved list is read.
            bool? answered = null;
            ADV.Online.ServerUpdateInbox(5, 2, (ok, id, action) => answered = ok);
            Run(() => answered.HasValue);
            Assert.False(answered);
            Frames(0.3);

            PlayerPrefs.Reload();
            PendingInboxWrapper pending = ADV.Save.GetData<PendingInboxWrapper>("PendingInboxKey");
            Assert.Equal(new[] { "5 Read", "7 Delete", "5 Check" }, pending.items.ConvertAll(p => p.id + " " + p.action));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
        }
    }

    [Fact]
    public void PendingInboxIsRemovedOnlyByItsIdAndActionCode()
    {
        PendingInboxWrapper pending = new PendingInboxWrapper();
        pending.items = new List<PendingInbox> { new PendingInbox(5, PendingInboxAction.Read), new PendingInbox(5, PendingInboxAction.Check) };
        pending.Remove(5, 1);
        pending.Remove(6, 2);
        Assert.Equal(2, pending.items.Count);
        pending.Remove(5, 2);
        Assert.Equal(PendingInboxAction.Check, Assert.Single(pending.items).action);
    }

    class Heard : PriroNix.Utilities.InputListener, PriroNix.Utilities.GestureListener
    {
        public readonly List<string> events = new List<string>();
        void Add(string name, Vector2 p) { events.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1:0.##} {2:0.##}", name, p.x, p.y)); }
        public void OnClick(Vector2 p) { Add("click", p); }
        public void OnDoubleClick(Vector2 p) { Add("double", p); }
        public void OnHold(Vector2 p) { Add("hold", p); }
        public void OnStartDrag(Vector2 p) { Add("start", p); }
        public void OnMoveDrag(Vector2 p) { Add("move", p); }
        public void OnStopDrag(Vector2 p) { Add("stop", p); }
        public void OnPinchGesture(Vector2 center, float value) { Add("pinch", center); }
        public void OnSwipeGesture(Vector2 delta) { Add("swipe", delta); }
        public void OnDragGesture(Vector2 delta) { Add("drag", delta); }
    }

    [Fact]
    public void InputListenersHearADrag()
    {
        Heard heard = new Heard();
        ADV.Input.RegisterInputListener(heard);
        ADV.Input.RegisterGestureListener(heard);
        Host.Program.Drag(108, 960, 324, 960);
        List<string> events = heard.events;
        Assert.Equal("start 108 960", events[0]);
        // Ten moves of 21.6 px, each a 0.02 share of the screen's width.
        Assert.Equal(10, events.FindAll(e => e == "drag 0.02 0").Count);
        Assert.Contains("move 324 960", events);
        Assert.Equal(new[] { "swipe 0.2 0", "stop 324 960", "click 324 960" }, events.GetRange(events.Count - 3, 3));
    }
}
