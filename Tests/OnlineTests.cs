using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PriroNix;
using PriroNix.Config;
using PriroNix.Inbox;
using PriroNix.Online.Inbox;
using UnityEngine;
using Xunit;

// OnlineManager's services against the server stand-in, through the framework's public calls, in the
// shared game: ADV.Online as the game's OnlineHandler set it up, with the endpoint that getProject gave.
[Collection("ServiceGame")]
public class OnlineTests
{
    private readonly ServiceGame game;

    public OnlineTests(ServiceGame inGame)
    {
        game = inGame;
    }

    /// <summary>Runs frames, and OnlineManager.Update (which OnlineHandler runs once a second) on each, until done.</summary>
    private static void Run(Func<bool> done)
    {
        ServiceGame.Run(() => { ADV.Online.Update(); return done(); });
    }

    private JToken Admin(string table, string json = null)
    {
        return JToken.Parse(game.Admin(table, json));
    }

    [Fact]
    public void TheEndpointComesFromGetProject()
    {
        Assert.Equal(game.ServerUrl + "/larabackend/api", AppConfig.Instance.GetTortadexEndpoint());
    }

    [Fact]
    public void ReferralLinkCountAndReset()
    {
        bool? ok = null;
        string userId = null;
        string[] links = null;
        ADV.Online.ServerGetReferralLink(string.Empty, (s, u, l) => { ok = s; userId = u; links = l; });
        Assert.Null(ok);
        Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.False(string.IsNullOrEmpty(userId));
        Assert.Equal(4, links.Length);

        // A friend installs through the first link, which carries the owner's shorten id.
        string shortenId = new Uri(links[0]).Segments[2].TrimEnd('/');
        int count = ReferralCount(userId, -1);
        Assert.True(UpdateReferral(shortenId, "friend-1"));
        Assert.False(UpdateReferral(shortenId, "friend-1"));
        Assert.False(UpdateReferral(shortenId, userId));
        Assert.Equal(count + 1, ReferralCount(userId, -1));

        ok = null;
        ADV.Online.ServerResetReferralCount(userId, s => ok = s);
        Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.Equal(0, ReferralCount(userId, -1));
        Assert.Equal(7, ReferralCount(userId, 7));

        // The same device keeps its user and links.
        string again = null;
        ADV.Online.ServerGetReferralLink(string.Empty, (s, u, l) => again = u);
        Run(() => again != null);
        Assert.Equal(userId, again);
    }

    private static bool UpdateReferral(string shortenId, string userId)
    {
        bool? ok = null;
        ADV.Online.ServerUpdateReferral(shortenId, userId, s => ok = s);
        Run(() => ok.HasValue);
        return ok.Value;
    }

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
    public void IAPConfigAndSubscriptionStatus()
    {
        // The game's own request (at its start or on a resume) answered first, with the server's own packs.
        Run(() => !game.Support.onlineHandler.retrievingIAPConfig);
        bool? ok = null;
        string config = null, original = game.Admin("iapconfig");
        try
        {
            Admin("iapconfig", "[{\"iapType\":\"IAPType1\",\"defaultId\":\"pack_a\",\"discountId\":\"pack_a_sale\",\"unityIapType\":\"Consumable\",\"amount\":55,\"isDiscount\":true,\"saleTag\":\"SALE\"}]");
            ADV.Online.ServerGetIAPConfig("1.0", "swrve-user", (s, c) => { ok = s; config = c; });
            Run(() => ok.HasValue);
        }
        finally
        {
            // The server's own packs again, for the game's next request.
            game.Admin("iapconfig", original);
        }
        Assert.True(ok);
        JToken pack = JArray.Parse(config)[0];
        Assert.Equal("pack_a", (string)pack["defaultId"]);
        Assert.Equal(55, (int)pack["amount"]);
        Assert.True((bool)pack["isDiscount"]);

        ok = null;
        string status = null;
        ADV.Online.ServerIAPSubscriptionStatus("iappack_nonrenewsub_02", (s, m) => { ok = s; status = m; });
        Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.Equal("not_subscribed", status);
    }

    [Fact]
    public void InboxSyncClaimAndDelete()
    {
        JToken seeded = Admin("inbox", "{\"title\":\"A gift\",\"message\":\"For you\",\"reward_1\":\"5,GEM\",\"reward_2\":\"300,MONEY\",\"target_device\":\"" + SystemInfo.deviceUniqueIdentifier + "\"}");
        int giftId = (int)seeded["info_id"];
        InboxManager inbox = ADV.Inbox;

        // A sync of the game's own (at its start or on a resume) may still be on its way: sync until the gift is in.
        Run(() =>
        {
            if (inbox.inboxItems.Any(i => i.info_id == giftId)) return true;
            inbox.SyncInbox();
            return false;
        });
        InboxItem welcome = inbox.inboxItems.First(i => i.info_id != giftId);
        Assert.Equal(100, welcome.gift.money);

        InboxGift gift = inbox.Claim(giftId);
        Assert.Equal(5, gift.gem);
        Assert.Equal(300, gift.money);
        inbox.Delete(welcome.info_id);

        // The next sync sends what is still pending, then fetches the server's list.
        List<InboxItem> before = inbox.inboxItems;
        inbox.SyncInbox();
        Run(() => inbox.inboxItems != before);
        Assert.Equal(new[] { giftId }, inbox.inboxItems.Select(i => i.info_id).ToArray());
        Assert.True(inbox.inboxItems[0].is_claimed);
        Assert.False(inbox.inboxItems[0].is_read);
    }

    [Fact]
    public void PromoCodeClaims()
    {
        Admin("promo", "{\"promocode\":\"ONLYONE\",\"limit\":1,\"reward\":\"1,GEM\"}");

        Assert.Equal(ClaimPromoCodeResponseCode.Success, ClaimPromoCode("player-1", "WELCOME"));
        Assert.Equal(ClaimPromoCodeResponseCode.AlreadyClaimed, ClaimPromoCode("player-1", "WELCOME"));
        Assert.Equal(ClaimPromoCodeResponseCode.InvalidPromoCode, ClaimPromoCode("player-1", "NOSUCHCODE"));
        Assert.Equal(ClaimPromoCodeResponseCode.PromoCodeEmpty, ClaimPromoCode("player-1", string.Empty));
        Assert.Equal(ClaimPromoCodeResponseCode.UserIdEmpty, ClaimPromoCode(string.Empty, "WELCOME"));
        Assert.Equal(ClaimPromoCodeResponseCode.Success, ClaimPromoCode("player-1", "ONLYONE"));
        Assert.Equal(ClaimPromoCodeResponseCode.ReachedLimit, ClaimPromoCode("player-2", "ONLYONE"));
    }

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
    public void LeaderboardUpdateThenGet()
    {
        UpdateLeaderboard("fb-ann", "ID", 500, "Ann");
        UpdateLeaderboard("fb-bob", "US", 1000, "Bob");

        bool? ok = null;
        List<LeaderboardItem> global = null, region = null, friend = null;
        ADV.Online.ServerGetLeaderboard("fb-ann", "ID", 10, (s, g, r, f) => { ok = s; global = g; region = r; friend = f; });
        Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.Equal(new[] { "Bob", "Ann" }, global.Select(e => e.display_name).ToArray());
        Assert.Equal(new[] { 1, 2 }, global.Select(e => e.ranking).ToArray());
        Assert.Equal(new[] { "fb-ann" }, region.Select(e => e.facebook_id).ToArray());
        Assert.Equal(500, friend.Single().score);
    }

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
        string first = Upload("{\"money\":1}", "1 money");
        string second = Upload("{\"money\":2}", "2 money");
        Assert.NotEqual(first, second);

        Assert.Equal(second, AWS(done => ADV.Online.ListVersions("fb-cloud", 5, done)));
        Assert.Equal("{\"money\":2}", AWS(done => ADV.Online.DownloadCloudSave("fb-cloud", string.Empty, done)));
        Assert.Equal("{\"money\":1}", AWS(done => ADV.Online.DownloadCloudSave("fb-cloud", first, done)));

        bool? ok = null;
        List<CloudSaveItem> list = null;
        ADV.Online.ServerGetCloudList("fb-cloud", (s, l) => { ok = s; list = l; });
        Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.Equal(new[] { "2 money", "1 money" }, list.Select(i => i.data).ToArray());
        Assert.Equal(new[] { second, first }, list.Select(i => i.version_id).ToArray());
    }

    private static string Upload(string data, string preview)
    {
        return AWS(done => ADV.Online.UploadCloudSave(data, preview, "fb-cloud", done));
    }

    /// <summary>A cloud save call: its result, which OnlineManager.Update answers once the server has.</summary>
    private static string AWS(Action<PriroNix.Online.OnAWSRequestFinished> call)
    {
        bool? ok = null;
        string result = null;
        call((s, r) => { ok = s; result = r; });
        Run(() => ok.HasValue);
        Assert.True(ok);
        return result;
    }

    [Fact]
    public void GDPRUpdatesAreKeptByTheServer()
    {
        bool? analytics = null, facebook = null;
        ADV.Online.ServerUpdateGDPRAnalytics(false, "swrve-gdpr", "null", s => analytics = s);
        ADV.Online.ServerUpdateGDPRFacebook(true, "fb-gdpr", s => facebook = s);
        Run(() => analytics.HasValue && facebook.HasValue);
        Assert.True(analytics);
        Assert.True(facebook);

        JToken gdpr = Admin("gdpr");
        Assert.False((bool)gdpr["analytics"]["swrve-gdpr"]["analytics_enabled"]);
        Assert.True((bool)gdpr["facebook"]["fb-gdpr"]["facebook_enabled"]);
    }

    [Fact]
    public void ServerTimeDailyEventAndErrorLog()
    {
        long time = 0;
        ADV.Online.ServerGetTime((s, t) => time = s ? t : -1);
        Run(() => time != 0);
        Assert.InRange(time, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);

        DailyEventItem daily = GetDailyEvent();
        int status = -1;
        ADV.Online.ServerUpdateDailyEvent(daily.eventId, 42, "swrve-user", (s, id, code) => status = s ? code : -2);
        Run(() => status != -1);
        Assert.Equal(0, status);
        Assert.Equal(42, GetDailyEvent().val);

        bool? ok = null;
        ADV.Online.ServerLogError("fb-log", "1.0", "NullReferenceException", "at Main.Update()", (s, m) => ok = s);
        Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.Contains(Admin("errors"), e => (string)e["error_name"] == "NullReferenceException");
    }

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
        string finished = null;
        ADV.Online.ShowWebView("https://survey.example/poll", null, (view, code, url) => finished = url,
            (view, message) => { if (message.Path == "done-survey") ADV.Online.CloseWebView(); });
        UniWebView webView = UniWebView.Last;
        Assert.True(webView.IsShowing);
        Run(() => finished != null);
        Assert.Equal("https://survey.example/poll", finished);

        webView.SendMessageFromPage("uniwebview://done-survey");
        Assert.False(webView.IsShowing);
    }

    [Fact]
    public void NoServerAnswersFailure()
    {
        string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + ServiceGame.FreePort());
        try
        {
            bool? time = null, inbox = null, download = null;
            int inboxId = 0;
            ADV.Online.ServerGetTime((s, t) => time = s);
            ADV.Online.ServerUpdateInbox(9, 2, (s, id, action) => { inbox = s; inboxId = id; });
            ADV.Online.DownloadCloudSave("fb-cloud", string.Empty, (s, r) => download = s);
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
