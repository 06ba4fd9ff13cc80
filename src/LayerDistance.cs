/*
 * Makes the camera cull objects on the named layer beyond Objects units; every other layer gets 0,
 * which means the camera's far clip plane.
 */
using UnityEngine;

public class LayerDistance : MonoBehaviour {

	public string Layer;
	public float Objects = 30;
	// Use this for initialization
	void Start () {
		var dists =  new float[32];
		dists[ LayerMask.NameToLayer(Layer) ] = Objects;
		GetComponent<Camera>().layerCullDistances = dists;
	}

}
