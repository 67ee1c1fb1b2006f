/*
 * Works out money earned while the game was not running, adds it to the balance and shows a popup.
 * The time away is the clock time minus userData.lastPlayedTime, counted in whole seconds and
 * capped at OFFLINE_DURATION_CAP. That time is multiplied by the saved moneyPerSec.
 */
using PriroNix.BaseClass;
using UnityEngine;

public class EarningManager : Singleton<EarningManager>, Manager
{
    /// <summary>
    /// Offline time counts at most this many seconds.
    /// </summary>
    public static int OFFLINE_DURATION_CAP = 3600;
    private const int OFFLINE_EARNING_TRIGGER = 5;

    private GameManager gameManager;
    private Game.UserData userData;

    private long offlineTime;

    public EarningManager()
    { }

    public void Init(GameManager gameManager)
    {
        this.gameManager = gameManager;
        userData = gameManager.userData;
    }

    public void GetOfflineEarning()
    {
        double offlineEarning = CalculateOfflineEarning();
        if (offlineEarning > 0d)
        {
            GameManager.activityManager.AddMoney(offlineEarning);
            GameManager.uiManager.ShowOfflineEarningPopup(offlineEarning);
        }

        Debug.Log("offline earning : " + offlineEarning);
    }

    public double CalculateOfflineEarning()
    {
        double result = 0d;
        long time = TimeManager.Instance.Now;
        long delta = time - userData.lastPlayedTime;
        // The delta is in milliseconds, and integer division drops the remainder. For example,
        // 90,500 ms gives 90 s and earns 90 * moneyPerSec. Anything under 5 s, including a
        // negative delta, earns 0, and anything over 3600 s counts as 3600.
        offlineTime = System.Math.Min(delta / 1000, OFFLINE_DURATION_CAP);
        if (offlineTime >= OFFLINE_EARNING_TRIGGER)
        {
            result = offlineTime * userData.moneyPerSec;
        }

        return result;
    }

    public void Reset()
    {
    }
}
