/*
 * Slides a door between two marker positions captured once in Awake, so later movement of the
 * markers does not change its targets; Open and Close each start a tween lasting duration seconds.
 */
using DG.Tweening;
using UnityEngine;

public class RocketDoor : MonoBehaviour
{
    [SerializeField]
    private Transform closePos;
    [SerializeField]
    private Transform openPos; 

    private Vector3 close;
    private Vector3 open;

    [SerializeField]
    private float duration = 0.5f;

    private void Awake() {
        this.close = closePos.position;
        this.open  = openPos.position;
        return;
    }

    public void Open() {
        this.transform.DOMove(this.open, this.duration);
        return;
    }
    public void Close() {
        this.transform.DOMove(this.close, this.duration);
        return;
    }
}
