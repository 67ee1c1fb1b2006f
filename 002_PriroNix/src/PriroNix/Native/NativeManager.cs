using System;

using PriroNix.Notification;

using UnityEngine;

namespace PriroNix.Native
{
    public class GameURLScheme
    {
        public string iosScheme;
        public string androidScheme;
    }

    public class NativeWrapper
    {
        NativeAndroid impl;
        GameURLScheme[] gameURLSchemes;
        public bool nativeAlertShowing;
        public Action<string> onInternetAvailabilityChanged;

        public void Init(MonoBehaviour mono, Action<string> inOnInternetAvailabilityChanged)
        {
            onInternetAvailabilityChanged = inOnInternetAvailabilityChanged;
            nativeAlertShowing = false;
            impl = new NativeAndroid();
            impl.Init(this, mono);

            gameURLSchemes = new GameURLScheme[2];
            InitGameURLScheme(GameURLSchemeType.Billionaire, "billionaire:", "com.tortadex.billionaire");
            InitGameURLScheme(GameURLSchemeType.CashInc, "cashinc:", "com.tortadex.cong2");
        }

        public void RateApp()
        {
            impl.RateApp();
        }

        /// <summary>
        /// Returns True if Game of Urlscheme is Installed else Returns False
        /// </summary>
        public bool IsGameInstalled(GameURLSchemeType type)
        {
            bool result = true;

            GameURLScheme scheme = gameURLSchemes[(int)type];
            string urlScheme = string.Empty;
#if UNITY_EDITOR

#elif UNITY_ANDROID
            urlScheme = scheme.androidScheme;
#elif UNITY_IOS
            urlScheme = scheme.iosScheme;
#endif
            result = impl.IsGameInstalled(urlScheme);

            return result;
        }

        public void ShowAlert(string title, string message)
        {
            impl.ShowAlert(title, message);
        }

        public bool IsInternetAvailable()
        {
            return impl.IsInternetAvailable();
        }

        public string GetCountryCode()
        {
            return impl.GetCountryCode();
        }

        public string GetAppVersion()
        {
            return impl.GetAppVersion();
        }

        public string GetBundleAppVersion()
        {
            return impl.GetBundleAppVersion();
        }

        public int GetOSVersion()
        {
            return impl.GetOSVersion();
        }

        public bool GetJailbreakStatus()
        {
            return impl.GetJailbreakStatus();
        }

        public void ShareTo(ShareType type, string title, string message, string imagePath)
        {
            impl.ShareTo(type, title, message, imagePath);
        }

        public void ShareLink(string title, string url)
        {
            impl.ShareLink(ShareType.LinkOnly, title, url);
        }

        public void SendSupportMail(string title, string message, string recipient)
        {
            impl.SendSupportMail(title, message, recipient);
        }

        public void ScheduleLocalNotifications(LocalNotificationWrapper localNotificationWrapper, int notifIconColor)
        {
            impl.ScheduleLocalNotifications(localNotificationWrapper, notifIconColor);
        }

        public void CancelAllLocalNotification()
        {
            impl.CancelAllLocalNotification();
        }

        public void CancelLocalNotificationWithId(int id)
        {
            impl.CancelLocalNotificationWithId(id);
        }

        public bool IsShowingNativeAlert()
        {
            return nativeAlertShowing;
        }

        public bool IsFromBackground()
        {
            return impl.IsFromBackground();
        }

        public void ClearFromBackgroundFlag()
        {
            impl.ClearFromBackgroundFlag();
        }

        public int GetLaunchedFromLocalNotificationType()
        {
            return impl.GetLaunchedFromLocalNotificationType();
        }

        public void ClearLaunchedFromLocalNotificationType()
        {
            impl.ClearLaunchedFromLocalNotificationType();
        }

        public bool CheckStoragePermission()
        {
            return impl.CheckStoragePermission();
        }

        public void RequestStoragePermission()
        {
            impl.RequestStoragePermission();
        }

        public long GetStorageSize()
        {
            return impl.GetStorageSize();
        }

        public void RestartApp()
        {
            impl.RestartApp();
        }

        public bool IsPlatformServiceSignedIn()
        {
            return impl.IsPlatformServiceSignedIn();
        }

        public void SignInToPlatformService(bool silentSignIn)
        {
            impl.SignInToPlatformService(silentSignIn);
        }

        public void SignOutPlatformService()
        {
            impl.SignOutPlatformService();
        }

        public void WriteGoogleCloudSave(string saveName, string data)
        {
            impl.WriteGoogleCloudSave(saveName, data);
        }

        public void LoadGoogleCloudSave(string saveName)
        {
            impl.LoadGoogleCloudSave(saveName);
        }

        public void ShowLeaderboard()
        {
            impl.ShowLeaderboard();
        }

        public void PostToLeaderboard(string leaderboardId, long score)
        {
            impl.PostToLeaderboard(leaderboardId, score);
        }

        public void ShowAchievement()
        {
            impl.ShowAchievement();
        }

        public void UnlockAchievement(string id)
        {
            impl.UnlockAchievement(id);
        }

        public void ResetAllAchievements()
        {
            impl.ResetAllAchievements();
        }

        public void ShowNoInternetPopUp()
        {
            ShowAlert("No Internet", "No Internet Connection");
        }

        public void Haptic(HapticType type)
        {
            impl.Haptic(type);
        }

        void InitGameURLScheme(GameURLSchemeType type, string ios, string android)
        {
            gameURLSchemes[(int)type] = new GameURLScheme();
            GameURLScheme scheme = gameURLSchemes[(int)type];
            scheme.iosScheme = ios;
            scheme.androidScheme = android;
        }
    }
}
