/*
 * Flashes the Image on this GameObject between colorOn and colorOff: Play arms a blinkDelay
 * countdown, Update decrements it each frame and swaps the color whenever it reaches zero, and
 * Stop halts the blinking and shows colorOff.
 */
using UnityEngine;
using UnityEngine.UI;

public class Blinking : MonoBehaviour {

    public Color colorOn;
    public Color colorOff;
    public float blinkDelay;

    public bool isplaying { get; private set; }

    private Image image;
    private float blinktime;
    private bool blinkOn;

    public void Play()
    {
        // Resets the countdown only on a fresh start, so calling Play again while already blinking
        // doesn't postpone the next toggle.
        if (!isplaying)
            blinktime = blinkDelay;

        isplaying = true;
    }
    public void Stop()
    {
        isplaying = false;
        blinktime = blinkDelay;
        blinkOn = false;
        if(image != null)
            image.color = colorOff;
    }

	void Awake () {
        image = GetComponent<Image>();
	}
	
	void Update () {
        if (image != null)
        {
            if (isplaying)
            {
                blinktime -= Time.deltaTime;
                if (blinktime <= 0 && !blinkOn)
                {
                    blinkOn = true;
                    blinktime = blinkDelay;
                    image.color = colorOn;
                }
                else if (blinktime <= 0)
                {
                    blinkOn = false;
                    blinktime = blinkDelay;
                    image.color = colorOff;
                }
            }
        }
	}
}
