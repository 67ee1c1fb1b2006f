/*
 * Holds the queue lines for counters, escalators, train doors, rocket queues and the railroad, and
 * in Awake wires each line's exit callback so that a customer leaving one line moves on to the
 * next stage. Counter exits go to the transport station, escalator exits join the nearest train
 * door, door exits board the waiting train, rocket exits move to the rocket, and the railroad exit
 * ends a train's run. Transport and TransportStation read the static i and its use flag to choose
 * between waypoint lines and fixed tweened paths.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Entity;

namespace Game.Entity
{
public class WaypointsManager: MonoBehaviour
{
    public LineWayPoints[] counterWaypoints;
    public LineWayPoints[] escalatorWaypoints;
    public LineWayPoints[] transportWaypoints;
    public LineWayPoints   railroadWaypoints;
    public LineWayPoints[] rocketQueueWaypoints;
    public bool            use = true;

    public static WaypointsManager i;

    private void Awake() {
        // i is assigned before the use check, so callers can still read use when the waypoint
        // system is off.
        i = this;
        if (!use) return;        
        // Removes the marker meshes from every waypoint transform and keeps only their positions.
        foreach (var lwp in counterWaypoints) {
            foreach (var tr in lwp.wayPointQueues) {
                Destroy(tr.GetComponent<MeshRenderer>());
            }
        }
        foreach (var lwp in escalatorWaypoints) {
            foreach (var tr in lwp.wayPointQueues) {
                Destroy(tr.GetComponent<MeshRenderer>());
            }
        }
        foreach (var lwp in transportWaypoints) {
            foreach (var tr in lwp.wayPointQueues) {
                Destroy(tr.GetComponent<MeshRenderer>());
            }
        }
        foreach (var lwp in rocketQueueWaypoints) {
            foreach (var tr in lwp.wayPointQueues) {
                Destroy(tr.GetComponent<MeshRenderer>());
            }
        }

        foreach (var tr in railroadWaypoints.wayPointQueues) {
            Destroy(tr.GetComponent<MeshRenderer>());
        }

        // The counter, train-door and rocket callbacks all capture pHash, so each customer's
        // Passenger is looked up by goId only once across all of them.
        int refCount = -1;        Dictionary<int, Passenger> pHash = new Dictionary<int, Passenger>();
        foreach (var lwp in counterWaypoints) {
            // Counters are numbered 0, 1, 2 in array order, and train doors restart from 0 below.
            lwp.refId = ++refCount;
            lwp.onCustomerExit = delegate (LineWayPoints.AssignedCustomer customer) {
                if (!pHash.ContainsKey(customer.goId)) {
                    pHash[customer.goId] = customer.tr.GetComponent<Passenger>();
                }
                return Counter.AnimateMoveToTransportStation(pHash[customer.goId]);
            };
        }
        foreach (var lwp in escalatorWaypoints) {
            lwp.onCustomerExit = delegate (LineWayPoints.AssignedCustomer customer) {
                var wpToTrainDoor = i.FindNearestTrainDoor(customer.tr.position);
                // Reassigning lineWayPoints matters because TransportStation.BoardingPassenger
                // dequeues the passenger from that line.
                customer.tr.GetComponent<Passenger>().lineWayPoints = wpToTrainDoor;
                wpToTrainDoor.EnqueueCustomer(customer.tr);
                return true;
            };
        }

        refCount = -1;
        foreach (var lwp in transportWaypoints) {
            lwp.refId = ++refCount;
            lwp.onCustomerExit += delegate (LineWayPoints.AssignedCustomer customer) {
                var ts = GameManager.transportStationManager.transportStation;
                // A customer passes a door only while a train is waiting, the station is
                // processing and the train is below capacity; otherwise the callback returns false
                // and the customer does not board.
                var ok = ts.isTrainWaiting && ts.isProcessingPassenger && ts.passengerInTrain < ts.transportCapacity;
                if (ok) {
                    if (!pHash.ContainsKey(customer.goId))
                        pHash[customer.goId] = customer.tr.GetComponent<Passenger>();

                    TransportStation.i.BoardingPassenger(pHash[customer.goId]);
                }
                return ok;
            };
        }
        foreach (var lwp in rocketQueueWaypoints) {
            lwp.onCustomerExit += delegate (LineWayPoints.AssignedCustomer customer) {
                if (!pHash.ContainsKey(customer.goId))
                    pHash[customer.goId] = customer.tr.GetComponent<Passenger>();

                return RocketStation.i.MovePassengerToRocket(pHash[customer.goId], 0f);
            };
        }

        railroadWaypoints.onCustomerExit = delegate (LineWayPoints.AssignedCustomer customer) {
            // Trains travel this line, because Transport.Depart enqueues the train's transform
            // here.
            Transport.OnTransportArrived(customer.tr);
            return true;
        };
    }

    LineWayPoints FindNearest(Vector3 pos, LineWayPoints[] wps) {
        LineWayPoints nwp = wps[0];
        float relDist = float.MaxValue;
        foreach (var wp in wps) {
            var eval = Vector3.Distance(wp.CurrentEntryVector(), pos) + wp.customers.Count * longerQueueWeight + wp.entryPointIndex;
            if (relDist > eval) {
                relDist = eval;
                nwp = wp;
            }
        }
        return nwp;
    }

    public LineWayPoints FindNearestTrainDoor(Vector3 pos) => FindNearest(pos, transportWaypoints);
    public LineWayPoints FindNearestEscalator(Vector3 pos) => FindNearest(pos, escalatorWaypoints);

    public Dictionary<int, Counter> counterGoByIdx = new Dictionary<int, Counter>();

    public int longerQueueWeight = 10;

    public int rocketQueueRoundRobin = 0;

    /// <summary>
    /// The counter advances before indexing, so with three queues the calls return 1, 2, 0, 1 in
    /// that order.
    /// </summary>
    public LineWayPoints NextRocketQueue() {
        rocketQueueRoundRobin++;
        rocketQueueRoundRobin %= rocketQueueWaypoints.Length;
        return rocketQueueWaypoints[rocketQueueRoundRobin];
    }
}
}
