/*
 * Groups counter and station milestones by their target id so that other managers can look up each
 * target's list or the milestone reached at a given level. Init builds both dictionaries from the
 * DB manager's arrays, keeping the database order within each group. The level lookups walk the
 * list and stop at the first milestone above the level, so they rely on each group being sorted by
 * ascending level.
 */
using System.Collections.Generic;
using PriroNix.BaseClass;
using UnityEngine;

public class MilestoneManager : Singleton<MilestoneManager>, Manager
{
    private GameManager gameManager;

    private Dictionary<int, List<CounterMilestone>> counterMilestones = new Dictionary<int, List<CounterMilestone>>();
    private Dictionary<int, List<StationMilestone>> stationMilestones = new Dictionary<int, List<StationMilestone>>();

    public bool isInit;

    public MilestoneManager()
    { }

    public void Init(GameManager gameManager)
    {
        this.gameManager = gameManager;
        // Init only adds to the lists, so calling it again appends every milestone a second time.
        foreach (var data in GameManager.dbManager.GetCounterMilestoneDB())
        {
            if (!counterMilestones.ContainsKey(data.target))
            {
                counterMilestones.Add(data.target, new List<CounterMilestone>());
            }

            counterMilestones[data.target].Add(data);
        }

        foreach (var data in GameManager.dbManager.GetStationMilestoneDB())
        {
            if (!stationMilestones.ContainsKey(data.target))
            {
                stationMilestones.Add(data.target, new List<StationMilestone>());
            }

            stationMilestones[data.target].Add(data);
        }

        isInit = true;
    }

    public void Reset()
    {
    }

    public CounterMilestone[] GetCounterMilestoneList(int id)
    {
        // The dictionary indexer throws KeyNotFoundException for an id with no milestones. Each
        // call returns a new array.
        return counterMilestones[id].ToArray();
    }

    public CounterMilestone GetCounterMilestone(int id, int level)
    {
        // Returns the last milestone with level at or below the given level, or null if the first
        // milestone is still above it. For example, milestone levels 10, 25 and 50 with level 30
        // give the level-25 entry.
        CounterMilestone result = null;
        var list = counterMilestones[id];
        for (int i = 0; i < list.Count; i++)
        {
            var data = list[i];
            if (data.level > level)
                break;
            result = data;
        }

        return result;
    }

    public StationMilestone[] GetStationMilestoneList(int id)
    {
        return stationMilestones[id].ToArray();
    }

    public StationMilestone GetStationMilestone(int id, int level)
    {
        // The same walk as GetCounterMilestone, but for station milestones, with null when none is
        // reached yet.
        StationMilestone result = null;
        var list = stationMilestones[id];
        for (int i = 0; i < list.Count; i++)
        {
            var data = list[i];
            if (data.level > level)
                break;
            result = data;
        }

        return result;
    }
}
