/*
 * Opens and closes a window by switching its GameObject on and off. The windowOpend flag tracks
 * the state, so a repeated Open or Close does nothing, and onOpen or onClose fires once for each
 * real change.
 */
using UnityEngine;
using UnityEngine.Events;

public class StandardWindow : MonoBehaviour 
{
    public bool windowOpend;
    public bool Unlocked;

    public UnityEvent onOpen;
    public UnityEvent onClose;

    // Use this for initialization
    public virtual void Start()
    {
        // Syncs the flag with the object's starting active state, so the first Open or Close call
        // isn't skipped.
        windowOpend = gameObject.activeSelf;
    }


    private bool CheckUnlock()
    {
        return false;
    }


    public virtual void Open()
    {
        if (windowOpend)
            return;
        gameObject.SetActive(true);
        windowOpend = true;
        onOpen.Invoke();
    }

    public virtual void Close()
    {
        if (!windowOpend)
            return;
        gameObject.SetActive(false);
        windowOpend = false;
        onClose.Invoke();
    }
}
