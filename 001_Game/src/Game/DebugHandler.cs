/*
 * Supplies developer debug actions and live read-outs for the game. Init stores Main, its support
 * services and its user data, and fixes the screenshot path. It must run before anything else
 * here, since every action reaches those references. InitGameDebug registers money and income
 * inspectors and a cheat button with the ADV debug panel, and their delegates read current values
 * each time they are polled. Most DEBUG methods fire one test call into a native, ads, tracking,
 * social, sharing, online or inbox service, and a few keep flags or a counter between calls.
 * TakeScreenshot writes the PNG that the share actions attach.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PriroNix.Config;
using PriroNix.Native;
using Opencoding.Console;
using Helpshift;

using PriroNix;
using PriroNix.BaseClass;
using PriroNix.Copy;
using PriroNix.Video;
using UnityEngine.UI;

namespace Game
{
    public class DebugHandler
    {
        /// <summary>
        /// These references are copied from Main in Init and stay null until then.
        /// </summary>
        GameSupport gameSupport;
        Main main;
        UserData userData;

        /*
     * DEBUG
     * ========================
     */

        private string DEBUGString;
        /// <summary>
        /// Built once in Init under persistentDataPath. TakeScreenshot writes this file and the
        /// share actions attach it, and the file persists between runs.
        /// </summary>
        string screenshotFilePath;

        /// <summary>
        /// Mirrors console visibility for DEBUGToggleConsole and starts hidden.
        /// </summary>
        bool DEBUGShowConsole = false;
        /// <summary>
        /// Starts false, so the first banner toggle shows the banner.
        /// </summary>
        bool DEBUGShowBanner = false;
        /// <summary>
        /// Public gate read by DEBUGShowInterstitial. It starts true, so the first toggle
        /// suppresses interstitials.
        /// </summary>
        public bool DEBUGShouldShowInterstitial = true;

        /// <summary>
        /// Incremented before each cloud save so every write carries a new value, starting at 1.
        /// </summary>
        int DEBUGGoogleCloudSaveVal = 0;


        /// <summary>
        /// Must be called before any other method here, because it copies the references that every
        /// action dereferences.
        /// </summary>
        public void Init(Main inMain)
        {
            main = inMain;
            gameSupport = inMain.gameSupport;
            userData = inMain.userData;
            screenshotFilePath = System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png");
        }

        /// <summary>
        /// The registered delegates read userData when the panel polls them, so Init must have run
        /// by then.
        /// </summary>
        public void InitGameDebug()
        {
            InitGameData();
        }

        [System.Diagnostics.Conditional("THIS_FUNCTION_WILL_NOT_BE_INCLUDED")]
        public void Update()
        {
            ADV.Debug.Update();
        }

        /// <summary>
        /// Forwards Unity's GUI pass so the ADV debug panel can draw.
        /// </summary>
        public void OnGUI()
        {
            ADV.Debug.OnGUI();
        }

        void DEBUGShowAlert()
        {
            gameSupport.nativeWrapper.ShowAlert("Test", "Showing Alert");
        }

        void DEBUGIsGameInstalled()
        {
            // Asks the native layer whether the game for the given URL scheme type is installed,
            // and reports the result in an alert.
            if (gameSupport.nativeWrapper.IsGameInstalled(GameURLSchemeType.Billionaire))
            {
                gameSupport.nativeWrapper.ShowAlert("APP", "Installed");
            }
            else
            {
                gameSupport.nativeWrapper.ShowAlert("APP", "Not installed");
            }
        }

        void DEBUGPlatformServiceSignIn()
        {
            gameSupport.nativeWrapper.SignInToPlatformService(false);
        }

        void DEBUGPlatformServiceSignOut()
        {
            gameSupport.nativeWrapper.SignOutPlatformService();
        }

        void DEBUGSaveGoogleCloudSave()
        {
            DEBUGGoogleCloudSaveVal++;
            // Builds a small JSON payload by concatenation; the first call writes val 1 under the
            // save name CloudSaveName.
            string testVal = "{ \"player\": \"sample player\", \"val\":" + DEBUGGoogleCloudSaveVal + "}";
            gameSupport.nativeWrapper.WriteGoogleCloudSave("CloudSaveName", testVal);
        }

        void DEBUGLoadGoogleCloudSave()
        {
            // Loads the same save name that the save action writes; the native wrapper handles the
            // result.
            gameSupport.nativeWrapper.LoadGoogleCloudSave("CloudSaveName");
        }

        void DEBUGPlatformServiceShowLeaderboard()
        {
            gameSupport.nativeWrapper.ShowLeaderboard();
        }

        void DEBUGPlatformServiceShowAchievement()
        {
            gameSupport.nativeWrapper.ShowAchievement();
        }

        void DEBUGPlatformServiceUnlockAchievement()
        {
            gameSupport.nativeWrapper.UnlockAchievement(string.Empty);
        }

        void DEBUGPlatformServiceResetAllAchievements()
        {
            gameSupport.nativeWrapper.ResetAllAchievements();
        }

        void DEBUGShowHelpshiftFAQ()
        {
            gameSupport.trackingHandler.ShowFAQs();
        }

        void DEBUGShowHelpshiftConversations()
        {
            gameSupport.trackingHandler.ShowConversations();
        }

        void DEBUGRateApp()
        {
            gameSupport.nativeWrapper.RateApp();
        }

        void DEBUGGoToStore()
        {
            Application.OpenURL(AppConfig.Instance.GetStoreURL());
        }

        void DEBUGGetStorageSize()
        {
            long storageSpace = gameSupport.nativeWrapper.GetStorageSize();
            // Shows the raw number returned by the native wrapper, with no units.
            gameSupport.nativeWrapper.ShowAlert("Available Storage", string.Format("{0}", storageSpace));
        }

        void DEBUGPlayVideoA()
        {
            // No RawImage target is passed; completion is reported by an alert from the callback.
            RawImage rt = null;
            string path = "http://quiz.example/Asset/30s_h264.mp4";
            // The player coroutine runs on Main, because this class is not a MonoBehaviour and
            // cannot start coroutines itself.
            main.StartCoroutine(ADV.Video.PlayVideo(main.gameObject, path, rt, () =>
            {
                gameSupport.nativeWrapper.ShowAlert("Video", "Video Finished playing");
            }));
        }
        void DEBUGPlayVideoB()
        {
            RawImage rt = null;
            string path = "http://videos.example/html5/videos/big_buck_bunny.mp4";
            main.StartCoroutine(ADV.Video.PlayVideo(main.gameObject, path, rt, () =>
            {
                gameSupport.nativeWrapper.ShowAlert("Video", "Video Finished playing");
            }));
        }
        void DEBUGPlayVideoLocal()
        {
            RawImage rt = null;
            // Plays a file from StreamingAssets instead of a remote URL.
            string path = Application.streamingAssetsPath + "/dummy.mp4";
            main.StartCoroutine(ADV.Video.PlayVideo(main.gameObject, path, rt, () =>
            {
                gameSupport.nativeWrapper.ShowAlert("Video", "Video Finished playing");
            }));
        }

        /// <summary>
        /// Resume, pause and stop act on whatever ADV.Video is currently playing.
        /// </summary>
        void DEBUGResumeVideo()
        {
            ADV.Video.ResumeVideo();
        }
        void DEBUGPauseVideo()
        {
            ADV.Video.PauseVideo();
        }
        void DEBUGStopVideo()
        {
            ADV.Video.StopVideo();
        }

        void DEBUGClearUserData()
        {
            // Wipes every PlayerPrefs key, marks Main as uninitialised and quits. In the Unity
            // editor Application.Quit is ignored, so the session keeps running.
            PlayerPrefs.DeleteAll();
            main.initialized = false;
            Application.Quit();
        }

        string DEBUGUserDataVal()
        {
            // Reads the counter that DEBUGUploadCloudData increments, so a cloud round trip can be
            // checked.
            return userData.testVal.ToString();
        }

        string DEBUGUserDataAdsStatus()
        {
            return userData.adsRemoved.ToString();
        }

        void DEBUGShowCopyENG()
        {
            // Switches the global language before reading the key, so the language stays changed
            // after the alert.
            ADV.Copy.ChangeLanguage(LangSupport.ENG);
            string strTest = ADV.Copy.GetCopy("STR_PN_1DAY(S)");
            gameSupport.nativeWrapper.ShowAlert("Copy For STR_PN_1DAY(S) in ENG", strTest);
        }

        void DEBUGShowCopyIND()
        {
            // Runs the same check for IND, and it also leaves the language switched.
            ADV.Copy.ChangeLanguage(LangSupport.IND);
            string strTest = ADV.Copy.GetCopy("STR_PN_1DAY(S)");
            gameSupport.nativeWrapper.ShowAlert("STR_PN_1DAY(S) in IDN", strTest);
        }

        void DEBUGBuyIAP1()
        {
            // Starts the purchase, then hides the ADV debug panel; the other two IAP actions
            // follow the same pattern.
            gameSupport.iapHandler.PurchaseIAP(IAPType.IAPType1);
            PriroNix.ADV.Debug.Show(false);
        }

        void DEBUGBuyIAP2()
        {
            gameSupport.iapHandler.PurchaseIAP(IAPType.IAPType2);
            PriroNix.ADV.Debug.Show(false);
        }

        void DEBUGBuyIAP3()
        {
            gameSupport.iapHandler.PurchaseIAP(IAPType.IAPType3);
            PriroNix.ADV.Debug.Show(false);
        }

        void DEBUGRestorePurchase()
        {
            gameSupport.iapHandler.RestorePurchase();
        }

        private void DEBUGToggleConsole()
        {
            // Flips the local flag and pushes it to DebugConsole, so visibility follows this flag
            // rather than the console's current state.
            DEBUGShowConsole = !DEBUGShowConsole;
            DebugConsole.IsVisible = DEBUGShowConsole;
        }

        void DEBUGToggleDebug()
        {
            PriroNix.ADV.Debug.ToggleDebug();
        }

        void DEBUGToggleDeviceInfo()
        {
            PriroNix.ADV.Debug.ToggleDeviceInfo();
        }

        void DEBUGShowPushNotifPermission()
        {
            gameSupport.swrveHandler.ShowPushNotifPermission();
        }

        void DEBUGToggleIAMCampaign()
        {
            // Reports gameplay-ready to the tracking handler; nothing in this class is toggled.
            gameSupport.trackingHandler.TrackGameplayReady();
        }

        void DEBUGToggleBanner()
        {
            DEBUGShowBanner = !DEBUGShowBanner;
            // Pushes the flipped flag to the ads handler: going from false to true shows the
            // banner, and from true to false hides it.
            gameSupport.adsHandler.SetBannerVisibility(DEBUGShowBanner);
        }

        void DEBUGToggleInterstitial()
        {
            // Only flips the gate; no ad is shown here.
            DEBUGShouldShowInterstitial = !DEBUGShouldShowInterstitial;
        }

        void DEBUGShowInterstitial()
        {
            // Nothing is shown while the gate is off.
            if (DEBUGShouldShowInterstitial)
            {
                gameSupport.adsHandler.ShowInterstitial();
            }
        }

        void DEBUGShowRewardedVideo()
        {
            gameSupport.adsHandler.ShowRewardedVideo();
        }

        void DEBUGTrackVirtualCoin1()
        {
            // Reports 20 units of VirtualCoin1; the other coin action reports 40 of VirtualCoin2.
            gameSupport.trackingHandler.TrackVirtualItem(TrackingType.VirtualCoin1, 20);
        }

        void DEBUGTrackVirtualCoin2()
        {
            gameSupport.trackingHandler.TrackVirtualItem(TrackingType.VirtualCoin2, 40);
        }

        void DEBUGTrackTutorial()
        {
            // Reports tutorial step 0 under the name TUTORIAL_1.
            gameSupport.trackingHandler.TrackTutorial(0, "TUTORIAL_1");
        }

        void DEBUGFBLogin()
        {
            gameSupport.fbHandler.Login();
        }

        void DEBUGFBLogout()
        {
            gameSupport.fbHandler.Logout();
        }

        void DEBUGFBShare()
        {
            // Shares a fixed video page link through the social handler.
            gameSupport.fbHandler.Share("https://business.facebook.com/samplestudio/videos/1000000000000000/");
        }

        void DEBUGFBInvite()
        {
            gameSupport.fbHandler.InviteFriends();
        }

        void DEBUGGetFBFriends()
        {
            gameSupport.fbHandler.GetFriends();
        }

        void DEBUGGetProfilePicture()
        {
            // Requests the picture for the loaded profile's user ID, so a profile must already be
            // loaded.
            gameSupport.fbHandler.GetProfilePictureFor(gameSupport.fbHandler.profile.userID);
        }

        void DEBUGFBPermissionReset()
        {
            gameSupport.fbHandler.ResetFBPermission();
        }

        void DEBUGTestException()
        {
            // Triggers the tracking handler's test exception; DEBUGTestCrash triggers its test
            // crash.
            gameSupport.trackingHandler.TestException();
        }

        void DEBUGTestCrash()
        {
            gameSupport.trackingHandler.TestCrash();
        }

        void DEBUGSendMail()
        {
            gameSupport.shareHandler.SendSupportMail();
        }

        void DEBUGTakeScreenshot()
        {
            // Started on Main because the capture coroutine needs a MonoBehaviour host.
            main.StartCoroutine(TakeScreenshot());
        }

        IEnumerator TakeScreenshot()
        {
            // Waiting for the end of the frame lets ReadPixels copy a fully rendered screen.
            yield return new WaitForEndOfFrame();
            int targetWidth = Screen.width;
            int targetHeight = Screen.height;
            // Captures the whole screen at its current resolution, for example 1080 x 1920 pixels,
            // as RGB24 without mipmaps.
            Rect boundRect = new Rect(0, 0, targetWidth, targetHeight);
            var tex = new Texture2D(targetWidth, targetHeight, TextureFormat.RGB24, false);
            tex.ReadPixels(boundRect, 0, 0);
            tex.Apply();
            var bytes = tex.EncodeToPNG();
            // The texture is destroyed right after encoding so each capture frees it; only the PNG
            // bytes are kept.
            UnityEngine.Object.Destroy(tex);
            string filePath = Application.persistentDataPath;
            // Creates the folder and an empty file when they are missing, then overwrites the file
            // with the PNG bytes.
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }

            if (!System.IO.File.Exists(screenshotFilePath))
            {
                System.IO.File.Create(screenshotFilePath).Dispose();
            }
            System.IO.File.WriteAllBytes(screenshotFilePath, bytes);
        }

        void DEBUGShareInstagram()
        {
            // Each share action sends the last saved screenshot with a fixed title and message, so
            // run DEBUGTakeScreenshot first if none has been saved yet.
            gameSupport.shareHandler.ShareTo(ShareType.Instagram, "Title", "Share via Instagram", screenshotFilePath);
        }

        void DEBUGShareFacebook()
        {
            gameSupport.shareHandler.ShareTo(ShareType.Facebook, "Title", "Share via Facebook", screenshotFilePath);
        }

        void DEBUGShareTwitter()
        {
            gameSupport.shareHandler.ShareTo(ShareType.Twitter, "Title", "Share via Twitter", screenshotFilePath);
        }

        void DEBUGShareMail()
        {
            gameSupport.shareHandler.ShareTo(ShareType.Mail, "Title", "Share via Mail", screenshotFilePath);
        }

        void DEBUGShareWhatsapp()
        {
            gameSupport.shareHandler.ShareTo(ShareType.Whatsapp, "Title", "Share via whatsapp", screenshotFilePath);
        }

        void DEBUGShareMessage()
        {
            gameSupport.shareHandler.ShareTo(ShareType.Message, "Title", "Share via message", screenshotFilePath);
        }

        void DEBUGShareLink()
        {
            // Shares a link with a title and no image.
            gameSupport.shareHandler.ShareLink("Test Title", "http://www.studio.example");
        }

        void DEBUGUploadCloudData()
        {
            // Bumps testVal before serialising all of userData with JsonUtility. Each upload
            // therefore differs, and a later download can be checked with DEBUGUserDataVal.
            main.userData.testVal++;
            string data = JsonUtility.ToJson(main.userData);
            string imgName = "previewData";
            gameSupport.onlineHandler.UploadCloudSave(data, imgName);
        }

        void DEBUGDownloadCloudData()
        {
            gameSupport.onlineHandler.DownloadCloudSave();
        }

        void DEBUGListCloudDataVersions()
        {
            gameSupport.onlineHandler.ListCloudDataVersions();
        }

        void DEBUGServerGetTime()
        {
            gameSupport.onlineHandler.ServerGetTime();
        }

        void DEBUGServerGetCloudList()
        {
            gameSupport.onlineHandler.ServerGetCloudList();
        }

        void DEBUGServerUpdateCloudSavePreview()
        {
            gameSupport.onlineHandler.ServerUpdateCloudSavePreview();
        }

        void DEBUGServerGetReferralLink()
        {
            gameSupport.onlineHandler.ServerGetReferralLink();
        }

        void DEBUGServerUpdateReferral()
        {
            gameSupport.onlineHandler.ServerUpdateReferral();
        }

        void DEBUGServerGetReferralCount()
        {
            gameSupport.onlineHandler.ServerGetReferralCount();
        }

        void DEBUGServerResetReferralCount()
        {
            gameSupport.onlineHandler.ServerResetReferralCount();
        }

        void DEBUGServerGetInbox()
        {
            PriroNix.ADV.Inbox.SyncInbox();
        }

        void DEBUGServerClaimInbox()
        {
            // The inbox claim, delete and read actions all pass 0 as their argument.
            PriroNix.ADV.Inbox.Claim(0);
        }

        void DEBUGServerDeleteInbox()
        {
            PriroNix.ADV.Inbox.Delete(0);
        }

        void DEBUGServerReadInbox()
        {
            PriroNix.ADV.Inbox.Read(0);
        }

        void DEBUGServerClaimPromoCode()
        {
            // Uses one fixed test code, so repeated presses submit the same code.
            string code = "PROMOTEST";
            gameSupport.onlineHandler.ServerClaimPromoCode(code);
        }

        void DEBUGServerGetLeaderboard()
        {
            // Requests the leaderboard with 100 as the rank argument.
            int rank = 100;
            gameSupport.onlineHandler.ServerGetLeaderboard(rank);
        }

        void DEBUGServerUpdateLeaderboard()
        {
            gameSupport.onlineHandler.ServerUpdateLeaderboard(100f);
        }

        void DEBUGServerLogError()
        {
            // Logs a fixed version string, error name and stack text to the server.
            gameSupport.onlineHandler.ServerLogError("1.0.0", "TestError", "DummyStack");
        }

        void DEBUGOpenWebView()
        {
            // Appends this device's unique identifier to the survey path before opening it in the
            // web view.
            string url = "https://api.studio.example/idlegame/survey/polling.php?dev/" + SystemInfo.deviceUniqueIdentifier + "/1";
            gameSupport.onlineHandler.ShowWebView(url);
        }
        void DEBUGOpenWebView2()
        {
            string url = "https://www.facebook.com/samplegamepage/photos/a.1000000000000000/1000000000000001/?type=3&permPage=1";
            gameSupport.onlineHandler.ShowWebView(url);
        }

        void DEBUGHapticLight()
        {
            // The three haptic actions differ only in intensity: light, medium and hard.
            gameSupport.nativeWrapper.Haptic(HapticType.HapticType_Light);
        }

        void DEBUGHapticMedium()
        {
            gameSupport.nativeWrapper.Haptic(HapticType.HapticType_Medium);
        }

        void DEBUGHapticHard()
        {
            gameSupport.nativeWrapper.Haptic(HapticType.HapticType_Hard);
        }

        private void InitGameData()
        {
            // Each inspector is registered under the GAME DATA group. Its delegate is evaluated
            // whenever the panel refreshes, so the values stay live.
            ADV.Debug.AddInspector("Current Money", delegate ()
            {
                return Util.CurrencyToString(userData.currentMoney);
            }, "GAME DATA");
            ADV.Debug.AddInspector("Money Per Sec", delegate ()
            {
                return Util.CurrencyToString(userData.moneyPerSec);
            }, "GAME DATA");
            ADV.Debug.AddInspector("Money Per Min", delegate ()
            {
                // Income per minute is income per second times 60, rounded to 2 decimals: 1.2345
                // per second shows as 74.07.
                double value = System.Math.Round(userData.moneyPerSec * 60, 2);
                return Util.CurrencyToString(value);
            }, "GAME DATA");
            ADV.Debug.AddInspector("Session Time", delegate ()
            {
                // Divides the stored session time by 1000 before display, so 90000 shows as 90.
                return (userData.sessionTime / 1000).ToString();
            }, "GAME DATA");

            ADV.Debug.AddInspector("Counter Money Per Sec", delegate ()
            {
                var counterManager = GameManager.counterManager;
                double value = 0;
                // Shows 0 until the manager reports isInit; the train and rocket read-outs below
                // use the same guard.
                if (counterManager.isInit)
                {
                    value = counterManager.GetTotalMoneyPerSec();
                }
                return Util.CurrencyToString(value);
            }, "GAME DATA");

            ADV.Debug.AddInspector("Train Money Per Sec", delegate ()
            {
                var stationManager = GameManager.transportStationManager;
                double value = 0;
                if (stationManager.isInit)
                {
                    value = stationManager.GetMoneyPerSec();
                }
                return Util.CurrencyToString(value);
            }, "GAME DATA");

            ADV.Debug.AddInspector("Rocket Money Per Sec", delegate ()
            {
                var rocketManager = GameManager.rocketStationManager;
                double value = 0;
                if (rocketManager.isInit)
                {
                    value = rocketManager.GetMoneyPerSec();
                }
                return Util.CurrencyToString(value);
            }, "GAME DATA");

            ADV.Debug.AddButton("Cheat Money add 1mill", delegate ()
            {
                // Adds 1,000,000 money through the ActivityManager singleton on each press.
                ActivityManager activityManager = Singleton<ActivityManager>.Instance;
                double money = 1000000;
                activityManager.AddMoney(money);
            }, "GAME DATA");
        }
    }
}
