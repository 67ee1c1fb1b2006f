/*
 * Exercises the PriroNix services through their public calls inside one ServiceGame: save data
 * across a reload, Facebook login, the store and ads, push notifications, the inbox's pending
 * actions, input and gesture listeners, the updater schedule, timers, event cleanup, a waypoint
 * queue and a spinning object. The tests are in the ServiceGame collection, so xUnit runs them one
 * at a time and each gets the game through its constructor. Tests that change global state, such
 * as the login, the SDK handlers or the server URL, put it back afterwards. Waits go through Run,
 * given a condition, and Frames, given a duration, both imported from ServiceGame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using PriroNix;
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
        // xUnit builds a new instance for every test, so Idle runs before each one.
        game.Idle();
    }

    /// <summary>After each test the game's Facebook and push handlers take their SDKs back.</summary>
    public void Dispose()
    {
        // Logout comes before the handlers are re-initialised, so they come back to a signed-out
        // session.
        FacebookManager.Instance.Logout();
        game.Support.fbHandler.Init(game.Main);
        game.Support.notificationHandler.Init(game.Main);
    }

    /// <summary>
    /// Public fields on a Serializable class, including a list, are what SetData and GetData
    /// round-trip here.
    /// </summary>
    [Serializable]
    public class Progress
    {
        public int level;
        public double money;
        public List<string> stations;
    }

    /// <summary>
    /// A type with nothing to serialize, which MissingEntriesFallBack shows reads back as null
    /// rather than as an empty object.
    /// </summary>
    public class NoFields
    {
    }

    [Fact]
    public void SaveDataOutlivesARestart()
    {
        ADV.Save.SetData("fw.progress", new Progress { level = 7, money = 1234.5, stations = new List<string> { "train", "rocket" } });
        ADV.Save.SetInteger("fw.sound", 1);
        ADV.Save.SetString("fw.name", "Ann");

        // The reads come after PlayerPrefs.Reload, so they check the values as a restart would see
        // them.
        PlayerPrefs.Reload();
        Progress progress = ADV.Save.GetData<Progress>("fw.progress");
        Assert.Equal(7, progress.level);
        Assert.Equal(1234.5, progress.money);
        Assert.Equal(new[] { "train", "rocket" }, progress.stations);
        Assert.Equal(1, ADV.Save.GetInteger("fw.sound"));
        Assert.Equal("Ann", ADV.Save.GetString("fw.name"));

        // Removal must also hold after a reload: the entry then reads back as null.
        ADV.Save.Remove("fw.progress");
        PlayerPrefs.Reload();
        Assert.Null(ADV.Save.GetData<Progress>("fw.progress"));
    }

    [Fact]
    public void MissingEntriesFallBack()
    {
        // Missing keys give a fallback: 0, an empty string, or null for data.
        Assert.Equal(0, ADV.Save.GetInteger("fw.missing"));
        Assert.Equal(string.Empty, ADV.Save.GetString("fw.missing"));
        Assert.Null(ADV.Save.GetData<Progress>("fw.missing"));
        ADV.Save.SetData("fw.empty", new NoFields());
        Assert.Null(ADV.Save.GetData<NoFields>("fw.empty"));
    }

    [Fact]
    public void FacebookCancelledLoginFails()
    {
        // Login state is shared with the other tests, so this one starts from a logged-out,
        // freshly initialised manager.
        FacebookManager.Instance.Logout();
        FacebookManager.Instance.Init(loggedIn => { }, new[] { "public_profile" });
        bool? login = null;
        string fbId = null;
        // Set before Login, so the next login attempt is the one that gets cancelled.
        FacebookStandIn.CancelNextLogin = true;
        FacebookManager.Instance.Login((ok, id) => { login = ok; fbId = id; });
        Run(() => login.HasValue);
        Assert.False(login);
        // A failed login reports an empty id, not null, and leaves processingFB false and the
        // session logged out.
        Assert.Equal(string.Empty, fbId);
        Assert.False(FacebookManager.Instance.processingFB);
        Assert.False(FacebookManager.Instance.IsLoggedIn());
    }

    // The game's own store and ads, which it starts once the player has signed in.
    static void EnsureStore()
    {
        Run(() => IAPManager.Instance.IsInitialized());
    }

    [Fact]
    public void PurchaseWhileOneIsPendingIsRefused()
    {
        EnsureStore();
        // With payment off, the first purchase stays pending until the store answers it as
        // cancelled.
        StandInStore.PayNextPurchases = false;
        List<string> failures = new List<string>();
        IAPManager.Instance.PurchaseIAP(PackId, t => { }, (id, r) => failures.Add(id + " " + r), id => { }, (valid, id, receipt, code) => { });
        IAPManager.Instance.PurchaseIAP(PackId, t => { }, (id, r) => failures.Add(id + " " + r), id => { }, (valid, id, receipt, code) => { });
        // Asserted before any wait: the second call is refused at once with
        // ExistingPurchasePending while the first is still open.
        Assert.Equal(new[] { PackId + " " + PurchaseFailureReason.ExistingPurchasePending }, failures);
        // Only later does the first purchase end as UserCancelled, after which processingIAP is
        // false.
        Run(() => failures.Count == 2);
        Assert.Equal(PackId + " " + PurchaseFailureReason.UserCancelled, failures[1]);
        Assert.False(IAPManager.Instance.processingIAP);
    }

    static void EnsureAdsLoaded()
    {
        // Both the interstitial and the rewarded video must report available before an ad test
        // goes on.
        Run(() => ADV.Ads.interstitial.available && ADV.Ads.rewardedVideo.available);
    }

    [Fact]
    public void RewardedVideoWithoutALoadedAdFailsToPlay()
    {
        EnsureAdsLoaded();
        List<string> events = new List<string>();
        ADV.Ads.ShowRewardedVideo(id => events.Add("shown"), (label, amount) => events.Add("reward"), id => events.Add("closed"), error => events.Add("failed " + error));
        // With an ad loaded, the first show runs through to its close callback.
        Run(() => events.Contains("closed"));

        // The next video is requested on close and has not loaded yet.
        events.Clear();
        ADV.Ads.ShowRewardedVideo(id => events.Add("shown"), (label, amount) => events.Add("reward"), id => events.Add("closed"), error => events.Add("failed " + error));
        Run(() => events.Count > 0);
        // The failure callback is the only one called, with no shown, reward or close, and
        // showingAds stays false.
        Assert.Equal(new[] { "failed no ad loaded" }, events);
        Assert.False(ADV.Ads.showingAds);
    }

    void StartNotifications(OnReceiveData onReceiveData)
    {
        // The callback's bool return decides whether a push is taken now or kept for a later
        // Update.
        ADV.Notif.Initialize(game.Support.nativeWrapper, onReceiveData, 0, "channel", "Channel");
    }

    /// <summary>
    /// A gift push payload: gift id, URL, gift and text entries, and an _sw entry holding a JSON
    /// title and subtitle.
    /// </summary>
    static Dictionary<string, object> Push(string giftId, string url)
    {
        return new Dictionary<string, object>
        {
            { "giftID", giftId }, { "url", url }, { "gift", "coins:100" }, { "text", "A gift for you" },
            { "_sw", "{\"title\":\"Gift\",\"subtitle\":\"Open me\"}" }
        };
    }

    [Fact]
    public void PushDeclinedStaysCachedAndRepeatsComeOnce()
    {
        List<PushNotifData> received = new List<PushNotifData>();
        bool accept = false;
        StartNotifications(data => { received.Add(data); return accept; });
        // The same URL push with an empty gift id arrives twice, once as received and once as
        // opened.
        ADV.Swrve.OnNotificationReceived(Push(string.Empty, "https://example.com/sale"));
        ADV.Swrve.OnOpenedFromPushNotification(Push(string.Empty, "https://example.com/sale"));

        ADV.Notif.Update();
        // The first Update hands a single URL push to the callback, which declines it.
        Assert.Equal(PushNotifType.URL, Assert.Single(received).type);
        accept = true;
        // Once accepted, the cached push is handed over again, and the further Update adds
        // nothing: two deliveries in all, not three.
        ADV.Notif.Update();
        ADV.Notif.Update();
        Assert.Equal(2, received.Count);
    }

    [Fact]
    public void InboxActionsStayPendingWhileTheServerIsAwayAndTheNextSyncSendsThem()
    {
        // The variable is process-wide, so the current server URL is kept and restored in finally.
        string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        // Pointing the server at a port from FreePort makes the server calls fail.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + FreePort());
        InboxManager inbox = new InboxManager();
        try
        {
            // Clearing the saved list first means only this test's three actions can be in it.
            ADV.Save.Remove("PendingInboxKey");
            inbox.Init();
            // Three actions are queued in order, two of them on the same id, 5.
            inbox.Read(5);
            inbox.Delete(7);
            inbox.Check(5);
            inbox.SyncInbox();

            // The server's failures come back before the saved list is read.
            bool? answered = null;
            // A direct ServerUpdateInbox call confirms that the server is unreachable: its
            // callback answers false.
            ADV.Online.ServerUpdateInbox(5, 2, (ok, id, action) => answered = ok);
            Run(() => answered.HasValue);
            Assert.False(answered);
            Frames(0.3);

            PlayerPrefs.Reload();
            PendingInboxWrapper pending = ADV.Save.GetData<PendingInboxWrapper>("PendingInboxKey");
            // Order is kept and so are repeated ids, each entry with its own action.
            Assert.Equal(new[] { "5 Read", "7 Delete", "5 Check" }, pending.items.ConvertAll(p => p.id + " " + p.action));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
        }

        // The server is back: the next sync sends them, and fetches the inbox.
        List<InboxItem> before = inbox.inboxItems;
        inbox.SyncInbox();
        Run(() => inbox.inboxItems != before);
        // Every pending action was sent, so the saved list is now empty.
        Assert.Empty(ADV.Save.GetData<PendingInboxWrapper>("PendingInboxKey").items);
    }

    [Fact]
    public void PendingInboxIsRemovedOnlyByItsIdAndActionCode()
    {
        PendingInboxWrapper pending = new PendingInboxWrapper();
        pending.items = new List<PendingInbox> { new PendingInbox(5, PendingInboxAction.Read), new PendingInbox(5, PendingInboxAction.Check) };
        // Removal matches id and action code together: neither (5, 1) nor (6, 2) matches, so both
        // entries stay.
        pending.Remove(5, 1);
        pending.Remove(6, 2);
        Assert.Equal(2, pending.items.Count);
        // (5, 2) removes the Read entry and leaves the Check one.
        pending.Remove(5, 2);
        Assert.Equal(PendingInboxAction.Check, Assert.Single(pending.items).action);
    }

    /// <summary>
    /// Records every input and gesture callback as a name and a point with up to two decimals, and
    /// pinch logs its center only.
    /// </summary>
    class Heard : PriroNix.Utilities.InputListener, PriroNix.Utilities.GestureListener
    {
        public readonly List<string> events = new List<string>();
        /// <summary>
        /// InvariantCulture keeps a decimal point whatever the machine's culture, so the expected
        /// strings hold everywhere.
        /// </summary>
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
        // A horizontal drag of 216 px along y 960.
        Host.Program.Drag(108, 960, 324, 960);
        List<string> events = heard.events;
        Assert.Equal("start 108 960", events[0]);
        // Ten moves of 21.6 px, each a 0.02 share of the screen's width.
        Assert.Equal(10, events.FindAll(e => e == "drag 0.02 0").Count);
        Assert.Contains("move 324 960", events);
        // 216 px over a 1080 px width gives a 0.2 swipe. The drag ends with swipe, then stop, then
        // a click at the end point.
        Assert.Equal(new[] { "swipe 0.2 0", "stop 324 960", "click 324 960" }, events.GetRange(events.Count - 3, 3));
    }

    [Fact]
    public void AnUpdaterRegisteredRightAfterTheLastOneLeftRunsOncePerTick()
    {
        // A fresh ScheduleManager, so its updater count reflects this test's registrations only.
        ScheduleManager schedule = new GameObject("fw.schedule").AddComponent<ScheduleManager>();
        List<int> ticks = new List<int>();
        Action first = null;
        // The first updater unregisters itself the first time it runs.
        first = () => schedule.UnregisterUpdater(first);
        schedule.RegisterUpdater(first);
        // The next updater is registered only once Log shows the list empty again.
        Run(() => schedule.Log().StartsWith("Updater Count : 0"));
        schedule.RegisterUpdater(() => ticks.Add(Time.frameCount));
        Frames(0.5);
        // The schedule is destroyed before the assertion, so the updater stops adding ticks.
        UnityEngine.Object.Destroy(schedule.gameObject);
        // No frame number may appear twice, so the new updater ran once per tick.
        Assert.Equal(ticks.Distinct().Count(), ticks.Count);
    }

    [Fact]
    public void TimersKeepTheirRunTimeAcrossAFreezeAndAnExtension()
    {
        long now = TimeManager.Instance.Now;
        // Started 4000 before now on a 10000 timer, so freezing leaves 6000 remaining and
        // completion at 0.4.
        Timer frozen = new Timer(10000, now - 4000);
        frozen.FreezeTimer(true);
        Assert.Equal(6000, frozen.remaining);
        Assert.Equal(0.4f, frozen.completion, 3);

        Timer extended = new Timer(10000, now);
        // 10000 − 4000 + 1000 leaves 7000 remaining.
        extended.ReduceDuration(4000);
        extended.AddDuration(1000, true);
        Assert.Equal(7000, extended.remaining);
    }

    [Fact]
    public void ADestroyedOverlayNoLongerHearsNotifications()
    {
        GameObject go = new GameObject("fw.overlay");
        OverlayNotification overlay = go.AddComponent<OverlayNotification>();
        // Unity applies Destroy at the end of the frame, so frames must pass before the check.
        UnityEngine.Object.Destroy(go);
        Frames(0.05);
        // Target is compared as object, which tests reference identity and not Unity's overloaded
        // ==, under which a destroyed object equals null.
        Assert.DoesNotContain(EventManager.Instance.onObjectNotification.GetInvocationList(), d => d.Target == (object)overlay);
    }

    [Fact]
    public void AQueueReportsOnlyItsAuthoredPoints()
    {
        GameObject go = new GameObject("fw.queue");
        // The object is inactive during setup, so the component's Awake waits for SetActive(true),
        // after wayPointQueues is assigned.
        go.SetActive(false);
        Transform[] points = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            points[i] = new GameObject("Point" + i, typeof(MeshRenderer)).transform;
            // Points sit at z 0 and 3, and the walker at z 2.1 lies between them.
            points[i].position = new Vector3(0f, 0f, 3f * i);
        }
        Game.Entity.LineWayPoints line = go.AddComponent<Game.Entity.LineWayPoints>();
        line.wayPointQueues = points;
        go.SetActive(true);
        List<int> visited = new List<int>();
        line.onCustomerVisitedPoint = (c, index) => visited.Add(index);
        Transform walker = new GameObject("fw.walker").transform;
        walker.position = new Vector3(0f, 0f, 2.1f);
        line.EnqueueCustomer(walker);
        // The queue, its points and the walker are all destroyed before the move, and a 0.02 step
        // must then report no visited point.
        foreach (Transform t in new[] { go.transform, points[0], points[1], walker })
        {
            UnityEngine.Object.Destroy(t.gameObject);
        }
        line.MoveCustomers(0.02f);
        Assert.Empty(visited);
    }

    [Fact]
    public void ASpinningObjectTurns()
    {
        GameObject spinner = new GameObject("fw.spinner");
        spinner.AddComponent<RotateObject>();
        Frames(0.3);
        float y = spinner.transform.eulerAngles.y;
        UnityEngine.Object.Destroy(spinner);
        // eulerAngles wraps to 0–360, so the range 5 to 355 accepts a turn of at least 5° in
        // either direction.
        Assert.InRange(y, 5f, 355f);
    }
}
