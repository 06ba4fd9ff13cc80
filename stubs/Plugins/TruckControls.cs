// Stand-in for the TruckControls vehicle package (not on this machine): the truck's sound
// component and the follow camera.
using UnityEngine;

namespace TruckControls
{
    /// <summary>The vehicle's engine sound; the game only switches it off on previews.</summary>
    public class SoundController : MonoBehaviour
    {
    }

    /// <summary>Keeps `mycamera` behind and above `target`, turned by yawAngle and tilted by
    /// pitchAngle, following the target's heading and height with damping.</summary>
    public class CarCameras : MonoBehaviour
    {
        public Transform target;
        public Camera mycamera;
        public float distance = 10f;
        public float height = 5f;
        public float yawAngle;
        public float pitchAngle;
        public float rotationDamping = 3f;
        public float heightDamping = 2f;

        void LateUpdate()
        {
            if (target == null || mycamera == null) return;
            Transform cam = mycamera.transform;
            float dt = Time.deltaTime;

            float yaw = Mathf.LerpAngle(cam.eulerAngles.y, target.eulerAngles.y + yawAngle, rotationDamping * dt);
            Vector3 back = Quaternion.Euler(pitchAngle, yaw, 0f) * Vector3.forward * -distance;
            float y = Mathf.Lerp(cam.position.y, target.position.y + height + back.y, heightDamping * dt);

            Vector3 pos = target.position + back;
            pos.y = y;
            cam.position = pos;
            cam.LookAt(target);
        }
    }
}
