// The scene's pointer-event wiring, what an event trigger holds in the Unity scene: a finger going down on,
// dragging over and lifting from the object runs these events (the arrow buttons, the settings side window).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Host
{
	public class PointerEvents : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		public UnityEvent down = new UnityEvent(), drag = new UnityEvent(), up = new UnityEvent();

		public void OnPointerDown(PointerEventData eventData) { down.Invoke(); }
		public void OnDrag(PointerEventData eventData) { drag.Invoke(); }
		public void OnPointerUp(PointerEventData eventData) { up.Invoke(); }
	}
}
