using UnityEngine;
using UnityEngine.EventSystems;
public class SelectableButton : UIBehaviour{
    public Camera myCamera;
    Vector2 normSize;
    public Vector2 scalingFactor;
    RectTransform myRect;
    float camDeltaSize;

    void Start(){
        myRect = GetComponent<RectTransform>();
        normSize = new Vector2 (myRect.sizeDelta.x,myRect.sizeDelta.y);
        ScaleOnCamera();
    }
    /// <summary>
    /// Scales the rect with camera size; at orthographicSize 100 with scalingFactor 1 the rect
    /// stays at its original size (200 * 0.005 = 1).
    /// </summary>
    public void ScaleOnCamera(){
        camDeltaSize = myCamera.orthographicSize;
        Debug.Log(myCamera.aspect);
            float unsizeY = myCamera.orthographicSize*2;
            // Both axes use the camera height, so the aspect ratio does not change the scale.
            float unsizeX = myCamera.orthographicSize*2;

            unsizeY = normSize.y * (unsizeY*0.005f*scalingFactor.y);
            unsizeX = normSize.x * (unsizeX*0.005f*scalingFactor.x);
            myRect.sizeDelta = new Vector2(unsizeX,unsizeY);
    }

    /// <summary>
    /// Rescales only when the camera size has changed since the last scaling.
    /// </summary>
    public virtual void Update () {
        if(myCamera.orthographicSize != camDeltaSize){
            ScaleOnCamera();
        }
    }
}
