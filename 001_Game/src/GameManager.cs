/*
 * Starts the game and holds the shared manager singletons in static fields. Init runs the setup as
 * a chain of callbacks: assets, passenger pool and a first time setup, then the database, then a
 * server time sync, and finally the game managers in an order set by what they read. SyncTime
 * stores the gap between the local and server clocks, and GetLocalServerTime applies it. On pause
 * the current time is saved; on resume the clock is read again and offline earnings are paid.
 */
using System;
using PriroNix.BaseClass;
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    public Game.Main main;
    public Game.UserData userData;

    // Initializer
    public static DBManager dbManager = DBManager.Instance;
    public static AssetManager assetManager = AssetManager.Instance;
    public static PassengerManager passengerManager = PassengerManager.Instance;
    public static UIManager uiManager;
    public static CounterManager counterManager = CounterManager.Instance;
    public static TransportStationManager transportStationManager = TransportStationManager.Instance;
    public static RocketStationManager rocketStationManager = RocketStationManager.Instance;
    public static ActivityManager activityManager = ActivityManager.Instance;
    public static EarningManager earningManager = EarningManager.Instance;
    public static TimeManager timeManager = TimeManager.Instance;
    public static MilestoneManager milestoneManager = MilestoneManager.Instance;
    public static ScheduleManager scheduleManager = ScheduleManager.Instance;
    public static EventManager eventManager = EventManager.Instance;

    public static DateTime serverTime;
    public static long deltaLocalServerTime = 0L; // This will aggregate the local time and use as server time
    private Coroutine timeSyncRoutine;
    public bool isInit;

    public GameManager() {}

    public void Init(Game.Main main)
    {
        this.main = main;
        userData = main.userData;
        uiManager = main.mainCanvas.GetComponent<UIManager>();

        assetManager.Init(() => {
            passengerManager.Init(this);
            timeManager.PreInit();

            scheduleManager = ScheduleManager.Instance;
            eventManager = EventManager.Instance;

            dbManager.Init(() => {
                // SyncTime callback
                SyncTime(() => {
                    var currentTime = GetLocalServerTime();

                    timeManager.Init(currentTime);
                    milestoneManager.Init(this);

                    // The counter, transport and rocket managers must be set up before
                    // activityManager.Init, because that method computes effectiveness from all
                    // three.
                    counterManager.Init(this);

                    transportStationManager.Init(this);
                    rocketStationManager.Init(this);

                    activityManager.Init(this);
                    earningManager.Init(this);
                    // Comes after activityManager.Init because paying offline earnings calls
                    // activityManager.AddMoney.
                    earningManager.GetOfflineEarning();

                    isInit = true;
                    uiManager.splashScreenFadeOut();
                });
            });
        });
    }

    public void SyncTime(Action onSuccess = null)
    {
        if (timeSyncRoutine != null)
        {
            // Stopping an earlier request means its callback never runs, so only the latest
            // SyncTime calls its onSuccess.
            main.StopCoroutine(timeSyncRoutine);
        }

        timeSyncRoutine = main.StartCoroutine(ServerUtility.GetCurrentTime((date) =>
        {
            serverTime = date;
            // Local time minus server time, in milliseconds. It is positive when the device clock
            // is ahead.
            deltaLocalServerTime = (long)DateTime.UtcNow.Subtract(serverTime).TotalMilliseconds;
            PriroNix.Utilities.Util.SafeInvoke(onSuccess);
            Debug.Log("Sync time success");
        }, () => 
        {
            // On failure the local clock is used with zero offset, and onSuccess still runs, so
            // setup goes on without a server.
            serverTime = DateTime.UtcNow;
            deltaLocalServerTime = 0L;
            PriroNix.Utilities.Util.SafeInvoke(onSuccess);
            Debug.Log("Sync time failed");
        }
        ));
    }

    public long GetLocalServerTime()
    {
        long epochTicks = new DateTime(1970, 1, 1).Ticks;
        long unixTime = ((DateTime.UtcNow.Ticks - epochTicks) / TimeSpan.TicksPerMillisecond);

        // Converts UTC now to Unix milliseconds and removes the stored offset. For example, a
        // local time of 1,000,500 with a delta of 500 gives 1,000,000, the server's clock.
        return (unixTime - deltaLocalServerTime);
    }

    public void AddSessionTime(long session)
    {
        userData.sessionTime += session;
    }

    public void ApplicationPause(bool isPause)
    {
        // Pause events that arrive before setup has finished are ignored.
        if (isInit)
        {
            if (isPause)
            {
                // This is the timestamp that CalculateOfflineEarning measures the time away from.
                userData.lastPlayedTime = timeManager.Now;
            }
            else
            {
                // No frame has run since the pause, so the clock is read again before paying.
                timeManager.SyncTime(GetLocalServerTime());
                earningManager.GetOfflineEarning();
            }
        }
    }
}
