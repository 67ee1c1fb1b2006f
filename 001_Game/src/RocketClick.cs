/*
 * Forwards a tap on this object, after base click handling, to
 * RocketStationManager.ProcessPassenger.
 */
using PriroNix.BaseClass;
using UnityEngine;

public class RocketClick : BaseGameObject
{
    private RocketStationManager rocketStationManager => Singleton<RocketStationManager>.Instance;
    public override void OnClick() {
        base.OnClick();
        rocketStationManager.ProcessPassenger();
    }
}
