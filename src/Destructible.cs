/*
 * Keeps a prop kinematic until a Truck-tagged collider other than DestrObject enters its trigger,
 * then lets gravity take it and switches its light off; enabling the object resets it.
 */
using UnityEngine;

public class Destructible : MonoBehaviour {

	public Vector3 rotationOffset = new Vector3( -90, 0, 0 );
	public Transform DestrObject;
	public Rigidbody rigidBody;
	bool isDestroyed;
	public GameObject myLight;
	void OnEnable()
	{
		ResetDestructibles();
	}

	public void ResetDestructibles(){
		rigidBody.isKinematic = true;
		rigidBody.useGravity = false;
		isDestroyed = false;
		if(DestrObject != null){
		DestrObject.transform.position = transform.position;
		DestrObject.transform.localEulerAngles = rotationOffset;
		}
	}

	public void SetLight(bool state){
		// After Destroy, light requests are ignored, which is why Destroy calls SetLight(false)
		// before it sets the flag.
		if (isDestroyed) {
				return;
		}
		if (myLight != null) {
			myLight.SetActive(state);
		}
	}

	public void Destroy(){
		rigidBody.isKinematic = false;
		rigidBody.useGravity = true;
		SetLight(false);
		isDestroyed = true;
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag != "Truck") {
			return;
				}
		if (other.transform == DestrObject) {
			return;
			}
		Destroy();
	}
}
