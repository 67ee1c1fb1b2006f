/*
 * Base for clickable scene objects: exposes the game and activity singletons, finds a UIManager in
 * Awake, and forwards pointer clicks to the overridable OnClick unless the activity manager
 * reports panning.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BaseGameObject : MonoBehaviour, IPointerClickHandler
{
    public GameManager gameManager { get { return GameManager.Instance; } }
    public ActivityManager activityManager { get { return ActivityManager.Instance; } }

    [HideInInspector]
    public UIManager uiManager;

    protected virtual void Awake()
    {
        uiManager = FindObjectOfType<UIManager>();
    }

    protected virtual void Init()
    {
        
    }

    public virtual void OnClick()
    {
        Debug.Log("On Click " + gameObject.name);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(!activityManager.isPanning)
            OnClick();
    }
}
