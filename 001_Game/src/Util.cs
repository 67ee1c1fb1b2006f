/*
 * Static helpers for clamping doubles, formatting amounts with a thousand-step suffix, parsing
 * timestamps and handling enum values by name, number or order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public static class Util
{
    /// <summary>
    /// Positive infinity becomes MaxValue and negative infinity MinValue; NaN becomes MaxValue only
    /// when handleNan is true, otherwise it passes through.
    /// </summary>
    public static double Cap(this double d, bool handleNan = true)
    {
        if (double.IsPositiveInfinity(d))
        {
            return double.MaxValue;
        }
        else if (double.IsNegativeInfinity(d))
        {
            return double.MinValue;
        }
        else if (double.IsNaN(d) && handleNan)
        {
            return double.MaxValue;
        }
        return d;
    }

    public static bool IsMax(this double d)
    {
        return d == double.MaxValue;
    }

    public static string CurrencyToString(this double value)
    {
        int i = 0;
        double tmp = value;
        // Each division by 1000 moves one step along Annotation.SUFFIX. Example: 1234567 divides
        // twice to 1.234567 and prints "1.23" plus SUFFIX[2]; values below 1000, negatives
        // included, use SUFFIX[0].
        while (tmp >= 1000)
        {
            tmp /= 1000;
            i++;
        }

        return tmp.ToString("0.##") + Annotation.SUFFIX[i];
    }
    public static long ToTimeStamp(this string s)
    {
        // Counts milliseconds from the epoch with no time-zone offset applied, so one second past
        // it gives 1000; text matching none of the formats returns 0.
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);
        DateTime parsed;
        if (DateTime.TryParseExact(s, new string[]{ "dd/MM/yyyy HH:mm:ss", "d/M/yyyy HH:mm:ss", "dd/M/yyyy HH:mm:ss", "d/MM/yyyy HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
        {     
            TimeSpan span = parsed - epoch;
            return (long)span.TotalMilliseconds;
        }
        return 0;
    }

    public static T[] GetEnumValues<T>() => (T[])Enum.GetValues(typeof(T));

    public static string[] GetEnumNames<T>() => Enum.GetNames(typeof(T));

    public static T GetNextEnum<T>(T t) where T : struct
    {
        if (!typeof(T).IsEnum )
        {
			throw new System.NotSupportedException();
		}

		var list = new List<T>(GetEnumValues<T>());
		// A value missing from the list gives index -1, so the first value is returned; the last
		// value wraps to the first.
		var index = list.IndexOf(t);
		return list[(index + 1) % list.Count];
	}

    public static int GetEnumCount<T>() => Enum.GetValues(typeof(T)).Length;

    public static T ToEnum<T>(this string s) where T : struct
    {
        if (string.IsNullOrEmpty(s))
        {
            return default(T);
        }
        // Names match case-sensitively; otherwise a number is compared with each value's integer
        // form, and anything else returns default(T).
        var names = new List<string>(GetEnumNames<T>());
        if (names.Contains(s))
        {
            return (T)Enum.Parse(typeof(T), s);
        }
        else
        {
            int value = 0;
            if (int.TryParse(s, out value))
            {
                var values = GetEnumValues<T>();
                foreach (T v in values)
                {
                    if (value == Convert.ToInt32(v))
                    {
                        return v;
                    }
                }
            }
        }
        return default(T);
    }
}
