using UnityEngine;

public class ObjectRotator : MonoBehaviour {


	public Transform target;
	public Vector3 speed;
	private Transform myTransform;

	void Awake ()
	{
		myTransform = transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// target only enables the spin; the object rotated is this one, by speed degrees per
		// frame.
		if (target != null) 
		{
			myTransform.Rotate (speed);
		}
	}
}
