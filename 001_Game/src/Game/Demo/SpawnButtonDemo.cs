/*
 * Wires a demo passenger flow. Counter lines feed the nearest escalator line, escalators feed the
 * train line, and the train hands passengers to the rocket line only while trainReady is set.
 * Awake sorts the container's LineWayPoints into these roles by name and installs each line's exit
 * callback, and a button click spawns a passenger into a random counter line. Each callback points
 * the passenger's PassengerDemo at its new line before enqueueing it there, so its trigger
 * handlers read the right customer table.
 */
using System.Collections.Generic;
using Game.Entity;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Demo
{
    public class SpawnButtonDemo : MonoBehaviour
    {
        public GameObject waypointsContainer;
        public GameObject passengerPrefab;
        public bool trainReady;
        public GameObject train;

        [Header("NO NEED TO SET")] public List<LineWayPoints> counterWaypoints = new List<LineWayPoints>();

        public List<LineWayPoints> escalatorWaypoints = new List<LineWayPoints>();
        public LineWayPoints rocketWaypoints;
        public LineWayPoints trainWaypoints;

        private void Awake()
        {
            LineWayPoints[] lineWayPoints = waypointsContainer.GetComponentsInChildren<LineWayPoints>();
            foreach (var lineWayPoint in lineWayPoints)
            {
                string name = lineWayPoint.gameObject.name;
                // The checks run in this order, so a name containing both Counter and Train counts
                // as a counter. Names that match none of them get no callback.
                if (name.Contains("Counter"))
                {
                    counterWaypoints.Add(lineWayPoint);
                    lineWayPoint.onCustomerExit = customer =>
                    {
                        // find one with minimum distance

                        float minScore = float.MaxValue;
                        int i = 0;
                        int minI = 0;
                        // The list is read when a customer exits, not at setup, so escalators
                        // found later in this loop are included.
                        foreach (var waypoint in escalatorWaypoints)
                        {
                            // The score is the distance to the line's entry point plus its queue
                            // length. For example, 5 units away with 3 queued scores 8 and beats 4
                            // units away with 6 queued, which scores 10. On a tie the earlier line
                            // is kept.
                            float score = Vector3.Distance(waypoint.waypoints[waypoint.entryPointIndex],
                                               customer.tr.position) + waypoint.customers.Count;
                            if (score < minScore)
                            {
                                minScore = score;
                                minI = i;
                            }

                            i++;
                        }

                        customer.tr.GetComponent<PassengerDemo>().lineWayPoints = escalatorWaypoints[minI];
                        escalatorWaypoints[minI].EnqueueCustomer(customer.tr, 1);
                        return true;
                    };
                }
                else if (name.Contains("Escalat"))
                {
                    escalatorWaypoints.Add(lineWayPoint);
                    lineWayPoint.onCustomerExit = customer =>
                    {
                        // trainWaypoints is also read at exit time, so the order in which children
                        // are found does not matter.
                        customer.tr.GetComponent<PassengerDemo>().lineWayPoints = trainWaypoints;
                        trainWaypoints.EnqueueCustomer(customer.tr, 1);
                        return true;
                    };
                }
                else if (name.Contains("Train"))
                {
                    trainWaypoints = lineWayPoint;
                    lineWayPoint.onCustomerExit = customer =>
                    {
                        if (trainReady)
                        {
                            customer.tr.GetComponent<PassengerDemo>().lineWayPoints = rocketWaypoints;
                            rocketWaypoints.EnqueueCustomer(customer.tr, 1);
                        }

                        // Returns false while the train is not ready, and the passenger is not
                        // moved.
                        return trainReady;
                    };
                }
                else if(name.Contains("Railway"))
                {
                    continue;
                }
                else if (name.Contains("Rocket"))
                {
                    rocketWaypoints = lineWayPoint;
                    lineWayPoint.onCustomerExit = customer =>
                    {
                        return true;
                    };
                }
            }

            GetComponent<Button>().onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            int counterIndex = RandomUtility.Int(0, counterWaypoints.Count);
            GameObject passenger = Instantiate(passengerPrefab, waypointsContainer.transform, true);
            passenger.GetComponent<PassengerDemo>().lineWayPoints = counterWaypoints[counterIndex];
            passenger.name = "Passenger" + passenger.GetInstanceID();
            counterWaypoints[counterIndex].EnqueueCustomer(passenger.transform, 1);
        }
    }
}
