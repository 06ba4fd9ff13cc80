/*
 * Turns dragging on a UI panel into a spin of the target objects about their own Y axis, which
 * keeps going and slows down after release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraTouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
    public GameObject[] Targets;
    public float Drag = 0.98f, Multiplier = 1;
    Vector2 origin, force;
    bool isDragging;
    public void OnDrag(PointerEventData eventData)
    {
        // Drag movement adds to force, scaled by frame time and Multiplier.
        force += eventData.delta * Time.deltaTime * Multiplier;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        origin = eventData.position;
        isDragging = true;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        isDragging = false;
    }
    void Update()
    {
        // Each frame force shrinks by Drag, so 0.98 keeps 98%: a force.x of 10 turns the targets
        // 9.8 degrees this frame and then fades toward zero.
        force = force * Drag;
        foreach(GameObject target in Targets)
        target.transform.Rotate(0, -force.x, 0, Space.Self);
    }
}
