/*
 * Moves customers down a queue line. Awake turns the authored points into a dense waypoint list
 * spaced about distancePerQueuer apart, sampling a curve at points named with bezier, and records
 * which dense index each authored point became. Customers join at the entry index or the nearest
 * waypoint, and each Update steps them toward index 0, the exit, where they are marked able to
 * leave. Customers in collidedWith make one another yield or retreat, and the entry index follows
 * the second-last customer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Entity
{
    public class LineWayPoints : MonoBehaviour
    {
		const float globalSpeed = 5;

		[Header("From exit point to longest start point")]
		public Transform[] wayPointQueues;
		[Header("Do not set")]
		public List<AssignedCustomer> customers = new List<AssignedCustomer>();
		public Func<AssignedCustomer, bool> onCustomerExit;
		public Action<AssignedCustomer, int> onCustomerVisitedPoint;
		public int refId;
		
		public List<Vector3> waypoints = new List<Vector3>();
		/// <summary>
		/// Dense index to authored index; only authored points have entries, and a curve's control
		/// point lands on a sample near its middle.
		/// </summary>
		public Dictionary<int, int> originalPointIndex = new Dictionary<int, int>();

		[Header("First index to start queueing")]
		public int entryPointIndex = 1;
		int originalEntryPointIndex = 1;
		bool entryPointMapped;
		public bool overrideEntryPointWhenNearestExists = true;
			
		[Header("Waypoint's speed")]
		public float waypointSpeed = 1;
		[Header("Max random delay when congestion happened")]
		public float congestionDelay = .3f;

		public Dictionary<int, AssignedCustomer> customerById = new Dictionary<int, AssignedCustomer>();
		public float estTotalDistance;
		public float distancePerQueuer = 1;

		[Serializable]
		public class AssignedCustomer
		{
			public Transform tr;
			public int targetWaypoint;
			public int arrivedWaypoint = -1;
			public bool canExit;
			public int goId;
			public float speedRatio;
			public List<int> collidedWith = new List<int>();
			public float backstep;
			public Vector3 giveWay;

			public AssignedCustomer(Transform tr, int targetWaypoint, int goId, float speedRatio = 1)
			{
				this.tr = tr;
				this.targetWaypoint = targetWaypoint;
				this.goId = goId;
				this.speedRatio = speedRatio;
			}
		}

		/// <summary>
		/// Links the most recently added dense waypoint to authored point idx and moves the entry
		/// index along if idx was the entry; it moves once, so a later authored index equal to the
		/// new dense entry index does not move it again.
		/// </summary>
		void CreateReverseIndex(int idx)
		{
			int revIdx = waypoints.Count - 1;
			originalPointIndex[revIdx] = idx;
			if (idx == entryPointIndex && !entryPointMapped)
			{
				originalEntryPointIndex = entryPointIndex = revIdx;
				entryPointMapped = true;
			}
		}

		/// <summary>
		/// Throws unless there are two or more authored points and entryPointIndex names one of
		/// them. posa is the last placed position: a straight segment steps toward its point by
		/// distancePerQueuer until Similar reports arrival. A bezier point is a control point whose
		/// curve ends at the following authored point, so it must not be last.
		/// </summary>
		public void Awake()
		{
			if (wayPointQueues.Length < 2) throw new Exception("wayPointQueues must be at least 2 points");
			if (entryPointIndex < 0 || entryPointIndex >= wayPointQueues.Length) throw new Exception("entryPointIndex must be within wayPointQueues");

			Vector3 posa = wayPointQueues[0].position;

			waypoints.Add(posa);
			originalPointIndex.Add(0, 0);
			wayPointQueues[0].GetComponent<MeshRenderer>().enabled = false;
			for (int i = 1; i < wayPointQueues.Length; i++)
			{
				Transform tr = wayPointQueues[i];
				tr.GetComponent<MeshRenderer>().enabled = false;
				if (tr.gameObject.name.Contains("bezier"))
				{
					Vector3 tar = wayPointQueues[i + 1].position;
					float distance = AlterUtility.EstimatedBezierDistance(posa, tr.position, tar);
					estTotalDistance += distance;
					// Samples are spaced about distancePerQueuer apart along the curve; e.g. a
					// curve of length 4 with spacing 1 gives samples at 25%, 50%, 75%, then the end
					// point itself.
					float percPerQ = distancePerQueuer / distance;
					float perc = percPerQ;
					bool discard = false;
					while (perc < 1)
					{
						Vector3 nw = AlterUtility.NextPosBezierPercent(posa, tr.position, tar, perc);
						waypoints.Add(nw);
						perc += percPerQ;
						// The control point maps to the last sample added before perc reaches 0.5,
						// e.g. the 25% sample with quarter spacing. A curve shorter than one
						// spacing adds no sample and leaves it unmapped.
						if (perc >= .5f && !discard)
						{
							CreateReverseIndex(i);
							discard = true;
						}
					}

					posa = tar;
					waypoints.Add(tar);
					// ++i makes the outer loop skip the end point, which is already placed and
					// mapped here.
					CreateReverseIndex(++i);
				}
				else
				{
					estTotalDistance += Vector3.Distance(posa, tr.position);
					while (true)
					{
						posa = AlterUtility.NextPos(posa, tr.position, distancePerQueuer);
						waypoints.Add(posa);
						if (AlterUtility.Similar(posa, tr.position))
						{
							CreateReverseIndex(i);
							break;
						}
					}
				}
			}

			var mrs = GetComponentsInChildren<MeshRenderer>();
			for (int i = 0; i < mrs.Length; i++)
			{
				mrs[i].enabled = false;
			}
		}

		public void EnqueueCustomer(Transform customer, float speedRatio = 1)
		{
			// Keyed by GameObject instance id; enqueueing the same object twice leaves two list
			// entries while the map keeps the newer one.
			var newCustomer = new AssignedCustomer(customer, entryPointIndex, customer.gameObject.GetInstanceID(), speedRatio);
			customers.Add(newCustomer);
			customerById[customer.gameObject.GetInstanceID()] = newCustomer;

			if (!overrideEntryPointWhenNearestExists) return;

			// Picks the dense waypoint nearest the customer, the first one on ties, replacing
			// entryPointIndex as the starting target.
			float currDist = float.MaxValue;
			int stackIdx = -1;
			int selectedIdx = 0;
			foreach (Vector3 pos in waypoints)
			{
				stackIdx++;
				float tempDist = Vector3.Distance(customer.position, pos);
				if (tempDist < currDist)
				{
					currDist = tempDist;
					selectedIdx = stackIdx;
				}
			}

			newCustomer.targetWaypoint = selectedIdx;
		}

		public void Update()
		{
			MoveCustomers(Time.deltaTime);
		}

		/// <summary>
		/// Visits customers in list order. One that has arrived at its target takes the next lower
		/// index, or at 0 is marked canExit. A customer blocked by a collided one closer to the
		/// target stops; if it has reached no waypoint yet or targets a higher index than the
		/// blocker, it retargets one step further from the exit.
		/// </summary>
		public void MoveCustomers(float deltaTime)
		{
			AssignedCustomer exited = null;
			foreach (AssignedCustomer customer in customers)
			{ 
				if (customer.arrivedWaypoint == customer.targetWaypoint)
				{
					if (customer.targetWaypoint == 0)
					{
						// Only the first customer in list order sitting at 0 is offered to
						// onCustomerExit this frame.
						customer.canExit = true;
						// last waypoint
						if (exited == null) exited = customer;
						continue;
					}
					else
					{
						customer.targetWaypoint--;
					}
				}

				if (customer.backstep > 0)
				{
					customer.backstep -= deltaTime;
					AlterUtility.MoveWorldPosNonY(customer.tr, customer.giveWay, -waypointSpeed * customer.speedRatio * Time.deltaTime);
					continue;
				}

				bool trustMove = true;

				AssignedCustomer congest = null;
				int totalWasCollidedWith = customer.collidedWith.Count;
				bool isLastStop = customer.targetWaypoint == waypoints.Count - 1;
				if (totalWasCollidedWith > 0)
				{
					int notInTheirWay = totalWasCollidedWith;
					float minDist = float.MaxValue;
					bool proceedNext = false;
					foreach (int guid in customer.collidedWith.ToArray())
					{
						if (!customerById.ContainsKey(guid))
						{
							customer.collidedWith.Remove(guid);
							continue;
						}
						AssignedCustomer other = customerById[guid];
						Vector3 point = waypoints[customer.targetWaypoint];
						if (Vector3.Distance(customer.tr.position, point) > Vector3.Distance(other.tr.position, point))
						{
							notInTheirWay--;
							proceedNext = customer.arrivedWaypoint < 0 || customer.targetWaypoint > other.targetWaypoint;

							if (isLastStop)
							{
								float distance = Vector3.Distance(customer.tr.position, other.tr.position);
								if (distance < minDist)
								{
									minDist = distance;
									congest = other;
								}
							}
						}
					}

					// The customer moves only if none of its collided customers is closer to the
					// target.
					trustMove = notInTheirWay == totalWasCollidedWith;
					if (proceedNext)
					{
						if (customer.targetWaypoint < waypoints.Count - 1)
						{
							customer.targetWaypoint++;
							// If the second-last customer is pushed past both the original and
							// current entry, the entry follows it so newcomers join behind.
							if (customers.Count > 1 && customer == customers[customers.Count - 2] && customer.targetWaypoint > originalEntryPointIndex && customer.targetWaypoint > entryPointIndex)
							{
								entryPointIndex = customer.targetWaypoint;
							}
						}

						// At the tail the customer also steps away from the nearest blocker, with
						// backstep drawn between congestionDelay/2 and congestionDelay, e.g. 0.15
						// to 0.3 with the default.
						if (congest != null)
						{
							Vector3 pos = congest.tr.position;
							AlterUtility.MoveWorldPosNonY(customer.tr, pos, -waypointSpeed * customer.speedRatio * Time.deltaTime);
							customer.backstep = RandomUtility.Float(congestionDelay / 2, congestionDelay);
							customer.giveWay = pos;
						}
						continue;
					}
				}

				if (trustMove)
				{
					Vector3 waypoint = waypoints[customer.targetWaypoint];
					Vector3 dirToWaypoint = waypoint - customer.tr.position;
					customer.tr.rotation = Quaternion.LookRotation(dirToWaypoint);
					AlterUtility.ReplaceRotaX(customer.tr, 0);

					// Before its first arrival a customer moves at factor 1 instead of
					// waypointSpeed, e.g. speedRatio 1 at 60 fps passes 1 × 1/60 × 5 ≈ 0.083 to
					// MoveWorldPos.
					float waySpeedUnqueued = customer.arrivedWaypoint < 0 ? 1 : waypointSpeed;
					AlterUtility.MoveWorldPos(customer.tr, waypoint, waySpeedUnqueued * customer.speedRatio * Time.deltaTime * globalSpeed);
					if (AlterUtility.Similar(customer.tr.position, waypoint, customer.speedRatio/3))
					{
						customer.arrivedWaypoint = customer.targetWaypoint;
						// When that second-last customer reaches a waypoint between the original
						// and current entry, the entry moves back down to it.
						if (customers.Count > 1 && customer == customers[customers.Count - 2] && customer.arrivedWaypoint >= originalEntryPointIndex && customer.arrivedWaypoint < entryPointIndex)
						{
							entryPointIndex = customer.arrivedWaypoint;
						}

						// Only authored points are reported; the dense points between them have no entry.
						int visitedPoint;
						if (onCustomerVisitedPoint != null && originalPointIndex.TryGetValue(customer.arrivedWaypoint, out visitedPoint))
						{
							onCustomerVisitedPoint(customer, visitedPoint);
						}
					}
				}
			}

			// With no callback, or one returning false, the customer stays in the list at 0 with
			// canExit set.
			if (exited != null && onCustomerExit != null && onCustomerExit(exited))
			{
				customers.Remove(exited);
				customerById.Remove(exited.tr.gameObject.GetInstanceID());
			}
		}

		public bool DequeueCustomer(int custId)
		{
			bool has = customerById.ContainsKey(custId);
			if (!has) return false;

			AssignedCustomer customer = customerById[custId];
			customers.Remove(customer);
			customerById.Remove(custId);
			return true;
		}

		public Vector3 CurrentEntryVector()
		{
			return waypoints[entryPointIndex];
		}

		public bool CustomerCanExit(int custId)
		{
			// False for unknown ids as well as for customers not yet at index 0.
			if (!customerById.ContainsKey(custId)) return false;
			return customerById[custId].canExit;
		}
	}
}
