/*
 * Binds the rocket station scene to RocketStationManager: Awake subscribes handlers to its events
 * and publishes this instance through the static i, and onInit builds a pool of ten rockets, shows
 * the waiting queue and fills the labels. Passengers move in one of two modes chosen by
 * WaypointsManager.i.use: lane mode hands each one to a LineWayPoints queue, while path mode walks
 * them along fixed marker chains into passengerQueuePos slots. A trip runs PrepareRocket, which
 * brings a pooled rocket in, then DepartRocket, which boards the queue, launches the rocket and
 * refills the queue; landing spawns arrivals and opens the landing doors.
 */
using System;
using System.Collections.Generic;
using PriroNix;
using PriroNix.BaseClass;
using DG.Tweening;
using Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RocketStation : BaseGameObject
{
    [SerializeField]
    protected Transform spawnPosition;
    [SerializeField]
    protected Text      processText;
    [SerializeField]
    protected Text      passengerCountText;
    [SerializeField]
    protected Text      rocketCapacityText;

    [SerializeField]
    protected Text levelText;

    /// <summary>
    /// Each property looks its singleton up on every access instead of caching it.
    /// </summary>
    private TransportStationManager transportStationManager => Singleton<TransportStationManager>.Instance;
    private RocketStationManager    rocketStationManager    => Singleton<RocketStationManager>   .Instance;
    private PassengerManager        passengerManager        => Singleton<PassengerManager>       .Instance;
    private ScheduleManager         scheduleManager         => SingletonBehaviour<ScheduleManager>.Instance;

    protected bool isMax => rocketStationManager.isMax;

    [SerializeField]
    private TextMeshPro moneyInStationOutlineText;
    [SerializeField]
    private TextMeshPro moneyInStationText;
    [SerializeField]
    private TextMeshPro moneyInRocketOutlineText;
    [SerializeField]
    private TextMeshPro moneyInRocketText;
    [SerializeField]
    private TextMeshPro currentLevelOutlineText;
    [SerializeField]
    private TextMeshPro currentLevelText;
    /// <summary>
    /// Markers handed to every pooled rocket as its flight path.
    /// </summary>
    [Header("Rocket Depo")]
    [SerializeField]
    private Transform rocketContainer;
    [SerializeField]
    private Transform spawnPos;
    [SerializeField]
    private Transform startPos;
    [SerializeField]
    private Transform waitPos1;
    [SerializeField]
    private Transform waitPos2;
    [SerializeField]
    private Transform endPos;
    [SerializeField]
    private Transform hidePos;
    /// <summary>
    /// Walking markers: new path-mode passengers go spawn → start → turn → hide → upper and then
    /// snap to a queue slot, boarding goes via boardingPos to rocketPos, and arrivals walk
    /// landingPos → landingStationPos.
    /// </summary>
    [Header("Passenger")]
    [SerializeField]
    private Transform[] passengerQueuePos;
    [SerializeField]
    private Transform passengerSpawnPos;
    [SerializeField]
    private Transform passengerStartPos;
    [SerializeField]
    private Transform passengerTurnPos;
    [SerializeField]
    private Transform passengerHidePos;
    [SerializeField]
    private Transform passengerUpperPos;
    [SerializeField]
    private Transform passengerBoardingPos;
    [SerializeField]
    private Transform passengerRocketPos;
    [SerializeField]
    private Transform passengerLandingPos;
    [SerializeField]
    private Transform passengerLandingStationPos;
    [SerializeField]
    private GameObject manager;

    [SerializeField]
    private Transform camFocusPos;

    /// <summary>
    /// Set in Init; most handlers read it, so they rely on onInit having fired first.
    /// </summary>
    private RocketStationItem item;

    private GameObject rocketPrefab;

    /// <summary>
    /// Caps each batch of arriving, boarding and landing passengers and the path-mode queue; path
    /// mode indexes passengerQueuePos up to passengerCap − 1, so that array needs at least
    /// passengerCap entries.
    /// </summary>
    [SerializeField]
    private int passengerCap = 5;

    private Rocket                       currentRocket;
    /// <summary>
    /// Free rockets; a rocket moves to listActiveRocket in GetFreeRocket and back here in
    /// PutRocket.
    /// </summary>
    private List<Rocket>                 listRocket       = new List<Rocket>();
    private List<Rocket>                 listActiveRocket = new List<Rocket>();
    /// <summary>
    /// Passengers shown at this station, in slot order for path mode; entries leave when they board
    /// or when they arrive with no free slot.
    /// </summary>
    public  List<Passenger>              listPassenger    = new List<Passenger>();

    private float  countDown;
    /// <summary>
    /// True for 1.5 s after DepartRocket; path-mode arrivals during that window are not spawned.
    /// </summary>
    private bool   isDeparting;

    [SerializeField]
    private RocketDoor departLeftDoor;
    [SerializeField]
    private RocketDoor departRightDoor;
    [SerializeField]
    private RocketDoor landingLeftDoor;
    [SerializeField]
    private RocketDoor landingRightDoor;

    protected override void Awake() {
        base.Awake();
        SetListener();
        // If several stations exist, i points at the last one to wake.
        i = this;
        return;
    }

    /// <summary>
    /// Called from Awake; virtual so a subclass can subscribe differently.
    /// </summary>
    protected virtual void SetListener() {
        rocketStationManager.onInit                 += this.Init;
        rocketStationManager.onSpawnPassenger       += this.AddPassenger;
        rocketStationManager.onMaximumPassenger     += this.NotifyMax;
        rocketStationManager.onPrepareTransport     += this.PrepareRocket;
        rocketStationManager.onLoadingPassenger     += this.SetInfoIsLoading;
        rocketStationManager.onDepart               += this.DepartRocket;
        rocketStationManager.onTransportingPassenger+= this.SetInfoIsTransporting;
        rocketStationManager.onUpgrade              += this.RefreshInfo;
        rocketStationManager.onHireManager          += this.HireManager;
        return;
    }

    protected override void Init() {
        Debug.Log("Init");
        base.Init();
        this.item        = rocketStationManager.GetRocketStationItem();
        rocketPrefab = PersistentSingletonBehaviour<AppManager>.Instance.prefabManager.GetPrefab("Rocket");

        // Ten rockets are created up front; GetFreeRocket takes index 0 without a check, so at
        // most ten can be out of the pool at once.
        for (int i = 0; i < 10; i++) {
            var r     = Instantiate(rocketPrefab, rocketContainer).GetComponent<Rocket>();
            // PutRocket is each rocket's finish callback, returning it to the pool after its hide
            // flight.
            r.Init(this.item, spawnPos, startPos, waitPos1, waitPos2, endPos, hidePos, this.PutRocket);
            r.transform.position = this.spawnPos.position;
            this.listRocket.Add(r);
        }

        // The manager figure is visible only for stations already on auto; HireManager shows it
        // later.
        this.manager.SetActive(this.item.isAuto);
        this.ShowWaitingPassenger();
        this.RefreshInfo();
        this.RefreshMoneyInfo();
        this.processText.text = string.Empty;
        rocketStationManager.AddRocketStation(this);
        return;
    }

    private void HireManager() {
        manager.SetActive(true);
        return;
    }

    #region rocket

    /// <summary>
    /// First in, first out: the rocket returned longest ago is reused first.
    /// </summary>
    private Rocket GetFreeRocket() {
        var rocket = this.listRocket[0];
        this.listRocket.RemoveAt(0);
        this.listActiveRocket.Add(rocket);
        return rocket;
    }

    private void PutRocket(Rocket rocket) {
        // Landing doors were opened for arrivals in MovePassengerFromRocket and close once the
        // rocket leaves the scene.
        this.CloseLandingDoor();
        this.listActiveRocket.Remove(rocket);
        this.listRocket.Add(rocket);
        rocket.gameObject.SetActive(false);
        return;
    }

    #endregion
    #region passenger

    private void ShowWaitingPassenger() {
        var count = this.item.waitingPassengerCount;
        if (count > 0) {
            // Only as many passengers as there are queue slots are shown; e.g. 12 waiting with 5
            // slots shows 5.
            count = count > this.passengerQueuePos.Length
                        ? this.passengerQueuePos.Length
                        : count
                        ;
            for (int i = 0; i < count; i++) {
                var p = passengerManager.GetFreePassenger();
                var t = p.transform;
                t.position = this.passengerQueuePos[i].transform.position;
                t.rotation = this.passengerQueuePos[i].transform.rotation;
                p.Show();
                this.listPassenger.Add(p);
                // In lane mode the passenger's x is replaced, via ReplaceX, by the first waypoint
                // x of the next rocket lane, and it is then queued on that lane.
                if (Game.Entity.WaypointsManager.i.use) {
                    var lwp = Game.Entity.WaypointsManager.i.NextRocketQueue();
                    t.position      = t.position.ReplaceX(lwp.waypoints[0].x);
                    p.lineWayPoints = lwp;
                    lwp.EnqueueCustomer(t, 1f);
                }
            }

        }
        return;
    }

    public void AddPassenger(int count) {
        // The label is updated from the item before any figures spawn.
        this.passengerCountText.text = item.waitingPassengerCount.ToString();
        this.MovePassengerFromTrain(count);
        return;
    }
    private void MovePassengerFromTrain(int count) {
        // Lane mode spawns every arrival with no cap and no departure check, queuing each on the
        // lane returned by NextRocketQueue.
        if (Game.Entity.WaypointsManager.i.use) {
            UnityUtility.Log("MovePassengerFromTrain " + count);
            for (int i = 0; i < count; i++) {
                var p     = passengerManager.GetFreePassenger();
                p.transform.position = passengerSpawnPos.position;
                p.Show();
                this.listPassenger.Add(p);
                var lwp = Game.Entity.WaypointsManager.i.NextRocketQueue();
                p.lineWayPoints = lwp;
                lwp.EnqueueCustomer(p.transform, 1f);
            } 
            return;
        }
        if (isDeparting == false) {
            // Path mode clamps the batch; e.g. 8 arrivals with cap 5 become 5.
            count = count > this.passengerCap
                        ? this.passengerCap
                        : count
                        ;
            for (int i = 0; i < count; i++) {
                // Captured before Add, so it is the slot this passenger will take. E.g. with 3
                // already queued and cap 5, the new ones get indices 3 to 7: 3 and 4 snap into
                // slots, while 5 to 7 finish the walk and go back to the pool.
                var queueIndex = this.listPassenger.Count;
                var p          = this.passengerManager.GetFreePassenger();
                p.transform.position = this.passengerSpawnPos.position;
                p.Show();

                this.listPassenger.Add(p);

                var paths = new List<Vector3>();
                paths.Add(this.passengerSpawnPos.position);
                paths.Add(this.passengerStartPos.position);
                paths.Add(this.passengerTurnPos.position);
                paths.Add(this.passengerHidePos.position);
                paths.Add(this.passengerUpperPos.position);

                // Four 0.5 s legs make a 2 s walk, each passenger starting 0.2 s after the
                // previous one.
                p.Move(paths.ToArray(), passengerUpperPos, 0.5f, i*0.2f, true, () => {
                    if (queueIndex < this.passengerCap) {
                        var t = this.passengerQueuePos[queueIndex];
                        p.transform.position = t.position;
                        p.transform.rotation = t.rotation;
                    } else {
                        this.listPassenger.Remove(p);
                        this.passengerManager.PutPassenger(p);   
                    }
                });
            }
        }
    }
    /// <summary>
    /// Returns false when lane mode refuses the passenger, true otherwise. Lane mode needs the
    /// passenger registered in its lane with canExit set and walks it straight to the hide point in
    /// 0.3 s; path mode walks via boardingPos to rocketPos at 0.3 s per leg. Either way the
    /// passenger leaves listPassenger and returns to the pool when its walk ends.
    /// </summary>
    public bool MovePassengerToRocket(Passenger p, float delay) {
        if (Game.Entity.WaypointsManager.i.use) {
            var customerById = p.lineWayPoints.customerById;
            var gameObjId = p.gameObject.GetInstanceID();
            if (customerById.ContainsKey(gameObjId) == false || customerById[gameObjId].canExit == false) {
                return false;
            }
            // The shared counter rises even on refusal; at most passengerCap passengers board per
            // departure.
            if ((passengerOnRocket += 1) > passengerCap) {
                return false;
            }
            var paths = new List<Vector3>();
            paths.Add(p.transform.position);
            paths.Add(this.passengerHidePos.position);
            p.Move(paths.ToArray(), this.passengerRocketPos, 0.3f, true, () => {
                this.listPassenger.Remove(p);
                this.passengerManager.PutPassenger(p);   
            });
            return true;
        }
        var boardingPaths = new List<Vector3>();
        boardingPaths.Add(p.transform.position);
        boardingPaths.Add(this.passengerBoardingPos.position);
        boardingPaths.Add(this.passengerRocketPos.position);
        p.Move(boardingPaths.ToArray(), this.passengerRocketPos, 0.3f, true, () => {
            this.listPassenger.Remove(p);
            this.passengerManager.PutPassenger(p);   
        });
        return true;
    }
    private void MovePassengerFromRocket() {
        UnityUtility.Log("MovePassengerFromRocket");
        var paths = new List<Vector3>();
        paths.Add(this.passengerLandingPos.transform.position);
        paths.Add(this.passengerLandingStationPos.transform.position);
        // As many arrivals as passengerCap, staggered 0.15 s, so with cap 5 the last starts 0.6 s
        // after the first; each walks one 0.5 s leg and then returns to the pool.
        for (int i = 0; i < this.passengerCap; i++) {
            var p = passengerManager.GetFreePassenger();
            p.Show();
            p.Move(paths.ToArray(), passengerLandingPos, 0.5f, i*0.15f, true, () => {
                this.passengerManager.PutPassenger(p);
            });
        }
        // Doors open 1 s after landing; PutRocket closes them when this rocket returns to the
        // pool.
        DOVirtual.DelayedCall(1f, this.OpenLandingDoor, true);
        return;
    }
    #endregion

    private void SetPassengerPosition() {

    }
    private void PrepareRocket() {
        UnityUtility.Log("PrepareRocket");
        // Depart doors stay open while the rocket flies from spawn to start and close once it
        // arrives.
        this.OpenDepartDoor();
        currentRocket = this.GetFreeRocket();
        currentRocket.Prepare(() => {
            // If enough passengers wait to fill the rocket, NotifyClick shows its capacity hint.
            if (item.waitingPassengerCount >= this.item.transportCapacity) {
                currentRocket.NotifyClick();
            }
            this.CloseDepartDoor();
        });
        return;
    }

    private void DepartRocket() {
        UnityUtility.Log("DepartRocket");
        this.isDeparting = true;
        // Resets the static boarding counter, shared by every station, that MovePassengerToRocket
        // checks against passengerCap.
        passengerOnRocket = 0;
        // Boarding callbacks remove passengers from listPassenger only when their walk ends, so
        // this loop sees the full list.
        for (int i = 0; i < this.listPassenger.Count; i++) {
            var p = this.listPassenger[i];
            MovePassengerToRocket(p, i*0.15f);
        }

        // Touchdown triggers the arrivals and opens the landing doors.
        currentRocket.Depart(() => {
            this.MovePassengerFromRocket();
        });

        // After 1.5 s the queue is refilled from the waiting count, with at most passengerCap new
        // passengers; path mode adds them only while the list holds fewer than passengerCap,
        // walking each from upperPos to slot i in 0.3 s.
        DOVirtual.DelayedCall(1.5f, () => {

            this.isDeparting = false;


            if (item.waitingPassengerCount > 0) {
                var count = this.item.waitingPassengerCount;
                count = count > this.passengerCap
                            ? this.passengerCap
                            : count
                            ;
                for (int i = 0; i < count; i++) {
                    if (Game.Entity.WaypointsManager.i.use) {
                        var p = this.passengerManager.GetFreePassenger();
                        this.listPassenger.Add(p);
                        p.transform.position = this.passengerStartPos.position;
                        p.Show();
                        var lwp = Game.Entity.WaypointsManager.i.NextRocketQueue();
                        p.lineWayPoints = lwp;
                        lwp.EnqueueCustomer(p.transform, 1f);
                    } else if (this.listPassenger.Count < this.passengerCap) {
                        var p = this.passengerManager.GetFreePassenger();
                        this.listPassenger.Add(p);
                        var paths = new List<Vector3>();
                        paths.Add(this.passengerUpperPos.position);
                        paths.Add(passengerQueuePos[i].transform.position);
                        p.Show();
                        p.Move(paths.ToArray(), this.passengerQueuePos[i], 0.3f, i*0.1f, true, () => {
                            Debug.Log("Wait");
                        });
                    }
                }   
            }

        }, true);
        return;
    }

    public virtual void SetInfoIsLoading() {
        this.processText.text = "DEPARTING";
        return;
    }
    /// <summary>
    /// Starts the per-update countdown on the status label and refreshes the waiting count.
    /// </summary>
    public virtual void SetInfoIsTransporting(int count) {
        scheduleManager.RegisterUpdater(this.InfoCountDown);
        this.passengerCountText.text = item.waitingPassengerCount.ToString();
        return;
    }
    private void InfoCountDown() {
        var timer = this.item.timer;
        if (timer.Refresh() == true) {
            this.processText.text = "ROCKET READY";
            // The updater removes itself once the timer reports ready, so the countdown stops
            // until the next transport registers it again.
            scheduleManager.UnregisterUpdater(this.InfoCountDown);
        }
        else {
            // timer.remaining is in milliseconds and is truncated to whole seconds; e.g. 2750
            // shows "2s".
            var seconds = (int)(timer.remaining/1000);
            processText.text = string.Format("{0}s", seconds);
        }
        return;
    }

    // ui
    public static int passengerOnRocket;
    /// <summary>
    /// Also runs on every onUpgrade event.
    /// </summary>
    public void RefreshInfo() {
        this.passengerCountText.text = item.waitingPassengerCount.ToString();
        this.rocketCapacityText.text = item.transportCapacity.ToString();
        this.levelText.text = string.Format("LEVEL {0}", item.level);

        var level = this.item.level.ToString();
        this.currentLevelText.text        = level;
        this.currentLevelOutlineText.text = level;

        return;
    }
    public void RefreshMoneyInStation() {
        var value = this.item.moneyInStation;
        var str   = value.ToString();
        // Each value is written to both the text and its outline copy so the two stay identical.
        this.moneyInStationText.text        = str;
        this.moneyInStationOutlineText.text = str;
    }
    public void RefreshMoneyInRocket() {
        var value = this.item.moneyInTransport;
        var str   = value.ToString();
        this.moneyInRocketText.text        = str;
        this.moneyInRocketOutlineText.text = str;
    }
    /// <summary>
    /// Shows the given value without reading item.moneyInTransport.
    /// </summary>
    public void SetVisualMoneyInRocket(double value) {
        var str   = value.ToString();
        this.moneyInRocketText.text        = str;
        this.moneyInRocketOutlineText.text = str;
        return;
    }
    public void RefreshMoneyInfo() {
        this.RefreshMoneyInStation();
        this.RefreshMoneyInRocket();
    }
    public void NotifyMax() {
    }
    public void OpenDepartDoor() {
        this.departLeftDoor .Open();
        this.departRightDoor.Open();
    }
    public void CloseDepartDoor() {
        this.departLeftDoor .Close();
        this.departRightDoor.Close();
    }
    public void OpenLandingDoor() {
        this.landingLeftDoor.Open();
        this.landingRightDoor.Open();
    }
    public void CloseLandingDoor() {
        this.landingLeftDoor.Close();
        this.landingRightDoor.Close();
    }

    #region instance
    public static RocketStation i         = null;
    #endregion

    #region interface
    public override void OnClick() {
        // The upgrade popup opens only when activityManager reports no UI in front.
        if (activityManager.isOnUI == false) {
            uiManager.ShowUpgradeRocketPopup(item);
        }
        return;
    }
    public Transform GetFocusCameraTransform() {
        return camFocusPos;
    }
    #endregion
}
