/*
 * Shows or hides this overlay when EventManager reports a notification whose type and index match
 * the serialized ones.
 */
using UnityEngine;

public class OverlayNotification : BaseUI{
    [SerializeField]
    private OverlayNotificationType type;
    [SerializeField]
    private int index;
    [SerializeField]
    private Transform targetObject;
    private bool isShowing;

    private EventManager eventManager{
        get { return EventManager.Instance; }
    }

    protected override void Awake() {
        base.Awake();
        isShowing = false;
        // Subscribing in Awake rather than OnEnable keeps the overlay listening while it is
        // inactive, so a later notification can switch it back on.
        eventManager.onObjectNotification += HandleNotification;
        gameObject.SetActive(false);
    }

    void OnDestroy() {
        eventManager.onObjectNotification -= HandleNotification;
    }

    void HandleNotification(OverlayNotificationType notifType, bool isShow, int index = 0){
        if(type == notifType && this.index == index){
            gameObject.SetActive(isShow);
        }
    }

    void SetPositionToObject(){
        // Converts the target's world position through the main camera into screen pixels for the
        // rect transform.
        Vector3 pos = Camera.main.WorldToScreenPoint(targetObject.transform.position);
        rectTransform.position = pos;
    }
}
