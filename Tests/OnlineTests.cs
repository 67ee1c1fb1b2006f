using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using PriroNix;
using PriroNix.Config;
using PriroNix.Inbox;
using PriroNix.Online.Inbox;
using UnityEngine;
using Xunit;

/// <summary>
/// The server stand-in on a free port, and the framework booted against it as Main boots it:
/// AppManager asks getProject for the endpoint, then OnlineHandler's Init hands it to OnlineManager.
/// </summary>
public class OnlineFixture : IDisposable
{
    public readonly Backend.Server Server;
    public readonly string ServerUrl;
    private static readonly HttpClient http = new HttpClient();

    public OnlineFixture()
    {
        int port = FreePort();
        Server = new Backend.Server(port);
        Server.Start();
        ServerUrl = "http://127.0.0.1:" + port;
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", ServerUrl);
        if (Environment.GetEnvironmentVariable("GAME_DATA_DIR") == null)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "online-tests-" + Guid.NewGuid().ToString("N")));
        }

        bool booted = false;
        AppManager.Instance.Init(() => booted = true, new GameObject("Canvas").transform);
        Run(() => booted);
        AppManager.Instance.BootUp();
        ADV.Online.Init(new GameObject("Main"), "tortadex-www", "prironix/cloudsave", AppConfig.Instance.GetTortadexEndpoint(), 10f, 29);
    }

    public void Dispose()
    {
        Server.Dispose();
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Runs frames (and OnlineManager.Update, as OnlineHandler does) until done, for at most 10 s.</summary>
    public static void Run(Func<bool> done)
    {
        DateTime limit = DateTime.UtcNow.AddSeconds(10);
        while (!done() && DateTime.UtcNow < limit)
        {
            Engine.RunFrame();
            ADV.Online.Update();
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(done(), "no answer in 10 s");
    }

    /// <summary>The server's admin side: what a test seeds, and what it reads back.</summary>
    public JToken Admin(string table, string json = null)
    {
        string url = ServerUrl + "/admin/" + table;
        HttpResponseMessage response = json == null
            ? http.GetAsync(url).Result
            : http.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).Result;
        response.EnsureSuccessStatusCode();
        return JToken.Parse(response.Content.ReadAsStringAsync().Result);
    }
}

// OnlineManager's services against the server stand-in, through the framework's public calls.
public class OnlineTests : IClassFixture<OnlineFixture>
{
    private readonly OnlineFixture fixture;

    public OnlineTests(OnlineFixture inFixture)
    {
        fixture = inFixture;
    }

    [Fact]
    public void TheEndpointComesFromGetProject()
    {
        Assert.Equal(fixture.ServerUrl + "/larabackend/api", AppConfig.Instance.GetTortadexEndpoint());
    }

    [Fact]
    public void ReferralLinkCountAndReset()
    {
        bool? ok = null;
        string userId = null;
        string[] links = null;
        ADV.Online.ServerGetReferralLink(string.Empty, (s, u, l) => { ok = s; userId = u; links = l; });
        Assert.Null(ok);
        OnlineFixture.Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.False(string.IsNullOrEmpty(userId));
        Assert.Equal(4, links.Length);

        // A friend installs through the first link, which carries the owner's shorten id.
        string shortenId = new Uri(links[0]).Segments[2].TrimEnd('/');
        Assert.True(UpdateReferral(shortenId, "friend-1"));
        Assert.False(UpdateReferral(shortenId, "friend-1"));
        Assert.False(UpdateReferral(shortenId, userId));
        Assert.Equal(1, ReferralCount(userId, -1));

        ok = null;
        ADV.Online.ServerResetReferralCount(userId, s => ok = s);
        OnlineFixture.Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.Equal(0, ReferralCount(userId, -1));
        Assert.Equal(7, ReferralCount(userId, 7));

        // The same device keeps its user and links.
        string again = null;
        ADV.Online.ServerGetReferralLink(string.Empty, (s, u, l) => again = u);
        OnlineFixture.Run(() => again != null);
        Assert.Equal(userId, again);
    }

    private static bool UpdateReferral(string shortenId, string userId)
    {
        bool? ok = null;
        ADV.Online.ServerUpdateReferral(shortenId, userId, s => ok = s);
        OnlineFixture.Run(() => ok.HasValue);
        return ok.Value;
    }

    private static int ReferralCount(string userId, int overrideCount)
    {
        bool? ok = null;
        int count = -1;
        ADV.Online.ServerGetReferralCount(userId, overrideCount, (s, c) => { ok = s; count = c; });
        OnlineFixture.Run(() => ok.HasValue);
        Assert.True(ok);
        return count;
    }

    [Fact]
    public void IAPConfigAndSubscriptionStatus()
    {
        fixture.Admin("iapconfig", "[{\"iapType\":\"IAPType1\",\"defaultId\":\"pack_a\",\"discountId\":\"pack_a_sale\",\"unityIapType\":\"Consumable\",\"amount\":55,\"isDiscount\":true,\"saleTag\":\"SALE\"}]");

        bool? ok = null;
        string config = null;
        ADV.Online.ServerGetIAPConfig("1.0", "swrve-user", (s, c) => { ok = s; config = c; });
        OnlineFixture.Run(() => ok.HasValue);
        Assert.True(ok);
        JToken pack = JArray.Parse(config)[0];
        Assert.Equal("pack_a", (string)pack["defaultId"]);
        Assert.Equal(55, (int)pack["amount"]);
        Assert.True((bool)pack["isDiscount"]);

        ok = null;
        string status = null;
        ADV.Online.ServerIAPSubscriptionStatus("iappack_nonrenewsub_02", (s, m) => { ok = s; status = m; });
        OnlineFixture.Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.Equal("not_subscribed", status);
    }

    [Fact]
    public void InboxSyncClaimAndDelete()
    {
        JToken seeded = fixture.Admin("inbox", "{\"title\":\"A gift\",\"message\":\"For you\",\"reward_1\":\"5,GEM\",\"reward_2\":\"300,MONEY\",\"target_device\":\"" + SystemInfo.deviceUniqueIdentifier + "\"}");
        int giftId = (int)seeded["info_id"];
        InboxManager inbox = ADV.Inbox;

        inbox.SyncInbox();
        OnlineFixture.Run(() => inbox.inboxItems != null && inbox.inboxItems.Any(i => i.info_id == giftId));
        InboxItem welcome = inbox.inboxItems.First(i => i.info_id != giftId);
        Assert.Equal(100, welcome.gift.money);

        InboxGift gift = inbox.Claim(giftId);
        Assert.Equal(5, gift.gem);
        Assert.Equal(300, gift.money);
        inbox.Delete(welcome.info_id);

        // The next sync sends what is still pending, then fetches the server's list.
        List<InboxItem> before = inbox.inboxItems;
        inbox.SyncInbox();
        OnlineFixture.Run(() => inbox.inboxItems != before);
        Assert.Equal(new[] { giftId }, inbox.inboxItems.Select(i => i.info_id).ToArray());
        Assert.True(inbox.inboxItems[0].is_claimed);
        Assert.False(inbox.inboxItems[0].is_read);
    }

    [Fact]
    public void PromoCodeClaims()
    {
        fixture.Admin("promo", "{\"promocode\":\"ONLYONE\",\"limit\":1,\"reward\":\"1,GEM\"}");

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
        OnlineFixture.Run(() => ok.HasValue);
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
        OnlineFixture.Run(() => ok.HasValue);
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
        OnlineFixture.Run(() => ok.HasValue);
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
        OnlineFixture.Run(() => ok.HasValue);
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
        OnlineFixture.Run(() => ok.HasValue);
        Assert.True(ok);
        return result;
    }

    [Fact]
    public void GDPRUpdatesAreKeptByTheServer()
    {
        bool? analytics = null, facebook = null;
        ADV.Online.ServerUpdateGDPRAnalytics(false, "swrve-gdpr", "null", s => analytics = s);
        ADV.Online.ServerUpdateGDPRFacebook(true, "fb-gdpr", s => facebook = s);
        OnlineFixture.Run(() => analytics.HasValue && facebook.HasValue);
        Assert.True(analytics);
        Assert.True(facebook);

        JToken gdpr = fixture.Admin("gdpr");
        Assert.False((bool)gdpr["analytics"]["swrve-gdpr"]["analytics_enabled"]);
        Assert.True((bool)gdpr["facebook"]["fb-gdpr"]["facebook_enabled"]);
    }

    [Fact]
    public void ServerTimeDailyEventAndErrorLog()
    {
        long time = 0;
        ADV.Online.ServerGetTime((s, t) => time = s ? t : -1);
        OnlineFixture.Run(() => time != 0);
        Assert.InRange(time, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);

        DailyEventItem daily = GetDailyEvent();
        int status = -1;
        ADV.Online.ServerUpdateDailyEvent(daily.eventId, 42, "swrve-user", (s, id, code) => status = s ? code : -2);
        OnlineFixture.Run(() => status != -1);
        Assert.Equal(0, status);
        Assert.Equal(42, GetDailyEvent().val);

        bool? ok = null;
        ADV.Online.ServerLogError("fb-log", "1.0", "NullReferenceException", "at Main.Update()", (s, m) => ok = s);
        OnlineFixture.Run(() => ok.HasValue);
        Assert.True(ok);
        Assert.Contains(fixture.Admin("errors"), e => (string)e["error_name"] == "NullReferenceException");
    }

    private static DailyEventItem GetDailyEvent()
    {
        bool? ok = null;
        DailyEventItem item = null;
        ADV.Online.ServerGetDailyEvent("1.0", "swrve-user", "ENG", (s, d) => { ok = s; item = d; });
        OnlineFixture.Run(() => ok.HasValue);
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
        OnlineFixture.Run(() => finished != null);
        Assert.Equal("https://survey.example/poll", finished);

        webView.SendMessageFromPage("uniwebview://done-survey");
        Assert.False(webView.IsShowing);
    }

    [Fact]
    public void NoServerAnswersFailure()
    {
        string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + OnlineFixture.FreePort());
        try
        {
            bool? time = null, inbox = null, download = null;
            int inboxId = 0;
            ADV.Online.ServerGetTime((s, t) => time = s);
            ADV.Online.ServerUpdateInbox(9, 2, (s, id, action) => { inbox = s; inboxId = id; });
            ADV.Online.DownloadCloudSave("fb-cloud", string.Empty, (s, r) => download = s);
            Assert.Null(time);
            OnlineFixture.Run(() => time.HasValue && inbox.HasValue && download.HasValue);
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
