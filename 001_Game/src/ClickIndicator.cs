/*
 * Pulses the MeshRenderer's material color in an endless loop while the component is enabled. The
 * sequence is built once in Awake, started a second after each enable, paused with the color reset
 * on disable, and killed on destroy.
 */
using UnityEngine;
using DG.Tweening;

public class ClickIndicator : MonoBehaviour
{
    MeshRenderer meshRenderer;

    [SerializeField]
    Color warnColor = new Color32(0xb0, 0xdd, 0x00, 0xff);
    [SerializeField]
    float colorDuration = 0.5f;
    [SerializeField]
    float colorDelay = 0.5f;

    Color defaultColor;
    Sequence colorSeq;

    private void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        // The starting color is read before any tween runs, so both the loop's last step and
        // OnDisable return to it.
        defaultColor = meshRenderer.material.color;

        colorSeq = DOTween.Sequence();
        colorSeq.Append(meshRenderer.material.DOColor(warnColor, colorDuration));
        // Tweening to the color already reached acts as a hold, keeping warnColor for colorDelay
        // seconds before the fade back.
        colorSeq.Append(meshRenderer.material.DOColor(warnColor, colorDelay));
        colorSeq.Append(meshRenderer.material.DOColor(defaultColor, colorDuration));
        colorSeq.SetLoops(-1);
    }

    private void OnEnable()
    {
        Animate();
    }

    private void OnDisable()
    {
        colorSeq.Pause();
        meshRenderer.material.color = defaultColor;
    }

    private void OnDestroy()
    {
        colorSeq.Kill();
    }

    void Animate()
    {
        // Each enable waits one second, then restarts the loop from the beginning, unless the object
        // was disabled meanwhile.
        DOVirtual.DelayedCall(1, () =>
        {
            if(!isActiveAndEnabled)
            {
                return;
            }
            if(colorSeq.IsPlaying())
            {
                colorSeq.Restart(true);
            }
            else
            {
                colorSeq.Play();
            }
        });
    }
}
