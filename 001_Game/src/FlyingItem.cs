/*
 * Flies this object along one randomly chosen route, facing from start to end, whenever the
 * activity manager raises onShowFlyingItem; requests are ignored while a flight runs.
 * FlyingItemRoute holds a route's two transforms.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class FlyingItemRoute 
{
    public Transform startPos;
    public Transform endPos;
}

public class FlyingItem : BaseGameObject
{
    [SerializeField]
    FlyingItemRoute[] routes;

    [SerializeField]
    float moveDuration = 15f;

    ActivityManager activityManager { get { return ActivityManager.Instance; } }

    bool isFlying;
    double moneyValue;

    private void Awake()
    {
        activityManager.onShowFlyingItem += Fly;
    }

    public void Fly(double value)
    {
        if(!isFlying)
        {
            moneyValue = value;
            isFlying = true;

            int rand = Random.Range(0, routes.Length);
            FlyingItemRoute route = routes[rand];

            transform.position = route.startPos.position;

            Vector3 dir = route.endPos.position - route.startPos.position;
            transform.rotation = Quaternion.LookRotation(dir);

            transform.DOMove(route.endPos.position, moveDuration).OnComplete(() =>
            {
                // Only completion clears isFlying, so a new Fly call is accepted once the item
                // arrives.
                isFlying = false;
            });
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        // Killing with completion jumps the move to its end and runs OnComplete, which frees the
        // item for the next flight.
        transform.DOKill(true);
        Debug.Log("Flying Item get : " + moneyValue);
    }
}
