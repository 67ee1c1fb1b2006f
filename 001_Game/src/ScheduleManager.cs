/*
 * Runs callbacks on coroutines for the game's managers. It offers timers polled every 0.1 s,
 * repeating updaters on the same interval, per-frame callbacks from Update, and one-off waits.
 * Registering adds to a list and starts that list's tick coroutine only when none is running; a
 * tick loop ends by itself when its list empties. Unregistering only marks an entry, and the next
 * tick removes it, so a marked timer never fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PriroNix.BaseClass;
using PriroNix.Utilities;
using UnityEngine;

public class ScheduleManager : SingletonBehaviour<ScheduleManager> {
  private Coroutine autoSave = null;
  private Coroutine updater = null;
  private Coroutine timer = null;

  /// <summary>
  /// timerMap pairs each registered Timer with its finish callback. The unreg lists hold removals
  /// that wait for the next tick.
  /// </summary>
  private readonly List<Timer> timers = new List<Timer> ();
  private readonly List<Action> updaters = new List<Action> ();
  private readonly List<Timer> unregTimers = new List<Timer> ();
  private readonly List<Action> unregUpdaters = new List<Action> ();
  private readonly Dictionary<Timer, Action> timerMap = new Dictionary<Timer, Action> ();

  private bool isTimerActive;
  private bool isUpdaterActive;

  private static float TICK_TIMER_INTERVAL = 0.1f;

  # region "SCHEDULES"
  /// <summary>
  /// Cancels any pending unregister first. A timer that is still registered keeps its first
  /// callback, and the duplicate check also keeps timerMap.Add from throwing.
  /// </summary>
  public void RegisterTimer (Timer t, Action OnFinish) {
    if (unregTimers.Contains (t)) {
      unregTimers.Remove (t);
    }

    if (!timers.Contains (t)) {
      timers.Add (t);
      timerMap.Add (t, OnFinish);
      if (!isTimerActive) {
        isTimerActive = true;
        timer = StartCoroutine (TickTimer ());
      }
    }
  }

  public void UnregisterTimer (Timer t) {
    if (timers.Contains (t) && !unregTimers.Contains (t)) {
      unregTimers.Add (t);
    }
  }

  private void RemoveTimer (Timer t) {
    timerMap.Remove (t);
    timers.Remove (t);
    unregTimers.Remove (t);
  }

  /// <summary>
  /// Walks backwards, so removing index i does not shift the entries still to be visited. A
  /// finished timer (Refresh returning true) is removed before its callback runs, which lets the
  /// callback register the same Timer again. Timers added during a pass are first checked on the
  /// next pass.
  /// </summary>
  private IEnumerator TickTimer () {
    while (isTimerActive && timers.Count > 0) {
      for (var i = timers.Count - 1; i >= 0; i--) {
        Timer t = timers[i];
        Action act = timerMap[t];
        if (unregTimers.Contains (t)) {
          RemoveTimer (t);
        } else if (t.Refresh ()) {
          RemoveTimer (t);
          act.SafeInvoke ();
        }
      }
      yield return new WaitForSeconds (TICK_TIMER_INTERVAL);
    }
    // Clearing the flag here lets the next RegisterTimer start a fresh coroutine after the list
    // has drained.
    isTimerActive = false;
  }

  public void RegisterUpdater (Action u) {
    if (unregUpdaters.Contains (u)) {
      unregUpdaters.Remove (u);
    }

    if (!updaters.Contains (u)) {
      updaters.Add (u);

      if (!isUpdaterActive) {
        isUpdaterActive = true;
        updater = StartCoroutine (TickUpdater ());
      }
    }
  }

  public void UnregisterUpdater (Action u) {
    if (updaters.Contains (u) && !unregUpdaters.Contains (u)) {
      unregUpdaters.Add (u);
    }
  }

  private void RemoveUpdater (Action u) {
    updaters.Remove (u);
    unregUpdaters.Remove (u);

    // Clearing the flag and stopping the coroutine end TickUpdater after this pass, so the next
    // RegisterUpdater starts the only one.
    if (updaters.Count == 0) {
      isUpdaterActive = false;
      StopCoroutine (updater);
    }

  }

  /// <summary>
  /// Calls every updater each 0.1 s, newest first. Marked updaters are dropped in place of being
  /// called.
  /// </summary>
  private IEnumerator TickUpdater () {
    while (isUpdaterActive && updaters.Count > 0) {
      for (var i = updaters.Count - 1; i >= 0; i--) {
        Action act = updaters[i];
        if (unregUpdaters.Contains (act)) {
          RemoveUpdater (act);
        } else {
          act ();
        }
      }
      yield return new WaitForSeconds (TICK_TIMER_INTERVAL);
    }
    isUpdaterActive = false;
  }

  /// <summary>
  /// Clears the timers and the repeating updaters only. Frame updaters and the autosave coroutine
  /// keep running.
  /// </summary>
  public void StopAll () {
    isTimerActive = false;
    if (timer != null) {
      StopCoroutine (timer);
      timer = null;
    }
    timerMap.Clear ();
    timers.Clear ();

    isUpdaterActive = false;
    if (updater != null) {
      StopCoroutine (updater);
    }
    updaters.Clear ();
  }

  /// <summary>
  /// Builds a text dump of updater method names and of each timer's GetString text with its
  /// callback name.
  /// </summary>
  public string Log () {
    int uCount = updaters.Count;

    string w = $"Updater Count : {uCount}\n";
    for (int i = 0; i < uCount; i++) {
      w += "[" + updaters[i].Method.Name + "]\n";
    }

    w += $"\n\nTimer Count : {timers.Count}\n";

    foreach (var item in timerMap) {
      w += "[" + item.Key.GetString () + " " + item.Value.Method.Name + "]\n";
    }

    return w;
  }
  # endregion

  #region "AUTOSAVE"
  private static float LOCAL_SAVE_INTERVAL = 10;

  /// <summary>
  /// The stored handle keeps at most one autosave coroutine running, and StopAutoSave clears it so
  /// autosave can start again.
  /// </summary>
  public void StartAutoSave () {

    if (autoSave == null) {
      autoSave = StartCoroutine (LocalSaving ());
    }
  }

  public void StopAutoSave () {
    if (autoSave != null) {
      StopCoroutine (autoSave);
      autoSave = null;
    }
  }

  private IEnumerator LocalSaving () {
    while (true) {
      yield return new WaitForSeconds (LOCAL_SAVE_INTERVAL);
    }
  }
  # endregion

  /// <summary>
  /// Checks immediately, then once per interval until Checker is true. The returned Coroutine lets
  /// the caller stop the wait.
  /// </summary>
  public Coroutine DoUntilReady (float interval, Func<bool> Checker, System.Action OnFinishCallback) {
    return StartCoroutine (DoProcessUntilReady (interval, Checker, OnFinishCallback));
  }
  IEnumerator DoProcessUntilReady (float interval, System.Func<bool> Checker, System.Action OnFinishCallback) {
    while (!Checker ())
      yield return new WaitForSeconds (interval);

    OnFinishCallback.SafeInvoke ();
  }

  public Coroutine WaitForSeconds (float time, System.Action Callback) {
    return StartCoroutine (WaitForSecond (time, Callback));
  }
  IEnumerator WaitForSecond (float time, System.Action Callback) {
    yield return new WaitForSeconds (time);
    Callback.SafeInvoke ();
  }

  /// <summary>
  /// WaitForEndOfFrame resumes after the current frame finishes rendering, and the callback runs at
  /// that point.
  /// </summary>
  public Coroutine CallNextFrame (System.Action Callback) {
    return StartCoroutine (DelayTillNextFrame (Callback));
  }
  IEnumerator DelayTillNextFrame (System.Action Callback) {
    yield return new WaitForEndOfFrame ();
    Callback.SafeInvoke ();
  }

  /// <summary>
  /// Process runs synchronously inside StartCoroutine, because a coroutine runs up to its first
  /// yield at once. Only Callback waits for the end of the frame.
  /// </summary>
  public void AsyncProcess (System.Action Process, System.Action Callback) {
    StartCoroutine (DoAsync (Process, Callback));

  }
  IEnumerator DoAsync (System.Action Process, System.Action Callback) {
    Process.SafeInvoke ();
    yield return new WaitForEndOfFrame ();
    Callback.SafeInvoke ();
  }

  /// <summary>
  /// Wait until check return true and do process
  /// </summary>
  public void WaitUntilReady (Func<bool> Checker, System.Action Callback) {
    // When Checker is already true, the callback runs synchronously and skips the end-of-frame
    // wait that the coroutine path adds.
    if (Checker ()) {
      Callback.SafeInvoke ();
      return;
    }
    StartCoroutine (WaitTillReady (Checker, Callback));
  }
  IEnumerator WaitTillReady (Func<bool> Checker, System.Action Callback) {
    yield return new WaitUntil (Checker);
    yield return new WaitForEndOfFrame ();
    Callback.SafeInvoke ();
  }

  #region FrameUpdate
  private List<Action> frameUpdates = new List<Action> ();
  public void AddFrameUpdater (Action a) {
    if (!frameUpdates.Contains (a))
      frameUpdates.Add (a);
  }

  private void Update () {
    // The count is captured before the loop, so callbacks added during a frame first run on the
    // next frame.
    for (int i = 0, j = frameUpdates.Count; i < j; i++) {
      frameUpdates[i].SafeInvoke ();
    }
  }
  #endregion
}
