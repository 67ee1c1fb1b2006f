/*
 * Turns a RocketStationData row into a live rocket station whose stats follow its level. The
 * constructors set or restore level, passenger counts, money and timer, then call RefreshData.
 * RefreshData recomputes capacities, times and upgrade price using DBCalculator and
 * RocketStationManager boosts, then refreshes the per-second rates. UpdateStationData can also be
 * called alone when money or waiting counts change.
 */
using PriroNix.BaseClass;
using System;
using UnityEngine;

[Serializable]
public class RocketStationItem
{
    private RocketStationData baseData;
    public int stationCapacity;
    public int transportCapacity;
    public long travelTime;
    public long loadingTime;
    public double upgradePrice;
    public double managerPrice;
    
    public int level;
    public bool isAuto;
    
    public int waitingPassengerCount;
    public int passengerInTrain;
    public bool isProcessingPassenger; // if they are in the train

    public double moneyInStation;
    public double moneyInTransport;

    public Timer timer = new Timer();

    public float passengerTransportedPerSec;
    public double moneyPerSec;

    public RocketStationItem(RocketStationData raw)
    {
        baseData = raw;

        level = 1;
        isAuto = false;
        waitingPassengerCount = 0;
        passengerInTrain = 0;
        isProcessingPassenger = false;
        moneyInStation = 0;
        moneyInTransport = 0;

        RefreshData();
    }

    public RocketStationItem(RocketStationData raw, RocketStationItem savedItem)
    {
        baseData = raw;

        level = savedItem.level;
        isAuto = savedItem.isAuto;
        waitingPassengerCount = savedItem.waitingPassengerCount;
        passengerInTrain = savedItem.passengerInTrain;
        // This flag is not restored from the save, so a loaded station always starts with no
        // boarding in progress.
        isProcessingPassenger = false;
        moneyInStation = savedItem.moneyInStation;
        moneyInTransport = savedItem.moneyInTransport;

        timer = savedItem.timer;

        RefreshData();
    }

    private void RefreshData()
    {
        // Station capacity scales with level only; the capacity boost applies to the rocket
        // capacity below.
        stationCapacity = DBCalculator.GetRocketStationCapacity(baseData.stationCapacity, level);

        var rocketManager = Singleton<RocketStationManager>.Instance;
        var capacityBoost = rocketManager.GetCapacityBoost(level);
        var speedBoost = rocketManager.GetTimeBoost(level);
        var upgradeCoeff = rocketManager.GetUpgradeCoeff(level);

        transportCapacity = DBCalculator.GetRocketCapacity(baseData.transportCapacity, level, capacityBoost);
        travelTime = (long) DBCalculator.GetRocketTravelTime(baseData.transportTime, level, speedBoost);
        loadingTime = (long) DBCalculator.GetRocketLoadTime(baseData.loadingTime, level);
        upgradePrice = DBCalculator.GetRocketUpgradePrice(baseData.upgradePrice, level, upgradeCoeff);
        managerPrice = baseData.managerPrice;

        UpdateStationData();
    }

    public void Upgrade()
    {
        level++;
        RefreshData();
    }

    /// <summary>
    /// The transport rate is rocket capacity per load-and-travel cycle. For example, capacity 20,
    /// travel 4000 and loading 1000 give 20 / 5 = 4 passengers per second. Money per second
    /// multiplies that by the money per waiting passenger: 50 over 10 passengers is 5, which gives
    /// 20.
    /// </summary>
    public void UpdateStationData()
    {
        var sec = (travelTime + loadingTime) / 1000f;
        passengerTransportedPerSec = transportCapacity / sec;
        double avgMoney =  moneyInStation > 0 ? moneyInStation / waitingPassengerCount : 0;
        moneyPerSec = passengerTransportedPerSec * avgMoney;
    }

    public RocketStationData GetBaseData()
    {
        return baseData;
    }
}
