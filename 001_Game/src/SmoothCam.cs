/*
 * Moves a camera rig with DOTween: the camera sits under a parent, the parent is moved and the
 * camera is rotated locally. The GoTo methods slide the parent to fixed inspector positions. The
 * Focus methods zoom to a target transform supplied by a manager and first remember the parent's
 * position, and BackToPreviousPosition tweens back to that spot. Each onFinish callback fires when
 * the parent's move completes, except in GoToCounter with an index, which calls it immediately.
 */
using UnityEngine;
using DG.Tweening;
using System;

[Serializable]
public class ObjectCamPosition
{
    public Vector3 camPos;
    public Vector3 camRotation;
    public float camSize;
}

public class SmoothCam : MonoBehaviour
{
    private Camera mainCam;
    private Transform camParent;

    [Header("Default Parent")]
    private Vector3 defaultParentPos = new Vector3(-7f, 35f, -65f);
    [SerializeField] private Vector3 defaultCamRotation = new Vector3(35f, 0f, 0f);
    [SerializeField] private Vector3 counterPosition;
    [SerializeField] private Vector3 transportStationPosition;
    [SerializeField] private Vector3 RocketStationPosition;

    [Header("Camera")]
    [SerializeField] private float moveSpeed = 0.5f;
    [SerializeField] private float zoomSpeed = 1.5f;

    private bool isCounterView;
    private int currentCounterIndex;
    /// <summary>
    /// The position restored by BackToPreviousPosition. This initial value applies if no focus call
    /// has stored one yet.
    /// </summary>
    private Vector3 previousCamParentPos = new Vector3(-1.5f, 7f, -20f);
    private float delayAction = 0.8f;

    private void Awake()
    {
        camParent = transform.parent;

        mainCam = Camera.main;
        // Overwrites the inline default with the rig's actual starting position.
        defaultParentPos = camParent.position;

    }

    public void GoToCounter()
    {
        // Killing the running tweens first stops an earlier move from fighting this one.
        camParent.DOKill();
        camParent.DOLocalMove(counterPosition, moveSpeed, false)
            .SetEase(Ease.InOutCubic);
    }

    public void GoToTransportStation()
    {
        camParent.DOKill();
        camParent.DOLocalMove(transportStationPosition, moveSpeed, false)
            .SetEase(Ease.InOutCubic);
    }

    public void GoToRocketStation()
    {
        camParent.DOKill();
        camParent.DOLocalMove(RocketStationPosition, moveSpeed, false)
            .SetEase(Ease.InOutCubic);
    }

    public void BackToPreviousPosition(Action onFinish)
    {
        isCounterView = false;
        
        // onFinish must not be null. It is invoked when the move ends, while the two rotations
        // finish on their own.
        camParent.DOMove(previousCamParentPos, zoomSpeed, false).SetEase(Ease.InOutCubic).OnComplete(() => onFinish.Invoke());
        camParent.DOLocalRotate(Vector3.zero, zoomSpeed, RotateMode.Fast).SetEase(Ease.InOutCubic);

        transform.DOLocalRotate(defaultCamRotation, zoomSpeed, RotateMode.Fast).SetEase(Ease.InOutCubic);
    }

    public void FocusOnCounter(Action onFinish, int index)
    {
        // A second focus while already zoomed in is ignored, so previousCamParentPos keeps the
        // position from before the zoom.
        if (isCounterView)
            return;

        isCounterView = true;
        currentCounterIndex = index;

        previousCamParentPos = camParent.position;

        Transform counterTarget = GameManager.counterManager.GetCamFocusTransform(index);

        camParent.DOMove(counterTarget.position, zoomSpeed, false).SetEase(Ease.InOutCubic).OnComplete(() => onFinish.Invoke());

        transform.DOLocalRotate(counterTarget.eulerAngles, zoomSpeed, RotateMode.Fast).SetEase(Ease.InOutCubic);
    }

    public void GoToCounter(Action onFinish, int index)
    {
        currentCounterIndex = index;

        Transform counterTarget = GameManager.counterManager.GetCamFocusTransform(index);

        camParent.DOMove(counterTarget.position, zoomSpeed, false).SetEase(Ease.InOutCubic);

        // Called right away, before the move tween has finished.
        onFinish.Invoke();
    }

    public void FocusOnTransportStation(Action onFinish)
    {
        // Unlike FocusOnCounter, there is no guard here, so a repeated call stores the current
        // position even if it is already zoomed in.
        previousCamParentPos = camParent.position;

        Transform transportTarget = GameManager.transportStationManager.GetCamFocusTransform();

        camParent.DOMove(transportTarget.position, zoomSpeed, false).SetEase(Ease.InOutCubic).OnComplete(() => onFinish.Invoke());
        transform.DOLocalRotate(transportTarget.eulerAngles, zoomSpeed, RotateMode.Fast).SetEase(Ease.InOutCubic);
    }

    public void FocusOnRocketStation(Action onFinish)
    {
        previousCamParentPos = camParent.position;

        Transform rocketTarget = GameManager.rocketStationManager.GetCamFocusTransform();

        camParent.DOMove(rocketTarget.position, zoomSpeed, false).SetEase(Ease.InOutCubic).OnComplete(() => onFinish.Invoke());
        transform.DOLocalRotate(rocketTarget.eulerAngles, zoomSpeed, RotateMode.Fast).SetEase(Ease.InOutCubic);
    }
}
