/*
 * Checks the game's data layer without a running scene. It covers the balance-table row types
 * parsed from arrays of TSV columns, the DBCalculator formulas that turn base values, levels and
 * coefficients into capacities, times and prices, the money and multiplier text, two transform
 * helpers and the random helpers. Each test calls a static entry point directly and compares the
 * result with a value worked out in the test itself, so each expected number also shows its
 * formula.
 */
using System;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

// The balance rows, the formulas that prices and times rest on, and the money text (001_Game).
public class DataTests
{
    [Fact]
    public void CounterRowReadsItsColumnsInOrder()
    {
        // Seven columns are read by position, and the eighth is ignored, so a row may carry
        // trailing columns.
        CounterData data = CounterData.ParseFromTsv(new[] { "2", "1.5", "6", "3000", "12.5", "100", "2000", "extra" });
        Assert.Equal(2, data.id);
        Assert.Equal(1.5f, data.passengerTime);
        Assert.Equal(6, data.lineCapacity);
        Assert.Equal(3000L, data.processTime);
        Assert.Equal(12.5, data.ticketPrice);
        Assert.Equal(100, data.upgradePrice);
        Assert.Equal(2000, data.managerPrice);
    }

    [Fact]
    public void StationAndMilestoneRowsReadTheirColumnsInOrder()
    {
        // Train and rocket rows share one layout: two int capacities, two long times and two
        // double prices, which is why the expected arrays box 8000L and 500.0.
        TransportStationData train = TransportStationData.ParseFromTsv(new[] { "40", "10", "8000", "2000", "500", "9000" });
        Assert.Equal(new object[] { 40, 10, 8000L, 2000L, 500.0, 9000.0 },
            new object[] { train.stationCapacity, train.transportCapacity, train.transportTime, train.loadingTime, train.upgradePrice, train.managerPrice });
        RocketStationData rocket = RocketStationData.ParseFromTsv(new[] { "50", "12", "9000", "3000", "700", "12000" });
        Assert.Equal(new object[] { 50, 12, 9000L, 3000L, 700.0, 12000.0 },
            new object[] { rocket.stationCapacity, rocket.transportCapacity, rocket.transportTime, rocket.loadingTime, rocket.upgradePrice, rocket.managerPrice });
        // CounterMilestone reads its last column as float and its other coefficients as double.
        CounterMilestone counter = CounterMilestone.ParseFromTsv(new[] { "1", "25", "1.1", "1.2", "2", "0.5" });
        Assert.Equal(new object[] { 1, 25, 1.1, 1.2, 2.0, 0.5f },
            new object[] { counter.target, counter.level, counter.ticketCoeff, counter.upgradeCoeff, counter.bonusMultiplier, counter.timeMultiplier });
        // StationMilestone has one column fewer, and its timeBoost is a float.
        StationMilestone station = StationMilestone.ParseFromTsv(new[] { "0", "10", "2", "500", "1.3" });
        Assert.Equal(new object[] { 0, 10, 2, 500f, 1.3 },
            new object[] { station.target, station.level, station.capacityBoost, station.timeBoost, station.upgradeCoeff });
    }

    [Fact]
    public void ShortRowsThrow()
    {
        // Row length is not checked, so six columns for a seven-column layout surface as
        // IndexOutOfRangeException.
        Assert.Throws<IndexOutOfRangeException>(() => CounterData.ParseFromTsv(new[] { "1", "2", "3", "4", "5", "6" }));
    }

    [Fact]
    public void CounterFormulasScaleWithLevel()
    {
        // Passenger time shrinks 2% per level above 1: level 3 gives 10 × 0.98² ≈ 9.604, compared
        // to four decimals because of float rounding.
        Assert.Equal(10f * (float)Math.Pow(0.98, 2), DBCalculator.GetCounterPassengerTime(10f, 3), 4);
        // Capacity ignores the level it is given, so base 5 at level 9 is still 5.
        Assert.Equal(5, DBCalculator.GetCounterCapacity(5, 9));
        Assert.Equal(1.23f, DBCalculator.GetCounterProcessTime(2.46f, 0.5f));
        // The ticket price compounds ticketCoeff per level above 1 and is then scaled by the
        // bonus: 10 × 1.1² × 2 = 24.2.
        Assert.Equal(10 * 1.1 * 1.1 * 2, DBCalculator.GetCounterTicketPrice(10, 3, 1.1, 2), 9);
        // The upgrade price is rounded to cents: 100 × 1.15⁴ = 174.900625 becomes 174.9.
        Assert.Equal(Math.Round(100 * Math.Pow(1.15, 4), 2), DBCalculator.GetCounterUpgradePrice(100, 5, 1.15));
    }

    [Fact]
    public void StationFormulasAddBoosts()
    {
        // Capacity adds level − 1 plus the boost: 10 + 4 + 3 = 17, and the rocket gives 12 + 1 + 0
        // = 13.
        Assert.Equal(10 + 4 + 3, DBCalculator.GetTransportCapacity(10, 5, 3));
        Assert.Equal(12 + 1 + 0, DBCalculator.GetRocketCapacity(12, 2, 0));
        // Travel time drops by the boost once, whatever the level: 8000 − 500 at level 4 and 9000
        // − 500 at level 2.
        Assert.Equal(7500f, DBCalculator.GetTransportTravelTime(8000f, 4, 500f));
        Assert.Equal(8500f, DBCalculator.GetRocketTravelTime(9000f, 2, 500f));
        // Station upgrade prices compound per level above 1: 500 × 1.2² = 720 and 700 × 1.3 = 910.
        Assert.Equal(500 * 1.2 * 1.2, DBCalculator.GetTransportUpgradePrice(500, 3, 1.2), 9);
        Assert.Equal(700 * 1.3, DBCalculator.GetRocketUpgradePrice(700, 2, 1.3), 9);
        Assert.Equal(25.0, DBCalculator.GetMoneyPerSec(100, 4f));
    }

    [Fact]
    public void MoneyTextUsesThousandSuffixes()
    {
        // Below 1000 the number stays whole. Each further power of 1000 moves one suffix along,
        // with at most two decimals and no trailing zeros, so 5e9 shows as 5B and 1e18 as 1AA.
        Assert.Equal("999", Util.CurrencyToString(999));
        Assert.Equal("1.23K", Util.CurrencyToString(1234));
        Assert.Equal("1.23M", Util.CurrencyToString(1234567));
        Assert.Equal("5B", Util.CurrencyToString(5e9));
        Assert.Equal("1AA", Util.CurrencyToString(1e18));
        // A negative amount gets no suffix, even past 1000.
        Assert.Equal("-5000", Util.CurrencyToString(-5000));
        // A value beyond the table keeps its last suffix.
        Assert.EndsWith(Annotation.SUFFIX[Annotation.SUFFIX.Length - 1], Util.CurrencyToString(double.MaxValue));
    }

    [Fact]
    public void LikeMultiplierTextRoundsUpToTheHundredth()
    {
        // Two decimals, rounded up: 1.234 shows 1.24, and 1.1 keeps its trailing zero.
        Assert.Equal("<sprite name=\"like\">1.10x", TextUtility.LikeMultiplierFormatter(1.1));
        Assert.Equal("<sprite name=\"like\">1.24x", TextUtility.LikeMultiplierFormatter(1.234));
    }

    [Fact]
    public void AlterUtilityTurnsByAnglesAndStaysPutAtZeroSpeed()
    {
        Transform t = new Transform();
        t.rotation = Quaternion.LookRotation(new Vector3(1f, -1f, 0f));
        // Zeroing the X angle levels a forward that pointed 45° down to (1, 0, 0).
        AlterUtility.ReplaceRotaX(t, 0f);
        Assert.True(Vector3.Distance(new Vector3(1f, 0f, 0f), t.forward) < 0.001f);
        Vector3 at = new Vector3(1f, 2f, 3f);
        Assert.Equal(at, at.NextPos(at, 0f));
    }

    [Fact]
    public void DrawsAndShufflesWithinOneSecondDiffer()
    {
        int[] weights = { 1, 1, 1, 1 };
        // Forty draws over four equal weights must reach more than two indices, and ten quick
        // shuffles more than two orders, so calls made within the same second must not repeat one
        // result.
        Assert.True(Enumerable.Range(0, 40).Select(i => RandomUtility.GachaGetIndexFromProbabilityArray(weights)).Distinct().Count() > 2);
        Assert.True(Enumerable.Range(0, 10).Select(i => string.Concat(RandomUtility.ShuffleArray(new[] { 1, 2, 3, 4, 5, 6 }))).Distinct().Count() > 2);
        Assert.True(Enumerable.Range(0, 10).Select(i => string.Concat(RandomUtility.ShuffleList(new[] { 1, 2, 3, 4, 5, 6 }.ToList()))).Distinct().Count() > 2);
    }
}
