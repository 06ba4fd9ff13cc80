/*
 * Scales a UI rect from its starting size in proportion to the camera's orthographic size, and
 * scales again whenever that size changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class SelectableButton : UIBehaviour{
    public Camera myCamera;
    Vector2 normSize;
    public Vector2 scalingFactor;
    RectTransform myRect;
    float lastCamSize;

    void Start(){
        myRect = GetComponent<RectTransform>();
        normSize = new Vector2 (myRect.sizeDelta.x,myRect.sizeDelta.y);
        ScaleOnCamera();
    }
    public void ScaleOnCamera(){
        lastCamSize = myCamera.orthographicSize;
        Debug.Log(myCamera.aspect);
            float sizeY = myCamera.orthographicSize*2;
            float sizeX = myCamera.orthographicSize*2;

            // Orthographic size 100 gives 200 * 0.005 = 1, so with scalingFactor 1 the rect keeps
            // its start size; size 50 halves it.
            sizeY = normSize.y * (sizeY*0.005f*scalingFactor.y);
            sizeX = normSize.x * (sizeX*0.005f*scalingFactor.x);
            myRect.sizeDelta = new Vector2(sizeX,sizeY);
    }

    public virtual void Update () {
        if(myCamera.orthographicSize != lastCamSize){
            ScaleOnCamera();
        }
    }
}
