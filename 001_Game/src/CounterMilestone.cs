/*
 * Holds one counter milestone row: a target, the level it applies at, ticket and upgrade
 * coefficients, a bonus multiplier and a process-time multiplier. CounterItem.GetProcessTime
 * applies the timeMultiplier of each milestone whose level the counter has reached.
 */
using System;

[Serializable]
public class CounterMilestone
{
    public int target;
    public int level;
    public double ticketCoeff;
    public double upgradeCoeff;
    public double bonusMultiplier;
    public float timeMultiplier;

    /// <summary>
    /// Leaves every field at zero; ParseFromTsv fills them in one by one.
    /// </summary>
    public CounterMilestone()
    {
    }

    public CounterMilestone(int target, int level, double ticketCoeff,
        double upgradeCoeff, double bonusMultiplier, float timeMultiplier)
    {
        this.target = target;
        this.level = level;
        this.ticketCoeff = ticketCoeff;
        this.upgradeCoeff = upgradeCoeff;
        this.bonusMultiplier = bonusMultiplier;
        this.timeMultiplier = timeMultiplier;
    }

    /// <summary>
    /// Reads six cells in field order; a shorter row throws IndexOutOfRangeException.
    /// </summary>
    public static CounterMilestone ParseFromTsv(string[] cells)
    {
        var milestone = new CounterMilestone();

        int index = -1;

        milestone.target = TextUtility.ParseInt(cells[++index]);
        milestone.level = TextUtility.ParseInt(cells[++index]);
        milestone.ticketCoeff = TextUtility.ParseDouble(cells[++index]);
        milestone.upgradeCoeff = TextUtility.ParseDouble(cells[++index]);
        milestone.bonusMultiplier = TextUtility.ParseDouble(cells[++index]);
        milestone.timeMultiplier = TextUtility.ParseFloat(cells[++index]);

        return milestone;
    }
}
