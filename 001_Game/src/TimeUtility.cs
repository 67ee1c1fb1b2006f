using System;

public static class TimeUtility
{
	/// <summary>
	/// Get Epoch Time
	/// </summary>
	/// <returns>Returns epoch time i.e 123123123123</returns>
	public static long GetEpochFromCurrentDateTime()
	{
		// Seconds since 1970-01-01 UTC, whatever the device's time zone.
		TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1));
		return (long)t.TotalSeconds;
	}

	/// <summary>
	/// Get Epoch Difference Time
	/// </summary>
	/// <param name="old">old epoch time</param>
	/// <param name="now">current time</param>
	/// <returns>difference time in long type i.e 123</returns>
	public static long GetEpochDifferenceFromTwoEpoch(long old, long now)
	{
		return now - old;
	}

	public static long HoursToMinutes(long a) {
		return a * 60;
	}
	public static long HoursToSeconds(long a) {
		// For example 2 hours gives 7200 seconds.
		return a * 60 * 60;
	}
	public static long SecondsToMinutes(long a) {
		return a / 60;
	}
	public static long SecondsToHours(long  a) {
		// Integer division floors, so 7199 seconds gives 1 hour.
		return a / 60/ 60;
	}
	public static long MinutesToSeconds(long  a) {
		return a * 60;
	}
	public static long MinutesToHours(long  a) {
		return a / 60;
	}
	/// <summary>
	/// Returns current time in string
	/// </summary>
	public static string CurrentTime()
	{
		return DateTime.Now.ToString();
	}

	public static long FindDaysNumber(long epoch){
		return epoch / (60 * 60 * 24);
	}

	public static long GetFutureEpoch_ByCurrentByDay(long epoch, long day ){
		return epoch + (60 * 60 * 24) * day;
	}
	public static String IsoFormat(long ptime) {
        // The K specifier prints "Z" because the value is UTC.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(ptime).ToString("yyyy-MM-dd HH:mm:ssK");
    }
	public static void Stopwatch(string note, Action action) {
		System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
		System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
		stopWatch.Start();
		action();
		// The time measured includes only the action itself; the hours field drops whole days, and
		// the last field is centiseconds.
		stopWatch.Stop();
		// Get the elapsed time as a TimeSpan value.
		TimeSpan ts = stopWatch.Elapsed;

		// Format and display the TimeSpan value.
		string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
			ts.Hours, ts.Minutes, ts.Seconds,
			ts.Milliseconds / 10);
		UnityUtility.Log(string.Format("Duration of {0} is {1}", note, elapsedTime));
	}
}
