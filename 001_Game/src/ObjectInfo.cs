/*
 * Moves the object back and forth between two local positions for as long as it exists.
 */
using UnityEngine;
using DG.Tweening;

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
        Sequence seq = DOTween.Sequence();
        seq.Append(
            transform.DOLocalMove(toPos,duration)
        );
        seq.Append(
            transform.DOLocalMove(startPos,duration)
        );
        // A loop count of -1 repeats forever. With the default 0.5 s per leg, one round trip takes
        // 1 s.
        seq.SetLoops(-1);
        seq.Play();
    }
}
