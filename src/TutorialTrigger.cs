/*
 * A trigger zone that advances the tutorial. With requiresHelpers, each entry counts up to
 * maxHelpers (2), and the zone counts as reached only when the count hits 2. Any exit counts down
 * and clears inZone. FixedUpdate then waits for a speed below 5 (no wait without helpers) and
 * calls ShowNextTutorial once. OnEnable resets the count and inZone.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialTrigger : MonoBehaviour
{
    int ParkingHelperCounter = 0;

    bool inZone = false;

    int maxHelpers = 2;

    public bool requiresHelpers = true;

    void OnEnable()
    {
        inZone = false;

        ParkingHelperCounter = 0;

    }

    void FixedUpdate()
    {
        if (inZone)
        {
            if (!requiresHelpers || GameData.instance.Speed < 5f)
            {
                inZone = false;

                TutorialManager.instance.ShowNextTutorial();

            }


        }
    }

    void OnTriggerEnter()
    {
		if (requiresHelpers)
        {
            // The clamp keeps extra entries from pushing the count past 2. For example, three
            // entries still give 2.
            ParkingHelperCounter = Mathf.Clamp(ParkingHelperCounter + 1, 0, maxHelpers);
            if (ParkingHelperCounter == maxHelpers)
            {
                inZone = true;
            }
        }
		else 	{		
			inZone = true;
		}
    }

    void OnTriggerExit()
    {
        ParkingHelperCounter = Mathf.Clamp(ParkingHelperCounter - 1, 0, maxHelpers);

        inZone = false;
       
    }

}
