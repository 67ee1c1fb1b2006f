/*
 * Keeps a pool of reusable Passenger objects so they are not created and destroyed as passengers
 * come and go. Init fills the pool with 150 passengers under the object tagged "PoolPassenger".
 * The getters move a passenger from the pool to the active list, creating a new one when the pool
 * is empty. PutPassenger hides a passenger and moves it back into the pool.
 */
using System.Collections.Generic;
using PriroNix;
using PriroNix.BaseClass;
using UnityEngine;

public class PassengerManager : Singleton<PassengerManager>, Manager
{
    private GameManager gameManager;

    private Passenger passengerPrefab;
    private Transform poolContainer;
    private List<Passenger> poolPassenger = new List<Passenger>();
    private List<Passenger> activePassenger = new List<Passenger>();

    public PassengerManager()
    { }

    public void Init(GameManager gameManager)
    {
        // FindWithTag returns null if no object has the tag, and then reading .transform throws.
        poolContainer = GameObject.FindWithTag("PoolPassenger").transform;
        passengerPrefab = PersistentSingletonBehaviour<AppManager>.Instance.prefabManager.GetPrefab("Passenger").GetComponent<Passenger>();

        for (int i = 0; i < 150; i++)
        {
            var newPassenger = GameObject.Instantiate(passengerPrefab, poolContainer);
            
            newPassenger.Init(poolContainer);
            poolPassenger.Add(newPassenger);
        }
    }

    public void Reset()
    {
    }

    public Passenger GetFreePassenger()
    {
        Passenger retVal = null;
        if (poolPassenger.Count > 0)
        {
            // Takes from the end of the list, so RemoveAt does not shift the other elements.
            int lastIndex = poolPassenger.Count - 1;
            retVal = poolPassenger[lastIndex];
            activePassenger.Add(retVal);
            poolPassenger.RemoveAt(lastIndex);
        }
        else
        {
            // An empty pool grows by creating a new passenger. It joins the pool only when it is
            // handed back through PutPassenger.
            retVal = GameObject.Instantiate(passengerPrefab, poolContainer);
            retVal.Init(poolContainer);
            activePassenger.Add(retVal);
        }

        return retVal;
    }

    public Passenger GetFreePassenger(Counter counter)
    {
        Passenger retVal = null;
        if (poolPassenger.Count > 0)
        {
            // Unlike the overload without a counter, this one takes from the front of the pool and
            // assigns the counter before handing the passenger out.
            retVal = poolPassenger[0];
            retVal.SetAssignedCounter(counter);
            activePassenger.Add(retVal);
            poolPassenger.RemoveAt(0);
        }
        else
        {
            retVal = GameObject.Instantiate(passengerPrefab, poolContainer);
            retVal.Init(poolContainer);
            retVal.SetAssignedCounter(counter);
            activePassenger.Add(retVal);
        }

        return retVal;
    }

    public void PutPassenger(Passenger passenger)
    {
        // The position is reset and the passenger hidden before it goes back in the pool. Its
        // assigned counter is not cleared here.
        passenger.transform.localPosition = Vector3.zero;
        passenger.Hide();
        activePassenger.Remove(passenger);
        poolPassenger.Add(passenger);
    }
}
