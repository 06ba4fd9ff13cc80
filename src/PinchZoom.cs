/*
 * A two-finger pinch changes the orthographic camera's size between minZoom and maxZoom, starting
 * fully out at maxZoom. After each change, holdLocation is resized to the camera's visible area.
 */
using UnityEngine;
using UnityEngine.UI;

public class PinchZoom : MonoBehaviour{

    public Camera myCamera;
    float curZoom;
    public float minZoom;
    public float maxZoom;
    public float zoomSpeed;
    public RectTransform holdLocation;

    void Start () {
        curZoom = maxZoom;
        myCamera.orthographicSize = curZoom;
        SetUISize();
    }
    
    void Update () {
        if(Input.touchCount==2){
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Positive when the fingers close in, which grows the size and zooms out.
            float deltaMagnitudeDif = prevTouchDeltaMag - touchDeltaMag;

                if(deltaMagnitudeDif!=0){
                curZoom = Mathf.Clamp((curZoom += deltaMagnitudeDif*zoomSpeed*Time.deltaTime),minZoom,maxZoom);
                myCamera.orthographicSize = curZoom;
                SetUISize();
            }
        }
	}
    void SetUISize(){
        // orthographicSize is half the view height: size 5 with aspect 1.6 gives 16 by 10.
        float sizeY = myCamera.orthographicSize * 2.0f;
        float sizeX = sizeY * myCamera.aspect;
        holdLocation.sizeDelta = new Vector2(sizeX,sizeY);
    }
}
