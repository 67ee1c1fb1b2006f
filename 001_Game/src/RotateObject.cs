/*
 * Spins the object endlessly about its Y axis with DOTween at a constant rate. rotationSpeed is
 * the number of seconds per full turn, so larger values spin slower.
 */
using UnityEngine;
using DG.Tweening;

public class RotateObject : BaseGameObject
{
    [SerializeField] private float rotationSpeed = 2f;

    private void Start()
    {
        Vector3 rotateAngle = new Vector3(transform.eulerAngles.x, 360f, transform.eulerAngles.z);
        transform.DORotate(rotateAngle, rotationSpeed, RotateMode.FastBeyond360)
            .SetLoops(-1, LoopType.Incremental)
            .SetEase(Ease.Linear);

    }
}
