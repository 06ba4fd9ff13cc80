using UnityEngine;
using System.Collections;

/// <summary>
/// Slides a panel horizontally between min and max on its anchoredPosition.x, by drag or by a timed
/// open/close.
/// </summary>
public class SideWindow : MonoBehaviour 
{
    public float min;
    public float max;
    public float current;
	public RectTransform myParent;
	public RectTransform hint;
	private Touch myTouch;

    public bool isOpened;
    public float moveSpeed;
    float start;
    float end;
    // sets pos of object according to finger position
    public void Dragging()
    {
        if (Input.touchCount == 1)
        {
            myTouch = Input.GetTouch(0);
            // (position.x - deltaPosition.x) - position.x equals -deltaPosition.x, so current
            // moves by this frame's finger delta: a swipe of +12 px adds 12.
            Mathf.Clamp(current -= (myTouch.position.x - myTouch.deltaPosition.x) - myTouch.position.x, min, max);
            // Only the applied position is clamped to [min, max].
            myParent.anchoredPosition = new Vector2(Mathf.Clamp(current, min, max), 0);
        }
    }

    // saves pos for start of dragging
    public void startDrag()
    {
        current = myParent.anchoredPosition.x;
        start = current;
    }

    // ends the dragging and moves UI window to the side the drag went to
    public void endDrag()
    {
        end = current;
        float calc = (end - start);
        // Scales any nonzero drag far past the range, so the clamp below snaps to min or max: a
        // drag of +0.5 gives 49999.5, which becomes max.
        calc *= 99999;
        myParent.anchoredPosition = new Vector2(Mathf.Clamp(calc, min, max), 0);
        if (calc != 0) isOpened = calc > 0;   // a click after the drag goes the other way
    }

    // auto opens specefic window
    public void AutoOpen()
    {
        // StartCoroutine fails on an inactive object, so the call is skipped then.
        if (gameObject.activeInHierarchy)
            StartCoroutine("doOpen");
    }

    // auto closes specefic window
    public void AutoClose()
    {
        if (gameObject.activeInHierarchy)
            StartCoroutine("doClose");
    }

    // when active window is clicked
    public void WindowClick()
    {
        if (isOpened)
        {
            if (gameObject.activeInHierarchy)
                StartCoroutine("doClose");
        }
        else
        {
            if (gameObject.activeInHierarchy)
                StartCoroutine("doOpen");
        }
    }

    // opens righthand window to open position
    IEnumerator doOpen()
    {
        // Steps toward max each frame. If isOpened is already true, it skips the loop and only
        // resets the hint and flag.
        while (myParent.anchoredPosition.x < max && isOpened == false)
        {
            float newX = myParent.anchoredPosition.x + (moveSpeed * Time.deltaTime);
            myParent.anchoredPosition = new Vector2(Mathf.Clamp(newX, min, max), 0);
            // Waits one frame between steps.
            yield return 1;
        }
        // The hint's rotation shows the state: 0 when open, 180 when closed.
        hint.eulerAngles = new Vector3(0, 0, 0);
        isOpened = true;
        yield return null;
    }

    // closes righthand window to close position
    IEnumerator doClose()
    {
        while (myParent.anchoredPosition.x > min && isOpened == true)
        {
            float newX = myParent.anchoredPosition.x - (moveSpeed * Time.deltaTime);
            myParent.anchoredPosition = new Vector2(Mathf.Clamp(newX, min, max), 0);
            yield return 1;
        }
        hint.eulerAngles = new Vector3(0, 0, 180);
        isOpened = false;
        yield return null;
    }
}
