/*
 * One entry in the job list. SetValues fills the labels from a JobData and links that data back to
 * this slot. AssignTrucker starts the job through JobManager and advances the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

public class JobSlot : MonoBehaviour {
    public Text titleLoc;
    public Text distanceLoc;
    public Text timeLoc;
    public Text locALoc;
    public Text locBLoc;
    public Text XPLoc;
    public Text moneyLoc;
    public Button assignJobLoc;
    public RectTransform popUp;

    JobData myData;

    public void SetValues(JobData jobdata) {
        myData = jobdata;
        titleLoc.text = myData.missionName;
        distanceLoc.text = myData.distanceAmount.ToString();
        if (timeLoc) {
            // timeAmount is in seconds and shown as H:MM:SS; 3725 becomes 1:02:05.
            timeLoc.text = string.Format("{0:0}:{1:00}:{2:00}", Mathf.Floor(myData.timeAmount / 3600f), Mathf.Floor(((myData.timeAmount % 3600f)) / 60f), Mathf.Floor(((myData.timeAmount % 3600f) % 60f)));
        }
        locALoc.text = myData.AlocationName;
        locBLoc.text = myData.BlocationName;
        XPLoc.text = myData.xpAmount.ToString();
        moneyLoc.text = myData.moneyAmount.ToString();
        if (assignJobLoc) {
            assignJobLoc.interactable = true;
        }
        myData.SetSlot(this);
    }
    /// <summary>
    /// Moves the popup under the shared popup parent before showing it.
    /// </summary>
    public void setPopUp() {
        if (popUp) {
            popUp.SetParent(UIManager.instance.PopupParent,false);
        }
        popUp.gameObject.SetActive(true);
    }
    public void AssignTrucker() {
        JobManager.instance.StartJob(myData);
        TutorialManager.instance.SendOnMission();
    }
}
