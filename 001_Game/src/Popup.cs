/*
 * Base popup that starts hidden and wraps Show and Hide in overridable methods.
 */
using UnityEngine;
using DG.Tweening;

public class Popup : BaseUI
{
    void Start(){
        Hide();
    }

    public virtual void ShowPopup()
    {
        Show();
    }

    public virtual void ClosePopup()
    {
        Hide();
    }
}
