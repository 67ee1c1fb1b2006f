/*
 * Moves a car through a fixed loop of marker points with DOTween, repeating forever with a pause
 * between passes. Awake must run before StartMoving, because it fills the point list and sets the
 * time per leg.
 */
using DG.Tweening;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class AirportCar : BaseGameObject
{
    [SerializeField]
    private Transform[] carPos;
    [SerializeField]
    private float duration;
    [SerializeField]
    private float delayLoop;

    private float durationPerPoint;
    private List<Vector3> movePos = new List<Vector3>();
    protected override void Awake()
    {
        base.Awake();

        for (int i = 0; i < carPos.Length; i++)
        {
            movePos.Add(carPos[i].transform.position);
        }

        // Each leg gets an equal share of the total time: 12 s over 4 points gives 3 s per leg.
        durationPerPoint = duration / carPos.Length;
    }

    public void StartMoving()
    {
        transform.position = movePos[0];

        Sequence seq = DOTween.Sequence();
        for (int i = 0; i < movePos.Count; i++)
        {
            Vector3 target = movePos[i];
            seq.Append(transform.DOMove(target, durationPerPoint).OnStart(() =>
            {
                Vector3 dir = target - transform.position;
                // The first leg starts on its own target, so this check keeps LookRotation from
                // getting a zero vector.
                if (dir != Vector3.zero)
                {
                    transform.rotation = Quaternion.LookRotation(dir);
                }
            }).SetEase(Ease.Linear));
        }

        seq.AppendInterval(delayLoop).SetLoops(-1);
        seq.Play();
    }
}
