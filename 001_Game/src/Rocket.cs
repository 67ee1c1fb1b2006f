/*
 * Animates one pooled rocket through its trip and shows its load on a label. Init stores the
 * station item and the path markers, hides the rocket and subscribes its handlers to
 * RocketStationManager events. Prepare flies it from the spawn point to the start point within the
 * loading time. Depart lifts it off, lands it and finally sends it to the hide point, handing
 * itself back through the onFinish callback given to Init. isTransporting, set by Depart and
 * cleared by Init and Prepare, decides whether click events may show the capacity hint.
 */
using System;
using PriroNix.BaseClass;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class Rocket : BaseGameObject
{
    /// <summary>
    /// Path markers from Init: spawn → start on arrival, start → waitPos1 at lift-off, waitPos2 →
    /// end for landing, then on to hidePos.
    /// </summary>
    private Transform spawnPos;
    private Transform startPos;
    private Transform waitPos1;
    private Transform waitPos2;
    private Transform endPos;
    private Transform hidePos;
    [SerializeField]
    private TextMeshPro passengerCountText;
    [SerializeField]
    private GameObject capacityInfo;
    [SerializeField]
    private GameObject indicator;
    [SerializeField]
    private GameObject particleContainer;
    [SerializeField]
    private float  waitDepartDuration = 0.5f;
    [SerializeField]
    private float  travelDuration     = 1f;
    /// <summary>
    /// Seconds Depart waits for boarding before the rocket lifts off.
    /// </summary>
    public float  loadPassengerDuration = 1f;
    private RocketStationItem rocketStation;

    private RocketStationManager rocketStationManager => Singleton<RocketStationManager>.Instance;

    [SerializeField]
    private Color notReadyColor = new Color32(238, 58 , 58 , 255);
    [SerializeField]
    private Color hitColor      = new Color32(30 , 201, 24 , 255);
    [SerializeField]
    private float colorDuration = 0.05f;
    [SerializeField]
    private float colorDelay    = 0.2f;
    [SerializeField]
    private float revertColorDuration = 0.3f;

    /// <summary>
    /// Receives this rocket after its hide flight; the station returns it to its pool there.
    /// </summary>
    private Action<Rocket> onFinish;

    private Color defaultColor;

    protected override void Awake() {
        base.Awake();
        return;
    }

    private bool isTransporting;

    public void Init(RocketStationItem rocketStationItem
                   , Transform          spawnPos
                   , Transform          startPos
                   , Transform          waitPos1
                   , Transform          waitPos2
                   , Transform          endPos
                   , Transform          hidePos
                   , Action<Rocket>     onFinish)
    {
        this.rocketStation = rocketStationItem;
        this.spawnPos      = spawnPos;
        this.startPos      = startPos;
        this.waitPos1      = waitPos1;
        this.waitPos2      = waitPos2;
        this.endPos        = endPos;
        this.hidePos       = hidePos;
        this.onFinish      = onFinish;

        gameObject.SetActive(false);

        // Nothing here removes these subscriptions, so calling Init again would subscribe the
        // handlers a second time.
        rocketStationManager.onHitReady    += this.OnClickReady;
        rocketStationManager.onHitNotReady += this.OnClickNotReady;
        rocketStationManager.onNotifyClick += this.NotifyClick;

        this.isTransporting = false;
        indicator.SetActive(false);

        // Full means waiting passengers reach transportCapacity; e.g. 10 waiting with capacity 10
        // shows the hint.
        var isCapacityFull = rocketStationItem.transportCapacity <= rocketStationItem.waitingPassengerCount;
        capacityInfo.SetActive(isCapacityFull);

        return;
    }

    /// <summary>
    /// Shows the rocket at the spawn point and moves it to the start point, arriving
    /// waitDepartDuration seconds before the loading time (milliseconds) ends.
    /// </summary>
    public void Prepare(Action onFinish) {
        this.isTransporting = false;
        this.gameObject.SetActive(true);
        this.particleContainer.SetActive(false);
        this.transform.position = this.spawnPos.position;
        this.transform.rotation = this.spawnPos.rotation;
        // e.g. loadingTime 3000 ms and waitDepartDuration 0.5 give a 2.5 s approach.
        var duration = this.rocketStation.loadingTime / 1000f - waitDepartDuration;
        this.transform.DOMove(this.startPos.position, duration).OnComplete(() => {
            this.RefreshInfo();
            if (onFinish != null) onFinish.Invoke();
        });
        this.capacityInfo.SetActive(false);
        return;
    }

    public void Depart(Action onLanding) {
        this.isTransporting        = true;
        this.capacityInfo.SetActive(false);
        // Kills the approach tween in case Depart comes before the rocket reached startPos; the
        // snap to startPos below puts it there anyway.
        this.transform.DOKill();
        this.particleContainer.SetActive(true);
        var pauseTiming     = this.loadPassengerDuration;
        DOVirtual.DelayedCall(pauseTiming, () => {

            // Cruise time is travelTime in ms minus the lift-off and landing legs; e.g. travelTime
            // 5000 with travelDuration 1 leaves 3 s, so the rocket lands 1 + 3 + 1 = 5 s after
            // lift-off.
            var arrivalTime     = this.rocketStation.travelTime / 1000f;
            var doubleTravel    = travelDuration  *2f;
            var remainingTiming = arrivalTime - doubleTravel;

            this.transform.position = this.startPos.position;
            var seq                 = DOTween.Sequence(); 
            seq.Append(this.transform.DOMove(this.waitPos1.position, travelDuration).SetEase(Ease.InCubic));
            seq.Append(DOVirtual.DelayedCall(remainingTiming, () => {
                // The landing tween runs outside the sequence, so the following 2 s delay starts
                // here and, with the default values, the hide flight begins 1 s after touchdown.
                this.transform.position = this.waitPos2.position;
                this.transform.DOMove( this.endPos.position, travelDuration).SetEase(Ease.OutCubic).OnComplete(() => {
                    onLanding.Invoke();
                });
            }, true));
            seq.Append(DOVirtual.DelayedCall(2f, () => {
                this.transform.DOMove( this.hidePos.position, travelDuration).SetEase(Ease.InCubic).OnComplete(() => {
                    // Uses the callback stored by Init, not Prepare's parameter.
                    onFinish.Invoke(this);
                });
            }, true));
            seq.Play();
        }, true);
        return;
    }

    public void RefreshInfo() {
        var value = this.rocketStation.passengerInTrain;
        // e.g. with capacity 8, a count of 7 shows "7" and 8 or more shows "MAX".
        var text  = value < this.rocketStation.transportCapacity
                        ? value.ToString()
                        : "MAX"
                        ;
        passengerCountText.text = text;
        return;
    }

    private void OnClickNotReady() {
        if (isTransporting) return;
    }

    /// <summary>
    /// Only a rocket at the station hides its tap indicator and capacity hint; one in flight keeps
    /// its current state.
    /// </summary>
    private void OnClickReady() {
        if (isTransporting == false) {
            this.indicator.SetActive(false); 
            this.capacityInfo.SetActive(false);
        }
        return;
    }

    public void NotifyClick() {
        // The hint is visible exactly when the rocket is not flying, so a tap during a flight
        // hides it.
        var isActive = !isTransporting; 
        this.capacityInfo.SetActive(isActive);
        return;
    }

}
