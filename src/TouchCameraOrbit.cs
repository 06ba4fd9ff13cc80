using UnityEngine;

public class TouchCameraOrbit : MonoBehaviour
{
    private float h = 0.0f;
    private float v = 0.0f;
    private Vector3 delta = Vector3.zero;
    private Vector3 lastPos = Vector3.zero;
    private float lastVerticalSign = -1f;	// sign of the last vertical movement

    private float newHorizontal;				// Horizontal speed

    public float horizontalSpeed = 1.0f;		// Horizontal speed multiplier
    public float verticalSpeed = 1.0f;			// Vertical speed multiplier
    public int MaxSMoveSpeed = 4;				// Maximum movement speed

    // executes when gameobject is set to enabled
    void OnEnable()
    {
        // newHorizontal equals horizontalSpeed * Screen.width / 1200, clamped to [0.25, 1]. Speed
        // 1 gives 0.5 at width 600, and 1 at width 2400 (2, clamped).
        float Multi = 1200f / Screen.width;		// create value to scale horizontal movement to make it even for every resolution
        newHorizontal = Mathf.Clamp(horizontalSpeed / Multi, 0.25f, 1f);
    }

	// Update is called once per frame
	void Update ()
    {
        float MinY = Screen.height / 5f;		// checks bottom fifth of screen

        // h is degrees per frame. It loses 10% each frame, so a spin keeps coasting after the
        // finger lifts.
        h *= 0.9f;		// if not interacting interia
		transform.Rotate (0, h, 0, Space.Self);		// rotate around y axis

        if (Input.touchCount == 1)		// if 1 touch
        {
            Touch touch = Input.GetTouch(0);		// save variable

            // ignore touches lower then MinY or too close to top of screen
            if (touch.position.y >= MinY && touch.position.y <= Screen.height - (Screen.height / 11))
            {
                if (touch.phase == TouchPhase.Moved)	// if moved
		        {
                    delta = touch.deltaPosition;					// movement delta

                    if (delta.y > MaxSMoveSpeed) delta.y = MaxSMoveSpeed;			// if bigger then max allowed value clamp value to max value
                    if (delta.y < -MaxSMoveSpeed) delta.y = -MaxSMoveSpeed;			// if smaller then min allowed value clamp value to min value
                    if (delta.x > MaxSMoveSpeed) delta.x = MaxSMoveSpeed;			// if bigger then max allowed value clamp value to max value
                    if (delta.x < -MaxSMoveSpeed) delta.x = -MaxSMoveSpeed;			// if smaller then min allowed value clamp value to min value

                    if (delta.x != 0)		// sign of 0 is 1, so a purely vertical swipe must not spin
                        h = h + newHorizontal * (Time.deltaTime * 100 * Mathf.Sign(delta.x));	// edit h based on to delta and input smoothing
                    // v is not accumulated; this frame's pitch comes only from this frame's delta.
                    v = verticalSpeed * delta.y;						// edit vartical to multiplied by v;

                    // Pitch turns in world space and yaw in self space, so yaw stays around the
                    // object's own up axis.
                    transform.Rotate (-v, 0, 0, Space.World);		// rotate around x axis
                    lastVerticalSign = Mathf.Sign(delta.y);			// store sign of movement for next iteration
		        }
            }
        }

        // if camera x rotation is smaller then 20
        if (transform.eulerAngles.x < 20)
        {
            // clamp it to 20
            transform.eulerAngles = new Vector3(20f, transform.rotation.eulerAngles.y, 0f);
        }
        // if camera x rotation is bigger then 88
        if (transform.eulerAngles.x > 88f)
        {
            // clamp it to 88
            transform.eulerAngles = new Vector3(88f, transform.rotation.eulerAngles.y, 0f);
        }
	}
}
