using System.Collections.Generic;
using UnityEngine;
using PriroNix.BaseClass;
using PriroNix.Utilities;
using PriroNix.Audio;
using PriroNix.Copy;
using PriroNix.Video;
using PriroNix.Config;
using PriroNix.Transaction;
using PriroNix.Tracking;
using PriroNix.Advertising;
using PriroNix.Social;
using PriroNix.Online;
using PriroNix.Swrve;
using PriroNix.Inbox;
using PriroNix.Leaderboard;
using PriroNix.AssetManager;
using PriroNix.GDPR;

namespace PriroNix
{
	[System.Serializable]
	public class InitRequest {
		public string country_code;
		public string force_country_code;
	}

	[System.Serializable]
	public class InitResponse {
		public string api_url_ios;
		public string api_url_android;
		public string country_code;
		public string force_country_code;

		public bool data;
	}

	/// <summary>
	/// Stores singletons for non-game specific data.
	/// </summary>
	public class AppManager : PersistentSingletonBehaviour<AppManager>
	{
		public SaveDataManager saveManager;
		public AudioManager audioManager;
		public CopyManager copyManager;
		public VideoManager videoManager;
		public PrefabManager prefabManager;
		public InputManager inputManager;
		public AssetBundleManager assetBundleManager;
		public InboxManager inboxManager;
		public LeaderboardManager leaderboardManager;
		public GDPRManager gdprManager;

		bool initialized;
		int retryTimes;
		int maxRetry;
		System.Action onInitGame;

		public AppManager()
		{
		}

		public void Init(System.Action inOnInitGame, Transform canvasTransform) {			
			ADV.timeNow = Time.realtimeSinceStartup;
			ADV.previousTimeIdentifier = "BEGINNING";

			initialized = false;
			retryTimes = 0;
			maxRetry = 3;

			onInitGame = inOnInitGame;

			AppConfig.Instance.Init ();
			saveManager = new SaveDataManager();
			audioManager = new AudioManager ();	
			copyManager = new CopyManager ();
			videoManager = new VideoManager ();
			prefabManager = new PrefabManager ();
			inputManager = new InputManager ();
			assetBundleManager = new AssetBundleManager ();
			inboxManager = new InboxManager ();
			leaderboardManager = new LeaderboardManager ();
			gdprManager = new GDPRManager ();

			saveManager.Init ();
			prefabManager.Init ();
			assetBundleManager.Init ();

			GetDefaultEndpoint (canvasTransform);
		}

		public void BootUp() {
			audioManager.Init(this);			
			copyManager.Init();
			videoManager.Init();
			inputManager.Init();
			assetBundleManager.Init();
			inboxManager.Init();
			leaderboardManager.Init ();
			initialized = true;
		}

		public void FinishInitialize() {
			inboxManager.SyncInbox ();
			leaderboardManager.BootUp ();
		}

		void GetDefaultEndpoint(Transform canvasTransform) {
			string url = AppConfig.Instance.GetTortadexEndpoint () + "/larabackend/api/getProject";
			string apiKey = AppConfig.Instance.GetTortadexAPIKey ();
			var headers = new Dictionary<string, string> {
				{ "x-api-key", apiKey }, 
				{ "Content-Type", "application/json" }
			};

			string jsonString = JsonUtility.ToJson (new InitRequest (){ country_code = string.Empty, force_country_code = string.Empty });

			System.Action<string> onSuccessAction = result =>
			{				
				InitResponse resp = JsonUtility.FromJson<InitResponse> (result);				
				string api_url = string.Empty;
				#if UNITY_ANDROID
				api_url = resp.api_url_android;
				#else
				api_url = resp.api_url_ios;
				#endif

				AppConfig.Instance.SetTortadexEndpoint(api_url);

				ADV.GDPR.Init(onInitGame, canvasTransform, true, resp.data);
			};

			System.Action onFailedAction = () =>
			{
				retryTimes += 1;
				if(retryTimes >= maxRetry)
				{					
					ADV.GDPR.Init(onInitGame, canvasTransform, false, false);
				}
				else
					GetDefaultEndpoint(canvasTransform);
			};

			ADV.Web.GetAPIContent(url, jsonString, headers, 10.0f, onSuccessAction, onFailedAction);
		}

		void Update() {
			inputManager.Update ();
		}

		void OnApplicationPause(bool paused) {
			if(initialized)
				audioManager.OnApplicationPause (paused);
		}

		void OnApplicationFocus(bool focused) {
			if(initialized)
				audioManager.OnApplicationFocus (focused);
		}
	}
}
