/// <summary>
/// Turns millisecond durations into text. TimeToHour gives hours with three decimals, and
/// TimeToString splits a duration into days, hours, minutes and seconds.
/// </summary>
public static class TimeUtil {

    /// <summary>
    /// 5,400,000 ms divided by 3,600,000 is 1.5, which prints as "1.500" with the current culture's
    /// decimal separator.
    /// </summary>
    public static string TimeToHour(long time) {
        return (time / (double)HOUR).ToString("F3");
    }

    private static readonly long SECOND = 1000L;
    private static readonly long MINUTE = 60L * SECOND;
    private static readonly long HOUR = 60L * MINUTE;
    private static readonly long DAY = 24L * HOUR;

    public static string TimeToString(long time, bool IsLongFormat = true,
        bool isLongWord = false, bool enableDay = true, int count = 2) {

        string oneSec = "TIME_SEC_";
        string oneMin = "TIME_MIN_";
        string oneHour = "TIME_HOUR_";
        string oneDay = "TIME_DAY_";

        int day = enableDay ? (int)(time / DAY) : 0;
        int hour = enableDay ? (int)((time % DAY) / HOUR) : (int)(time / HOUR);
        int minute = (int)((time % DAY % HOUR) / MINUTE);
        int second = (int)((time % DAY % HOUR % MINUTE) / SECOND);

        string ret = string.Empty;
        if (IsLongFormat) {
            if (day > 0) count--;
            if (hour > 0 && count > 0) count--;
            if (minute > 0 && count > 0) count--;
            if (second > 0 && count > 0) count--;
        } else {
            // Hours are counted again from the whole duration, so days fold into them: 3,723,000
            // ms gives "01:02:03", and 100 hours prints as "100:00:00".
            hour = (int)(time / HOUR);
            ret += hour.ToString("00") + ":" + minute.ToString("00")
                + ":" + second.ToString("00");
        }
        return ret;
    }
}
