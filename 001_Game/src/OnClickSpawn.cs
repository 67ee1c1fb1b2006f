/*
 * Spawns capsules on click, alternating between two prefabs and their two lines, and enqueues each
 * new capsule into its line. Both lines' exit callbacks return false.
 */
using Game.Entity;
using UnityEngine;

public class OnClickSpawn : MonoBehaviour
{
    public GameObject capsulePrefab123;
    public LineWayPoints lineWayPoints123;

    public GameObject capsulePrefabABC;
    public LineWayPoints lineWayPointsABC;

    void Awake()
    {
        lineWayPoints123.onCustomerExit += customer =>
        {
            return false;
        };
        lineWayPointsABC.onCustomerExit += customer =>
        {
            return false;
        };

    }

    static int mod = 0;

    private void OnMouseDown()
    {
        // The counter is static and shared, and it is pre-incremented. The first click gives 1,
        // which is odd, so it spawns ABC; the second gives 2 and spawns 123.
        bool is123 = (++mod) % 2 == 0;
        GameObject gameObject = Instantiate(is123 ? capsulePrefab123 : capsulePrefabABC,
            transform.position, Quaternion.identity);
        gameObject.name = "capsule" + gameObject.GetInstanceID() + (is123 ? "123" : "ABC");

        LineWayPoints lineWayPoints = is123 ? lineWayPoints123 : lineWayPointsABC;
        lineWayPoints.EnqueueCustomer(gameObject.transform, 1);
    }
}
