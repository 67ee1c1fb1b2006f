/*
 * Owns the airport's ticket counters: it builds them from database rows and saved state, runs
 * their passenger timers and answers rate and coefficient queries. Init must run after the DB
 * manager has parsed its tables. Each counter that is already bought starts a repeating spawn
 * timer with the schedule manager. Buying, upgrading, hiring and passenger changes go through
 * methods that update the CounterItem, raise the matching Action and call Save. Save writes the
 * counter list back into userData. Rate totals count only bought counters. The coefficient getters
 * walk the milestone list, which they treat as sorted by level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroNix.BaseClass;
using PriroNix.Utilities;
using UnityEngine;

public class CounterManager : Singleton<CounterManager>, Manager
{
    public delegate void OnInit();
    public delegate void OnCounterEvent(CounterItem counterItem);

    private GameManager gameManager;
    private Game.UserData userData;

    private List<CounterData> dummyData;

    // Map index/order and counter object which have script Counter.cs
    private Dictionary<int, Counter> listCounterObject;
    /// <summary>
    /// Every counter in database order, so an index here matches the save array and GetCounterItem.
    /// </summary>
    private List<CounterItem> listCounters;
    /// <summary>
    /// Only bought counters, in the order they became active. The per-second totals sum these.
    /// </summary>
    private List<CounterItem> listActiveCounters;

    public Action onInit;
    public Action<CounterItem> onBuy;
    public Action<CounterItem> onUpgrade;
    public Action<CounterItem> onHireManager;
    public Action<CounterItem> onSpawnPassenger;
    public Action<CounterItem> onFinishProcessingPassenger;
    public bool isInit;

    public CounterManager()
    {
        var list = new List<CounterData>();
        list.Add(new CounterData(id: 0, passengerTime: 2f, lineCapacity: 10, processTime: 2600f, ticketPrice: 25, upgradePrice: 87, managerPrice: 100));
        list.Add(new CounterData(id: 1, passengerTime: 4f, lineCapacity: 10, processTime: 5000, ticketPrice: 230, upgradePrice: 500, managerPrice: 2000));
        list.Add(new CounterData(id: 2, passengerTime: 9f, lineCapacity: 10, processTime: 15000, ticketPrice: 4700, upgradePrice: 3000, managerPrice: 45000));
        list.Add(new CounterData(id: 3, passengerTime: 14f, lineCapacity: 10, processTime: 24000, ticketPrice: 44e3, upgradePrice: 18000, managerPrice: 465000));
        list.Add(new CounterData(id: 4, passengerTime: 17f, lineCapacity: 10, processTime: 33000, ticketPrice: 295e3, upgradePrice: 190000, managerPrice: 3.95e6));
        list.Add(new CounterData(id: 5, passengerTime: 19f, lineCapacity: 10, processTime: 45000, ticketPrice: 1.51e6, upgradePrice: 1.5e6, managerPrice: 2.705e7));
        list.Add(new CounterData(id: 6, passengerTime: 24f, lineCapacity: 10, processTime: 65000, ticketPrice: 6.75e6, upgradePrice: 6e6, managerPrice: 1.29e8));
        list.Add(new CounterData(id: 7, passengerTime: 34f, lineCapacity: 10, processTime: 90000, ticketPrice: 1.55e7, upgradePrice: 2.4e7, managerPrice: 2.9e8));
        dummyData = list;

        listCounterObject = new Dictionary<int, Counter>();
        listCounters = new List<CounterItem>();
        listActiveCounters = new List<CounterItem>();
    }

    public void Init(GameManager gameManager)
    {
        this.gameManager = gameManager;
        userData = gameManager.userData;

        // Get counter data from database
        var counterData = GameManager.dbManager.GetCounterDB();
        var counterSaveDatas = userData.airportData.counters;

        // Saved counters are matched to database rows by position; a row past the end of the save
        // starts as a new counter.
        for (int i = 0; i < counterData.Length; i++)
        {
            CounterItem counterItem = null;
            // With no saved counters at all, every row starts as a new counter.
            if (counterSaveDatas != null)
            {
                if (counterSaveDatas.Length > i)
                {
                    counterItem = new CounterItem(counterData[i], counterSaveDatas[i]);
                }
                else
                {
                    counterItem = new CounterItem(counterData[i]);
                }
            }
            else
            {
                counterItem = new CounterItem(counterData[i]);
            }

            listCounters.Add(counterItem);
            if (counterItem.isActive)
            {
                listActiveCounters.Add(counterItem);
                // A counter that is already bought begins spawning passengers as soon as the game
                // loads.
                AutoSpawnPassenger(counterItem);
            }
        }

        // Writes the merged list back at once. A save that was shorter than the database grows to
        // the full counter count.
        Save();
        UnityUtility.Invoker(onInit);
        isInit = true;
    }

    public void Reset()
    {
    }

    public void AddCounterObject(int index, Counter counterObject)
    {
        // Dictionary.Add throws if two counter objects register the same index.
        listCounterObject.Add(index, counterObject);
    }

    public void UpgradeCounter(CounterItem counter)
    {
        // The same call buys a counter that is not active yet and upgrades one that is. No money
        // is checked or taken here.
        if (counter.isActive)
        {
            counter.Upgrade();
            UnityUtility.Invoker(onUpgrade, counter);
        }
        else
        {
            counter.Buy();
            listActiveCounters.Add(counter);
            AutoSpawnPassenger(counter);
            UnityUtility.Invoker(onBuy, counter);
        }

        // Effectiveness reads the total of passengerPerSec over the active counters, so it is
        // recomputed after every buy or upgrade.
        GameManager.activityManager.UpdateEffectiveness();
        Save();
    }

    public void AddPassenger(CounterItem counter, int count = 1)
    {
        // No capacity check happens here. AutoSpawnPassenger checks capacity before calling this.
        counter.passengerInLine += count;

        Save();
    }

    public void AutoSpawnPassenger(CounterItem counter)
    {
        // The timer restarts from now on every tick and re-registers itself, so spawning repeats
        // every passengerTime for good. A full line only skips that tick; it does not stop the
        // cycle.
        counter.spawnTimer.Set(counter.passengerTime, TimeManager.Instance.Now);
        GameManager.scheduleManager.RegisterTimer(counter.spawnTimer, () => {
            if (counter.passengerInLine < counter.capacity)
            {
                AddPassenger(counter);
                UnityUtility.Invoker(onSpawnPassenger, counter);
            }
            AutoSpawnPassenger(counter);
        });
    }

    public void ProcessPassenger(CounterItem counter)
    {
        // Runs once per call and only raises onFinishProcessingPassenger. The line count falls
        // only when ProcessedPassenger is called.
        counter.timer.Set(counter.processTime, TimeManager.Instance.Now);
        GameManager.scheduleManager.RegisterTimer(counter.timer, () => {
            UnityUtility.Invoker(onFinishProcessingPassenger, counter);
        });
    }

    public void ProcessedPassenger(CounterItem counter, int count = 1)
    {
        counter.passengerInLine -= count;

        Save();
    }

    public void AssignManager(CounterItem counter)
    {
        // Only sets the flag and saves; no price is charged here.
        counter.isAuto = true;

        UnityUtility.Invoker(onHireManager, counter);
        Save();
    }

    public void ProcessPassenger(CounterItem counter, Passenger passenger)
    {
    }

    public float GetTotalPassengerPerSec()
    {
        float total = 0;

        for (int i = 0; i < listActiveCounters.Count; i++)
        {
            total += listActiveCounters[i].passengerPerSec;    
        }

        return total;
    }

    public double GetTotalMoneyPerSec()
    {
        double total = 0;

        for (int i = 0; i < listActiveCounters.Count; i++)
        {
            total += listActiveCounters[i].moneyPerSec;    
        }
            
        return total;
    }

    public CounterItem GetCounterItem(int index)
    {
        return listCounters[index];
    }

    public int GetCounterCount()
    {
        return listCounters.Count;
    }

    public int GetActiveCounterCount()
    {
        return listActiveCounters.Count;
    }

    public double GetTicketCoeff(int id, int level)
    {
        // Returns the ticketCoeff of the last milestone whose level is at or below the given
        // level, or 1.1 if none is reached. For example, milestones at levels 10 (1.2) and 25
        // (1.3) give 1.2 for level 12. A counter id with no milestone list makes
        // GetCounterMilestoneList throw.
        double result = 1.1;
        var counterMilestones = GameManager.milestoneManager.GetCounterMilestoneList(id);
        for (int i = 0; i < counterMilestones.Length; i++)
        {
            var data = counterMilestones[i];
            if (data.level > level)
                break;
            result = data.ticketCoeff;
        }

        return result;
    }
    public double GetUpgradeCoeff(int id, int level)
    {
        // The same walk as GetTicketCoeff, but for upgradeCoeff, with 1.16 when no milestone is
        // reached yet.
        double result = 1.16;
        var counterMilestones = GameManager.milestoneManager.GetCounterMilestoneList(id);
        for (int i = 0; i < counterMilestones.Length; i++)
        {
            var data = counterMilestones[i];
            if (data.level > level)
                break;
            result = data.upgradeCoeff;
        }

        return result;
    }

    public double GetTotalBonusMultiplier(int id, int level)
    {
        // Unlike the coefficient getters, this multiplies the bonuses of all reached milestones.
        // For example, multipliers 2 and 3 reached by level 30 give 6. It stays 1 when none is
        // reached.
        double result = 1;
        var counterMilestones = GameManager.milestoneManager.GetCounterMilestoneList(id);
        for (int i = 0; i < counterMilestones.Length; i++)
        {
            var data = counterMilestones[i];
            if (data.level > level)
                break;
            result *= data.bonusMultiplier;
        }

        return result;
    }

    public float GetCounterProcessTime(CounterItem counter, int level)
    {
        return counter.GetProcessTime(level);
    }

    public Transform GetCamFocusTransform(int index)
    {
        // Throws KeyNotFoundException if no Counter object was registered for this index through
        // AddCounterObject.
        return listCounterObject[index].GetFocusCameraTransform();
    }

    public void Save()
    {
        // Save current array of counter from userdata, use it for loading airport data
        userData.airportData.counters = listCounters.ToArray();
    }
}
