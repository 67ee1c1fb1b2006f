/*
 * Keeps the game clock Now in milliseconds since the Unix epoch: device UTC time plus the offset
 * to the server's time plus a buffer. PreInit seeds Now from the last played time before any sync.
 * Init syncs once and starts a per-frame coroutine that refreshes Now and adds the elapsed time to
 * the session.
 */
using System;
using System.Collections;
using PriroNix.BaseClass;
using UnityEngine;

[Serializable]
public class TimeSync {
  public long serverTime;
  public long localTime;
  public long offsetTime;
  public long bufferTime;

  public TimeSync () {

  }

  public TimeSync (long buffer) {
    this.bufferTime = buffer;
  }
}

public class TimeManager : Singleton<TimeManager> {
  private DateTime unixTime = new DateTime (1970, 1, 1, 0, 0, 0);
  private TimeSync sync = new TimeSync ();

  public long Now {
    get { return now; }
  }

  public long ServerTime {
    get { return sync.serverTime; }
  }

  public long LocalTime {
    get { return sync.localTime; }
  }

  public long OffsetTime {
    get { return sync.offsetTime; }
  }

  public long BufferTime {
    get { return sync.bufferTime; }
  }

  public long DeviceTime {
    get { return realtime; }
  }

  private long now;
  private long realtime;

  private bool init = false;

  /// <summary>
  /// Needs the user data to be loaded. Until the first sync, Now stays at the last played time.
  /// </summary>
  public void PreInit () {
    lastCheck = GameManager.Instance.main.userData.lastPlayedTime;
    now = lastCheck;
  }
  /// <summary>
  /// Only the first call starts RefreshTime, on the schedule manager's coroutine runner; later
  /// calls only resync.
  /// </summary>
  public void Init (long serverTime) {

    if (!init) {
      sync = new TimeSync (0);
      SyncTime (serverTime);
      GameManager.scheduleManager.StartCoroutine (RefreshTime ());
      init = true;
    } else {
      GameManager.timeManager.SyncTime (serverTime);
    }
  }

  public void ResyncBuffer () {
    sync.bufferTime = 0;
  }

  public long GetDeviceTime () {
    return (long) (DateTime.UtcNow - unixTime).TotalMilliseconds;
  }

  /// <summary>
  /// Example: server 1,000,500 and device 1,000,000 give an offset of 500, so Now becomes device
  /// time + 500 + buffer.
  /// </summary>
  public void SyncTime (long serverTime) {
    sync.serverTime = serverTime;
    sync.localTime = GetDeviceTime ();
    sync.offsetTime = sync.serverTime - sync.localTime;
    IS_TIME_ON_SYNC = true;
    Refresh ();

    // Resetting lastCheck keeps the jump caused by the sync, including any offline gap, out of
    // session time.
    lastCheck = now;
  }

  /// <summary>
  /// While unsynced, Now holds its last value and no session time is added.
  /// </summary>
  public void Unsync () {
    IS_TIME_ON_SYNC = false;
  }

  public void ResetBufferTime () {
    sync.bufferTime = 0;
  }

  private void Refresh () {
    if (IS_TIME_ON_SYNC) {
      realtime = GetDeviceTime ();
      now = realtime + sync.offsetTime + sync.bufferTime;
    }
  }

  private bool IS_TIME_ON_SYNC = false;
  private long lastCheck = 0;
  private void CheckSession () {
    if (IS_TIME_ON_SYNC) {
      GameManager.Instance.AddSessionTime (now - lastCheck);
      lastCheck = now;
    }
  }

  private IEnumerator RefreshTime () {
    while (true) {
      Refresh ();
      CheckSession ();
      // yield return 0 waits one frame, so the clock updates every frame.
      yield return 0;
    }
  }
}
