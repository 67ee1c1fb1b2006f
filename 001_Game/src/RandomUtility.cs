/*
 * Collects random helpers driven by UnityEngine.Random's shared state, plus zero, equality and
 * overflow checks for float and double game values. The shuffles and the weighted pick build a
 * System.Random seeded from Unity's state, so Seed fixes their output too. ShuffleOneOf keeps a
 * cursor owned by the caller and reshuffles each time it wraps to 0. Increment, TooHigh and Limit
 * replace values that came out NaN, infinite or negative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class RandomUtility
{
    public static double MAX_ALLOWED_INC = 1.7798941929329858e+306;
    /// <summary>
    /// v is scaled by a random factor between f.x and f.y, in either order, then floored at f.z: v
    /// 100 with f (0.5, 1.5, 80) gives 80 up to 150.
    /// </summary>
    public static double MaxOfMinMax(double v, Vector3 f)
    {
        return Math.Max(
            v * Float(f.x, f.y),
            f.z);

    }

    public static double MAX_ALLOWED_NUM = double.MaxValue - MAX_ALLOWED_INC * 2;

    public static void Seed(int seed)
    {
        UnityEngine.Random.InitState(seed);
    }

    public static bool NotZero(float f)
    {
        // float.Epsilon is the smallest positive float, so this is true for every nonzero value
        // and false for 0 and NaN; IsZero uses <=, so ±Epsilon passes both tests.
        return Mathf.Abs(f) >= float.Epsilon;
    }

    public static bool NotZero(double f)
    {
        return Math.Abs(f) >= double.Epsilon;
    }

    public static bool IsZero(float f)
    {
        return Mathf.Abs(f) <= float.Epsilon;
    }

    public static bool IsZero(double f)
    {
        return Math.Abs(f) <= double.Epsilon;
    }

    public static T OneOf<T>(T[] list)
    {
        // Unity's integer Range excludes the upper bound, so every index is reachable; an empty
        // array gets index 0 and throws.
        return list[UnityEngine.Random.Range(0, list.Length)];
    }

    public static T OneOf<T>(List<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }


    //Generate pseudorandom array of element using Fisher Yates algoritm
    //Shuffle can start from any index (0 by default)
    //This algorithm didn't sort element in array, but rather shaffle the possition
    public static T[] ShuffleArray<T>(T[] arr, int startingIndex = 0)
    {
        // Seeded from Unity's random state, so calls made close together give different orders.
        System.Random random = new System.Random(UnityEngine.Random.Range(int.MinValue, int.MaxValue));

        // Slots before startingIndex never move; each step swaps slot i with a random slot from i
        // to the end, and the same array comes back.
        for (int i = startingIndex; i < arr.Length - 1; i++)
        {
            int r = random.Next(i, arr.Length);
            T tmp = arr[r];
            arr[r] = arr[i];
            arr[i] = tmp;
        }
        return arr;
    }

    public static List<T> ShuffleList<T>(List<T> arr, int startingIndex = 0)
    {
        System.Random random = new System.Random(UnityEngine.Random.Range(int.MinValue, int.MaxValue));

        for (int i = startingIndex; i < arr.Count - 1; i++)
        {
            int r = random.Next(i, arr.Count);
            T tmp = arr[r];
            arr[r] = arr[i];
            arr[i] = tmp;
        }
        return arr;
    }

    public static int GachaGetIndexFromProbabilityArray(int[] probabilityArray)
    {
        int index = 0;
        int arrayLength = probabilityArray.Length;
        int sumOfProbability = 0;

        for (int i = 0; i < arrayLength; i++)
        {
            sumOfProbability += probabilityArray[i];
        }

        System.Random rand = new System.Random(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
        // Draws 1 to the weight sum and subtracts weights until the draw is used up: weights 50,
        // 30, 20 with a draw of 65 leave 15, then -15, so index 1 is returned. All-zero weights
        // return the last index.
        int outValue = rand.Next(1, sumOfProbability + 1);

        for (int i = 0; i < arrayLength; i++)
        {
            index = i;
            outValue -= probabilityArray[i];
            if (outValue <= 0)
            {
                break;
            }
        }

        return index;
    }

    public static int Int(int start, int end)
    {
        if (start > end)
        {
            var tmp = start;
            start = end;
            end = tmp;
        }

        return UnityEngine.Random.Range(start, end);
    }

    public static float Float(float start, float end)
    {
        if (start > end)
        {
            var tmp = start;
            start = end;
            end = tmp;
        }

        return UnityEngine.Random.Range(start, end);
    }

    public static bool Bool(float chance = 0.5f)
    {
        return UnityEngine.Random.Range(0f, 1f) < chance;
    }

    public static double FloatTick(double minPower, double maxPower, double tick)
    {
        // count is how many tick steps fit, and the integer Range excludes it: min 10, max 20,
        // tick 5 give count 3 and results 10, 15 or 20.
        var count = 1 + (maxPower - minPower) / tick;
        var ret = minPower + UnityEngine.Random.Range(0, (int)count) * tick;
        return ret;
    }

    public static int IntTick(float min, float max, double tick)
    {
        // Both bounds are divided by tick and truncated, and the upper step is excluded: 10, 50
        // and tick 10 give Range(1, 5), so results run from 10 to 40.
        int ret = (int)(UnityEngine.Random.Range(
            (int)(min / (float)tick),
            (int)(max / (float)tick)
        ) * tick);

        return ret;
    }

    public static bool FloatEqual(float val1, float val2)
    {
        // The threshold is far below float spacing near 1, about 1.2e-7, so values near 1 compare
        // equal only when identical.
        return Math.Abs(val1 - val2) < 0.00000001f;
    }

    public static bool IsOne(float val)
    {
        return FloatEqual(1f, val);
    }

    

    public static void Increment(ref double val, double delta)
    {
        val += delta;
        // NaN, infinity and negative results all become MAX_ALLOWED_NUM, so 5 plus -10 yields that
        // maximum rather than -5.
        if (TooHigh(val))
        {
            val = MAX_ALLOWED_NUM;
        }
    }

    public static bool TooHigh(double num)
    {
        return double.IsNaN(num) || double.IsInfinity(num) || (num < 0);
    }

    public static double Limit(double num)
    {
        if (TooHigh(num))
        {
            return MAX_ALLOWED_INC;
        }
        else
        {
            return num;
        }
    }

    public static bool DoubleEqual(double val1, double val2)
    {
        return Math.Abs(val1 - val2) < 0.00000001f;
    }

    public static double FloatFromArray(float[] rewardValues)
    {
        if (rewardValues == null || rewardValues.Length == 0)
        {
            return (0);
        }
        else if (rewardValues.Length == 1)
        {
            return (rewardValues[0]);
        }
        else
        {
            float min = rewardValues[0];
            float max = rewardValues[1];
            if (rewardValues.Length == 2)
            {
                // With two values the tick is the smallest of max/min, min and the gap: 10 and 40
                // give tick 4 and count 8.5, so results are 10, 14 and so on up to 38.
                return (FloatTick(
                    min,
                    max,
                    Math.Min(max / min, Math.Min(min, Math.Abs(max - min)))
                ));
            }
            else
            {
                if (rewardValues.Length == 3)
                {
                    float tick = rewardValues[2];
                    if (max > tick)
                    {
                        return (FloatTick(
                            min,
                            max,
                            tick
                        ));
                    }
                }
            }
        }

        // Reached for three values whose tick is not below max, and for four or more values; then
        // any element, the tick included, may be returned.
        return OneOf<float>(rewardValues);
    }

    public static string String(int i)
    {
        return System.Guid.NewGuid().ToString("n").Substring(0, i);
    }

    public static Vector3 Vector(Vector3 from, Vector3 to)
    {
        return new Vector3()
        {
            x = Float(from.x, to.x),
            y = Float(from.y, to.y),
            z = Float(from.z, to.z),
        };
    }

    //Generate pseudorandom array of element using Fisher Yates algoritm
    public static void Shuffle<T>(T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            // n-- passes the old n as the exclusive bound, then points n at the last unshuffled
            // slot, which is swapped with k; this uses Unity's state directly.
            int k = RandomUtility.Int(0, n--);
            T temp = array[n];
            array[n] = array[k];
            array[k] = temp;
        }
    }

    public static T ShuffleOneOf<T>(T[] array, ref int curr)
    {
        if (curr >= array.Length)
        {
            curr = 0;
        }

        // A cursor of 0, on the first call or after wrapping, reshuffles the whole array in place,
        // so each element comes out once per pass.
        if (curr == 0)
        {
            ShuffleArray(array);
        }

        var res = array[curr];

        ++curr;
        curr %= array.Length;

        return res;
    }

    public static T ShuffleOneOf<T>(List<T> array, ref int curr)
    {
        if (curr >= array.Count)
        {
            curr = 0;
        }

        if (curr == 0)
        {
            ShuffleList(array);
        }

        var res = array[curr];

        ++curr;
        curr %= array.Count;

        return res;
    }

    public static string RetryUntilNotIn(
            Func<string> generator,
            List<string> lastN,
            int historyCap,
            int retryCount = 10)
    {
        for (int i = 0; i < retryCount; i++)
        {
            var item = generator();
            if (!lastN.Contains(item))
            {
                lastN.Add(item);
                // History is trimmed oldest first to historyCap; if every attempt repeats,
                // string.Empty comes back and lastN is unchanged.
                if (lastN.Count > historyCap)
                {
                    lastN.RemoveAt(0);
                }
                return item;
            }
        }
        return string.Empty;
    }
}
