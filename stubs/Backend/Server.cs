// The server stand-in's HTTP side (an HttpListener on 127.0.0.1) and its routes:
//   GET  /                                      the time check: 200, with the Date header every answer has
//   POST /larabackend/api/getProject            api_url_android/api_url_ios = http://127.0.0.1:PORT/larabackend/api
//   POST /larabackend/api/{service}             a Tortadex service (Services.cs), its request model as JSON;
//                                               getTime is a GET. Needs an x-api-key header.
//   POST /larabackend/api/{bucket}/{key...}     cloud save: stores the body as a new version ({version_id, last_update})
//   GET  /larabackend/api/{bucket}/{key...}     the latest version's data, or ?versionId=ID; ?versions&limit=N lists
//                                               {versions:[{version_id, last_update}]}, newest first
//   GET  /admin/{table}                         what the server holds: iapconfig, gdpr, errors
//   POST /admin/inbox | promo | iapconfig       seeds what the game only reads: an inbox item (answers it with its
//                                               info_id), a promo code {promocode, limit, reward}, the IAP config array
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
	public class Server : IDisposable
	{
		public const string ApiPath = "/larabackend/api";

		readonly HttpListener listener = new HttpListener();
		readonly Services services;

		/// <summary>The server's own address, e.g. "http://127.0.0.1:5080/".</summary>
		public string Url { get; private set; }

		public Server(int port, bool affectedArea = false)
		{
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			services = new Services(Url.TrimEnd('/'), affectedArea);
		}

		public void Start()
		{
			listener.Start();
			Task.Run(Loop);
		}

		public void Dispose()
		{
			if (listener.IsListening)
			{
				listener.Stop();
			}
			listener.Close();
		}

		async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			Answer answer;
			try
			{
				string body;
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				answer = Route(request, body);
			}
			catch (JsonException ex)
			{
				answer = Answer.Error(400, "bad JSON: " + ex.Message);
			}
			catch (Exception ex)
			{
				answer = Answer.Error(500, ex.Message);
			}

			HttpListenerResponse response = context.Response;
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(answer.Body);
				response.StatusCode = answer.Status;
				response.ContentType = answer.ContentType;
				response.Headers.Set("Date", DateTime.UtcNow.ToString("r"));
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
				response.Close();
			}
			catch (Exception)
			{
				// The client went away.
			}
		}

		Answer Route(HttpListenerRequest request, string body)
		{
			string path = request.Url.AbsolutePath.TrimEnd('/');
			string method = request.HttpMethod;

			if (path.Length == 0)
			{
				return Answer.Text(200, "Tortadex server stand-in");
			}
			if (path == ApiPath + "/getProject")
			{
				return Answer.Json(services.GetProject(Parse<InitRequest>(body)));
			}
			if (path.StartsWith("/admin/"))
			{
				return Admin(method, path.Substring("/admin/".Length), body);
			}
			if (path.StartsWith(ApiPath + "/"))
			{
				if (string.IsNullOrEmpty(request.Headers["x-api-key"]))
				{
					return Answer.Error(401, "x-api-key missing");
				}
				string rest = request.Url.AbsolutePath.Substring(ApiPath.Length + 1);
				int slash = rest.IndexOf('/');
				if (slash < 0)
				{
					return Service(rest, body);
				}
				string key = Uri.UnescapeDataString(rest.Substring(slash + 1));
				return CloudSave(method, key, request.QueryString, body);
			}
			return Answer.Error(404, "no route for " + path);
		}

		Answer Service(string name, string body)
		{
			switch (name)
			{
				case "getTime": return Answer.Json(services.GetTime());
				case "getCloudSaveList": return Answer.Json(services.GetCloudSaveList(Parse<GetCloudSaveListRequest>(body)));
				case "updateCloudSavePreview": return Answer.Json(services.UpdateCloudSavePreview(Parse<UpdateCloudSavePreviewRequest>(body)));
				case "getReferralLink": return Answer.Json(services.GetReferralLink(Parse<GetReferralLinkRequest>(body)));
				case "updateReferral": return Answer.Json(services.UpdateReferral(Parse<UpdateReferralRequest>(body)));
				case "getReferralCount": return Answer.Json(services.GetReferralCount(Parse<GetReferralCountRequest>(body)));
				case "resetReferralCount": return Answer.Json(services.ResetReferralCount(Parse<ResetReferralCountRequest>(body)));
				case "iapSubscriptionStatus": return Answer.Json(services.IAPSubscriptionStatus(Parse<IAPSubscriptionStatusRequest>(body)));
				case "updateIAPReceipt": return Answer.Json(services.UpdateIAPReceipt(Parse<UpdateIAPReceiptRequest>(body)));
				case "getInbox": return Answer.Json(services.GetInbox(Parse<GetInboxRequest>(body)));
				case "updateInbox": return Answer.Json(services.UpdateInbox(Parse<UpdateInboxRequest>(body)));
				case "updateMultiInbox": return Answer.Json(services.UpdateMultiInbox(Parse<UpdateMultiInboxRequest>(body)));
				case "claimPromoCode": return Answer.Json(services.ClaimPromoCode(Parse<ClaimPromoCodeRequest>(body)));
				case "getLeaderboard": return Answer.Json(services.GetLeaderboard(Parse<GetLeaderboardRequest>(body)));
				case "updateLeaderboard": return Answer.Json(services.UpdateLeaderboard(Parse<UpdateLeaderboardRequest>(body)));
				case "getDailyEvent": return Answer.Json(services.GetDailyEvent(Parse<GetDailyEventRequest>(body)));
				case "updateDailyEvent": return Answer.Json(services.UpdateDailyEvent(Parse<UpdateDailyEventRequest>(body)));
				case "getIAPConfig": return Answer.Raw(services.GetIAPConfig(Parse<GetIAPConfigRequest>(body)));
				case "updateGDPRAnalytics": return Answer.Json(services.UpdateGDPRAnalytics(Parse<UpdateGDPRAnalyticsRequest>(body)));
				case "updateGDPRFacebook": return Answer.Json(services.UpdateGDPRFacebook(Parse<UpdateGDPRFacebookRequest>(body)));
				case "logError": return Answer.Json(services.LogError(Parse<LogErrorRequest>(body)));
			}
			return Answer.Error(404, "no service " + name);
		}

		Answer CloudSave(string method, string key, System.Collections.Specialized.NameValueCollection query, string body)
		{
			if (key.Length == 0 || key.EndsWith("/"))
			{
				return Answer.Error(400, "no user in the key");
			}
			if (method == "POST" || method == "PUT")
			{
				if (body.Length == 0)
				{
					return Answer.Error(400, "empty save");
				}
				return Answer.Json(services.PutCloudSave(key, body));
			}
			if (query.AllKeys.Contains("versions") || (query.GetValues(null) ?? new string[0]).Contains("versions"))
			{
				int limit;
				int.TryParse(query["limit"], out limit);
				return Answer.Json(services.ListCloudSaveVersions(key, limit));
			}
			string data = services.GetCloudSave(key, query["versionId"]);
			if (data == null)
			{
				return Answer.Error(404, "no such save");
			}
			return Answer.Text(200, data);
		}

		Answer Admin(string method, string table, string body)
		{
			if (method == "POST")
			{
				switch (table)
				{
					case "inbox": return Answer.Json(services.AddInboxItem(Parse<InboxItem>(body)));
					case "promo": return Answer.Json(services.AddPromoCode(Parse<PromoCode>(body)));
					case "iapconfig": services.SetIAPConfig(JArray.Parse(body)); return Answer.Raw(body);
				}
				return Answer.Error(404, "no admin table " + table);
			}
			object held = services.Held(table);
			if (held == null)
			{
				return Answer.Error(404, "no admin table " + table);
			}
			return Answer.Json(held);
		}

		static T Parse<T>(string body) where T : new()
		{
			T value = string.IsNullOrWhiteSpace(body) ? default(T) : JsonConvert.DeserializeObject<T>(body);
			return value == null ? new T() : value;
		}

		class Answer
		{
			public int Status = 200;
			public string ContentType = "application/json";
			public string Body = "";

			public static Answer Json(object value) { return new Answer { Body = JsonConvert.SerializeObject(value) }; }
			public static Answer Raw(string json) { return new Answer { Body = json }; }
			public static Answer Text(int status, string text) { return new Answer { Status = status, ContentType = "text/plain; charset=utf-8", Body = text }; }
			public static Answer Error(int status, string message)
			{
				return new Answer { Status = status, Body = JsonConvert.SerializeObject(new { error = status, message = message }) };
			}
		}
	}
}
