using UnityEngine;

/// <summary>
/// Script which is for determining when a traffic light has been run. 
/// </summary>
public class TrafficLightTrigger : MonoBehaviour
{
    GameObject busTrigger;

    /// <summary>
    /// Raises the trigger enter event.
    /// </summary>
    /// <param name="other">Other.</param>
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "BusTrigger")
        {
            // dot<0 means going towards red light from other side, 
            // this is not supposed to count
            Vector3 busHeading = other.gameObject.GetComponentInParent<Rigidbody>().velocity;
            busHeading.y = 0;
            Vector3 lightForward = transform.forward;
            lightForward.y = 0;
            busHeading.Normalize();
            float dot = Vector3.Dot(busHeading, lightForward);

            if (dot > 0)
            {
                // The second test is the first one negated. Both pass exactly when the bus's
                // forward axis points along the light's forward axis.
                if (Vector3.Dot(other.transform.rotation * Vector3.forward, transform.rotation * Vector3.forward) > 0
                    && Vector3.Dot(other.transform.rotation * -Vector3.forward, transform.rotation * Vector3.forward) < 0)
                {
                    DrivingThroughRedLight();

                    BusPlayer bus = other.gameObject.GetComponentInParent<BusPlayer>();
                    bus.SetEmotion(Passengers.Emotion.Shocked);
                }
            }
        }
    }

    void DrivingThroughRedLight()
    {
        if (GameData.instance != null)
        {
            // Only running the light above the limit logs a fine. The passenger shock is set
            // regardless, and curBlock is not null-checked here.
            if (GameData.instance.GetSpeed() > GameData.instance.curBlock.SpeedLimit)
            {
                Debug.Log("Pay fine: $");
            }
        }
    }
}
