/*
 * Wraps the Facebook SDK behind one shared instance. The callback of each pending login, invite or
 * share is kept in a field until the SDK answers. Init must run first: it stores the permissions
 * that Login asks for and, once the SDK is ready, reports whether a login is already active. Each
 * completion handler clears processingFB before it calls back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

namespace PriroNix.Social
{
	/// <summary>
	/// Facebook login, invites, shares, graph calls and purchase events. processingFB is true while
	/// a login, invite or share waits for its answer.
	/// </summary>
	public class FacebookManager
	{
		static FacebookManager _instance = null;

		public bool processingFB;

		string[] permissions;
		OnFBInitComplete onFBInitComplete;
		/// <summary>
		/// There is one slot per kind of request. A second login started before the first answers
		/// replaces the callback, so both answers reach the newer one.
		/// </summary>
		OnFBLoginComplete onFBLoginComplete;
		OnFBShareComplete onFBShareComplete;
		OnFBInviteComplete onFBInviteComplete;

		public static FacebookManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new FacebookManager();
				}
				return _instance;
			}
		}

		/// <summary>
		/// onFBInitComplete gets whether a login from an earlier session is still active. The
		/// permissions are the ones Login asks for.
		/// </summary>
		public void Init(OnFBInitComplete inOnFBInitComplete, string[] inPermissions)
		{
			onFBInitComplete = inOnFBInitComplete;
			permissions = inPermissions;

			// When the SDK is already initialized, the callback runs at once, before Init returns.
			if (FB.IsInitialized)
			{
				OnInitComplete();
			}
			else
			{
				FB.Init(OnInitComplete);
			}
		}

		public void Login(OnFBLoginComplete inOnFBLoginComplete)
		{
			onFBLoginComplete = inOnFBLoginComplete;
			processingFB = true;
			FB.LogInWithReadPermissions(permissions, OnLoginComplete);
		}

		public void Logout()
		{
			FB.LogOut();
		}

		public void InviteAppRequest(string message, OnFBInviteComplete inOnFBInviteComplete)
		{
			onFBInviteComplete = inOnFBInviteComplete;
			processingFB = true;
			FB.AppRequest(message, callback: OnInviteComplete);
		}

		/// <summary>
		/// An empty imageUrl shares the link without a picture.
		/// </summary>
		public void Share(string url, string imageUrl, string title, string description, OnFBShareComplete inOnFBShareComplete)
		{
			onFBShareComplete = inOnFBShareComplete;
			processingFB = true;
			Uri photoURL = string.IsNullOrEmpty(imageUrl) ? null : new Uri(imageUrl);
			FB.ShareLink(new Uri(url), title, description, photoURL, OnShareComplete);
		}

		public void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			FB.API(query, method, callback);
		}

		public bool IsLoggedIn()
		{
			return FB.IsLoggedIn;
		}

		public void LogPurchase(string productID, decimal revenue, string currencyCode)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// Only the product id is attached, as the content id.
			parameters[AppEventParameterName.ContentID] = productID;
			FB.LogPurchase(revenue, currencyCode, parameters);
		}

		void OnInitComplete()
		{
			onFBInitComplete(FB.IsLoggedIn);
		}

		void OnLoginComplete(ILoginResult result)
		{
			processingFB = false;
			// Success needs no error, no cancel and an access token; only then is the user id read
			// from the token.
			bool success = string.IsNullOrEmpty(result.Error) && !result.Cancelled && result.AccessToken != null;
			string fbId = success ? result.AccessToken.UserId : string.Empty;
			onFBLoginComplete(success, fbId);
		}

		void OnInviteComplete(IAppRequestResult result)
		{
			processingFB = false;
			bool success = string.IsNullOrEmpty(result.Error) && !result.Cancelled;
			// Counts the invited recipients; the count is 0 on failure or when the SDK lists none.
			int count = success && result.To != null ? result.To.Count() : 0;
			onFBInviteComplete(success, count);
		}

		void OnShareComplete(IShareResult result)
		{
			processingFB = false;
			bool success = string.IsNullOrEmpty(result.Error) && !result.Cancelled;
			onFBShareComplete(success);
		}
	}
}
