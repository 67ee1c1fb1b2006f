/*
 * Controls one pooled passenger figure: Init parents it under a pool, turns on one randomly chosen
 * model and hides it, and Show and Hide toggle it together with the isActive flag. Move teleports
 * to the first point of a path and chains linear tweens through the rest, ignoring new paths while
 * one runs. MoveToQueue and MoveToCounterLane instead kill any running transform tween and walk
 * straight to one target. Trigger callbacks add and remove the instance IDs of overlapping
 * registered objects in this passenger's collidedWith entry of the lane's customerById map.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Entity;
using UnityEngine;

public class Passenger : MonoBehaviour
{
    [SerializeField]
    private GameObject[] passengerModel;
    private Animator animator;
    public LineWayPoints lineWayPoints;

    public bool isActive;
    public bool isCheckedIn;
    public int  queueNumber;
    private bool isMoving;

    private Vector3[] movePos;
    private Transform pool;
    private Counter   assignedCounter;

    private void Awake() {
        animator = GetComponent<Animator>();
        // Integer Random.Range excludes its upper bound, so the walk trigger fires after 0, 0.1 …
        // 0.5 s of unscaled time, which keeps passengers out of step.
        float rand = UnityEngine.Random.Range(0, 6) / 10f;
        DOVirtual.DelayedCall(rand, () => {
            animator.SetTrigger("walk");
        }, true);
        return;
    }
    public void Init(Transform pool) {
        this.pool = pool;
        transform.SetParent(pool);
        // Exactly one model stays active; e.g. with three models and rand 1, only
        // passengerModel[1] is shown.
        var rand = UnityEngine.Random.Range(0, passengerModel.Length);
        for (int i = 0; i < passengerModel.Length; i++) {
            if (i == rand) {
                passengerModel[i].SetActive(true);
            } else {
                passengerModel[i].SetActive(false);
            }
        }
        Hide();
        return;
    }
    public void SetAssignedCounter(Counter counter) {
        this.assignedCounter = counter;
        this.isActive        = false;
        this.isCheckedIn     = false;
        return;
    }
    public void SetQueueNumber(int number) {
        this.queueNumber = number;
        return;
    }
    /// <summary>
    /// Total time is (pos.Length − 1) × durationPerPoint, e.g. five points at 0.5 s take 2 s. Calls
    /// made while isMoving is set are dropped, and onFinish is invoked without a null check.
    /// </summary>
    public void Move(Vector3[] pos, Transform endPos, float durationPerPoint, bool isRotate, Action onFinish) {
        if (isMoving == false) {
            isMoving          = true;
            movePos           = pos;
            transform.position = pos[0];
            var seq = DOTween.Sequence();
            for (int i = 1; i < pos.Length; i++) {
                // Declared inside the loop, so each leg's closures capture their own target and
                // last-leg flag.
                var currPos = pos[i];
                var isLast = i == pos.Length - 1;
                seq.Append
                   (transform.DOMove(currPos, durationPerPoint)
                             .SetEase(Ease.Linear)
                             .OnUpdate(() => {
                                  if (isRotate) {
                                      var targetDir = currPos - this.transform.position;
                                      // The 1e-6 threshold skips LookRotation when the passenger
                                      // already sits on its target and the direction vector is
                                      // near zero.
                                      if (targetDir.magnitude > UnityEngine.Mathf.Pow(0.1f, 6f)) {
                                          this.transform.rotation = UnityEngine.Quaternion.LookRotation(targetDir);
                                      }
                                  }
                              }).OnComplete(() => {
                                  // Only the last leg snaps rotation to endPos, so the walk ends
                                  // facing the way that marker faces.
                                  if (isLast) {
                                      this.transform.rotation = endPos.rotation;
                                  }

                              }));
            }
            seq.OnComplete(() => {
                // Cleared before onFinish so the callback can start the next Move.
                isMoving = false;
                onFinish.Invoke();
            });
            seq.Play();
        }
        return;
    }
    /// <summary>
    /// The busy check runs when the delay ends, not at the time of this call.
    /// </summary>
    public void Move(Vector3[] pos, Transform endPos, float durationPerPoint, float delayStart, bool isRotate, Action onFinish) {
        DOVirtual.DelayedCall(delayStart, () => {
            this.Move(pos, endPos, durationPerPoint, isRotate, onFinish);
        }, true);
    }
    /// <summary>
    /// Walks from where the passenger stands to its queue slot; a later call replaces a walk still
    /// running. onFinish may be null.
    /// </summary>
    public void MoveToQueue(Vector3 position, float duration, Action onFinish) {
        transform.DOKill();
        transform.DOMove(position, duration).SetEase(Ease.Linear).OnComplete(() => {
            if (onFinish != null) onFinish.Invoke();
        });
        return;
    }
    /// <summary>
    /// Places the passenger at from and walks it to to, the end of the counter's queue.
    /// </summary>
    public void MoveToCounterLane(Vector3 from, Vector3 to, float duration, Action onFinish) {
        // Killing first stops an older walk from dragging the passenger away after it is placed at
        // from.
        transform.DOKill();
        transform.position = from;
        transform.DOMove(to, duration).SetEase(Ease.Linear).OnComplete(() => {
            if (onFinish != null) onFinish.Invoke();
        });
        return;
    }
    public void FinishCheckIn() {
        this.isCheckedIn = true;
        return;
    }

    public void Show() {
        this.isActive  = true;
        // Resetting isMoving lets a reused passenger take a new Move even if its previous path
        // never finished.
        this.isMoving  = false;
        gameObject.SetActive(true);
        return;
    }
    public void Hide() {
        this.isActive                 = false;
        this.isMoving                 = false;
        // Local zero is the pool's origin, since Init parents the passenger there.
        this.transform.localPosition = Vector3.zero;
        gameObject.SetActive(false);
        return;
    }

    private void OnTriggerEnter(Collider other) {
        if (lineWayPoints == null) return;
        var target       = other.gameObject;
        var customerById = lineWayPoints.customerById;
        var otherId      = target.GetInstanceID();
        var thisId       = this.gameObject.GetInstanceID();
        // Both ids must be in this lane's map, so colliders outside the lane are ignored.
        if (customerById.ContainsKey(otherId)
            && customerById.ContainsKey(thisId))
        {
            customerById[thisId].collidedWith.Add(otherId);
        }
        return;
    }
    /// <summary>
    /// Mirrors OnTriggerEnter, dropping the contact when the overlap ends.
    /// </summary>
    private void OnTriggerExit(Collider other) {
        if (lineWayPoints == null) return;
        var target       = other.gameObject;
        var customerById = lineWayPoints.customerById;
        var otherId      = target.GetInstanceID();
        var thisId       = this.gameObject.GetInstanceID();
        if (customerById.ContainsKey(otherId)
            && customerById.ContainsKey(thisId))
        {
            customerById[thisId].collidedWith.Remove(otherId);
        }
        return;
    }
}
