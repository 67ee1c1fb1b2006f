/*
 * Tracks a countdown against TimeManager.Instance.Now, with accelerated holding time added by
 * speed-ups or banked before a freeze. remaining and completion change only when Refresh runs.
 */
using System;
using UnityEngine;
using PriroNix;

[Serializable]
public class Timer {	
	public long start;
	public long duration;
	public long remaining;
	public float completion { get; protected set; }
	public bool isDone { get { return completion == 1; } }
	public long finish {
		// Speed-ups pull the finish earlier: start 1000, duration 100 and accelerated 20 give a
		// finish of 1080.
		get { return start + (duration - accelerated); }
	}
	
	private long accelerated = 0;
	private bool freeze = false;

	public Timer() {
		this.completion = 0;
	}
	
	public Timer(long Duration, long StartTime) {
		Set(Duration, StartTime);
	}

	public Timer(long Duration) : this(Duration, TimeManager.Instance.Now) {}

	public bool Refresh() {
		// Once completion reaches 1, this returns at once, and remaining and completion are no
		// longer recalculated.
		if(completion == 1) { return true; }
		if(duration == 0) { return false; }
		var time = freeze? 0 : (TimeManager.Instance.Now - start);
		var t = accelerated + time;
		// Example: duration 100, start 1000, now 1030 and accelerated 20 give t of 50, remaining
		// 50 and completion 0.5.
		remaining = t >= duration? 0 : duration - t;
		completion = duration == 0? 0 : Mathf.Clamp((float)t/ duration, 0f, 1f);		
		return isDone;
	}

	public void Set(long Duration, long StartTime) {
		completion = 0;
		accelerated = 0;
		duration = Duration;
		start = StartTime;
		Refresh();
	}

	public void AddDuration(long Duration, bool setRemainingAsDuration = false) {
		// Restarts from now, using the remaining time plus the extra as the new duration.
		if(setRemainingAsDuration) {
			remaining += Duration;
			duration = remaining;
			start = TimeManager.Instance.Now;
			accelerated = 0;
		} else {
			duration += Duration;
		}
		Refresh();
	}

	public void CalibrateTime(long time) {		
		start += time;
		Refresh();
	}

	/// <summary>
	/// Adds to accelerated so the timer finishes that much sooner, and returns whether it is now
	/// done.
	/// </summary>
	public bool ReduceDuration(long timeMS) {
		accelerated += timeMS;
		return Refresh();
	}

	public string GetString() {
		return TimeUtil.TimeToString(remaining, false, false, false, 2);
	}

	public void FreezeTimer(bool val) {
		// The time run so far is kept in accelerated, and restarting from now on unfreeze keeps the
		// frozen span from being counted.
		if(!freeze) { accelerated += TimeManager.Instance.Now - start; }
		this.freeze = val;
		this.start = TimeManager.Instance.Now;
		Refresh();
	}

	public bool IsInBetween(long time) {
		return time >= start && time <= finish;
	}
}
