using UnityEngine;

/// <summary>
/// Base of the canvas screens: HUD, popups, splash screen and overlay notifications.
/// </summary>
public class BaseUI : MonoBehaviour
{
    public RectTransform rectTransform { get; private set; }

    protected virtual void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
