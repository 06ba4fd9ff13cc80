using UnityEngine;

/// <summary>
/// Holds the running job timers (JobFunctions) as its children.
/// </summary>
public class TruckerDatabase : MonoBehaviour {
	public static TruckerDatabase instance;

	void Awake () {
		instance = this;
	}
}
