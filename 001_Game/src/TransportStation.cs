/*
 * Shows the transport station in the scene and reacts to the TransportStationManager events that
 * SetListener subscribes to in Awake. Init builds a pool of trains and the initial queue.
 * Passenger spawns update the counters and walk figures to the queue. PrepareTrain brings a pooled
 * train in and boards the queued figures, and DepartTrain sends it off after the loading time.
 * Trains come back through PutTrain, their finish callback. Figures are taken from
 * PassengerManager and returned to it, and WaypointsManager.i.use decides whether they follow
 * fixed queue points or waypoint lines.
 */
using PriroNix.BaseClass;
using PriroNix.Utilities;
using DG.Tweening;
using Game.Entity;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class TransportStation : BaseGameObject {

    [SerializeField] protected Transform spawnPosition = null;
    [SerializeField] protected Image loadingBar = null;
    [SerializeField] protected Image maxIcon = null;
    [SerializeField] protected Text processText = null;
    [SerializeField] protected Text passengerCountText = null;
    [SerializeField] protected Text transportCapacityText = null;
    [SerializeField] protected Text levelText = null;

    [SerializeField] TextMeshPro moneyInStationOutlineText = null;
    [SerializeField] TextMeshPro moneyInStationText = null;
    [SerializeField] TextMeshPro moneyInTrainOutlineText = null;
    [SerializeField] TextMeshPro moneyInTrainText = null;

    [SerializeField] TextMeshPro currentLevelOutlineText = null;
    [SerializeField] TextMeshPro currentLevelText = null;

    [Header("Passenger")]
    [SerializeField] Transform[] upstairPos = null;
    [Header("Passenger")]
    [SerializeField] Transform[] queuePos = null;
    [SerializeField] Transform departPos = null;

    [Header("Transport Depo")]
    [SerializeField] Transform trainContainer = null;
    [SerializeField] Transform spawnPos = null;
    [SerializeField] Transform startPos = null;
    [SerializeField] Transform waitPos1 = null;
    [SerializeField] Transform waitPos2 = null;
    [SerializeField] Transform endPos = null;
    [SerializeField] Transform hidePos = null;

    [SerializeField] GameObject manager = null;

    [SerializeField] Transform camFocusPos = null;

	/// <summary>
	/// listTrain holds idle trains ready for reuse, and listActiveTrain holds the ones taken out by
	/// GetFreeTrain.
	/// </summary>
	public List<Transport> listTrain = new List<Transport>();
    public List<Transport> listActiveTrain = new List<Transport>();
    /// <summary>
    /// These are the figures shown in the queue, and their count picks the next free queue slot in
    /// AddPassenger.
    /// </summary>
    public List<Passenger> listPassenger = new List<Passenger>();

	TransportStationItem item;

    protected GameObject trainPrefab;

    Transport currentTrain;

    float countDown;

    Tween delayTween;

    private TransportStationManager transportStationManager { get { return Singleton<TransportStationManager>.Instance; } }
    private RocketStationManager rocketStationManager { get { return Singleton<RocketStationManager>.Instance; } }
    private PassengerManager passengerManager { get { return Singleton<PassengerManager>.Instance; } }
    private ScheduleManager scheduleManager { get { return SingletonBehaviour<ScheduleManager>.Instance; } }
    protected bool isMax { get { return transportStationManager.isMax; } }

    protected override void Awake() {
		base.Awake();
		// Listeners are attached in Awake, so Init and the other handlers run only when the
		// manager raises its events.
		SetListener();

		// The train-door waypoint callbacks use this static handle to board passengers.
		i = this;

    }

   

    protected virtual void SetListener()
    {
        transportStationManager.onInit += Init;
        transportStationManager.onSpawnPassenger += AddPassenger;
        transportStationManager.onMaximumPassenger += NotifyMax;
        transportStationManager.onPrepareTransport += PrepareTrain;
        transportStationManager.onLoadingPassenger += LoadPassenger;
        transportStationManager.onDepart += DepartTrain;
        transportStationManager.onTransportingPassenger += SetInfoIsTransporting;
        transportStationManager.onUpgrade += RefreshInfo;
        transportStationManager.onHireManager += HireManager;
    }

    protected override void Init()
    {
        print("Init");
        base.Init();
        
        item = transportStationManager.GetTransportStationItem();
        loadingBar.fillAmount = 0;
        maxIcon.gameObject.SetActive(false);

        trainPrefab = PersistentSingletonBehaviour<PriroNix.AppManager>.Instance.prefabManager.GetPrefab("Train");

        // Ten trains are built up front, each with PutTrain as its finish callback, so each
        // returns to listTrain after a run.
        for (int count = 0; count < 10; count++) {
            Transport train = Instantiate(trainPrefab, trainContainer).GetComponent<Transport>();
            train.Init(item, spawnPos, startPos, waitPos1, waitPos2, endPos, hidePos, PutTrain);
            train.transform.position = spawnPos.position;
            listTrain.Add(train);
        }

        manager.SetActive(item.isAuto);

        ShowWaitingPassenger();

        RefreshInfo();
        RefreshStationInfo();
        processText.text = string.Empty;
	
		transportStationManager.AddStation(this);

    }

    void HireManager() {
        manager.SetActive(true);
    }

    /// <summary>
    /// Takes the first idle train. When none is idle, a new one is instantiated and set up the same
    /// way, and it is returned without being added to listActiveTrain.
    /// </summary>
    Transport GetFreeTrain() {
        Transport train = null;

        if (listTrain.Count > 0 ) {
            train = listTrain[0];
            listTrain.RemoveAt(0);
            listActiveTrain.Add(train);
        } else {
            train = Instantiate(trainPrefab, trainContainer).GetComponent<Transport>();
            train.Init(item, spawnPos, startPos, waitPos1, waitPos2, endPos, hidePos, PutTrain);
            train.transform.position = spawnPos.position;
        }

        return train;
    }

    void PutTrain(Transport train) {
        listActiveTrain.Remove(train);
        listTrain.Add(train);
        train.gameObject.SetActive(false);
    }

    void ShowWaitingPassenger() {
        // Only passengers beyond one trainload are shown queued, capped by the number of queue
        // points. With 25 waiting, capacity 10 and 8 points, 15 are beyond one trainload and 8 are
        // shown.
        int count = item.waitingPassengerCount - item.transportCapacity;
        if (count > 0) {
            count = count > queuePos.Length ? queuePos.Length : count;
            for (int i = 0; i < count; i++) {
                Passenger p = passengerManager.GetFreePassenger();
                Transform trp = p.transform;
                trp.position = queuePos[i].transform.position;
                trp.rotation = queuePos[i].transform.rotation;
                p.Show();
                listPassenger.Add(p);

                // In waypoint mode each figure also joins the nearest train-door line, so the door
                // callback can board it.
                if (Game.Entity.WaypointsManager.i.use) {
                    var lineWaypoints = Game.Entity.WaypointsManager.i.FindNearestTrainDoor(p.transform.position);
                    p.lineWayPoints = lineWaypoints;
                    lineWaypoints.EnqueueCustomer(trp, 1.0f);
                }
            }
        }
    }

    public void AddPassenger(int count)
    {
        RefreshInfo();
        RefreshMoneyInStation();
        transportStationManager.UpdateMoneyInTrain();

        // In waypoint mode the waypoint lines move the figures, so only the texts are refreshed
        // here.
        if (Game.Entity.WaypointsManager.i.use) return;

        // The delay ignores time scale. The figure walks from the upstairs point to the queue
        // point at the same index, which is the list's count before the add.
        DOVirtual.DelayedCall(1.5f, delegate () {

            passengerCountText.text = item.waitingPassengerCount.ToString();

            if (listPassenger.Count < queuePos.Length)
            {
                // This is decided before the walk starts: if a train is waiting and the waiting
                // count is below capacity, the figure boards as soon as it reaches its queue
                // point.
                bool autoBoard = item.isTrainWaiting && item.waitingPassengerCount < item.transportCapacity;

                int pCount = listPassenger.Count;
                Passenger p = passengerManager.GetFreePassenger();
                listPassenger.Add(p);
                List<Vector3> path = new List<Vector3>();
                path.Add(upstairPos[pCount].transform.position);
                path.Add(queuePos[pCount].transform.position);
                p.Show();
                p.Move(path.ToArray(), queuePos[pCount], 0.5f, true, delegate () {

                    if(autoBoard) BoardingPassenger(p);
                });
            }
        },true);

    	
    }

    void PrepareTrain()
    {
        currentTrain = GetFreeTrain();
        currentTrain.Prepare(delegate ()
        {
            item.isTrainWaiting = true;
            moneyInTrainOutlineText.gameObject.SetActive(true);
            currentTrain.RefreshInfo();

            // Iterating by index works because BoardingPassenger removes a figure from
            // listPassenger only when its walk completes, which is after this loop.
            for (int i = 0; i < listPassenger.Count; i++)
            {
                Passenger p = listPassenger[i];
                BoardingPassenger(p);
            }

            // When a full trainload or more is waiting, the overflow figures walk into the queue
            // outside waypoint mode, and the train's capacity panel is shown.
            if (item.waitingPassengerCount >= item.transportCapacity)
            {
                if (!Game.Entity.WaypointsManager.i.use)
                {
                    int count = item.waitingPassengerCount - item.transportCapacity;
                    count = count > queuePos.Length ? queuePos.Length : count;
                    for (int i = 0; i < count; i++)
                    {
                        Passenger p = passengerManager.GetFreePassenger();
                        listPassenger.Add(p);
                        List<Vector3> path = new List<Vector3>();
                        path.Add(upstairPos[i].transform.position);
                        path.Add(queuePos[i].transform.position);
                        p.Show();
                        p.Move(path.ToArray(), queuePos[i], 0.5f, true, delegate () {
                            print("Wait");
                        });
                    }
                }

                currentTrain.NotifyClick();
            }
        });
    }

    void DepartTrain()
    {
        // The same delay goes to Depart as its loadingTime, which Depart subtracts from the
        // station's transport time.
        float delay = transportStationManager.currentLoadingTime;
        DOVirtual.DelayedCall(delay, delegate ()
        {
            item.isTrainWaiting = false;
            moneyInTrainOutlineText.gameObject.SetActive(false);
            currentTrain.Depart(delay);
        }, true);
    }

    void LoadPassenger()
    {
        SetInfoIsLoading();
    }

    public void BoardingPassenger(Passenger p)
    {
        UnityUtility.Log("Dequeue for Boarding");
        List<Vector3> path = new List<Vector3>();
        path.Add(p.transform.position);
        path.Add(departPos.transform.position);
        if (Game.Entity.WaypointsManager.i.use) {
            // Takes the passenger off the line it queued on, by its GameObject instance id, before
            // walking it to departPos.
            p.lineWayPoints.DequeueCustomer(p.gameObject.GetInstanceID());
        }
        // On arrival the figure goes back to PassengerManager and leaves the queue list.
        p.Move(path.ToArray(), departPos, 0.5f, true, delegate ()
        {
            passengerManager.PutPassenger(p);
            listPassenger.Remove(p);
        });
    }

    public virtual void SetInfoIsLoading()
    {
        processText.text = "DEPARTING";
        loadingBar.gameObject.SetActive(false);
    }

    public virtual void SetInfoIsTransporting(int count)
    {
        countDown = item.transportTime;
        loadingBar.gameObject.SetActive(false);

        // InfoCountDown then runs on every update until the station timer reports ready.
        scheduleManager.RegisterUpdater(InfoCountDown);

        passengerCountText.text = item.waitingPassengerCount.ToString();
    }

    void InfoCountDown() {
        var timer = item.timer;
        if (timer.Refresh()) {
            processText.text = "TRAIN READY";
            scheduleManager.UnregisterUpdater(InfoCountDown);
        } else {
            // remaining is in milliseconds and is truncated to whole seconds, so 4500 shows as 4s.
            var seconds = (int)(timer.remaining / 1000);
            processText.text = string.Format("{0}s", seconds);
        }
    }

    public void RefreshInfo()
    {
        passengerCountText.text = item.waitingPassengerCount.ToString();
        transportCapacityText.text = item.transportCapacity.ToString();

        levelText.text= string.Format("LEVEL {0}", item.level);
        string lvlText = item.level.ToString();
        currentLevelText.text = lvlText;
        currentLevelOutlineText.text = lvlText;
    }

    public void RefreshMoneyInStation()
    {
        // The station figure leaves out the money already counted in the transport.
        double money = item.moneyInStation - item.moneyInTransport;
        string moneyInStation = money.ToString();
        moneyInStationText.text = moneyInStation;
        moneyInStationOutlineText.text = moneyInStation;
    }

    public void RefreshMoneyInTrain()
    {
        double money = item.moneyInTransport;
        string moneyInTrain = money.ToString();
        moneyInTrainText.text = moneyInTrain;
        moneyInTrainOutlineText.text = moneyInTrain;
    }

    public void RefreshStationInfo() {
        RefreshMoneyInStation();
        RefreshMoneyInTrain();

        // currentTrain stays null until the first PrepareTrain.
        if (currentTrain != null)
        {
            currentTrain.RefreshInfo();
        }
    }

    public void NotifyMax()
    {
        maxIcon.gameObject.SetActive(isMax);
    }


    public static TransportStation i = null;

    public override void OnClick()
    {
        // The upgrade popup opens only when the pointer is not over UI.
        if (!activityManager.isOnUI)
        {
            base.OnClick();
            uiManager.ShowUpgradeTransportPopup(item);
        }
    }

    public Transform GetFocusCameraTransform() {
        return camFocusPos;
    }
}
