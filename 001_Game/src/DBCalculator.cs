/*
 * Turns a base value from the data tables, plus a level, into the current stat of a counter,
 * transport station or rocket station, and sums counter income per passenger. Growing stats follow
 * a power curve, base × coeff^(level − 1), so level 1 always returns the base. Vehicle capacities
 * grow linearly instead. Every method is static and keeps no state, so callers may use them in any
 * order.
 */
using System;
using System.Collections.Generic;

public class DBCalculator
{
    /// <summary>
    /// Passenger time shrinks by 2% per level: base 2 at level 11 gives 2 × 0.98^10 ≈ 1.634. Levels
    /// below 1 give a factor above 1, for example 0.98^−1 ≈ 1.02.
    /// </summary>
    public static float GetCounterPassengerTime(float baseValue, int level)
    {
        double coeff = Math.Pow(0.98d, level - 1);
        float result = (float) (baseValue * coeff);
        return result;
    }

    public static int GetCounterCapacity(int baseValue, int level)
    {
        // Math.Pow(1, n) is 1 for any n, so the result equals baseValue at every level, and the
        // cast back to int loses nothing.
        double coeff = Math.Pow(1d, level - 1);
        int result = (int) (baseValue * coeff);
        return result;
    }

    public static float GetCounterProcessTime(float baseValue, float timeMultiplier)
    {
        float result = baseValue * timeMultiplier;
        // Math.Round uses banker's rounding by default, so an exact midpoint such as 1.125 goes to
        // the even digit, 1.12.
        result = (float) Math.Round(result, 2);

        return result;
    }

    public static double GetCounterTicketPrice(double baseValue, int level, double ticketCoeff,
        double bonusMultiplier)
    {
        // Example: base 10, ticketCoeff 1.1, level 3 and bonus 2 give 10 × 1.21 × 2 = 24.2. Unlike
        // the counter upgrade price, this result is not rounded.
        double coeff = Math.Pow(ticketCoeff, level - 1);
        double result = baseValue * coeff * bonusMultiplier;

        return result;
    }

    public static double GetCounterUpgradePrice(double baseValue, int level, double upgradeCoeff)
    {
        double coeff = Math.Pow(upgradeCoeff, level - 1);
        double result = baseValue * coeff;
        // Rounded to two decimals here, while the transport and rocket upgrade prices keep full
        // precision.
        result = Math.Round(result, 2);

        return result;
    }

    public static int GetTransportStationCapacity(int baseValue, int level)
    {
        double coeff = Math.Pow(1d, level - 1);
        int result = (int) (baseValue * coeff);
        return result;
    }

    public static int GetTransportCapacity(int baseValue, int level, int capacityBoost)
    {
        // Linear growth of one seat per level above 1, plus the boost. For example, base 4, level
        // 3 and boost 2 give 4 + 2 + 2 = 8.
        int result = baseValue + (level - 1) + capacityBoost;

        return result;
    }

    public static float GetTransportTravelTime(float baseValue, int level, float timeBoost)
    {
        double coeff = Math.Pow(1d, level - 1);
        // The level factor is 1, so the time is baseValue minus timeBoost, for example 5 − 0.5 =
        // 4.5, then rounded to two decimals.
        float result = (float) (baseValue * coeff) - timeBoost;
        result = (float) Math.Round(result, 2);

        return result;
    }

    public static float GetTransportLoadTime(float baseValue, int level)
    {
        double coeff = Math.Pow(1d, level - 1);
        float result = (float) (baseValue * coeff);
        result = (float) Math.Round(result, 2);

        return result;
    }

    public static double GetTransportUpgradePrice(double baseValue, int level, double upgradeCoeff)
    {
        double coeff = Math.Pow(upgradeCoeff, level - 1);
        double result = baseValue * coeff;

        return result;
    }

    public static int GetRocketStationCapacity(int baseValue, int level)
    {
        double coeff = Math.Pow(1d, level - 1);
        int result = (int) (baseValue * coeff);
        return result;
    }

    public static int GetRocketCapacity(int baseValue, int level, int capacityBoost)
    {
        int result = baseValue + (level - 1) + capacityBoost;

        return result;
    }

    public static float GetRocketTravelTime(float baseValue, int level, float timeBoost)
    {
        double coeff = Math.Pow(1d, level - 1);
        // Same rule as the transport travel time: baseValue − timeBoost, rounded to two decimals.
        float result = (float) (baseValue * coeff) - timeBoost;
        result = (float) Math.Round(result, 2);

        return result;
    }

    public static float GetRocketLoadTime(float baseValue, int level)
    {
        double coeff = Math.Pow(1d, level - 1);
        float result = (float) (baseValue * coeff);
        result = (float) Math.Round(result, 2);

        return result;
    }

    public static double GetRocketUpgradePrice(double baseValue, int level, double upgradeCoeff)
    {
        double coeff = Math.Pow(upgradeCoeff, level - 1);
        double result = baseValue * coeff;

        return result;
    }

    /// <summary>
    /// Each counter adds its money per second divided by its passengers per second, which works out
    /// to ticketPrice × passengerTime / (passengerTime + processTime). Example: price 10,
    /// passengerTime 2 and processTime 3 give 10 / 5 = 2 per second and 1 / 2 = 0.5 passengers per
    /// second, so the counter adds 4. An empty list returns 0.
    /// </summary>
    public static double GetAllCounterMoneyPerPassenger(List<CounterItem> counters)
    {
        double result = 0;

        for (int i = 0; i < counters.Count; i++)
        {
            CounterItem counter = counters[i];
            float totalProcessTime = counter.passengerTime + counter.processTime;
            float capacityPerSecond = 1 / counter.passengerTime;
            double moneyPerSecond = counter.ticketPrice / totalProcessTime;
            double moneyPerSecondDivCapacity = moneyPerSecond / capacityPerSecond;

            result += moneyPerSecondDivCapacity;
        }

        return result;
    }

    public static double GetMoneyPerSec(double moneyPerTravel, float totalProcessTime)
    {
        // This is floating-point division, so a zero time yields infinity or NaN instead of
        // throwing.
        double result = moneyPerTravel / totalProcessTime;

        return result;
    }
}
