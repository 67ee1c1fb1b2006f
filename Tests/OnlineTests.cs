/*
 * Checks the server calls of ADV.Online against the server of the shared ServiceGame. Each test
 * starts a request with a callback that fills a nullable local, pumps frames through Run until the
 * callback has run, and only then asserts. Run also calls ADV.Online.Update on every pass, because
 * that call delivers the answers. Some tests seed or read the server through game.Admin. Tests
 * that change what the server or the game holds put it back in a finally block, because the game
 * and the server outlive each test in the ServiceGame collection. Small helpers wrap the same
 * request-then-wait pattern for referral counts, subscription status, promo codes, leaderboards,
 * cloud saves and daily events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Game;
using Newtonsoft.Json.Linq;
using PriroNix;
using PriroNix.Config;
using PriroNix.Inbox;
using PriroNix.Online.Inbox;
using PriroNix.Transaction;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// OnlineManager's services against the server stand-in, through the framework's public calls, in the
// shared game: ADV.Online as the game's OnlineHandler set it up, with the endpoint that getProject gave.
[Collection("ServiceGame")]
public class OnlineTests
{
    /// <summary>
    /// The single ServiceGame that xUnit's collection fixture hands to every test class in the
    /// collection; scene, save and server state carry over from test to test.
    /// </summary>
    private readonly ServiceGame game;

    public OnlineTests(ServiceGame inGame)
    {
        game = inGame;
    }

    /// <summary>Runs frames, and OnlineManager.Update (which OnlineHandler runs once a second) on each, until done.</summary>
    private static void Run(Func<bool> done)
    {
        // Update runs before done on each pass, so an answer that Update delivers is seen in the
        // same pass. ServiceGame.Run fails the test if done is still false after its limit, which
        // is 10 s by default.
        ServiceGame.Run(() => { ADV.Online.Update(); return done(); });
    }

    /// <summary>
    /// Parses the admin answer as JSON. Without json it is the table as the server holds it; with
    /// json it is the server's answer to the seeded row, such as the new inbox item's info_id.
    /// </summary>
    private JToken Admin(string table, string json = null)
    {
        return JToken.Parse(game.Admin(table, json));
    }

    [Fact]
    public void TheEndpointComesFromGetProject()
    {
        // The port is chosen anew at each run, so only an endpoint built from the address the game
        // actually reached at start can equal this server URL plus /larabackend/api.
        Assert.Equal(game.ServerUrl + "/larabackend/api", AppConfig.Instance.GetTortadexEndpoint());
    }

    [Fact]
    public void ReferralLinkCountAndReset()
    {
        // Stays null until the callback runs, so the wait can tell a pending request from one that
        // was answered with false.
        bool? ok = null;
        string userId = null;
        string[] links = null;
        ADV.Online.ServerGetReferralLink(string.Empty, (s, u, l) => { ok = s; userId = u; links = l; });
        // The answer is not given during the call itself; the callback runs only once frames are
        // pumped.
        Assert.Null(ok);
        Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.False(string.IsNullOrEmpty(userId));
        Assert.Equal(4, links.Length);

        // A friend installs through the first link, which carries the owner's shorten id: the friend's
        // OnlineHandler sends the referral ids that the install's conversion data saved.
        string shortenId = new Uri(links[0]).Segments[2].TrimEnd('/');
        // Taken before the friend's update, so the wait below looks for exactly one more referral,
        // whatever earlier runs left on the server. Both reads pass the same -1 override.
        int count = ReferralCount(userId, -1);
        ReferralData referral = game.Main.userData.referralData;
        string own = referral.userId;
        try
        {
            // The friend is played by swapping the shared referral user id for the update call.
            // The finally block restores the owner's id, which the reset and the repeated link
            // request below use.
            referral.userId = "friend-1";
            game.Main.userData.SetReferralIds(shortenId);
            game.Support.onlineHandler.ServerUpdateReferral();
            // Each pass of this wait runs a full count request with its own inner wait, so the
            // loop keeps polling the server until the count has grown by one.
            Run(() => ReferralCount(userId, -1) == count + 1);
        }
        finally
        {
            referral.userId = own;
        }

        // Reset to null, so the wait after the reset request cannot end at once on the earlier
        // answer.
        ok = null;
        ADV.Online.ServerResetReferralCount(userId, s => ok = s);
        Run(() => ok.HasValue);
        Assert.True(ok);

        // The same device keeps its user and links.
        string again = null;
        ADV.Online.ServerGetReferralLink(string.Empty, (s, u, l) => again = u);
        // The callback ignores the status and the links; only a non-null user id ends the wait,
        // and the assert then compares it with the first answer.
        Run(() => again != null);
        Assert.Equal(userId, again);
    }

    /// <summary>
    /// Asks for one user's referral count and waits for it. A failed answer fails the calling test
    /// through the assert, so the -1 that count starts with is never returned.
    /// </summary>
    private static int ReferralCount(string userId, int overrideCount)
    {
        bool? ok = null;
        int count = -1;
        ADV.Online.ServerGetReferralCount(userId, overrideCount, (s, c) => { ok = s; count = c; });
        Run(() => ok.HasValue);
        Assert.True(ok);
        return count;
    }

    [Fact]
    public void IAPConfigComesAsTheServerSendsIt()
    {
        // The game's own request (at its start or on a resume) answered first, with the server's own packs.
        Run(() => !game.Support.onlineHandler.retrievingIAPConfig);
        bool? ok = null;
        // original holds the server's packs as raw JSON, so the finally block can seed them back
        // unchanged for the game's next request.
        string config = null, original = game.Admin("iapconfig");
        try
        {
            // This one pack replaces the server's list, and the request follows at once, so the
            // answer must hold exactly this pack.
            Admin("iapconfig", "[{\"iapType\":\"IAPType1\",\"defaultId\":\"pack_a\",\"discountId\":\"pack_a_sale\",\"unityIapType\":\"Consumable\",\"amount\":55,\"isDiscount\":true,\"saleTag\":\"SALE\"}]");
            // The version and user arguments are fixed strings. The checks below only compare
            // fields of the returned config text with the seeded pack.
            ADV.Online.ServerGetIAPConfig("1.0", "swrve-user", (s, c) => { ok = s; config = c; });
            Run(() => ok.HasValue);
        }
        finally
        {
            // The server's own packs again, for the game's next request.
            game.Admin("iapconfig", original);
        }
        // The asserts run after the restore, on the text captured in the callback, so a failing
        // check cannot leave the seeded pack on the server.
        Assert.True(ok);
        // config is the JSON array as the server sent it; its first element is the seeded pack,
        // with amount 55 and isDiscount true.
        JToken pack = JArray.Parse(config)[0];
        Assert.Equal("pack_a", (string)pack["defaultId"]);
        Assert.Equal(55, (int)pack["amount"]);
        Assert.True((bool)pack["isDiscount"]);
    }

    [Fact]
    public void IAPReceiptOfASubscriptionIsSentAndItsStatusAnswered()
    {
        // A paid subscription, confirmed at the store as IAPHandler confirms a purchase.
        const string subscription = "iappack_nonrenewsub_02";
        // Waits for an initialized IAPManager with no purchase in progress, so the purchase
        // started below is the one whose transaction the first callback receives.
        ServiceGame.Run(() => IAPManager.Instance.IsInitialized() && !IAPManager.Instance.processingIAP);
        IAPTransaction paid = null;
        // PayNextPurchases is static. While it is set, purchases are paid instead of cancelled, so
        // the finally block turns it off again for the other tests in the collection.
        StandInStore.PayNextPurchases = true;
        try
        {
            // Only the first callback is observed, and it receives the paid transaction; the other
            // three handlers are left empty.
            IAPManager.Instance.PurchaseIAP(subscription, t => paid = t, (id, r) => { }, id => { }, (valid, id, receipt, code) => { });
            ServiceGame.Run(() => paid != null);
        }
        finally
        {
            StandInStore.PayNextPurchases = false;
        }
        // The receipt of the paid subscription, taken as a pending purchase is confirmed. Its
        // interval is set to one month before it goes to the server.
        IAPReceiptWrapper receipt = IAPManager.Instance.ConfirmPendingPurchase(subscription);
        receipt.intervalValue = 1;
        receipt.intervalUnit = "month";

        // OnlineHandler sends its receipt; the status that the server then holds comes back to the callback.
        game.Support.onlineHandler.ServerUpdateIAPReceipt(receipt);
        // Each pass asks the server for the status again, so the wait ends once the receipt sent
        // above has been stored and the server reports the subscription as active.
        Run(() => SubscriptionStatus(subscription) == "active");
    }

    /// <summary>
    /// Asks for one product's subscription status and returns the message text that the callback
    /// receives; a failed request fails the test through the assert.
    /// </summary>
    private static string SubscriptionStatus(string productId)
    {
        bool? ok = null;
        string status = null;
        ADV.Online.ServerIAPSubscriptionStatus(productId, (s, m) => { ok = s; status = m; });
        Run(() => ok.HasValue);
        Assert.True(ok);
        return status;
    }

    [Fact]
    public void InboxSyncClaimAndDelete()
    {
        // The row targets this device's unique identifier, so this game's own inbox sync receives
        // it. reward_1 and reward_2 hold the 5 gems and the 300 money that the claim below gives.
        JToken seeded = Admin("inbox", "{\"title\":\"A gift\",\"message\":\"For you\",\"reward_1\":\"5,GEM\",\"reward_2\":\"300,MONEY\",\"target_device\":\"" + SystemInfo.deviceUniqueIdentifier + "\"}");
        int giftId = (int)seeded["info_id"];
        InboxManager inbox = ADV.Inbox;

        // A sync of the game's own (at its start or on a resume) may still be on its way: sync until the gift is in.
        Run(() =>
        {
            // A new sync starts only while the gift is still missing, so the loop keeps asking the
            // server until the gift is in.
            if (inbox.inboxItems.Any(i => i.info_id == giftId)) return true;
            inbox.SyncInbox();
            return false;
        });
        // The item that is not the gift is the one the inbox already held at start, when
        // ServiceGame waited for a non-empty inbox; its gift carries 100 money.
        InboxItem welcome = inbox.inboxItems.First(i => i.info_id != giftId);
        Assert.Equal(100, welcome.gift.money);

        // Claim gives the seeded rewards: 5 gems and 300 money.
        InboxGift gift = inbox.Claim(giftId);
        Assert.Equal(5, gift.gem);
        Assert.Equal(300, gift.money);
        // ClaimAll right after finds no gems left to give, so the gift is not claimed a second
        // time.
        Assert.Equal(0, inbox.ClaimAll().gem);
        // Deleted only on the device for now; the sync below sends this deletion together with the
        // claim.
        inbox.Delete(welcome.info_id);

        // The next sync sends what is still pending, then fetches the server's list.
        List<InboxItem> before = inbox.inboxItems;
        // The wait compares list references: it ends when the sync assigns a new list, not when
        // items change inside the old one.
        inbox.SyncInbox();
        Run(() => inbox.inboxItems != before);
        // After the sync only the gift is left, so the server has taken the deletion, and it kept
        // the claim.
        Assert.Equal(new[] { giftId }, inbox.inboxItems.Select(i => i.info_id).ToArray());
        Assert.True(inbox.inboxItems[0].is_claimed);
        // A claimed item is not a read item; is_read stays false until ReadAll.
        Assert.False(inbox.inboxItems[0].is_read);
        inbox.ReadAll();
        // Single also proves that ReadAll kept exactly the one item.
        Assert.True(Assert.Single(inbox.inboxItems).is_read);
    }

    [Fact]
    public void PromoCodeClaims()
    {
        // A claim the server refuses is still an answered request, with the server's code.
        Assert.Equal(ClaimPromoCodeResponseCode.Success, ClaimPromoCode("player-1", "WELCOME"));
        // ServiceGame starts the server once per test process, so the first claim above is the
        // first one for this player and code, as long as no other test claims it.
        Assert.Equal(ClaimPromoCodeResponseCode.AlreadyClaimed, ClaimPromoCode("player-1", "WELCOME"));
    }

    /// <summary>
    /// Returns the server's code as ClaimPromoCodeResponseCode. ok is asserted true even for a
    /// refused claim, because a refusal is still an answered request.
    /// </summary>
    private static ClaimPromoCodeResponseCode ClaimPromoCode(string userId, string code)
    {
        bool? ok = null;
        int result = -1;
        ADV.Online.ServerClaimPromoCode(userId, code, (s, c) => { ok = s; result = c; });
        Run(() => ok.HasValue);
        Assert.True(ok);
        return (ClaimPromoCodeResponseCode)result;
    }

    [Fact]
    public void LeaderboardScoreIsSentWithTheFacebookIdAndTheListsAreKept()
    {
        // Bob's score is put on the server directly, so the global list must also hold a player
        // other than the one logged in.
        UpdateLeaderboard("fb-bob", "GB", 1000, "Bob");

        // Logged in, OnlineHandler sends the score with the player's Facebook id, country and name,
        // and keeps the three lists that come back.
        OnlineHandler online = game.Support.onlineHandler;
        // The shared FBHandler. It is logged out again in the finally block, so the other tests do
        // not inherit the login.
        FBHandler fb = game.Support.fbHandler;
        fb.Login();
        // Waits for the profile's last name as well as the login itself, because the full name
        // sent with the score comes from the profile.
        Run(() => fb.IsLoggedIn() && fb.profile.lastName == FacebookStandIn.LastName);
        try
        {
            // Only the score is passed; the handler adds the Facebook id, the country and the name
            // itself, as the checks on own show.
            online.ServerUpdateLeaderboard(500);
            // Each pass sends a new leaderboard request through Leaderboard, so the wait polls
            // until the server lists the player's Facebook id.
            Run(() => Leaderboard(online).Any(e => e.facebook_id == FacebookStandIn.UserId));
            LeaderboardItem own = online.globalLeaderboard.Single(e => e.facebook_id == FacebookStandIn.UserId);
            // Compared as one object array, so a failure shows all three fields at once; the score
            // comes back as the double 500.0.
            Assert.Equal(new object[] { 500.0, AndroidDevice.CountryCode, fb.GetUserFullName() }, new object[] { own.score, own.country, own.display_name });
            Assert.Contains(online.globalLeaderboard, e => e.display_name == "Bob");
            Assert.Contains(online.regionLeaderboard, e => e.facebook_id == own.facebook_id);
            Assert.Contains(online.friendLeaderboard, e => e.facebook_id == own.facebook_id);
        }
        finally
        {
            fb.Logout();
        }

        // Logged out, it sends no Facebook id: no board of the player's own.
        Leaderboard(online);
        // The request after the logout replaced all three lists, and with no Facebook id the
        // friend list comes back empty.
        Assert.Empty(online.friendLeaderboard);
    }

    /// <summary>OnlineHandler's leaderboard request, once answered: the global list that it keeps.</summary>
    private static List<LeaderboardItem> Leaderboard(OnlineHandler online)
    {
        // Cleared first, so the wait ends only once this request's answer has been stored, not on
        // a list left over from before.
        online.globalLeaderboard = null;
        online.ServerGetLeaderboard(10);
        Run(() => online.globalLeaderboard != null);
        return online.globalLeaderboard;
    }

    /// <summary>
    /// Sends a score straight through ADV.Online, bypassing OnlineHandler, and checks that the
    /// server echoes the same score back.
    /// </summary>
    private static void UpdateLeaderboard(string userId, string country, double score, string name)
    {
        bool? ok = null;
        double keptScore = 0;
        ADV.Online.ServerUpdateLeaderboard(userId, country, score, name, (s, sc, n) => { ok = s; keptScore = sc; });
        Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.Equal(score, keptScore);
    }

    [Fact]
    public void CloudSaveUploadThenDownload()
    {
        // Two uploads to the same account must give two different version ids, and the second
        // becomes the latest.
        string first = Upload("{\"money\":1}", "1 money");
        string second = Upload("{\"money\":2}", "2 money");
        Assert.NotEqual(first, second);

        // The version list with a limit of 5 answers here with the second upload's id, the newest
        // one.
        Assert.Equal(second, AWS(done => ADV.Online.ListVersions("fb-cloud", 5, done)));
        // An empty version id downloads the latest save; the first upload's id downloads that
        // older version.
        Assert.Equal("{\"money\":2}", AWS(done => ADV.Online.DownloadCloudSave("fb-cloud", string.Empty, done)));
        Assert.Equal("{\"money\":1}", AWS(done => ADV.Online.DownloadCloudSave("fb-cloud", first, done)));

        bool? ok = null;
        List<CloudSaveItem> list = null;
        ADV.Online.ServerGetCloudList("fb-cloud", (s, l) => { ok = s; list = l; });
        Run(() => ok.HasValue);
        Assert.True(ok);
        // The list comes newest first, each item carrying its preview text as data along with its
        // version id.
        Assert.Equal(new[] { "2 money", "1 money" }, list.Select(i => i.data).ToArray());
        Assert.Equal(new[] { second, first }, list.Select(i => i.version_id).ToArray());
    }

    /// <summary>
    /// Uploads under the fb-cloud account and returns the result, which the test then uses as the
    /// new version id.
    /// </summary>
    private static string Upload(string data, string preview)
    {
        return AWS(done => ADV.Online.UploadCloudSave(data, preview, "fb-cloud", done));
    }

    /// <summary>A cloud save call: its result, which OnlineManager.Update answers once the server has.</summary>
    private static string AWS(Action<PriroNix.Online.OnAWSRequestFinished> call)
    {
        // ok and result are set together by the callback. The result is returned only after the
        // assert has found ok true.
        bool? ok = null;
        string result = null;
        // call must start the request with the given callback; Run then pumps frames and Update
        // until the answer is delivered.
        call((s, r) => { ok = s; result = r; });
        Run(() => ok.HasValue);
        Assert.True(ok);
        return result;
    }

    [Fact]
    public void GDPRUpdatesAreAnswered()
    {
        // Both requests are started before the wait, so one wait covers both answers.
        bool? analytics = null, facebook = null;
        ADV.Online.ServerUpdateGDPRAnalytics(false, "swrve-gdpr", "null", s => analytics = s);
        ADV.Online.ServerUpdateGDPRFacebook(true, "fb-gdpr", s => facebook = s);
        Run(() => analytics.HasValue && facebook.HasValue);
        Assert.True(analytics);
        Assert.True(facebook);
    }

    [Fact]
    public void ServerTimeDailyEventAndErrorLog()
    {
        // time stays 0 while pending. The callback sets -1 on failure, so a failed request also
        // ends the wait and then fails the range check.
        long time = 0;
        ADV.Online.ServerGetTime((s, t) => time = s ? t : -1);
        Run(() => time != 0);
        // The server's clock must lie within 60 s of this machine's clock on either side.
        Assert.InRange(time, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);

        DailyEventItem daily = GetDailyEvent();
        int status = -1;
        // status stays -1 while pending and becomes -2 on failure; otherwise it holds the server's
        // code, which must be 0.
        ADV.Online.ServerUpdateDailyEvent(daily.eventId, 42, "swrve-user", (s, id, code) => status = s ? code : -2);
        Run(() => status != -1);
        Assert.Equal(0, status);
        // A fresh read shows the 42 sent above, so the update was stored on the server.
        Assert.Equal(42, GetDailyEvent().val);

        bool? ok = null;
        // The error goes to the server's errors table, which the assert reads back through the
        // admin side.
        ADV.Online.ServerLogError("fb-log", "1.0", "NullReferenceException", "at Main.Update()", (s, m) => ok = s);
        Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.Contains(Admin("errors"), e => (string)e["error_name"] == "NullReferenceException");
    }

    /// <summary>
    /// Reads the daily event for a fixed version, user and language, and fails the test if the
    /// request fails.
    /// </summary>
    private static DailyEventItem GetDailyEvent()
    {
        bool? ok = null;
        DailyEventItem item = null;
        ADV.Online.ServerGetDailyEvent("1.0", "swrve-user", "ENG", (s, d) => { ok = s; item = d; });
        Run(() => ok.HasValue);
        Assert.True(ok);
        return item;
    }

    [Fact]
    public void WebViewOpensAndCloses()
    {
        // Set by the page-finished callback to the URL it reports; null until then.
        string finished = null;
        ADV.Online.ShowWebView("https://survey.example/poll", null, (view, code, url) => finished = url,
            (view, message) => { if (message.Path == "done-survey") ADV.Online.CloseWebView(); });
        // The view to inspect, taken from UniWebView.Last right after ShowWebView; it must be
        // showing straight away.
        UniWebView webView = UniWebView.Last;
        Assert.True(webView.IsShowing);
        // The page-finished callback only comes through frames, so it is waited for with Run.
        Run(() => finished != null);
        Assert.Equal("https://survey.example/poll", finished);

        // The message handler closes the view within this call, with no frames in between, as the
        // next assert shows.
        webView.SendMessageFromPage("uniwebview://done-survey");
        Assert.False(webView.IsShowing);
    }

    [Fact]
    public void NoServerAnswersFailure()
    {
        // The URL is kept so the finally block can restore it; the other tests in the shared game
        // need the live server.
        string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        // FreePort gives a port that was free a moment ago, and nothing is started on it, so the
        // requests reach no server.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + ServiceGame.FreePort());
        try
        {
            bool? time = null, inbox = null, download = null;
            int inboxId = 0;
            ADV.Online.ServerGetTime((s, t) => time = s);
            // The inbox callback gets back the id 9 that was passed in even on failure, and the
            // assert on inboxId checks this.
            ADV.Online.ServerUpdateInbox(9, 2, (s, id, action) => { inbox = s; inboxId = id; });
            ADV.Online.DownloadCloudSave("fb-cloud", string.Empty, (s, r) => download = s);
            // Even a request that fails at once answers only through frames, never during the
            // call.
            Assert.Null(time);
            Run(() => time.HasValue && inbox.HasValue && download.HasValue);
            Assert.False(time);
            Assert.False(inbox);
            Assert.Equal(9, inboxId);
            Assert.False(download);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
        }
    }
}
