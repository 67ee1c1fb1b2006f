/*
 * Holds one station milestone row: a target, the level it applies at, a capacity boost, a time
 * boost and an upgrade coefficient. It is built directly or parsed from a tab-separated row.
 */
using System;

[Serializable]
public class StationMilestone
{
    public int target;
    public int level;
    public int capacityBoost;
    public float timeBoost;
    public double upgradeCoeff;
    
    public StationMilestone()
    {
    }

    public StationMilestone(int target, int level, int capacityBoost,
        float timeBoost, double upgradeCoeff)
    {
        this.target = target;
        this.level = level;
        this.capacityBoost = capacityBoost;
        this.timeBoost = timeBoost;
        this.upgradeCoeff= upgradeCoeff;
    }

    /// <summary>
    /// Reads five cells in field order. A shorter row throws IndexOutOfRangeException, and extra
    /// cells are ignored.
    /// </summary>
    public static StationMilestone ParseFromTsv(string[] cells)
    {
        var milestone = new StationMilestone();
        int index = -1;

        milestone.target = TextUtility.ParseInt(cells[++index]);
        milestone.level = TextUtility.ParseInt(cells[++index]);
        milestone.capacityBoost = TextUtility.ParseInt(cells[++index]);
        milestone.timeBoost = TextUtility.ParseFloat(cells[++index]);
        milestone.upgradeCoeff = TextUtility.ParseDouble(cells[++index]);

        return milestone;
    }
}
