/*
 * Gives the rest of the program one static entry point: each property forwards either to a manager
 * field on the persistent AppManager object or to another manager's own lazily created Instance.
 * Properties backed by AppManager return null until AppManager.Init has created those managers,
 * and reading any of them creates the AppManager object if it does not exist yet. The logging
 * helpers write to Unity's console. LogTime keeps the two static fields as a running timing mark,
 * which AppManager.Init seeds.
 */
using System.Diagnostics;
using System.Collections.Generic;
using PriroNix.Audio;
using PriroNix.BaseClass;
using PriroNix.Copy;
using PriroNix.Utilities;
using PriroNix.Video;
using PriroNix.Transaction;
using PriroNix.Tracking;
using PriroNix.Advertising;
using PriroNix.Social;
using PriroNix.Online;
using PriroNix.Leaderboard;
using PriroNix.AssetManager;
using PriroNix.Inbox;
using PriroNix.GDPR;
using System.Text;
using PriroNix;

namespace PriroNix
{
	public class ADV
	{
		/// <summary>
		/// Label of the last LogTime mark; AppManager.Init starts it at "BEGINNING".
		/// </summary>
		public static string previousTimeIdentifier;
		/// <summary>
		/// Real time in seconds of the last LogTime mark, read from realtimeSinceStartup.
		/// </summary>
		public static float timeNow;

		public static AudioManager Audio {
			get{ return AppManager.Instance.audioManager; }
		}

		public static CopyManager Copy {
			get{ return AppManager.Instance.copyManager; }
		}

		public static VideoManager Video {
			get{ return AppManager.Instance.videoManager; }
		}

		public static PrefabManager Prefab {
			get{ return AppManager.Instance.prefabManager; }
		}

		public static SaveDataManager Save {
			get{ return AppManager.Instance.saveManager; }
		}

		public static InputManager Input {
			get{ return AppManager.Instance.inputManager; }
		}

		public static AssetBundleManager Asset {
			get{ return AppManager.Instance.assetBundleManager; }
		}

		public static InboxManager Inbox {
			get{ return AppManager.Instance.inboxManager; }
		}

		public static LeaderboardManager Leaderboard {
			get{ return AppManager.Instance.leaderboardManager; }
		}

		public static GDPRManager GDPR {
			get{ return AppManager.Instance.gdprManager; }
		}

		public static PriroNix.Notification.NotificationManager Notif {
			get{ return PriroNix.Notification.NotificationManager.Instance; }
		}

		public static IAPManager IAP {
			get{ return IAPManager.Instance; }
		}

		public static PriroNix.Swrve.SwrveManager Swrve {
			get{ return PriroNix.Swrve.SwrveManager.Instance; }
		}

		public static TrackingManager Tracking {
			get{ return TrackingManager.Instance; }
		}

		public static AdsManager Ads {
			get{ return AdsManager.Instance; }
		}

		public static FacebookManager Facebook {
			get{ return PriroNix.Social.FacebookManager.Instance; }
		}

		public static OnlineManager Online {
			get{ return OnlineManager.Instance; }
		}

		public static WebRequestManager Web {
			get{ return WebRequestManager.Instance; }
		}

		public static DebugManager Debug { 
			get{ return DebugManager.Instance;}
		}

		/// <summary>
		/// The compiler drops calls to this method unless the named symbol is defined, and it then
		/// skips evaluating their arguments as well.
		/// </summary>
		[Conditional("THIS_FUNCTION_WILL_NOT_BE_INCLUDED")]
		public static void Log (ADVLogType type, string format, params object[] args) 
		{
			// Produces "Type: message", with the message built from format and args.
			string log = string.Format ("{0}: {1}", type.ToString (), string.Format (format, args));
			UnityEngine.Debug.Log (log);
		}

		[Conditional("THIS_FUNCTION_WILL_NOT_BE_INCLUDED")]
		public static void LogDictionary(ADVLogType type, Dictionary<string, string> dict, string format, params object[] args) 
		{
			StringBuilder stringBuilder = new StringBuilder();

			string log = string.Format ("{0}: {1} \n", type.ToString(), string.Format (format, args));		
			stringBuilder.Append (log);

			// One line per entry follows the header; an empty dictionary logs only the header.
			foreach (var item in dict) {
				stringBuilder.Append (string.Format ("Key {0} val {1} \n", item.Key, item.Value));
			}

			string finalString = stringBuilder.ToString ();

			UnityEngine.Debug.Log (finalString);
		}

		/// <summary>
		/// Logs the time.
		/// </summary>
		/// <param name="identifier">Identifier.</param>
		[Conditional("THIS_FUNCTION_WILL_NOT_BE_INCLUDED")]
		public static void LogTime(string identifier) {
			// This local shadows the static field, so ADV.timeNow on the next line still holds the
			// previous mark.
			float timeNow = UnityEngine.Time.realtimeSinceStartup;
			float timeSpent = timeNow - ADV.timeNow;
			// Example: previous mark "BEGINNING" at 1.250 s, now 2.000 s and identifier "Load"
			// prints "[TIMING] BEGINNING - Loadtook 0.750sec".
			string log = string.Format ("[TIMING] {0} - {1}took {2:0.000}sec", ADV.previousTimeIdentifier, identifier, timeSpent);
			UnityEngine.Debug.Log (log);
			// The mark moves forward so the next call measures from here.
			ADV.previousTimeIdentifier = identifier;
			ADV.timeNow = timeNow;
		}
	}
}
