using UnityEngine;
using DG.Tweening;

/// <summary>
/// Loops a local bob between toPos and startPos forever, with each leg taking duration seconds.
/// </summary>
public class ObjectInfo : MonoBehaviour
{
    [SerializeField]
    private Vector3 startPos;
    [SerializeField]
    private Vector3 toPos;
    [SerializeField]
    private float duration = 0.5f;

    // Start is called before the first frame update
    void Start()
    {
        Animate();        
    }

    private void Animate()
    {
        Sequence _seq = DOTween.Sequence();
        _seq.Append(
            transform.DOLocalMove(toPos,duration)
        );
        _seq.Append(
            transform.DOLocalMove(startPos,duration)
        );
        // -1 means infinite loops in DOTween.
        _seq.SetLoops(-1);
        _seq.Play();
    }
}
