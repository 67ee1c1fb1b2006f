/*
 * Runs one check-in counter. Init binds it to a CounterItem chosen by sibling index, rebuilds its
 * queue of pooled Passenger objects from item.passengerInLine, and registers it with the station,
 * waypoint and counter managers. CounterManager events reach every counter, and each handler acts
 * only when the event's item is its own. Processing starts from a lane click or, once a manager is
 * hired, automatically, and isProcessing keeps one passenger in progress at a time. Processed
 * passengers leave either along tweened waypoints or, when WaypointsManager.i.use is set, through
 * LineWayPoints queues.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System.Linq;
using Game.Entity;

public class Counter : BaseGameObject
{
    /// <summary>
    /// Shared by all counters and keyed by item.id. AnimateMoveToTransportStation looks up
    /// escalator lanes by refId here, so a refId with no registered counter throws
    /// KeyNotFoundException.
    /// </summary>
    static Dictionary<int, Counter> byId = new Dictionary<int, Counter>();

    [HideInInspector]
    public int index;

    PassengerManager passengerManager { get { return PassengerManager.Instance; } }
    CounterManager counterManager { get { return CounterManager.Instance; } }
    TransportStationManager transportStationManager { get { return TransportStationManager.Instance; } }
    ActivityManager activityManager { get { return ActivityManager.Instance; } }
    ScheduleManager scheduleManager { get { return ScheduleManager.Instance; } }

    [SerializeField]
    Transform spawnPosition;

    [SerializeField]
    Transform endQueuePosition;

    [SerializeField]
    Transform startQueuePosition;

    [SerializeField]
    Transform startEscalatorPos;

    [SerializeField]
    Transform endEscalatorPos;

    [SerializeField]
    Transform waitingRoomPos;

    [SerializeField]
    Transform passengerPool;

    [SerializeField]
    TextMeshPro levelOutlineText;

    [SerializeField]
    TextMeshPro levelText;

    [SerializeField]
    TextMeshPro priceText;

    [SerializeField]
    TextMeshPro priceOutlineText;

    [SerializeField]
    GameObject loadingBarGO;

    [SerializeField]
    GameObject manager;

    [SerializeField]
    GameObject passengerIndicator;

    [SerializeField]
    GameObject levelIndicator;

    [SerializeField]
    GameObject tutorial;

    [SerializeField]
    GameObject lockedKey;

    [SerializeField]
    GameObject activeInfo;

    [SerializeField]
    GameObject iconLocked;

    [SerializeField]
    Image loadingBar;

    [SerializeField]
    Transform camFocusPos;

    Tween loadingTween;
    GameObject passengerPrefab;
    CounterLane counterLane;

    [System.NonSerialized]
    public CounterItem item;

    List<Passenger> listPassenger = new List<Passenger>();

    public bool isProcessing;
    List<Passenger> listProcessedPassenger = new List<Passenger>();
    public int passengerCount { get { return item.passengerInLine; } }

    bool bypassAvailable;
    Tween processingTween;
    

    /// <summary>
    /// Subscriptions come first because Init is itself triggered by counterManager.onInit. Item
    /// stays unset until that event fires, so handlers and clicks rely on it having run.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        counterLane = GetComponentInChildren<CounterLane>();

        counterManager.onInit += Init;
        counterManager.onBuy += ActivateCounter;
        counterManager.onUpgrade += UpdateCapacity;
        counterManager.onHireManager += HireManager;
        counterManager.onSpawnPassenger += SpawnPassenger;
        counterManager.onFinishProcessingPassenger += FinishProcess;
        transportStationManager.onAvailableCapacity += AutoProcessPassenger;

        loadingBarGO.SetActive(false);
    }

    protected override void Init()
    {
        base.Init();
        // The counter's place among its siblings picks its data record, so reordering counters in
        // the hierarchy changes which item each one shows.
        int lineIndex = transform.GetSiblingIndex();
        item = counterManager.GetCounterItem(lineIndex);
        index = item.id;

        byId[index] = this;
        transportStationManager.AddCounter(this);

		WaypointsManager.i.counterGoByIdx[index] = this;

        isProcessing = false;
        bypassAvailable = true;

        if (item.isActive)
        {
            counterLane.EnableLane();
            // Restores the saved line: passenger i stands 1.5 back in z and 0.85 back in x from
            // the queue start, e.g. i = 2 gives offsets x -1.7, z -3.0.
            for(int i = 0; i < passengerCount; i++)
            {
                Passenger p = passengerManager.GetFreePassenger(this);
                Vector3 pos = startQueuePosition.transform.position;
                pos.z += i * -1.5f;
                pos.x += i * -0.85f;
                p.transform.position = pos;
                p.Show();
                listPassenger.Add(p);
                if(WaypointsManager.i.use)
                {
                    MovePassenger(p, true);
                }
            }

            if(item.isAuto)
            {
                AutoProcessPassenger();
            }
        }
        else
        {
            counterLane.DisableLane();
        }

        manager.SetActive(item.isAuto);
        levelIndicator.SetActive(false);
        passengerIndicator.SetActive(false);
        RefreshInfo();

        bool unlock = !item.isActive && index == 0;
        tutorial.SetActive(unlock);
        lockedKey.SetActive(!item.isActive);

        counterManager.AddCounterObject(index, this);
    }

    void ActivateCounter(CounterItem counterItem)
    {
        if(item == counterItem)
        {
            counterLane.EnableLane();
            lockedKey.SetActive(false);
            RefreshInfo();

            tutorial.SetActive(false);
        }
    }

    public void SpawnPassenger(CounterItem counter)
    {
        if(item == counter)
        {
            Passenger p = passengerManager.GetFreePassenger(this);
            // The newcomer's queue number is the list length before it is added, which puts it at
            // the back of the line.
            int queueNumber = listPassenger.Count();
            p.SetQueueNumber(queueNumber);
            MovePassenger(p);

            listPassenger.Add(p);

            // The tap prompt shows only on a manual counter that is idle with people waiting.
            bool showPassengerIndicator = passengerCount > 0 && !isProcessing && !item.isAuto;
            passengerIndicator.SetActive(showPassengerIndicator);

            if(item.isAuto)
            {
                AutoProcessPassenger();
            }
        }
    }

    void HireManager(CounterItem counterItem)
    {
        if(item == counterItem)
        {
            AutoProcessPassenger();
            manager.SetActive(true);
        }
    }

    void UpdateCapacity(CounterItem counterItem)
    {
        if(item == counterItem)
        {
            RefreshInfo();
        }
    }

    /// <summary>
    /// Needs at least one passenger in listPassenger. The front one is checked in and sent off. In
    /// tween mode the rest are renumbered from 0 and each walks up a place, while in waypoint mode
    /// the lanes move them.
    /// </summary>
    void MoveAllPassengers()
    {
        Passenger p = listPassenger[0];
        p.FinishCheckIn();

        listPassenger.Remove(p);
        MoveToTransportStation(p);
        
		if(WaypointsManager.i.use) return;

        for(int i = 0; i < listPassenger.Count; i++)
        {
            Passenger passenger = listPassenger[i];
            passenger.SetQueueNumber(i);
            MovePassenger(passenger);
        }
    }

	/// <summary>
	/// Packs a queue slot and a move duration into one Vector4. Xyz is the slot, offset per queue
	/// number as in Init, and w is that slot's z over the queue end's z, times 0.7, e.g. slot z 6
	/// with end z 12 gives 0.35.
	/// </summary>
	Vector4 PosAndDur(Passenger p)
	{
        Vector4 pos = startQueuePosition.transform.position;
        pos.z += p.queueNumber * -1.5f;
        pos.x += p.queueNumber * -0.85f;
        pos.w = pos.z / endQueuePosition.transform.position.z * 0.7f;
		return pos;
	}

    /// <summary>
    /// With waypoints on, the passenger is handed to this counter's lane, placed at spawn unless
    /// fromCurrentPos is set. Otherwise a passenger with isActive set walks straight to its slot,
    /// and any other walks from spawn to the queue end in 0.7 seconds, then on to its slot.
    /// </summary>
    void MovePassenger(Passenger p, bool fromCurrentPos = false)
    {
		if (WaypointsManager.i.use)
		{
			LineWayPoints lwp = WaypointsManager.i.counterWaypoints[index];

			Transform passengerTransform = p.transform;
			if (!fromCurrentPos)
			{
				passengerTransform.position = spawnPosition.transform.position;
			}
			p.Show();
			p.lineWayPoints = lwp;
			lwp.EnqueueCustomer(passengerTransform);
			return;
		}

        if(p.isActive)
        {
            Vector4 posDur = PosAndDur(p);
			p.MoveToQueue(posDur, posDur.w, () =>
            {
                // Each arrival lets an idle counter retry auto processing, which does nothing on a
                // manual counter.
                if(!isProcessing)
                {
                    AutoProcessPassenger();
                }
            });
        }
        else
        {
            p.Show();
            p.MoveToCounterLane(spawnPosition.transform.position, endQueuePosition.transform.position, 0.7f, () =>
            {
				Vector4 posDur = PosAndDur(p);
				p.MoveToQueue(posDur, posDur.w, null);
            });
        }
    }

    /// <summary>
    /// Moves a checked-in passenger to the escalator lane nearest its position, but only once its
    /// current lane has marked it able to exit; otherwise returns false and changes nothing. The
    /// counter registered under that lane's refId is then told to auto process if idle.
    /// </summary>
    public static bool AnimateMoveToTransportStation(Passenger p)
	{
		int custId = p.gameObject.GetInstanceID();
		bool canExit = p.lineWayPoints.CustomerCanExit(custId);
		if(p.isCheckedIn && canExit)
		{
			p.lineWayPoints.DequeueCustomer(custId);
			p.lineWayPoints = WaypointsManager.i.FindNearestEscalator(p.transform.position);
			LineWayPoints lwp = p.lineWayPoints;
			lwp.EnqueueCustomer(p.transform);


			var nextCounter = byId[lwp.refId];
			if (!nextCounter.isProcessing)
			{
				nextCounter.AutoProcessPassenger();
			}


			return true;
		}
		return false;
	}

    void MoveToTransportStation(Passenger p)
    {
		if (WaypointsManager.i.use)
		{
			AnimateMoveToTransportStation(p);
			return;
		}
        List<Vector3> waypoints = new List<Vector3>();
        waypoints.Add(startQueuePosition.transform.position);
        waypoints.Add(startEscalatorPos.transform.position);
        waypoints.Add(endEscalatorPos.transform.position);
        waypoints.Add(waitingRoomPos.transform.position);

        float totalDur = waypoints.Count * 0.3f;

        p.Move(waypoints.ToArray(), waitingRoomPos, totalDur, true, () =>
        {
            passengerManager.PutPassenger(p);
        });
    }

    /// <summary>
    /// Starts processing on a manager-run counter with people waiting and nothing in progress, and
    /// clears isProcessing when its line is empty; manual counters are left alone. It also runs
    /// whenever the station reports free capacity.
    /// </summary>
    void AutoProcessPassenger()
    {
        if(item.isAuto)
        {
            if(passengerCount > 0)
            {
                if(!isProcessing)
                {
                    isProcessing = true;
                    RefreshLoadingBar(true);
                    counterManager.ProcessPassenger(item);
                }
            }
            else
            {
                isProcessing = false;
            }
        }
    }

    /// <summary>
    /// Manual start from a lane click; the end arrives through onFinishProcessingPassenger, which
    /// runs FinishProcess.
    /// </summary>
    public void ProcessPassenger()
    {
        if(!isProcessing && passengerCount > 0)
        {
            isProcessing = true;
            counterManager.ProcessPassenger(item);

            RefreshLoadingBar(true);
            passengerIndicator.SetActive(false);
        }
    }

    private void FinishProcess(CounterItem counterItem)
    {
        if(item == counterItem)
        {
            isProcessing = false;
            RefreshLoadingBar(false);

            // The ticket is paid and the line shrinks only when the station has room for the
            // passenger, before the station counts the arrival.
            int processedPassengerCount = 1;
            if(!transportStationManager.isMax)
            {
                item.ProcessPassenger();
                transportStationManager.AddMoneyInStation(item.ticketPrice);
                counterManager.ProcessedPassenger(item, processedPassengerCount);
            }

            // A returned value below the one passenger offered, e.g. 0, means the station took it:
            // the front passenger leaves, labels refresh and an auto counter starts the next.
            // Otherwise the passenger stays and, with isProcessing already false, a later click or
            // capacity event retries.
            int remainingPassenger = transportStationManager.AddPassenger(this, processedPassengerCount);
            if(remainingPassenger < processedPassengerCount)
            {
                MoveAllPassengers();
                RefreshInfo();
                AutoProcessPassenger();
            }

            // Auto counters never show the prompt. Unlike in SpawnPassenger, isProcessing is not
            // checked, as it was just cleared unless AutoProcessPassenger set it again.
            bool showPassengerIndicator = passengerCount > 0 && !item.isAuto;
            passengerIndicator.SetActive(showPassengerIndicator);
        }
    }

    public void BypassPassenger()
    {
        if(bypassAvailable && passengerCount > 0 && !isProcessing)
        {
            bypassAvailable = false;

            // A bypass checks in a passenger instantly and pays at once while the counter is idle,
            // then stays disabled for 1.5 seconds.
            item.ProcessPassenger();
            activityManager.AddMoney(item.ticketPrice, 0);
            isProcessing = false;

            int processedPassengerCount = 1;

            int remainingPassenger = transportStationManager.AddPassenger(this, processedPassengerCount);
            if(remainingPassenger < processedPassengerCount)
            {
                MoveAllPassengers();
                RefreshInfo();
                AutoProcessPassenger();
            }

            DOVirtual.DelayedCall(1.5f, () =>
            {
                bypassAvailable = true;
            });
        }
    }

    public int GetPassengerQueueNumber(Passenger p)
    {
        return listPassenger.IndexOf(p);
    }

    long DEFAULT_REDUCE_TIME = 500;
    public void ReduceProcessTime()
    {
        // An eighth of processTime, clamped to 0..1000, e.g. 4000 gives 500, while 12000 gives
        // 1500, clamped to 1000.
        long reduceTime = item.processTime / 8;
        reduceTime = (long) Mathf.Clamp(reduceTime, 0, 1000);
        item.ReduceProcessTime(reduceTime);
    }

    void RefreshInfo()
    {
        // A locked counter gets no label update, so its level and price texts keep their earlier
        // values; each label is written to both the text and its outline copy.
        bool isUnlocked = item.isActive;
        activeInfo.SetActive(isUnlocked);
        iconLocked.SetActive(!isUnlocked);

        if(isUnlocked)
        {
            levelIndicator.SetActive(true);

            string levelTxt = item.level.ToString();
            levelText.text = levelTxt;
            levelOutlineText.text = levelTxt;

            string priceTxt = Util.CurrencyToString(item.ticketPrice);
            priceText.text = priceTxt;
            priceOutlineText.text = priceTxt;
        }
    }

    void RefreshLoadingBar(bool isLoading)
    {
        // The fill resets to 0 on both start and stop. While loading, UpdateLoadingBar is
        // registered with ScheduleManager and copies the item timer's completion into the bar.
        loadingBarGO.SetActive(isLoading);
        loadingBar.fillAmount = 0;
        if(isLoading)
        {
            scheduleManager.RegisterUpdater(UpdateLoadingBar);
        }
        else
        {
            scheduleManager.UnregisterUpdater(UpdateLoadingBar);
        }
    }

    void UpdateLoadingBar()
    {
        loadingBar.fillAmount = item.timer.completion;
    }

    public bool isActive() { return item.isActive; }

    public override void OnClick()
    {
        if(!activityManager.isOnUI)
        {
            base.OnClick();
            // Ignored while the UI is active. isFreeMoney is set true only for the locked first
            // counter and cleared for every other one.
            bool isUnlocking = !item.isActive && index == 0;
            activityManager.isFreeMoney = isUnlocking;
            uiManager.ShowUpgradeCounterPopup(item, index);
        }
    }

    public Transform GetFocusCameraTransform()
    {
        return camFocusPos;
    }
}
