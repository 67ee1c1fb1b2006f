// Stand-in for Unity's Java bridge on Android (UnityEngine.AndroidJavaClass, AndroidJavaObject):
// a plain device. The game's activity (ADVAndroidActivity, called by
// 002_PriroNix/src/PriroNix/Native/ADVAndroid.cs) answers each call with the plainest value that
// lets the caller go on; a call that on a phone answers later answers through
// SendMessage to "Main" on a later frame. AndroidDevice below holds what it answers and records
// what it is given.
//
// What each activity method answers:
//   _init(testingMode)                  nothing
//   _isInternetAvailable                AndroidDevice.Online (true)
//   _getCountryCode                     AndroidDevice.CountryCode ("US")
//   _getBundleVersionName               Application.version ("1.0")
//   _getBundleVersionCode               AndroidDevice.VersionCode (1000000000: the ten digits that
//                                       GetBundleAppVersion reads, giving "1.0.0.0.0")
//   _getOSVersion                       AndroidDevice.OSVersion (29)
//   _isGameInstalled(scheme)            false (no other game installed)
//   _showAlert(title, message)          recorded in Alerts; later Main.OnNativeAlertClicked("1")
//                                       (the player closes the alert)
//   _shareTo(type, title, msg, image)   recorded in Shares; later Main.OnShareSuccess("<type>")
//   _shareLink(type, title, url)        recorded in Shares; later Main.OnShareSuccess("<type>")
//   _sendSupportMail(title, body, to)   recorded in Mails (the mail app opens; no answer)
//   _scheduleLocalNotification(...)     recorded in Notifications
//   _cancelAllNotification              empties Notifications
//   _cancelLocalNotificationWithId(id)  removes that id from Notifications
//   _isFromBackground                   true once the app has been paused, until cleared
//   _clearFromBackgroundFlag            clears it
//   _getLaunchedFromLocalNotificationType  AndroidDevice.LaunchedFromNotificationType (0: not)
//   _clearLaunchedFromLocalNotificationType  sets it to 0
//   _checkStoragePermission             true
//   _requestStoragePermission           later Main.OnPermissionRequested("1")
//   _getStorageSize                     AndroidDevice.StorageSize (1 GB)
//   _isPlatformServiceSignedIn          AndroidDevice.SignedIn (false until a sign-in)
//   _signInToPlatformService(silent)    signs in; later Main.OnPlatformServiceSignedIn("1")
//   _signOutPlatformService             signs out
//   _writeCloudSave(name, data, desc)   keeps data under name; later Main.OnGoogleCloudSaveFinished
//                                       with {"type":UPLOAD_SUCCESS}
//   _loadCloudSave(name)                later Main.OnGoogleCloudSaveFinished with
//                                       {"type":DOWNLOAD_WITH_DATA,"data":...} or DOWNLOAD_NO_DATA
//   _showLeaderboard, _postToLeaderboard, _showAchievement, _unlockAchievement, _haptic,
//   _restartApp                         nothing
// Any other method answers its type's default.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            AndroidDevice.Answer(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            object answer = AndroidDevice.Answer(methodName, args);
            if (answer is ReturnType)
            {
                return (ReturnType)answer;
            }
            return default(ReturnType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (typeof(FieldType) == typeof(AndroidJavaObject))
            {
                return (FieldType)(object)new AndroidJavaObject(className + "." + fieldName);
            }
            return default(FieldType);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
            NativeMessages.EnsurePump();
        }
    }

    /// <summary>One local notification that the game scheduled.</summary>
    public class ScheduledNotification
    {
        public int id;
        public int type;
        public string title;
        public string message;
        public double delaySeconds;
    }

    /// <summary>The device's state and records; a test may change the answers before the call.</summary>
    public static class AndroidDevice
    {
        public static bool Online = true;
        public static string CountryCode = "US";
        public static int VersionCode = 1000000000;
        public static int OSVersion = 29;
        public static long StorageSize = 1024L * 1024L * 1024L;
        public static int LaunchedFromNotificationType = 0;
        public static bool SignedIn = false;

        public static readonly List<string> Alerts = new List<string>();
        public static readonly List<string> Shares = new List<string>();
        public static readonly List<string> Mails = new List<string>();
        public static readonly List<ScheduledNotification> Notifications = new List<ScheduledNotification>();
        public static readonly Dictionary<string, string> CloudSaves = new Dictionary<string, string>();

        internal static bool fromBackground;

        // GoogleCloudSaveResponseType: UPLOAD_SUCCESS, DOWNLOAD_NO_DATA, DOWNLOAD_WITH_DATA.
        private const int UploadSuccess = 2;
        private const int DownloadNoData = 5;
        private const int DownloadWithData = 6;

        /// <summary>The network comes or goes: the device tells Main.OnInternetAvailabilityChanged.</summary>
        public static void SetOnline(bool online)
        {
            Online = online;
            NativeMessages.Send("Main", "OnInternetAvailabilityChanged", online ? "1" : "0");
        }

        internal static object Answer(string method, object[] args)
        {
            args = args ?? new object[0];
            switch (method)
            {
                case "_isInternetAvailable":
                    return Online;
                case "_getCountryCode":
                    return CountryCode;
                case "_getBundleVersionName":
                    return Application.version;
                case "_getBundleVersionCode":
                    return VersionCode;
                case "_getOSVersion":
                    return OSVersion;
                case "_isGameInstalled":
                    return false;
                case "_showAlert":
                    Alerts.Add(args[0] + ": " + args[1]);
                    Debug.Log("[Device] alert " + args[0] + ": " + args[1]);
                    NativeMessages.Send("Main", "OnNativeAlertClicked", "1");
                    return null;
                case "_shareTo":
                case "_shareLink":
                    Shares.Add(string.Join(" | ", args.Select(Show)));
                    NativeMessages.Send("Main", "OnShareSuccess", Convert.ToString(args[0]));
                    return null;
                case "_sendSupportMail":
                    Mails.Add(args[0] + " | " + args[2]);
                    return null;
                case "_scheduleLocalNotification":
                    Schedule(args);
                    return null;
                case "_cancelAllNotification":
                    Notifications.Clear();
                    return null;
                case "_cancelLocalNotificationWithId":
                    Notifications.RemoveAll(n => n.id == (int)args[0]);
                    return null;
                case "_isFromBackground":
                    return fromBackground;
                case "_clearFromBackgroundFlag":
                    fromBackground = false;
                    return null;
                case "_getLaunchedFromLocalNotificationType":
                    return LaunchedFromNotificationType;
                case "_clearLaunchedFromLocalNotificationType":
                    LaunchedFromNotificationType = 0;
                    return null;
                case "_checkStoragePermission":
                    return true;
                case "_requestStoragePermission":
                    NativeMessages.Send("Main", "OnPermissionRequested", "1");
                    return null;
                case "_getStorageSize":
                    return StorageSize;
                case "_isPlatformServiceSignedIn":
                    return SignedIn;
                case "_signInToPlatformService":
                    SignedIn = true;
                    NativeMessages.Send("Main", "OnPlatformServiceSignedIn", "1");
                    return null;
                case "_signOutPlatformService":
                    SignedIn = false;
                    return null;
                case "_writeCloudSave":
                    CloudSaves[(string)args[0]] = (string)args[1];
                    SendCloudSave(UploadSuccess, null);
                    return null;
                case "_loadCloudSave":
                    string data;
                    if (CloudSaves.TryGetValue((string)args[0], out data))
                    {
                        SendCloudSave(DownloadWithData, data);
                    }
                    else
                    {
                        SendCloudSave(DownloadNoData, null);
                    }
                    return null;
                default:
                    return null;
            }
        }

        private static void Schedule(object[] args)
        {
            int count = (int)args[0];
            int[] types = (int[])args[1];
            string[] titles = (string[])args[2];
            string[] messages = (string[])args[3];
            double[] delays = (double[])args[4];
            int[] ids = (int[])args[5];
            for (int i = 0; i < count; i++)
            {
                Notifications.RemoveAll(n => n.id == ids[i]);
                Notifications.Add(new ScheduledNotification
                {
                    id = ids[i],
                    type = types[i],
                    title = titles[i],
                    message = messages[i],
                    delaySeconds = delays[i]
                });
            }
        }

        /// <summary>The answer's type is a GoogleCloudSaveResponseType number (Game's enum).</summary>
        private static void SendCloudSave(int type, string data)
        {
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "type", type },
                { "data", data ?? string.Empty }
            });
            NativeMessages.Send("Main", "OnGoogleCloudSaveFinished", json);
        }

        private static string Show(object arg)
        {
            if (arg is Array array && !(arg is string))
            {
                return "[" + string.Join(", ", array.Cast<object>()) + "]";
            }
            return Convert.ToString(arg);
        }
    }
}
