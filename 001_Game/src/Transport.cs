/*
 * Drives one pooled train. Init stores the station's path points and subscribes to
 * TransportStationManager events, and Prepare moves the train from spawn to the platform. Depart
 * sends it off either by enqueuing it on the railroad waypoint line or along a tweened path
 * through waitPos1, waitPos2 and endPos. Both routes end by waiting loadingPassengerDuration,
 * moving to hidePos and calling onFinish, which TransportStation uses to pool the train again.
 */
using System;
using System.Linq;
using UnityEngine;
using PriroNix.BaseClass;
using PriroNix.Utilities;
using DG.Tweening;
using Game.Entity;

public class Transport : BaseGameObject
{


    public float waitDepartDuration = 0.5f;

    [SerializeField] float travelDuration = 1;

    [SerializeField] TMPro.TextMeshPro passengerCountText = null;
    [SerializeField] GameObject capacityInfo = null;
    [SerializeField] GameObject indicator = null;

    [SerializeField] Color notReadyColor = new Color32(238, 58, 58, 255);
    [SerializeField] Color hitColor = new Color32(30, 201, 24, 255);
    [SerializeField] float colorDuration = 0.05f;
    [SerializeField] float colorDelay = 0.2f;
    [SerializeField] float revertColorDuration = 0.3f;

    Transform spawnPos = null;
    Transform startPos = null;
    Transform waitPos1 = null;
    Transform waitPos2 = null;
    Transform endPos = null;
    Transform hidePos = null;
    TransportStationItem transportStation;
    Action<Transport> onFinish;
    Color defaultColor;
    /// <summary>
    /// Depart sets this to the station loading time in seconds, and it is then used as the pause
    /// after arrival before the train hides.
    /// </summary>
    float loadingPassengerDuration = 1;

    bool isTransporting = false;
    int lastPassengerInTrain = 0;

    private TransportStationManager transportStationManager { get { return Singleton<TransportStationManager>.Instance; } }

    public void Init(TransportStationItem transportStationItem, Transform spawnPos, Transform startPos, Transform waitPos1, Transform waitPos2, Transform endPos, Transform hidePos, Action<Transport> onFinish)
    {
        this.transportStation = transportStationItem;
        this.spawnPos = spawnPos;
        this.startPos = startPos;
        this.waitPos1 = waitPos1;
        this.waitPos2 = waitPos2;
        this.endPos = endPos;
        this.hidePos = hidePos;
        this.onFinish = onFinish;

        gameObject.SetActive(false);

        transportStationManager.onHitReady += OnClickReady;
        transportStationManager.onHitNotReady += OnClickNotReady;
        transportStationManager.onNotifyClick += NotifyClick;

        isTransporting = false;
        indicator.SetActive(false);
        // The capacity panel starts visible only when the waiting passengers already fill a train.
        bool isMax = transportStationItem.transportCapacity <= transportStationItem.waitingPassengerCount;
        capacityInfo.SetActive(isMax);
    }

    public void Prepare(Action onFinish = null)
    {
        isTransporting = false;
        gameObject.SetActive(true);
        transform.position = spawnPos.position;
        transform.rotation = spawnPos.rotation;
        // Station times are in milliseconds. With loadingTime 2000 the approach takes 2 − 0.5 =
        // 1.5 seconds, which leaves waitDepartDuration of the loading time.
        float duration = (transportStation.loadingTime / 1000f) - waitDepartDuration;
        transform.DOMove(startPos.position, duration).OnComplete(delegate ()
        {
            RefreshInfo(true);
            PriroNix.Utilities.Util.SafeInvoke(onFinish);
        });
        capacityInfo.SetActive(false);
    }

    /// <summary>
    /// The method is static because the railroad exit callback has only the transform. It stops
    /// that transform's tweens, waits the stored loading duration while ignoring time scale, then
    /// eases to hidePos and calls onFinish.
    /// </summary>
    public static void OnTransportArrived(Transform transform) {
        transform.DOKill();
        var train = transform.GetComponent<Transport>();
        DOVirtual.DelayedCall(train.loadingPassengerDuration, delegate () {
            transform.DOMove(train.hidePos.position, train.travelDuration).SetEase(Ease.InCubic).OnComplete(delegate ()
            {
                train.onFinish(train);
            });
        }, true);
    }

    public void Depart(float loadingTime = 2)
    {
        RefreshInfo(false);
        isTransporting = true;
        capacityInfo.SetActive(false);

        transform.DOKill();
        // With transportTime 10000, loadingTime 2 and travelDuration 1, transportDuration is 8,
        // transportingDuration is 2 and waitingTransportDuration is 6 seconds.
        float transportDuration = (transportStation.transportTime / 1000f) - loadingTime;
        float transportingDuration = travelDuration * 2;
        float waitingTransportDuration = transportDuration - transportingDuration;
        transform.position = startPos.position;
        transform.rotation = startPos.rotation;
        loadingPassengerDuration = transportStation.loadingTime / 1000f;

        if (WaypointsManager.i.use)
        {
            var railroadWaypoints = WaypointsManager.i.railroadWaypoints;
            var dist = railroadWaypoints.estTotalDistance;
            // The value passed is the line's estimated distance divided by the summed travel,
            // waiting and loading seconds, then divided by 5. For a 50-unit line with the numbers
            // above and 2 seconds of loading, that is 50 / 10 / 5 = 1.
            railroadWaypoints.EnqueueCustomer(transform, dist / (transportingDuration + waitingTransportDuration + loadingPassengerDuration) / 5f);
            return;
        }

        #region traditional
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOMove(waitPos1.position, travelDuration).SetEase(Ease.InCubic));
        sequence.Append(transform.DOMove(waitPos2.position, waitingTransportDuration).SetEase(Ease.Linear).OnUpdate(delegate ()
        {
            Vector3 dir = waitPos2.position - transform.position;
            transform.rotation = Quaternion.LookRotation(dir);
        }));
        sequence.Append(transform.DOMove(endPos.position, travelDuration).SetEase(Ease.OutCubic).OnUpdate(delegate ()
        {
            Vector3 dir = waitPos2.position - transform.position;
            transform.rotation = Quaternion.LookRotation(dir);
        }));
        // This final step matches OnTransportArrived, so both routes end in the same way.
        sequence.Append(DOVirtual.DelayedCall(loadingPassengerDuration, delegate ()
        {
            transform.DOMove(hidePos.position, travelDuration).SetEase(Ease.InCubic).OnComplete(delegate ()
            {
                onFinish(this);
            });
        }, true));
        sequence.Play();
        #endregion
    }

    public void RefreshInfo(bool isPreparing = false)
    {

        if (!isTransporting)
        {
            // While preparing, the count is the waiting passengers capped at capacity; otherwise
            // it is the station's passengerInTrain.
            int passengerInTrain = isPreparing ? transportStation.waitingPassengerCount >= transportStation.transportCapacity ? transportStation.transportCapacity : transportStation.waitingPassengerCount : transportStation.passengerInTrain;

            // A higher count is stored and shown. A count that is not higher shows the stored
            // value and then clears it. With capacity 10, preparing with 4 waiting shows 4 and
            // stores 4, and a next call with 4 shows 4 and resets the store to 0. A count at
            // capacity shows MAX.
            if (lastPassengerInTrain < passengerInTrain)
            {
                lastPassengerInTrain = passengerInTrain;
            }
            else
            {
                passengerInTrain = lastPassengerInTrain;
                lastPassengerInTrain = 0;
            }


            string passengerCountInfo = passengerInTrain < transportStation.transportCapacity ? passengerInTrain.ToString() : "MAX";
            passengerCountText.text = passengerCountInfo;
        }

    }

    void OnClickNotReady()
    {
    }

    void OnClickReady()
    {
        if (!isTransporting)
        {
            indicator.SetActive(false);
            capacityInfo.SetActive(false);
        }
    }

    public void NotifyClick() {
        // Shows the capacity panel only while the train is not transporting, and hides it
        // otherwise.
        bool isActive = !isTransporting;
        capacityInfo.SetActive(isActive);
    }
}
