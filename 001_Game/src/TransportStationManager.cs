/*
 * Runs the transport station between the counters and the rocket station. Counters register with
 * AddCounter and deliver passengers through AddPassenger, which caps the total at stationCapacity
 * and returns the overflow. A departure starts automatically (AutoProcessPassenger, after a
 * loading timer) or by tap (ProcessPassenger, after 0.5 s), and FinishProcess moves a share of
 * moneyInStation into transport. When transportTime ends, that money and those passengers go to
 * RocketStationManager, and the passengers it refuses are kept as passengerInTrain. Save stores
 * the item back into userData.
 */
using System;
using System.Collections.Generic;
using PriroNix.BaseClass;
using Game;
using UnityEngine;
using DG.Tweening;

public class TransportStationManager : Singleton<TransportStationManager>, Manager {
  protected GameManager gameManager;
  protected UserData userData;
  public TransportStation transportStationObject;
  public TransportStationItem transportStation;

  #region Events
  public Action onInit;
  public Action onMaximumPassenger;
  public Action onLoadingPassenger;
  public Action onAvailableCapacity;
  public Action onUpgrade;
  public Action onPrepareTransport;
  public Action onDepart;
  public Action onHireManager;
  public Action onHitReady;
  public Action onHitNotReady;
  public Action onNotifyClick;

  public Action<int> onSpawnPassenger;
  public Action<int> onTransportingPassenger;

  public delegate void PassengerEvent (int count);
  public delegate void RocketStationEvent ();
  #endregion

  #region Station Vars
  public int waitingPassengerCount {
    get { return transportStation.waitingPassengerCount; }
    set { transportStation.waitingPassengerCount = value; }
  }

  public int passengerInTrain {
    get { return transportStation.passengerInTrain; }
    set { transportStation.passengerInTrain = value; }
  }

  public bool isProcessingPassenger {
    get { return transportStation.isProcessingPassenger; }
    set { transportStation.isProcessingPassenger = value; }
  }

  public bool isMax {
    get { return waitingPassengerCount >= transportStation.stationCapacity; }
  }

  public bool isInit = false;

  /// <summary>
  /// Set to 2 after an automatic departure and to 0 after a manual one.
  /// </summary>
  public float currentLoadingTime = 2f;
  #endregion

  #region "Station Methods"
  public virtual void Init (GameManager gameManager) {
    this.gameManager = gameManager;
    userData = gameManager.userData;

    //Load Data From DB
    var userDataTransportStation = userData.airportData.transportStation;
    var dbTransportStation = GameManager.dbManager.GetTransportStationDB ();

    //Override DB
    if (userDataTransportStation != null)
      transportStation = new TransportStationItem (dbTransportStation, userDataTransportStation);
    else
      transportStation = new TransportStationItem (dbTransportStation);

    // Recomputes the on-board money share for the restored passengerInTrain before the first save.
    UpdateMoneyInTrain ();
    Save ();

    UnityUtility.Invoker (onInit);
    if (onPrepareTransport != null)
      onPrepareTransport ();

    AutoProcessPassenger ();

    isInit = true;
  }

  public void AddStation (TransportStation transportStationObject) {
    this.transportStationObject = transportStationObject;
  }

  public void UpgradeStation () {
    transportStation.Upgrade ();
    onUpgrade ();

    Save ();
  }

  public void AssignManager () {
    transportStation.isAuto = true;
    onHireManager ();

    Save ();

    AutoProcessPassenger ();
  }

  /// <summary>
  /// Per-counter passenger tally keyed by counter.index. AddCounter throws on a repeated index, and
  /// AddPassenger needs its counter to have been added first.
  /// </summary>
  private Dictionary<int, int> listWaitingPassenger = new Dictionary<int, int> ();

  public void AddCounter (Counter counter) {
    listWaitingPassenger.Add (counter.index, 0);
  }

  public int AddPassenger (Counter counter, int count = 1) {

    int overflow = 0;
    if (!isMax) {
      int newPassengerCount = waitingPassengerCount + count;

      if (newPassengerCount > transportStation.stationCapacity) {
        var capacity = transportStation.stationCapacity - waitingPassengerCount;
        waitingPassengerCount = transportStation.stationCapacity;
        overflow = count - capacity;
      } else {
        waitingPassengerCount = newPassengerCount;
      }
      transportStation.waitingPassengerCount = waitingPassengerCount;

      listWaitingPassenger[counter.index] = (listWaitingPassenger[counter.index] + count);
      AutoProcessPassenger ();

      // While the waiting total is within one load, each call schedules exactly one boarding 5
      // seconds later, whatever count is.
      if (transportStation.waitingPassengerCount <= transportStation.transportCapacity)
        DOVirtual.DelayedCall (5, () => {
          AddPassengerInTrain ();
          UpdateMoneyInTrain ();
          transportStationObject.RefreshStationInfo ();
        });

      onSpawnPassenger (count - overflow);
    } else {
      overflow = count;
    }

    // The notification follows the same rule as the rocket station: a full load waits and no
    // departure is running.
    if (waitingPassengerCount >= transportStation.transportCapacity) {
      if (!isProcessingPassenger) {
        GameManager.eventManager.onObjectNotification (OverlayNotificationType.TransportStation, true, 0);
        onNotifyClick ();
      }
    }

    Save ();

    onMaximumPassenger ();

    return overflow;
  }

  /// <summary>
  /// Works like the rocket version but leaves passengerInTrain unchanged. FinishProcess decides how
  /// many passengers leave once the loading timer ends.
  /// </summary>
  private void AutoProcessPassenger () {

    if (transportStation.isAuto) {
      if (waitingPassengerCount > 0) {
        if (waitingPassengerCount >= transportStation.transportCapacity && !isProcessingPassenger) {
          isProcessingPassenger = true;
          onLoadingPassenger ();

          transportStation.timer.Set (transportStation.loadingTime, TimeManager.Instance.Now);
          GameManager.scheduleManager.RegisterTimer (transportStation.timer, () => {
            currentLoadingTime = 2f;
            onDepart ();
            FinishProcess ();
          });
          GameManager.eventManager.onObjectNotification (OverlayNotificationType.TransportStation, false, 0);
        }
      } else {
        isProcessingPassenger = false;
      }
    }
  }

  /// <summary>
  /// The train carries one load of the waiting passengers, or all of them when fewer wait. The
  /// money share is computed before waitingPassengerCount drops, because the ratio divides by it.
  /// </summary>
  private void FinishProcess () {
    int transportingPassenger = transportStation.transportCapacity <= waitingPassengerCount ?
      transportStation.transportCapacity :
      waitingPassengerCount;

    // Example: capacity 6, 10 waiting and 500 in the station give 6 carried, 300 moved into
    // transport, 200 left behind and 4 still waiting.
    double moneyInTransport = ((double) transportingPassenger / (double) waitingPassengerCount) * transportStation.moneyInStation;
    transportStation.moneyInTransport = moneyInTransport;
    UpdateMoneyInStation (moneyInTransport);
    waitingPassengerCount = waitingPassengerCount - transportingPassenger;

    // Seats empty at departure; the arrival callback refills passengerInTrain with the rocket
    // station's overflow.
    passengerInTrain = 0;

    onTransportingPassenger (transportingPassenger);
    onAvailableCapacity ();
    transportStation.timer.Set (transportStation.transportTime, TimeManager.Instance.Now);
    // The callback captures the amount and the count. Money goes to the rocket station before the
    // passengers, so the refresh inside its AddPassenger already shows the new money.
    // Re-registering the shared timer works because finished timers are removed before their
    // callbacks run.
    GameManager.scheduleManager.RegisterTimer (transportStation.timer, () => {

      isProcessingPassenger = false;
      RocketStationManager rocketStationManager = GameManager.rocketStationManager;
      rocketStationManager.AddMoneyInStation (moneyInTransport);
      passengerInTrain = rocketStationManager.AddPassenger (transportingPassenger);

      transportStation.moneyInTransport = 0;
      UpdateMoneyInTrain ();
      transportStationObject.RefreshStationInfo ();
      onPrepareTransport ();
      AutoProcessPassenger ();
    });
    GameManager.eventManager.onObjectNotification (OverlayNotificationType.TransportStation, false, 0);
  }

  /// <summary>
  /// Setting isProcessingPassenger at once blocks repeated taps during the 0.5 s delay. The
  /// departure itself goes through FinishProcess, the same as the automatic path.
  /// </summary>
  public void ProcessPassenger () {
    if (!isProcessingPassenger && waitingPassengerCount > 0) {
      onHitReady ();

      isProcessingPassenger = true;
      onLoadingPassenger ();
      DOVirtual.DelayedCall (0.5f, () => {
        currentLoadingTime = 0;
        onDepart ();
        FinishProcess ();
      });
      GameManager.eventManager.onObjectNotification (OverlayNotificationType.TransportStation, false, 0);
    } else {
      onHitNotReady ();
    }
  }

  /// <summary>
  /// Takes up to transportCapacity from each counter and lowers the tallies, so the total can
  /// exceed one load. Example: capacity 5 with counters holding 3 and 8 returns 8 and leaves 0 and
  /// 3.
  /// </summary>
  private int GetTransportingPassenger () {
    int transportingPassengerFromRoute = 0;
    foreach (var item in listWaitingPassenger) {
      transportingPassengerFromRoute += GetPassengerPerCounter (item.Key);
    }

    return transportingPassengerFromRoute;
  }

  private int GetPassengerPerCounter (int index) {
    int passenger = 0;
    int availPassenger = listWaitingPassenger[index];
    int capacity = transportStation.transportCapacity;
    if (capacity > availPassenger) {
      passenger = availPassenger;
    } else {
      passenger = capacity;
    }
    listWaitingPassenger[index] = (availPassenger - passenger);

    return passenger;
  }

  /// <summary>
  /// Subtracts count from the waiting total and returns the new total.
  /// </summary>
  public int TransportPassenger (int count = 1) {
    waitingPassengerCount = waitingPassengerCount - count;

    return waitingPassengerCount;
  }

  /// <summary>
  /// Boards one passenger, then recomputes the on-board money and refreshes the station view.
  /// </summary>
  public void AddPassengerInTrain () {
    passengerInTrain++;

    UpdateMoneyInTrain ();

    transportStationObject.RefreshStationInfo ();
  }

  public TransportStationItem GetTransportStationItem () {
    return transportStation;
  }

  public void AddMoneyInStation (double value) {
    transportStation.moneyInStation += value;
  }

  /// <summary>
  /// Subtracts value from the station money; FinishProcess uses it to take out the departing share.
  /// </summary>
  public void UpdateMoneyInStation (double value) {
    transportStation.moneyInStation -= value;
  }

  /// <summary>
  /// Example: 2 on board out of 8 waiting with 400 in the station gives 100.
  /// </summary>
  public void UpdateMoneyInTrain () {
    // The on-board money is the boarded share of the station money, and 0 when nobody is on board
    // or waiting.
    double value = (passengerInTrain > 0 && waitingPassengerCount > 0) ?
    ((float) passengerInTrain / (float) waitingPassengerCount) * transportStation.moneyInStation :
      0;
    transportStation.moneyInTransport = value;
  }

  public float GetPassengerPerSec () {
    return transportStation.passengerTransportedPerSec;
  }

  public double GetMoneyPerSec () {
    return transportStation.moneyPerSec;
  }

  /// <summary>
  /// Same cumulative milestone sum as the rocket station, using the list for station id 0.
  /// </summary>
  public int GetCapacityBoost (int level) {
    int stationId = 0;
    int capacityBoost = 0;
    var boosts = GameManager.milestoneManager.GetStationMilestoneList (stationId);
    foreach (var item in boosts) {
      if (item.level > level)
        break;
      capacityBoost += item.capacityBoost;
    }
    return capacityBoost;
  }

  public float GetTimeBoost (int level) {
    int stationId = 0;
    float boost = 0;
    var boosts = GameManager.milestoneManager.GetStationMilestoneList (stationId);
    foreach (var item in boosts) {
      if (item.level > level)
        break;
      boost += item.timeBoost;
    }
    return boost;
  }

  public double GetUpgradeCoeff (int level) {
    int stationId = 0;
    var item = GameManager.milestoneManager.GetStationMilestone (stationId, level);
    return item != null ? item.upgradeCoeff : 1;
  }

  public Transform GetCamFocusTransform () {
    return transportStationObject.GetFocusCameraTransform ();
  }
  #endregion

  #region "File IO"
  /// <summary>
  /// Stores the item reference only; unlike the rocket station, it copies no money-per-second
  /// value.
  /// </summary>
  private void Save () {
    userData.airportData.transportStation = transportStation;
  }
  #endregion

}
