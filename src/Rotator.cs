using UnityEngine;

/// <summary>
/// Spins a prop around one axis, only while it is visible.
/// </summary>
public class Rotator : MonoBehaviour
{
    public Transform objectToRotate;

    public enum Axis { X, Y, Z }

    public Axis myAxis;

    /// <summary>
    /// True while the prop is visible; the component itself is never switched off.
    /// </summary>
    private bool isVisible = true;

    void OnBecameVisible()
    {
        isVisible = true;
    }
    void OnBecameInvisible()
    {
        isVisible = false;
    }

    public float speed = 5.0f;
        
    void FixedUpdate()
    {
        if(!isVisible) { return; }

		// Reading the Euler angles back each step flips them past ±90 degrees on X, so X turns the
		// object about its own X axis instead.
		float x = objectToRotate.eulerAngles.x;
		float y = objectToRotate.eulerAngles.y;
		float z = objectToRotate.eulerAngles.z;

        switch(myAxis)
        {
            case Axis.X:
                objectToRotate.Rotate(speed * Time.deltaTime, 0, 0);
                return;
            case Axis.Y:
                y +=  speed * Time.deltaTime;
                break;
            case Axis.Z:
                z +=  speed * Time.deltaTime;
                break;
        }

		objectToRotate.eulerAngles = new Vector3(x, y, z);
    }
}
