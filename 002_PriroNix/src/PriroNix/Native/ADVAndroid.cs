using System;

using PriroNix.Notification;

using UnityEngine;

namespace PriroNix.Native
{
    [Serializable]
    public class GoogleCloudSaveResponse
    {
        public int type;
        public string data;
    }

    public class NativeAndroid
    {
        AndroidJavaClass unityJavaClass;
        AndroidJavaObject currentActivity;
        AndroidJavaObject unityPlayer;
        NativeWrapper wrapper;

        public void Init(NativeWrapper inWrapper, MonoBehaviour mono)
        {
            wrapper = inWrapper;
            string className = Application.identifier + ".ADVAndroidActivity";
            unityJavaClass = new AndroidJavaClass(className);
            currentActivity = unityJavaClass.GetStatic<AndroidJavaObject>("context");

            bool testingMode = true;

#if UNITY_ANDROID
            testingMode = false;
#elif UNITY_EDITOR
            testingMode = true;
#endif
            currentActivity.Call("_init", testingMode);
        }

        public void RateApp()
        {
            string url = Config.AppConfig.Instance.GetRateAppURL();
            Application.OpenURL(url);
        }

        public bool IsGameInstalled(string urlScheme)
        {
            return currentActivity.Call<bool>("_isGameInstalled", urlScheme);
        }

        public void ShowAlert(string title, string message)
        {
            wrapper.nativeAlertShowing = true;
            currentActivity.Call("_showAlert", title, message);
        }

        public bool IsInternetAvailable()
        {
            return currentActivity.Call<bool>("_isInternetAvailable");
        }

        public string GetCountryCode()
        {
            return currentActivity.Call<string>("_getCountryCode");
        }

        public string GetAppVersion()
        {
            return currentActivity.Call<string>("_getBundleVersionName");
        }

        public string GetBundleAppVersion()
        {
            int bundleVersion = currentActivity.Call<int>("_getBundleVersionCode");
            char[] bundleCharArray = bundleVersion.ToString().ToCharArray();

            // format for example 1.01.00.03.04(1.1.0.3.4)
            string major = string.Format("{0}", bundleCharArray[0]);
            string factor1 = string.Empty;
            string factor2 = string.Empty;
            string factor3 = string.Empty;
            string minor = string.Empty;

            if (bundleCharArray[1].Equals('0'))
            {
                factor1 = string.Format("{0}", bundleCharArray[2]);
            }
            else
            {
                factor1 = string.Format("{0}{1}", bundleCharArray[1], bundleCharArray[2]);
            }
            if (bundleCharArray[3].Equals('0'))
            {
                factor2 = string.Format("{0}", bundleCharArray[4]);
            }
            else
            {
                factor2 = string.Format("{0}{1}", bundleCharArray[3], bundleCharArray[4]);
            }
            if (bundleCharArray[5].Equals('0'))
            {
                factor3 = string.Format("{0}", bundleCharArray[6]);
            }
            else
            {
                factor3 = string.Format("{0}{1}", bundleCharArray[5], bundleCharArray[6]);
            }
            if (bundleCharArray[7].Equals('0'))
            {
                if (bundleCharArray[8].Equals('0'))
                {
                    minor = string.Format("{0}", bundleCharArray[9]);
                }
                else
                {
                    minor = string.Format("{0}{1}", bundleCharArray[8], bundleCharArray[9]);
                }
            }
            else
            {
                minor = string.Format("{0}{1}{2}", bundleCharArray[7], bundleCharArray[8], bundleCharArray[9]);
            }

            return string.Format("{0}.{1}.{2}.{3}.{4}", major, factor1, factor2, factor3, minor);
        }

        public int GetOSVersion()
        {
            return currentActivity.Call<int>("_getOSVersion");
        }

        public bool GetJailbreakStatus()
        {
            return false;
        }

        public void ShareTo(ShareType type, string title, string message, string imagePath)
        {
            currentActivity.Call("_shareTo", (int)type, title, message, imagePath);
        }

        public void ShareLink(ShareType type, string title, string url)
        {
            currentActivity.Call("_shareLink", (int)type, title, url);
        }

        public void SendSupportMail(string title, string message, string recipient)
        {
            currentActivity.Call("_sendSupportMail", title, message, recipient);
        }

        public void ScheduleLocalNotifications(LocalNotificationWrapper localNotificationWrapper, int notifIconColor)
        {
            currentActivity.Call("_scheduleLocalNotification",
                localNotificationWrapper.titles.Count, localNotificationWrapper.types.ToArray(), localNotificationWrapper.titles.ToArray(),
                localNotificationWrapper.messages.ToArray(), localNotificationWrapper.delays.ToArray(), localNotificationWrapper.ids.ToArray(),
                localNotificationWrapper.androidChannelId, localNotificationWrapper.androidChannelName, notifIconColor);
        }

        public void CancelAllLocalNotification()
        {
            currentActivity.Call("_cancelAllNotification");
        }

        public void CancelLocalNotificationWithId(int id)
        {
            currentActivity.Call("_cancelLocalNotificationWithId", id);
        }

        public bool IsFromBackground()
        {
            return currentActivity.Call<bool>("_isFromBackground");
        }

        public void ClearFromBackgroundFlag()
        {
            currentActivity.Call("_clearFromBackgroundFlag");
        }

        public int GetLaunchedFromLocalNotificationType()
        {
            return currentActivity.Call<int>("_getLaunchedFromLocalNotificationType");
        }

        public void ClearLaunchedFromLocalNotificationType()
        {
            currentActivity.Call("_clearLaunchedFromLocalNotificationType");
        }

        public bool CheckStoragePermission()
        {
            return currentActivity.Call<bool>("_checkStoragePermission");
        }

        public bool IsPlatformServiceSignedIn()
        {
            return currentActivity.Call<bool>("_isPlatformServiceSignedIn");
        }

        public void SignInToPlatformService(bool silentSignIn)
        {
            currentActivity.Call("_signInToPlatformService", silentSignIn);
        }

        public void SignOutPlatformService()
        {
            currentActivity.Call("_signOutPlatformService");
        }

        public void WriteGoogleCloudSave(string saveName, string data)
        {
            string description = DateTime.Now.ToString();
            currentActivity.Call("_writeCloudSave", saveName, data, description);
        }

        public void LoadGoogleCloudSave(string saveName)
        {
            currentActivity.Call("_loadCloudSave", saveName);
        }

        public void ShowLeaderboard()
        {
            currentActivity.Call("_showLeaderboard");
        }

        public void PostToLeaderboard(string leaderboardId, long score)
        {
            currentActivity.Call("_postToLeaderboard", leaderboardId, score);
        }

        public void RequestStoragePermission()
        {
            currentActivity.Call("_requestStoragePermission");
        }

        public long GetStorageSize()
        {
            return currentActivity.Call<long>("_getStorageSize");
        }

        public void RestartApp()
        {
            currentActivity.Call("_restartApp");
        }

        public void ShowAchievement()
        {
            currentActivity.Call("_showAchievement");
        }

        public void UnlockAchievement(string achievementId)
        {
            currentActivity.Call("_unlockAchievement", achievementId);
        }

        public void ResetAllAchievements()
        {
        }

        public void Haptic(HapticType type)
        {
            currentActivity.Call("_haptic", (int)type);
        }
    }
}
