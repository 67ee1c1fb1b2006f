/*
 * Tracks the player's money and rates for the rest of the game: it adds money, charges purchases
 * and reports the money-per-second and effectiveness figures. Init must come after GameManager has
 * set its userData, because every method reads or writes userData.currentMoney. Results go out
 * through the public Action fields rather than as return values, so UI code learns of changes by
 * subscribing. Money-per-second comes from the rocket station manager. Effectiveness combines the
 * passenger rates of the counter, transport station and rocket station managers.
 */
using System;
using PriroNix.BaseClass;
using DG.Tweening;
using UnityEngine;

public class ActivityManager : Singleton<ActivityManager>, Manager
{
    private GameManager gameManager;
    private Game.UserData userData;

    public Action onInit;
    public Action<double> onUpdateMoney;
    public Action<double> onUpdateMoneyPerSec;
    public Action<double> onShowFlyingItem;
    public Action<float> onUpdateEffectiveness;

    public bool isFreeMoney;

    public bool isOnUI;
    public bool isPanning;
    public double moneyPerSecond;

    private float delayFlyingItem = 5f;

    public ActivityManager()
    { }

    public void Init(GameManager gameManager)
    {
        this.gameManager = gameManager;
        userData = gameManager.userData;

        isFreeMoney = false;
        // Pushes the loaded balance to subscribers straight away, before any AddMoney or Buy call,
        // so the first value they see is the saved money.
        UnityUtility.Invoker(onUpdateMoney, userData.currentMoney);
        UpdateEffectiveness();
        UpdateMoneyPerSecond();
    }

    public void Reset()
    {
    }

    public void AddMoney(double value, float delayVisual = 0f)
    {
        userData.currentMoney += value;
        // The stored balance goes through Util.Cap. Only the displayed copy is rounded to 2
        // decimals, so fractions keep adding up in userData.
        userData.currentMoney = Util.Cap(userData.currentMoney, true);
        double viewMoney = Math.Round(userData.currentMoney, 2);

        if (delayVisual > 0f)
        {
            // viewMoney is captured when AddMoney runs. A delayed call therefore shows the balance
            // from that moment, even if money changes before the delay ends.
            DOVirtual.DelayedCall(delayVisual, () =>
            {
                UnityUtility.Invoker(onUpdateMoney, viewMoney);
            });
        }
        else
        {
            UnityUtility.Invoker(onUpdateMoney, viewMoney);
        }
    }

    public bool Buy(double price)
    {
        // When isFreeMoney is set, the purchase succeeds without taking money and without raising
        // onUpdateMoney. When it is not set and the balance is below the price, nothing changes
        // and false is returned.
        bool isSuccess = isFreeMoney;
        double currentMoney = userData.currentMoney;
        if (!isFreeMoney && currentMoney >= price)
        {
            currentMoney -= price;
            userData.currentMoney = currentMoney;
            isSuccess = true;
            double viewMoney = Math.Round(currentMoney, 2);
            UnityUtility.Invoker(onUpdateMoney, viewMoney);
        }

        return isSuccess;
    }

    public bool IsMoneySufficient(double price)
    {
        return userData.currentMoney >= price;
    }

    public void UpdateMoneyPerSecond()
    {
        double result = GameManager.rocketStationManager.GetMoneyPerSec();
        UnityUtility.Invoker(onUpdateMoneyPerSec, result);
    }

    public void UpdateEffectiveness()
    {
        float resultEffectiveness = 0f;

        // origin/counter/sec
        float oPerSec = GameManager.counterManager.GetTotalPassengerPerSec();

        // t/origin
        float tStation = GameManager.transportStationManager.GetPassengerPerSec();

        // r/t
        float rStation = GameManager.rocketStationManager.GetPassengerPerSec();

        if (oPerSec > 0 && tStation > 0 && oPerSec > 0)
        {
            // eff = (t/origin * r/t) / origin/counter
            float effectiveness = ((tStation / oPerSec) * (rStation / tStation));
            resultEffectiveness = (float)Math.Round(effectiveness, 2);
        }

        UnityUtility.Invoker(onUpdateEffectiveness, resultEffectiveness);
    }

    public void FlyingItemTimer()
    {
        // Each callback schedules the next one, so one call starts an endless chain that raises
        // onShowFlyingItem with 1000 every 5 seconds. Each further call starts another chain of
        // its own.
        DOVirtual.DelayedCall(delayFlyingItem, () =>
        {
            double money = 1000;
            
            UnityUtility.Invoker(onShowFlyingItem, money);
            FlyingItemTimer();
        });
    }

    public delegate void ActivityManagerEvent();
    public delegate void UpdateValueEvent(object value);
}
