/*
 * Persistent root MonoBehaviour that boots the app, owns the configuration, the save data and the
 * GameSupport services, and receives string callbacks from the platform layer. Start-up runs in
 * three stages. Awake sets up the screen and canvas and hands Init to AppManager as a callback.
 * Init builds the config and services and loads or creates the save. InitGameplay tracks the
 * session, handles a launch notification and starts GameManager. The initialized flag gates
 * per-frame updates and the pause and quit handling, and SuspendGame writes the save on pause or
 * quit.
 */
using UnityEngine;
using UnityEngine.UI;
using PriroNix;
using PriroNix.BaseClass;
using PriroNix.Native;
using PriroNix.Utilities;

namespace Game
{
    public class Main : MonoBehaviour
    {
        public Canvas mainCanvas;
        public RectTransform contentContainer;
        public GameSupport gameSupport;
        [HideInInspector]
        public GameConfig gameConfig;
        public DebugHandler debugHandler;
        [HideInInspector]
        public UserData userData;

        /// <summary>
        /// Set only by OnInternetAvailabilityChanged, where "1" means online.
        /// </summary>
        [HideInInspector]
        public bool internetAvailable;
        /// <summary>
        /// Set at the end of InitGameplay. Once it is true, Init does nothing, and SuspendGame also
        /// ends tracking and schedules notifications before saving.
        /// </summary>
        [HideInInspector]
        public bool gameReady;
        /// <summary>
        /// Set once Init has built every service. Update, the pause and quit handlers and the
        /// internet callback all do nothing before that.
        /// </summary>
        [HideInInspector]
        public bool initialized;
        /// <summary>
        /// Computed once in Awake from the screen's width-to-height ratio.
        /// </summary>
        [HideInInspector]
        public bool iPhoneX;

        [Header("TEMP DB")]
        public TextAsset counterDB;
        public TextAsset trainStationDB;
        public TextAsset rocketStationDB;
        public TextAsset counterMilestoneDB;
        public TextAsset stationMilestoneDB;

        /// <summary>
        /// Holds the last value passed to OnReceiveURLScheme and stays empty until then.
        /// </summary>
        private string urlScheme;

        // ================================================================================================
        // UNITY FUNCTIONS
        // ================================================================================================
        private void Awake()
        {
            // Gives the object a fixed name, whatever it was called in the scene.
            gameObject.name = "Main";

            //set frame rate
            Application.targetFrameRate = 60;

            urlScheme = string.Empty;

            // Only one touch is reported at a time.
            Input.multiTouchEnabled = false;

            // Keeps this object and the canvas alive across scene loads, so the services held in
            // these fields survive scene changes.
            DontDestroyOnLoad(this);
            DontDestroyOnLoad(mainCanvas);

            //resolution
            float w = (float)Screen.width;
            float h = (float)Screen.height;
            float screenRatio = w / h;

            // A width-to-height ratio at or below 0.56 counts as a tall screen. For example,
            // 1125×2436 gives 0.46 (true), while 1080×1920 gives 0.5625 (false). Landscape ratios
            // are above 1 and never match.
            iPhoneX = screenRatio <= 0.56f ? true : false;
            if (iPhoneX)
            {
                CanvasScaler canvasScaler = mainCanvas.GetComponent<CanvasScaler>();
                // Scales the canvas by width only, then pulls the content's top edge down 70 units
                // and lifts its bottom edge 30 units.
                canvasScaler.matchWidthOrHeight = 0f;

                float tempMax = -70f;
                float tempMin = 30f;
                contentContainer.offsetMax = new Vector2(contentContainer.offsetMax.x,
                    tempMax);
                contentContainer.offsetMin = new Vector2(contentContainer.offsetMin.x,
                    tempMin);
            }

            //set active canvas gameobject
            UnityUtility.ActiveState(mainCanvas.gameObject, true);

            // Init is passed as a callback, so the rest of start-up runs when AppManager invokes
            // it, not here.
            PersistentSingletonBehaviour<AppManager>.Instance.Init(Init, mainCanvas.transform);

            return;
        }

        public void Init()
        {
            // gameReady only turns true in InitGameplay, so this guard stops Init from rebuilding
            // the services after gameplay has started.
            if (!gameReady)
            {
                //init all base class
                PersistentSingletonBehaviour<AppManager>.Instance.BootUp();

                gameConfig = new GameConfig();

                gameSupport = new GameSupport();
                debugHandler = new DebugHandler();

                // Load runs before the handlers are given this Main, so userData is already set
                // when they receive it.
                Load();

                debugHandler.Init(this);

                gameSupport.Init(this, OnInternetAvailabilityChanged);

                // Set last, so Update and the lifecycle handlers stay idle until every service
                // exists.
                initialized = true;
            }

            return;
        }

        public void InitGameplay()
        {
            //handle first session
            gameSupport.trackingHandler.TrackSessionStart();

            debugHandler.InitGameDebug();

            gameSupport.swrveHandler.ShowPushNotifPermission();

            //referral feature
            gameSupport.onlineHandler.ServerGetReferralLink();

            // A non-zero type means the app was launched from a local notification. It is handled
            // like a live one, which also clears the stored type.
            int notifType = gameSupport.nativeWrapper.GetLaunchedFromLocalNotificationType();
            if (notifType != 0)
            {
                OnReceivedLocalNotification(notifType.ToString());
            }

            //handle first gameplay
            gameSupport.trackingHandler.TrackGameplayReady();

            // Set before GameManager.Init, so the manager starts with gameReady already true.
            gameReady = true;

            //init manager gameDebug must be above this
            GameManager.Instance.Init(this);

            return;
        }

        private void Update()
        {
            // The services exist only after Init, so ticking is skipped until initialized is set.
            if ((gameSupport != null) && (initialized == true))
            {
                //check deltatime
                float deltaTime = Time.deltaTime;

                gameSupport.Update(deltaTime);
            }

            return;
        }

        //OnApplicationPause dont get called on editor, so treat it as OnApplicationQuit for saving
        private void OnApplicationPause(bool isPause)
        {
            if (initialized == true)
            {
                if (isPause == true) //pause
                {
                    // GameManager is told about every pause, but about a resume only when the app
                    // really returns from the background.
                    GameManager.Instance.ApplicationPause(isPause);

                    //allow to background always
                    if (!gameSupport.HasAnyProcess())
                    {
                        // Tracking, notification scheduling and saving are skipped on this pause
                        // while gameSupport reports a running process.
                        SuspendGame();
                    }
                }
                else //resume
                {
                    bool isFromBackground = gameSupport.nativeWrapper.IsFromBackground();
                    // The background flag is cleared first, so a later resume reads it as false
                    // unless it is set again.
                    if (isFromBackground == true)
                    {
                        //clear from background flag
                        gameSupport.nativeWrapper.ClearFromBackgroundFlag();

                        //resync time && inbox ADV
                        ADV.Inbox.SyncInbox();

                        //onlines
                        gameSupport.onlineHandler.ServerGetIAPConfig();

                        GameManager.Instance.ApplicationPause(isPause);
                    }

                    //force set as false when resume game, 
                    //because when other app show native alert, focus will be lose and then show native alert. 
                    gameSupport.nativeWrapper.nativeAlertShowing = false;

                    TrackingData trackingData = gameSupport.trackingHandler.trackingData;
                    // The session clock restarts on every resume, whether or not the app came back
                    // from the background.
                    trackingData.SetStartTime();

                    //cancel local notif (badge icon stays)
                    gameSupport.notificationHandler.CancelAllLocalNotification();
                }
            }
        }

        private void OnApplicationQuit()
        {
            if (initialized == true)
            {
                SuspendGame();
            }

            return;
        }

        // ================================================================================================
        // USER DATA FUNCTIONS
        // ================================================================================================
        private void Load()
        {
            // The running app version goes to UserData.Init, together with whether the save is
            // new.
            string curVersion = Application.version;

            bool newSave = false;

            // A null result means nothing is saved under USERDATA_KEY, so a fresh UserData is
            // created and marked as new.
            userData = ADV.Save.GetData<UserData>(Parameter.USERDATA_KEY);
            //NO EXISTING SAVE FOUND (FRESH INSTALL)
            if (userData == null)
            {
                userData = new UserData();
                newSave = true;
            }

            userData.Init(newSave, curVersion);

            return;
        }

        public void Save()
        {
            // User data and tracking data are written under separate keys, in that order.
            ADV.Save.SetData(Parameter.USERDATA_KEY, userData);

            TrackingData trackingData = gameSupport.trackingHandler.trackingData;
            ADV.Save.SetData(Parameter.TRACKINGDATA_KEY, trackingData);

            return;
        }

        // ================================================================================================
        // SHARED GAMEPLAY FUNCTIONS
        // ================================================================================================
        public void OnInternetAvailabilityChanged(string val)
        {
            if (initialized == true)
            {
                // Only the exact string "1" means available, and any other value counts as
                // unavailable. Before initialized is set, the value is ignored and
                // internetAvailable keeps its old value.
                internetAvailable = val == "1" ? true : false;
                if (internetAvailable == true)
                {
                    gameSupport.nativeWrapper.ShowAlert("Internet Status", "Available");
                }
                else
                {
                    gameSupport.nativeWrapper.ShowAlert("Internet Status", "Unavailable");
                }
            }

            return;
        }

        public void OnNativeAlertClicked(string val)
        {
            // Only "1" clears the alert flag, and any other value leaves it unchanged.
            bool alertClosed = val == "1" ? true : false;
            if (alertClosed == true)
            {
                //any
                gameSupport.nativeWrapper.nativeAlertShowing = false;
            }

            return;
        }

        public void OnBackButtonPressed(string val)
        {
            bool pressed = val == "1" ? true : false;
            if (pressed == true)
            {
                gameSupport.nativeWrapper.ShowAlert("Android", "Pressed back button");
            }

            return;
        }

        public void OnShareSuccess(string val)
        {
            gameSupport.shareHandler.OnShareSuccess(val);

            return;
        }

        public void OnPermissionRequested(string val)
        {
            bool success = val == "1" ? true : false;
            if (success == true)
            {
            }

            return;
        }

        public void OnReceivedLocalNotification(string type)
        {
            gameSupport.nativeWrapper.ShowAlert("Local Notification", type);
            gameSupport.nativeWrapper.ClearLaunchedFromLocalNotificationType();

            return;
        }

        public void OnReceivedSilentPush(string jsonVal)
        {
            gameSupport.nativeWrapper.ShowAlert("Silent Push Notif", jsonVal);

            return;
        }

        public void OnShareFailed(string val)
        {
            gameSupport.shareHandler.OnShareFailed(val);

            return;
        }

        public void OnReceiveURLScheme(string val)
        {
            // Overwrites any earlier scheme.
            urlScheme = val;

            return;
        }

        public void OnPlatformServiceSignedIn(string val)
        {
            // On "1" it shows a success alert and starts IAP initialization; any other value does
            // nothing.
            bool success = val == "1" ? true : false;
            if (success == true)
            {
                gameSupport.nativeWrapper.ShowAlert("Google Status", "Sign in successful");
                gameSupport.iapHandler.InitIAP();
            }

            return;
        }

        public void OnGoogleCloudSaveFinished(string val)
        {
            string text = string.Empty;
            // The payload is JSON whose numeric type is cast to GoogleCloudSaveResponseType. A
            // type that matches no case leaves text empty, and the alert is still shown.
            GoogleCloudSaveResponse response = JsonUtility.FromJson<GoogleCloudSaveResponse>(val);
            switch ((GoogleCloudSaveResponseType)response.type)
            {
                case GoogleCloudSaveResponseType.OPEN_SNAPSHOT_NO_ACCOUNT:
                {
                    text = "Failed opening snapshot no account";
                    break;
                }
                case GoogleCloudSaveResponseType.UPLOAD_OPEN_SNAPSHOT_FAILED:
                {
                    text = "Failed opening snapshot when upload";
                    break;
                }
                case GoogleCloudSaveResponseType.UPLOAD_SUCCESS:
                {
                    text = "Upload success";
                    break;
                }
                case GoogleCloudSaveResponseType.DOWNLOAD_NO_ACCOUNT:
                {
                    text = "Download failed no account";
                    break;
                }
                case GoogleCloudSaveResponseType.DOWNLOAD_OPEN_SNAPSHOT_FAILED:
                {
                    text = "Download failed opening snapshot";
                    break;
                }
                case GoogleCloudSaveResponseType.DOWNLOAD_NO_DATA:
                {
                    text = "Download failed no data";
                    break;
                }
                case GoogleCloudSaveResponseType.DOWNLOAD_WITH_DATA:
                {
                    // On a download that returns data, the alert shows the raw downloaded data
                    // itself.
                    text = response.data;
                    break;
                }
            }
            gameSupport.nativeWrapper.ShowAlert("Google Cloud Save", text);

            return;
        }

        private void SuspendGame()
        {
            // Ending the session and scheduling notifications require gameplay to have started,
            // but saving happens either way.
            if (gameReady)
            {
                gameSupport.trackingHandler.TrackSessionEnd();
                gameSupport.notificationHandler.ScheduleLocalNotification();
            }

            Save();

            return;
        }

        [System.Diagnostics.Conditional("THIS_FUNCTION_WILL_NOT_BE_INCLUDED")]
        private void OnGUI()
        {
            // debugHandler exists only after Init, hence this check.
            if (initialized == true)
            {
                debugHandler.OnGUI();
            }

            return;
        }
    }
}
