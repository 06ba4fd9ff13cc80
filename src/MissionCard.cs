/*
 * Displays one mission in the selection lists. MissionScreen calls SetMission to fill the route,
 * title image and distance, and toggles the lock, selection and class-B overlays. curMission is
 * kept so SelectMission(int) can read back the card's mission.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionCard : MonoBehaviour
{
    public Image MissionTitleImage;
    public Image MissionImage;
    public Text Destination;
    public Text Distance;
    public Text Description;
    public GameObject BClassIcon;
    public GameObject Selected;
    public GameObject Locked;

    public MissionManager.Mission curMission;

    public void SetMission(MissionManager.Mission mission)
    {
        curMission = mission;
        Destination.text = curMission.startLocation.gameObject.name + " - " + curMission.endLocation.gameObject.name;
        if (MissionTitleImage != null)
            MissionTitleImage.sprite = MissionScreen.instance.CategorySprites[(int)mission.curCategory];
        // Divides by Database.distanceHudOffset and rounds; e.g. 12600 with a factor of 1000 shows
        // 13 Kilometer.
        Distance.text = Mathf.Round(mission.Distance / Database.instance.distanceHudOffset) + " Kilometer";
    }

    public void DisableBClassIcon()
    {
        if (BClassIcon != null)
            BClassIcon.SetActive(false);
    }

    public void SetLocked(bool state)
    {
        Locked.SetActive(state);
    }

    public void SetSelected(bool state)
    {
        Selected.SetActive(state);
    }
}
