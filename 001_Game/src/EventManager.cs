/*
 * Holds two public delegate fields, one for object notifications and one for money-per-second
 * updates, that other code can assign and call; this class raises neither itself.
 */
using PriroNix.BaseClass;
using UnityEngine;

public class EventManager : Singleton<EventManager>
{
    public delegate void BasicEvent();
    public delegate void ObjectNotification(OverlayNotificationType type, bool isShow, int index = 0);

    public ObjectNotification onObjectNotification;
    public BasicEvent onUpdateMoneyPerSec;
    
    public EventManager() { }
}
