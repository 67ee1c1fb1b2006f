/*
 * Turns a CounterData row into a live counter whose stats follow its level. Both constructors set
 * or restore state and then call RefreshData, which derives interval, capacity, process time and
 * prices from the base row. It does this through DBCalculator, CounterManager coefficients and the
 * counter's milestones. The CounterManager singleton and GameManager.milestoneManager must
 * therefore be ready before any CounterItem is built.
 */
using PriroNix.BaseClass;
using System;
using UnityEngine;

[Serializable]
public class CounterItem
{
    private CounterData baseData;
    public long passengerTime;
    public int capacity;
    public long processTime;
    public double ticketPrice;
    public double upgradePrice;
    public double managerPrice;

    public bool isActive;
    public bool isAuto; // manager exists
    public int id;
    public int level;

    public int processedPassenger;
    public int passengerInLine;

    public double totalIncome;
    public double moneyOnTable;

    public Timer spawnTimer = new Timer();
    public Timer timer = new Timer();

    public float passengerPerSec; // value for ui
    public double moneyPerSec;

    public CounterItem(CounterData raw)
    {
        baseData = raw;
        isActive = false;
        isAuto = false;
        level = 1;
        
        id = raw.id;
        processedPassenger = 0;
        passengerInLine = 0;
        
        totalIncome = 0;
        moneyOnTable = 0;
        
        RefreshData();
    }

    /// <summary>
    /// Progress comes from the save, but id and every derived stat are recomputed from the row
    /// passed in.
    /// </summary>
    public CounterItem(CounterData raw, CounterItem savedItem)
    {
        baseData = raw;

        isActive = savedItem.isActive;
        isAuto = savedItem.isAuto;
        level = savedItem.level;

        id = raw.id;
        processedPassenger = savedItem.processedPassenger;
        passengerInLine = savedItem.passengerInLine;

        totalIncome = savedItem.totalIncome;
        moneyOnTable = savedItem.moneyOnTable;

        spawnTimer = savedItem.spawnTimer;
        timer = savedItem.timer;

        RefreshData();
    }

    private void RefreshData()
    {
        // The base interval is in seconds and is stored in milliseconds. For example, 2.5 becomes
        // 2500, which gives passengerPerSec = 1000 / 2500 = 0.4.
        passengerTime = (long) (DBCalculator.GetCounterPassengerTime(baseData.passengerTime, level) * 1000f);
        capacity = DBCalculator.GetCounterCapacity(baseData.lineCapacity, level);
        processTime = (long) GetProcessTime(level);

        var counterManager = Singleton<CounterManager>.Instance;
        var ticketCoeff = counterManager.GetTicketCoeff(id, level);
        var upgradeCoeff = counterManager.GetUpgradeCoeff(id, level);
        var bonusMultiplier = counterManager.GetTotalBonusMultiplier(id, level);

        // Prices are kept to two decimal places.
        ticketPrice = Math.Round(DBCalculator.GetCounterTicketPrice(baseData.ticketPrice,level, ticketCoeff, bonusMultiplier), 2);
        upgradePrice = Math.Round(DBCalculator.GetCounterUpgradePrice(baseData.upgradePrice, level, upgradeCoeff), 2);
        managerPrice = baseData.managerPrice;

        passengerPerSec = 1000f / passengerTime;
        // With a ticket price of 10 and 0.4 passengers per second, this gives 4 per second.
        moneyPerSec = passengerPerSec * ticketPrice;
    }

    public void Buy()
    {
        isActive = true;
    }

    public void Upgrade()
    {
        level++;
        RefreshData();
    }

    public void HireManager()
    {
        isAuto = true;
    }

    public void ProcessPassenger()
    {
        processedPassenger++;
        totalIncome += ticketPrice;
        moneyOnTable += ticketPrice;
        // Only moneyOnTable is rounded after each ticket; totalIncome keeps the unrounded sum.
        moneyOnTable = Math.Round(moneyOnTable, 2);
    }

    public void ReduceProcessTime(long duration)
    {
        timer.ReduceDuration(duration);
    }

    /// <summary>
    /// Starts from the base time run through DBCalculator with multiplier 1. It then applies each
    /// milestone's timeMultiplier in list order until it meets one that requires a higher level, so
    /// the list must be sorted by ascending level. For example, with milestones at levels 10 and 25
    /// and level 12, only the first multiplier applies.
    /// </summary>
    public float GetProcessTime(int level)
    {
        var milestoneManager = GameManager.milestoneManager;
        var counterMilestones = milestoneManager.GetCounterMilestoneList(id);

        var processTime = DBCalculator.GetCounterProcessTime(baseData.processTime, 1f);

        foreach (var counterMilestone in counterMilestones)
        {
            if (counterMilestone.level > level)
            {
                break;
            }

            processTime = DBCalculator.GetCounterProcessTime(processTime, counterMilestone.timeMultiplier);
        }

        return processTime;
    }

    public CounterData GetBaseData()
    {
        return baseData;
    }
}
