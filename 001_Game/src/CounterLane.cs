/*
 * Shades a counter's lane grey while locked and restores its original color on enable, and turns
 * taps on it into counter actions. On an active counter with waiting passengers a tap shortens a
 * running process or starts an idle one; on a locked counter it runs the counter's own click
 * handling.
 */
using UnityEngine;
using DG.Tweening;

public class CounterLane : BaseGameObject
{
    MeshRenderer meshRenderer;
    Color defaultColor;
    Counter counter;
    
    [SerializeField]
    Color hitColor = new Color32(0xb0, 0xdd, 0x00, 0xff);
    [SerializeField]
    float colorDuration = 0.05f;
    [SerializeField]
    float colorDelay = 0.5f;
    [SerializeField]
    float revertColorDuration = 0.3f;

    Color disabledColor = new Color32(100, 100, 100, 255);

    private void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        defaultColor = meshRenderer.material.color;
        // The owning Counter is looked up through the parents, so the lane has to sit under one.
        counter = GetComponentInParent<Counter>();
    }

    public void EnableLane()
    {
        meshRenderer.material.color = defaultColor;
    }

    public void DisableLane()
    {
        meshRenderer.material.color = disabledColor;
    }

    public override void OnClick()
    {
        base.OnClick();
        if(counter.isActive())
        {
            if(counter.passengerCount > 0)
            {
                if(counter.isProcessing)
                {
                    counter.ReduceProcessTime();
                }
                else
                {
                    counter.ProcessPassenger();
                }
            }
        }
        else
        {
            counter.OnClick();
        }
    }

    void Hit()
    {
        meshRenderer.material.DOKill();
        meshRenderer.material.DOColor(hitColor, colorDuration).OnComplete(() =>
        {
            DOVirtual.DelayedCall(colorDelay, () =>
            {
                meshRenderer.material.DOColor(defaultColor, revertColorDuration);
            });
        });
        
    }
}
