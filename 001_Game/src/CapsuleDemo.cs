/*
 * Tracks which queued capsules touch each other within their line, and lets a click pull a capsule
 * out of the line. An overlap is recorded only when both objects are customers of the same
 * LineWayPoints, keyed by instance ID.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Entity;

public class CapsuleDemo : MonoBehaviour
{
    public LineWayPoints lineWayPoints;

    private void OnTriggerEnter(Collider other)
    {
        var dict = lineWayPoints.customerById;
        int goInstanceId = other.gameObject.GetInstanceID();
        int instanceId = gameObject.GetInstanceID();
        if (dict.ContainsKey(goInstanceId) && dict.ContainsKey(instanceId))
        {
            dict[instanceId].collidedWith.Add(goInstanceId);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var dict = lineWayPoints.customerById;
        int goInstanceId = other.gameObject.GetInstanceID();
        int instanceId = gameObject.GetInstanceID();
        if (dict.ContainsKey(goInstanceId) && dict.ContainsKey(instanceId))
        {
            dict[instanceId].collidedWith.Remove(goInstanceId);
        }
    }

    private void OnMouseDown()
    {
        // Removes the capsule by instance ID, the same key the trigger handlers use.
        lineWayPoints.DequeueCustomer(gameObject.GetInstanceID());
    }
}
