using System.Collections;
using UnityEngine;

/// <summary>
/// Opens a level crossing barrier gate when the bus hits its trigger volume.
/// </summary>
public class GateOpener : MonoBehaviour
{
    /// <summary>
    /// The gate which will be open and close. Make sure to set the pivot
    /// point.
    /// </summary>
    public Transform gate;

    /// <summary>
    /// If true the gate is still opening or closing.
    /// </summary>
    private bool gateBussy;

    /// <summary>
    /// If true the gate has opened.
    /// </summary>
    private bool gateOpened;

    /// <summary>
    /// If true the bus is inside the trigger volume.
    /// </summary>
    private bool busInside;

    /// <summary>
    /// The direction of the object's lift. Use to negate.
    /// </summary>
    public float direction = 1;
    
    /// <summary>
    /// Start is called on the frame when a script is enabled just before 
    /// any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        gateBussy = false;
        gateOpened = false;

        if(gate == null)
        {
            Debug.LogError("Gate could not be found");
            // Disabling the component stops it from moving a null gate. Trigger callbacks still
            // run on a disabled script, however.
            this.enabled = false;
        }
    }

    /// <summary>
    /// Hiding the road block stops a running open or close, so it starts again when shown.
    /// </summary>
    void OnEnable()
    {
        if (gateBussy) StartCoroutine(gateOpened ? "GateClosing" : "GateOpening");
    }

    /// <summary>
    /// OnTrigger Enter event does not support failsafe so use OnTriggerStay.
    /// </summary>
    /// <param name="collision"></param>
    private void OnTriggerEnter(Collider collision) 
    {
        // Enter the coroutine on the first frame the be enteres the trigger volume
        if (collision.tag == "BusTrigger") busInside = true;
        if (collision.tag == "BusTrigger" && !gateBussy && !gateOpened)
        {
            gateBussy = true;
            StartCoroutine("GateOpening");
        }
    }

    /// <summary>
    /// Event called when the object is still inside the trigger volume.
    /// </summary>
    /// <param name="collision"></param>
    void OnTriggerStay(Collider collision)
    {        
        // If the bus is still in the trigger volume (OnTriggerEnter failsafe)
        if (collision.tag == "BusTrigger") busInside = true;
        if (collision.tag == "BusTrigger" && !gateBussy && !gateOpened)
        {
            gateBussy = true;
            StartCoroutine("GateOpening");
        }               
    }

    /// <summary>
    /// Event called when the object leaves the trigger volume.
    /// </summary>
    /// <param name="collision"></param>
    void OnTriggerExit(Collider collision)
    {
        // When the bus leaves the trigger volume; while the gate is still opening, GateOpening
        // closes it once open
        if (collision.tag == "BusTrigger") busInside = false;
        if (collision.tag == "BusTrigger" && !gateBussy && gateOpened)
        {
            gateBussy = true;
            StartCoroutine("GateClosing");
        }
    }

    IEnumerator GateOpening()
    {
        // The phase runs from about 1.67 to 4.67 rad, about pi/2 + 0.1 to 3pi/2 + 0.1, taking
        // roughly 2 s at 1.5 rad/s. sin goes from near 1 to near -1, so the z angle goes from
        // about 0° to about -90°, scaled by 45 and shifted by -45; direction -1 turns it to +90°.
        float value = 1.6666f;
        
        while (value < 4.666f)
        {
            value += Time.deltaTime * 1.5f;
            gate.eulerAngles = new Vector3(gate.eulerAngles.x, gate.eulerAngles.y, (Mathf.Sin(value) * 45 - 45) * direction);
            yield return null;
        }
        
        gateOpened = true;
        gateBussy = false;
        // The bus left while the gate was still opening, so close it now
        if (!busInside)
        {
            gateBussy = true;
            StartCoroutine("GateClosing");
        }
    }

    IEnumerator GateClosing()
    {
        float value = 4.6666f;

        while (value > 1.666f)
        {
            value -= Time.deltaTime * 1.5f;
            gate.eulerAngles = new Vector3(gate.eulerAngles.x, gate.eulerAngles.y, (Mathf.Sin(value) * 45 - 45) * direction);
            yield return null;
        }
        
        gateOpened = false;
        gateBussy = false;
    }
}
