// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init succeeds; login answers the test
// user held in FacebookStandIn with an access token; graph calls answer from what the stand-in
// holds (the user's profile, picture and friends); app requests and shares succeed; app events and
// purchases are recorded. Every callback comes on a later frame, as from the phone.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public interface IShareResult : IResult
    {
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class AppEventName
    {
        public const string AchievedLevel = "fb_mobile_level_achieved";
        public const string InitiatedCheckout = "fb_mobile_initiated_checkout";
        public const string Purchased = "fb_mobile_purchase";
        public const string SpentCredits = "fb_mobile_spent_credits";
    }

    public static class AppEventParameterName
    {
        public const string ContentID = "fb_content_id";
        public const string Currency = "fb_currency";
    }

    /// <summary>What the stand-in holds and records; a test may change it before the calls.</summary>
    public static class FacebookStandIn
    {
        public class Friend
        {
            public string id;
            public string name;
        }

        public static string UserId = "100000000000001";
        public static string FirstName = "Test";
        public static string LastName = "User";
        public static string Email = "test.user@example.com";
        public static string AccessTokenString = "stand-in-access-token";
        public static readonly List<Friend> Friends = new List<Friend>
        {
            new Friend { id = "100000000000002", name = "Friend One" },
            new Friend { id = "100000000000003", name = "Friend Two" }
        };
        /// <summary>When true, the next login is cancelled by the player.</summary>
        public static bool CancelNextLogin = false;

        /// <summary>Each app event: "name value {key=value, ...}".</summary>
        public static readonly List<string> AppEvents = new List<string>();
        /// <summary>Each graph call: "METHOD query".</summary>
        public static readonly List<string> GraphCalls = new List<string>();
        /// <summary>Each app request and share, as a line of its arguments.</summary>
        public static readonly List<string> Requests = new List<string>();
        public static readonly List<string> Shares = new List<string>();

        public static string PictureUrl(string id)
        {
            return "https://graph.facebook.com/" + id + "/picture";
        }

        internal static void Login(IEnumerable<string> permissions)
        {
            // Every permission asked for is granted, and the token expires 60 days from now; in
            // the Facebook SDK the player's answer in the login dialog decides which permissions
            // are granted.
            AccessToken.CurrentAccessToken = new AccessToken(AccessTokenString, UserId, DateTime.UtcNow.AddDays(60),
                (permissions ?? new string[0]).ToList());
        }

        /// <summary>The graph: me (profile), me/friends, ID/picture, me/permissions.</summary>
        internal static Result Graph(string query, HttpMethod method)
        {
            GraphCalls.Add(method + " " + query);
            if (AccessToken.CurrentAccessToken == null)
            {
                return Result.Failed("An active access token must be used to query information about the current user.");
            }
            string path = query.Split('?')[0].Trim('/');
            if (path == "me")
            {
                path = UserId;
            }
            else if (path.StartsWith("me/"))
            {
                path = UserId + path.Substring(2);
            }

            if (path == UserId)
            {
                return new Result(new Dictionary<string, object>
                {
                    { "id", UserId },
                    { "name", FirstName + " " + LastName },
                    { "first_name", FirstName },
                    { "last_name", LastName },
                    { "email", Email }
                });
            }
            if (path == UserId + "/friends")
            {
                List<object> data = Friends.Select(f => (object)new Dictionary<string, object>
                {
                    { "id", f.id },
                    { "name", f.name },
                    { "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", PictureUrl(f.id) } } } } }
                }).ToList();
                return new Result(new Dictionary<string, object>
                {
                    { "data", data },
                    { "summary", new Dictionary<string, object> { { "total_count", Friends.Count } } }
                });
            }
            if (path == UserId + "/permissions")
            {
                if (method == HttpMethod.DELETE)
                {
                    AccessToken.CurrentAccessToken = new AccessToken(AccessTokenString, UserId,
                        AccessToken.CurrentAccessToken.ExpirationTime, new string[0]);
                    return new Result(new Dictionary<string, object> { { "success", true } });
                }
                List<object> granted = AccessToken.CurrentAccessToken.Permissions.Select(p => (object)new Dictionary<string, object>
                {
                    { "permission", p },
                    { "status", "granted" }
                }).ToList();
                return new Result(new Dictionary<string, object> { { "data", granted } });
            }
            if (path.EndsWith("/picture"))
            {
                string id = path.Substring(0, path.Length - "/picture".Length);
                Result result = new Result(new Dictionary<string, object>
                {
                    { "data", new Dictionary<string, object> { { "url", PictureUrl(id) }, { "is_silhouette", false } } }
                });
                result.Texture = new Texture2D(50, 50);
                return result;
            }
            return Result.Failed("Unknown path components: /" + path);
        }
    }

    internal class Result : IGraphResult, ILoginResult, IAppRequestResult, IShareResult
    {
        public Result(IDictionary<string, object> values)
        {
            ResultDictionary = values;
        }

        public static Result Failed(string error)
        {
            Result result = new Result(new Dictionary<string, object>());
            result.Error = error;
            return result;
        }

        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public bool Cancelled { get; set; }
        public Texture2D Texture { get; set; }
        public AccessToken AccessToken { get; set; }
        public IEnumerable<string> To { get; set; }
    }

    public static class FB
    {
        private static int postCount;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>Succeeds on a later frame.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            NativeMessages.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        /// <summary>On a later frame: the test user with an access token holding the permissions asked
        /// for, or a cancelled result when FacebookStandIn.CancelNextLogin is set.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            bool cancel = FacebookStandIn.CancelNextLogin;
            FacebookStandIn.CancelNextLogin = false;
            NativeMessages.Post(() =>
            {
                Result result;
                if (cancel)
                {
                    result = new Result(new Dictionary<string, object> { { "cancelled", true } });
                    result.Cancelled = true;
                }
                else
                {
                    FacebookStandIn.Login(permissions);
                    AccessToken token = AccessToken.CurrentAccessToken;
                    result = new Result(new Dictionary<string, object>
                    {
                        { "user_id", token.UserId },
                        { "access_token", token.TokenString },
                        { "granted_permissions", string.Join(",", token.Permissions) }
                    });
                    result.AccessToken = token;
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>Answers on a later frame from what FacebookStandIn holds.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // The answer is built from the held data at call time, so changes made before the
            // callback fires do not show in it; the SDK sends the query over the network and
            // answers with Facebook's data.
            Result result = FacebookStandIn.Graph(query, method);
            NativeMessages.Post(() =>
            {
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        /// <summary>The request goes to the ids given, or else to every friend the stand-in holds.</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            // With no ids given, the request goes at once to every held friend, where the SDK lets
            // the player pick recipients in a dialog and may come back cancelled.
            List<string> recipients = to != null ? to.ToList() : FacebookStandIn.Friends.Select(f => f.id).ToList();
            FacebookStandIn.Requests.Add(message + " | " + string.Join(",", recipients));
            string requestId = "request-" + FacebookStandIn.Requests.Count;
            NativeMessages.Post(() =>
            {
                Result result = new Result(new Dictionary<string, object>
                {
                    { "request", requestId },
                    { "to", string.Join(",", recipients) }
                });
                result.To = recipients;
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "",
            Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            // The link is only recorded, and the share always succeeds with a post id made of the
            // user id and a running count; the SDK opens a share dialog that the player may
            // cancel.
            FacebookStandIn.Shares.Add(contentURL + " | " + contentTitle + " | " + contentDescription + " | " + photoURL);
            Shared(callback);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string values = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            // The event is only appended to the list and nothing is sent to Facebook; for example,
            // LogPurchase(5, "USD") adds "fb_mobile_purchase 5 {fb_currency=USD}".
            FacebookStandIn.AppEvents.Add(logEvent + " " + valueToSum + " {" + values + "}");
        }

        public static void LogPurchase(decimal logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            LogAppEvent(AppEventName.Purchased, (float)logPurchase, WithCurrency(currency, parameters));
        }

        private static Dictionary<string, object> WithCurrency(string currency, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> all = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
            all[AppEventParameterName.Currency] = currency;
            return all;
        }

        private static void Shared(FacebookDelegate<IShareResult> callback)
        {
            postCount++;
            string postId = FacebookStandIn.UserId + "_" + postCount;
            NativeMessages.Post(() =>
            {
                Result result = new Result(new Dictionary<string, object> { { "postId", postId } });
                if (callback != null)
                {
                    callback(result);
                }
            });
        }
    }
}
