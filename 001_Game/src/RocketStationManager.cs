/*
 * Runs the rocket station, the last stop for passengers, which gets its passengers and money from
 * TransportStationManager through AddPassenger and AddMoneyInStation. Init builds a
 * RocketStationItem from the database record, merged with saved user data when there is any, and
 * Save puts that item back into userData after each change. Once a manager is hired (isAuto),
 * AutoProcessPassenger starts a loading timer whenever a full load waits, and FinishProcess then
 * pays out and starts a travel timer whose end checks again. ProcessPassenger is the manual path
 * and skips the loading timer. The money on board is always a share of moneyInStation, in the
 * ratio of boarded passengers to waiting passengers.
 */
using System;
using PriroNix.BaseClass;
using DG.Tweening;
using Game;
using UnityEngine;

public class RocketStationManager : Singleton<RocketStationManager>, Manager {
  private GameManager gameManager;
  private UserData userData;
  /// <summary>
  /// Scene object set by AddRocketStation. It must be set before AddPassenger, AddMoneyInStation or
  /// TransportMoney run, because all three call into it.
  /// </summary>
  private RocketStation rocketStationObject;
  /// <summary>
  /// Holds all station state. The Station Vars properties below read and write through to it.
  /// </summary>
  private RocketStationItem rocketStation;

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

  /// <summary>
  /// Receives the number of passengers actually accepted, not the number offered.
  /// </summary>
  public Action<int> onSpawnPassenger;
  public Action<int> onTransportingPassenger;

  public delegate void PassengerEvent (int count);
  public delegate void RocketStationEvent ();
  #endregion

  #region Station Vars
  public int waitingPassengerCount {
    get { return rocketStation.waitingPassengerCount; }
    set { rocketStation.waitingPassengerCount = value; }
  }

  public int passengerInRocket {
    get { return rocketStation.passengerInTrain; }
    set { rocketStation.passengerInTrain = value; }
  }

  public bool isProcessingPassenger {
    get { return rocketStation.isProcessingPassenger; }
    set { rocketStation.isProcessingPassenger = value; }
  }

  public bool isMax {
    get { return waitingPassengerCount >= rocketStation.stationCapacity; }
  }

  public bool isInit = false;
  #endregion

  #region Station Methods
  public void Init (GameManager gameManager) {
    this.gameManager = gameManager;
    userData = gameManager.userData;

    var userDataRocketStation = userData.airportData.rocketStation;
    var dbRocketStation = GameManager.dbManager.GetRocketStationDB ();
    // Saved progress and database values are combined when a save exists; a first run uses the
    // database record alone.
    if (userDataRocketStation != null)
      rocketStation = new RocketStationItem (dbRocketStation, userDataRocketStation);
    else
      rocketStation = new RocketStationItem (dbRocketStation);

    // Saving at once makes userData point at the freshly built item, so later saves and reads
    // share that same object.
    Save ();

    UnityUtility.Invoker (onInit);
    UnityUtility.Invoker (onPrepareTransport);
    // Picks up automatic departures right away when a hired manager and a full load were restored
    // from the save.
    AutoProcessPassenger ();

    isInit = true;
  }

  public void AddRocketStation (RocketStation rocketStationObject) {
    this.rocketStationObject = rocketStationObject;
  }

  public void UpgradeStation () {
    rocketStation.Upgrade ();
    onUpgrade ();
    // Money per second is recomputed after the upgrade, so activity totals use the new station
    // values.
    GameManager.activityManager.UpdateMoneyPerSecond ();

    Save ();
  }

  public void AssignManager () {
    // Setting isAuto lets AutoProcessPassenger act and makes Save copy moneyPerSec into userData.
    rocketStation.isAuto = true;
    onHireManager ();

    Save ();

    AutoProcessPassenger ();
  }

  /// <summary>
  /// Returns how many passengers did not fit. Example: capacity 10, 8 waiting, count 5 gives 10
  /// waiting, an overflow of 3 and onSpawnPassenger(2). A full station returns the whole count and
  /// spawns nothing.
  /// </summary>
  public int AddPassenger (int count = 1) {
    int overflow = 0;
    if (!isMax) {
      int newPassengerCount = waitingPassengerCount + count;

      if (newPassengerCount > rocketStation.stationCapacity) {
        var capacity = rocketStation.stationCapacity - waitingPassengerCount;
        waitingPassengerCount = rocketStation.stationCapacity;
        overflow = count - capacity;
      } else {
        waitingPassengerCount = newPassengerCount;
      }
      rocketStation.waitingPassengerCount = waitingPassengerCount;
      AutoProcessPassenger ();

      onSpawnPassenger (count - overflow);

      rocketStation.UpdateStationData ();

      rocketStationObject.RefreshMoneyInStation ();

      GameManager.activityManager.UpdateMoneyPerSecond ();
    } else {
      overflow = count;
    }

    // The tap notification is raised whenever a full load waits and no departure is running, even
    // when this call added nobody.
    if (waitingPassengerCount >= rocketStation.transportCapacity) {
      if (!isProcessingPassenger) {
        GameManager.eventManager.onObjectNotification (OverlayNotificationType.RocketStation, true, 0);
        onNotifyClick ();
      }
    }

    Save ();

    // Fires on every call, not only when the station reaches its capacity.
    onMaximumPassenger ();

    return overflow;
  }

  /// <summary>
  /// Acts only with a hired manager. It starts a departure when at least transportCapacity
  /// passengers wait and none is running, and loads exactly transportCapacity. With nobody waiting
  /// it clears the processing flag.
  /// </summary>
  private void AutoProcessPassenger () {
    if (rocketStation.isAuto) {
      if (waitingPassengerCount > 0) {
        if (waitingPassengerCount >= rocketStation.transportCapacity && !isProcessingPassenger) {
          isProcessingPassenger = true;
          onLoadingPassenger ();

          passengerInRocket = rocketStation.transportCapacity;
          UpdateMoneyInRocket ();

          // The same timer object is reused for loading and for travel. Re-registering it inside
          // its own callback works because ScheduleManager removes a finished timer before
          // invoking the callback.
          rocketStation.timer.Set (rocketStation.loadingTime, TimeManager.Instance.Now);
          GameManager.scheduleManager.RegisterTimer (rocketStation.timer, () => {
            onDepart ();
            FinishProcess ();
          });
          GameManager.eventManager.onObjectNotification (OverlayNotificationType.RocketStation, false, 0);
        }
      } else {
        isProcessingPassenger = false;
      }
    }
  }

  /// <summary>
  /// Pays out before lowering waitingPassengerCount, because TransportMoney divides by the count as
  /// it stands. The travel timer keeps isProcessingPassenger true, so no new departure starts until
  /// it finishes.
  /// </summary>
  private void FinishProcess () {
    int transportingPassenger = passengerInRocket;

    TransportMoney (transportingPassenger);
    waitingPassengerCount = waitingPassengerCount - transportingPassenger;

    onTransportingPassenger (transportingPassenger);

    rocketStation.timer.Set (rocketStation.travelTime, TimeManager.Instance.Now);
    GameManager.scheduleManager.RegisterTimer (rocketStation.timer, () => {
      isProcessingPassenger = false;
      onPrepareTransport ();
      AutoProcessPassenger ();
    });
    GameManager.eventManager.onObjectNotification (OverlayNotificationType.RocketStation, false, 0);
  }

  /// <summary>
  /// The manual departure needs just one waiting passenger and carries min(waiting,
  /// transportCapacity). Example: 3 waiting with capacity 5 carries 3. It leaves immediately, but
  /// the travel timer still applies.
  /// </summary>
  public void ProcessPassenger () {
    if (!isProcessingPassenger && waitingPassengerCount > 0) {
      onHitReady ();

      isProcessingPassenger = true;
      onLoadingPassenger ();

      int transportingPassenger = rocketStation.waitingPassengerCount >= rocketStation.transportCapacity ?
        rocketStation.transportCapacity :
        rocketStation.waitingPassengerCount;
      passengerInRocket = transportingPassenger;
      UpdateMoneyInRocket ();

      onDepart ();
      FinishProcess ();
    } else {
      onHitNotReady ();
    }
  }

  public RocketStationItem GetRocketStationItem () {
    return rocketStation;
  }

  public void AddMoneyInStation (double value) {
    rocketStation.moneyInStation += value;
    rocketStationObject.RefreshMoneyInStation ();
  }

  /// <summary>
  /// Example: 5 on board out of 20 waiting with 400 in the station gives 100. The ratio is computed
  /// in float and then widened to double.
  /// </summary>
  public void UpdateMoneyInRocket () {
    double value = (passengerInRocket > 0) ?
    ((float) passengerInRocket / (float) waitingPassengerCount) * rocketStation.moneyInStation :
      0;
    rocketStation.moneyInTransport = value;
  }

  /// <summary>
  /// Moves the boarded share out of the station and keeps the rest there. The rocket display is
  /// refreshed 2 seconds later, and the same 2-second delay is passed to AddMoney.
  /// </summary>
  public void TransportMoney (int passengerCount) {
    double moneyTransport = ((double) passengerCount / (double) waitingPassengerCount) * rocketStation.moneyInStation;
    double remainingMoney = rocketStation.moneyInStation - moneyTransport;
    rocketStation.moneyInStation = remainingMoney;
    rocketStation.moneyInTransport = 0;
    rocketStationObject.RefreshMoneyInStation ();
    rocketStationObject.SetVisualMoneyInRocket (moneyTransport);

    var delay = 2f;
    DOVirtual.DelayedCall (delay, rocketStationObject.RefreshMoneyInRocket);

    GameManager.activityManager.AddMoney (moneyTransport, delay);
  }

  public float GetPassengerPerSec () {
    return rocketStation.passengerTransportedPerSec;
  }

  public double GetMoneyPerSec () {
    return rocketStation.moneyPerSec;
  }

  /// <summary>
  /// Sums capacityBoost over the milestones of station id 1, stopping at the first one above the
  /// level, so the list is read in ascending level order. Example: milestones at levels 10, 25 and
  /// 50 with boosts 2, 3 and 5 give 5 for level 30.
  /// </summary>
  public int GetCapacityBoost (int level) {
    int stationId = 1;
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
    int stationId = 1;
    float boost = 0;
    var boosts = GameManager.milestoneManager.GetStationMilestoneList (stationId);
    foreach (var item in boosts) {
      if (item.level > level)
        break;
      boost += item.timeBoost;
    }
    return boost;
  }

  /// <summary>
  /// Uses only a milestone at exactly this level; any other level yields a coefficient of 1.
  /// </summary>
  public double GetUpgradeCoeff (int level) {
    int stationId = 1;
    var item = GameManager.milestoneManager.GetStationMilestone (stationId, level);
    return item != null ? item.upgradeCoeff : 1;
  }

  public Transform GetCamFocusTransform () {
    return rocketStationObject.GetFocusCameraTransform ();
  }
  #endregion

  #region Save
  /// <summary>
  /// Stores the item reference itself. Money per second is copied only while the station runs
  /// automatically.
  /// </summary>
  private void Save () {
    userData.airportData.rocketStation = rocketStation;

    if (rocketStation.isAuto)
      userData.moneyPerSec = rocketStation.moneyPerSec;
  }
  #endregion
}
