/*
 * Hands out traffic cars from per-type pools and takes them back. SpawnNPC picks a random car type
 * and reuses an inactive pooled instance if one exists; otherwise it creates a new one under this
 * object. DespawnNPC hides pooled cars and destroys the rest, so cars created on demand are never
 * reused.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpawnManager : MonoBehaviour {

	#region SubClasses
	/// <summary>
	/// Prefab for one car type and its prepared instances. Pool is only read here.
	/// </summary>
	[Serializable]
	public class TrafficCar {
		public GameObject Car;
		public List<GameObject> Pool = new List<GameObject>();
	}
	#endregion SubClasses

	#region Variables
	public static SpawnManager instance;

	public List<TrafficCar> NPCs = new List<TrafficCar>();	
	#endregion Variables

	#region Methods
	void OnEnable() {
		instance = this;
	}

	/// <summary>
	/// Instantiates the current mission's curTrailer at the origin with no rotation.
	/// </summary>
	public GameObject SpawnTrailer() {
		return Instantiate( GameData.instance.curMission.curTrailer, Vector3.zero, Quaternion.identity ) as GameObject;
	}

	public GameObject SpawnNPC() {
		int rand = UnityEngine.Random.Range(0, NPCs.Count);
		GameObject carToSpawn = null;
		foreach ( GameObject pooledObject in NPCs[rand].Pool ) {
			if ( !pooledObject.activeSelf ) {
				// The pooled car is returned still inactive.
				carToSpawn = pooledObject;
				return carToSpawn; 
			}
		}
		 
		if ( carToSpawn == null ) {
			// A new car is not added to Pool, so DespawnNPC will destroy it rather than hide it.
			carToSpawn = Instantiate( NPCs[rand].Car, Vector3.zero, Quaternion.identity ) as GameObject;
			carToSpawn.transform.parent = this.transform;
		}

		return carToSpawn;
	}

	/// <summary>
	/// A pooled car is put back in its pool (hidden); any other car is destroyed.
	/// </summary>
	public void DespawnNPC( GameObject carToDelete ) {
		if ( carToDelete != null ) {
			if ( NPCs.Exists( car => car.Pool.Contains( carToDelete ) ) ) {
				carToDelete.SetActive( false );
			} else {
				Destroy( carToDelete );
			}
		}
	}
	#endregion Methods
}
