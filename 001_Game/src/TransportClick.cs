/*
 * Sends a click on the train object to TransportStationManager.ProcessPassenger after the base
 * click handling.
 */
using PriroNix.BaseClass;
using PriroNix.Utilities;
using UnityEngine;

public class TransportClick : BaseGameObject
{
    private TransportStationManager transportStationManager { get { return Singleton<TransportStationManager>.Instance; } }

    public override void OnClick()
    {
        base.OnClick();
        transportStationManager.ProcessPassenger();
    }
}
