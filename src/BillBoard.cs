/*
 * While the object is visible and the game has started, each physics step copies only the main
 * camera's yaw, so the object faces the camera and stays upright.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{
    bool rotate;

    void FixedUpdate()
    {
        if (rotate
            && GameData.instance.GameStarted)
        {
            transform.eulerAngles = new Vector3(0, GameManager.instance.mainCamera.transform.eulerAngles.y, 0);
        }
    }

    void OnBecameVisible()
    {
        rotate = true;
    }

    void OnBecameInvisible()
    {
        rotate = false;
    }
}
