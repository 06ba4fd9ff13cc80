using UnityEngine;

/// <summary>
/// Manages stuff that continually looks at the game camera.
/// </summary>
public class LookAtCamera : MonoBehaviour
{
	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update () 
	{
		// The object's forward axis points toward the camera, so sprites whose faces point along
		// -Z will look back-facing.
		transform.LookAt(Camera.main.transform);
	}
}
