using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Passenger pool.
/// </summary>
public class AIPoolManager : MonoBehaviour 
{
	/// <summary>
	/// The instance.
	/// </summary>
	private static AIPoolManager _instance;
	
	/// <summary>
	/// The passenger pool.
	/// </summary>
	private List<Passengers> passengersPool;

	/// <summary>
	/// Gets the instance, looking it up in the scene if needed.
	/// </summary>
	public static AIPoolManager instance
	{
		// Every access goes through GetInstance, so the pool may be found and filled before its
		// own Awake runs.
		get
		{
			return GetInstance();		
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// A second AIPoolManager in the scene never replaces the first and never builds a pool of
		// its own.
		if (_instance == null) 
		{
			_instance = this;
			Initialization();
		}
	}
	
	/// <summary>
	/// Initialization this instance.
	/// </summary>
	void Initialization()
	{
		_instance.passengersPool = new List<Passengers> ();
		_instance.CreatePassengerPool ();
	}
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	static AIPoolManager GetInstance() 
	{
		if (_instance == null) 
		{
			// Lazy lookup for callers that run before this object's Awake; the pool is built here
			// so the first caller never sees a null list.
			_instance = FindObjectOfType<AIPoolManager>();		
			if(_instance != null)
				_instance.Initialization();
			
			return _instance;
		}
		
		return _instance;
	}
	
	/// <summary>
	/// Resets the pool.
	/// </summary>
	public void ResetPool()
	{
		// Null slots, left where a pooled object was destroyed, are refilled in place; live ones
		// are only deactivated.
		for(int i = 0; i < passengersPool.Count; i++)
		{
			if(passengersPool[i] == null)
			{
				// CreatePassenger also appends to the list; that copy goes, so the slot holds it once.
				passengersPool[i] = CreatePassenger();
				passengersPool.RemoveAt(passengersPool.Count - 1);
			}
			else
			{
				RemovePassenger(passengersPool[i]);
			}
		}
	}
	
	/// <summary>
	/// Creates the pool.
	/// </summary>
	public void CreatePassengerPool() 
	{
        // With no database or passenger list the pool stays empty, and GetPassenger will then fail
        // when it tries to create one at runtime.
        if (Database.instance == null || Database.instance.AllPassengers == null)
        {
            return;
        }

        if (Database.instance.AllPassengers.Count == 0)
        {
            Debug.LogWarning("AIPool: PassengerPrefab is Empty");
            return;
        }

        // Store passengers in a pool for later use
		for (int i = 0; i < Database.instance.maxPassengers; i++) 
		{
			CreatePassenger();
		}
	}
	
	/// <summary>
	/// Creates a passenger and adds it to the pool.
	/// </summary>
	/// <returns>The passenger.</returns>
	Passengers CreatePassenger()
	{
        // Pick a random passenger from the prefab
        int index = Mathf.RoundToInt(Random.Range(0, Database.instance.AllPassengers.Count));
        
        // Instantiate() does not return a GameObject but a reference to a GameObject instead
		GameObject passenger = Instantiate(Database.instance.AllPassengers[index].gameObject) as GameObject;
		passenger.transform.parent = transform;
		passenger.transform.position = Vector3.zero;
		passenger.transform.rotation = Quaternion.identity;
		// New passengers start inactive; GetPassenger treats an inactive object as free to hand
		// out.
		passenger.SetActive(false);
		
		Passengers passengers = passenger.GetComponent<Passengers>();
		passengersPool.Add(passengers);
		
		return passengers;
	}
	
	/// <summary>
	/// Gets an inactive passenger from the pool.
	/// </summary>
	/// <returns>The passenger.</returns>
	public Passengers GetPassenger()
	{
		foreach (var item in passengersPool) 
		{
			// Entries can become null when their objects are destroyed elsewhere.
			if (item == null)
				continue;
			
			// Loop through the preloaded passengers and if one is inactive, use it
			if(!item.gameObject.activeSelf)
			{
				item.gameObject.SetActive(true);
				return item;
			}
		}		

		// The pool is exhausted, so it grows by one permanently.
		Debug.LogWarning("AIPoolManager: Made a Passenger in runtime");
		
		// Passenger is added to the pool already
		Passengers passengers = CreatePassenger();
		passengers.gameObject.SetActive(true);
		
		return passengers;
	}
	
	/// <summary>
	/// Removes the passenger.
	/// </summary>
	public void RemovePassenger(Passengers passengers)
	{	
		if (passengers == null)
			return;

		// Deactivate passenger and keep them in the pool
		passengers.ResetPassenger();
		
		// Reparenting to the pool also detaches the passenger from any bus it was riding.
		passengers.transform.parent = transform;
		passengers.transform.position = Vector3.zero;
		passengers.transform.rotation = Quaternion.identity;
		passengers.gameObject.SetActive(false);
	}

    /// <summary>
    /// Called when the script is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (passengersPool != null)
        {
            foreach (var item in passengersPool)
            {
                if (item == null)
                    continue;

                // Pooled passengers are children of this object, but they are destroyed explicitly
                // as well.
                Destroy(item.gameObject);
            }
        }
    }
}
