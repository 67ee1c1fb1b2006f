/*
 * Records which other customers of the same line this passenger currently overlaps. Entering a
 * trigger adds the other object's instance ID to this passenger's entry, and leaving removes it.
 * Nothing is recorded unless both objects are in the line's customerById.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Entity;

public class PassengerDemo : MonoBehaviour
{
    public LineWayPoints lineWayPoints;

    private void OnTriggerEnter(Collider other)
    {
        // Triggers are ignored until a spawner assigns the line.
        if (lineWayPoints == null) return;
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
        if (lineWayPoints == null) return;
        var dict = lineWayPoints.customerById;
        int goInstanceId = other.gameObject.GetInstanceID();
        int instanceId = gameObject.GetInstanceID();
        if (dict.ContainsKey(goInstanceId) && dict.ContainsKey(instanceId))
        {
            dict[instanceId].collidedWith.Remove(goInstanceId);
        }
    }
}
