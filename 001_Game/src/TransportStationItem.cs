/*
 * Holds one transport station's live state and the stats derived from its static data and level. A
 * new station starts at level 1 with empty counts. The restoring constructor copies level,
 * automation, counts, money and timer from a saved item but clears the processing and waiting
 * flags. Both constructors and Upgrade end in RefreshData, which recomputes capacities, times,
 * prices and income through DBCalculator, using boosts from the TransportStationManager singleton
 * for the current level.
 */
using System;
using PriroNix.Config;
using OnePF;
using PriroNix.BaseClass;
using UnityEngine;
using Game;

[Serializable]
public class TransportStationItem
{
    private TransportStationData baseData;

    public int stationCapacity;
    public int transportCapacity;
    public long transportTime;
    public long loadingTime;
    public double upgradePrice;
    public double managerPrice;

    public int level;
    public bool isAuto;
    public int waitingPassengerCount;
    public int passengerInTrain;

    public bool isProcessingPassenger;
    public bool isTrainWaiting;

    public double moneyInStation;
    public double moneyInTransport;

    public float passengerTransportedPerSec;
    public double moneyPerSec;

    public Timer timer = new Timer();

    public TransportStationItem(TransportStationData raw)
    {
        baseData = raw;
        level = 1;
        isAuto = false;
        waitingPassengerCount = 0;
        passengerInTrain = 0;

        isProcessingPassenger = false;
        isTrainWaiting = false;

        moneyInStation = 0;
        moneyInTransport = 0;

        RefreshData();
    }

    public TransportStationItem(TransportStationData raw, TransportStationItem savedItem)
    {
        baseData = raw;
        level = savedItem.level;
        isAuto = savedItem.isAuto;
        waitingPassengerCount = savedItem.waitingPassengerCount;
        passengerInTrain = savedItem.passengerInTrain;

        // The processing and waiting flags are not restored from the save.
        isProcessingPassenger = false;
        isTrainWaiting = false;

        moneyInStation = savedItem.moneyInStation;
        moneyInTransport = savedItem.moneyInTransport;

        timer = savedItem.timer;
        RefreshData();
    }

    private void RefreshData()
    {
        stationCapacity = DBCalculator.GetTransportStationCapacity(baseData.stationCapacity, level);

        TransportStationManager stationManager = Singleton<TransportStationManager>.Instance;

        int capacityBoostValue = stationManager.GetCapacityBoost(level);
        float timeBoostValue = stationManager.GetTimeBoost(level);
        double upgradeCoeff = stationManager.GetUpgradeCoeff(level);

        transportCapacity = DBCalculator.GetTransportCapacity(baseData.transportCapacity, level, capacityBoostValue);
        transportTime = (long) DBCalculator.GetTransportTravelTime(baseData.transportTime, level, timeBoostValue);
        loadingTime = (long) DBCalculator.GetTransportLoadTime(baseData.loadingTime, level);

        upgradePrice = DBCalculator.GetTransportUpgradePrice(baseData.upgradePrice, level, upgradeCoeff);
        managerPrice = baseData.managerPrice;

        // Times are treated as milliseconds: capacity 10 with 4000 ms travel and 1000 ms loading
        // gives 10 / 5 s = 2 passengers per second.
        float timeInSec = (transportTime + loadingTime)/1000f;
        passengerTransportedPerSec = transportCapacity / timeInSec;

        // Income uses the average money per waiting passenger: 50 money over 10 passengers is 5
        // each, so 2 passengers per second yields 10 per second.
        double avgMoney = moneyInStation > 0 ? moneyInStation / waitingPassengerCount : 0;
        moneyPerSec = passengerTransportedPerSec * avgMoney;
    }

    public void Upgrade()
    {
        // The level goes up first and then the refresh runs, so every derived stat reflects the
        // new level.
        level++;
        RefreshData();
    }

    public TransportStationData GetBaseData()
    {
        return baseData;
    }
}
