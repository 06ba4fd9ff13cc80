/*
 * Runs one trucker's timed job on the device clock. EndJob records start and end as day-of-year
 * plus seconds since midnight, puts the avatar on the job map, saves, and schedules preEndingCall
 * after the job's duration. For a restored job, GetChecked ends it or reschedules it through
 * ContinueJob. preEndingCall shows the result popup and pauses time. EndingCall, on confirmation,
 * applies the job, frees the truck, offers new jobs, resumes time, saves and destroys itself with
 * its avatar and popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class JobFunctions : MonoBehaviour {
    /// <summary>
    /// startDay and endDay are DateTime day-of-year values; startTime and endTime are seconds since
    /// midnight.
    /// </summary>
    public int startDay;
    public int startTime;
    public int endDay;
    public int endTime;
    RectTransform MapContainer;

    public RectTransform myAvatar;
    public RectTransform popUp;
    public Text truckerName;
    public int truckerIndex;
    public Text xpBonus;
    public Text moneyBonus;
    public Text xpReward;
    public Text moneyReward;
    public GameObject lvlUp;
    public TruckerData myTruckData;
    public TruckerSlot mySlot;
    public JobData myJob;

    public IEnumerator EndJob(JobData newJob) {
        Debug.Log("THIS IS THE END");
        myJob = newJob;

        myTruckData = myJob.myTrucker;
        mySlot = myTruckData.mySlot;
        startDay = DateTime.Now.DayOfYear;
        startTime = DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second;
        // Starting at 23:00 (82800) with timeAmount 7200 gives floor(90000 / 86400) = 1, so endDay
        // is tomorrow and endTime is 90000.
        endDay = DateTime.Now.DayOfYear + Mathf.FloorToInt((myJob.timeAmount + startTime) / 86400f);
        endTime = startTime + (int)myJob.timeAmount;
        myJob.timeEnd = endTime;
        SetAvatar();
        JobManager.instance.Save();
        EmployeeManager.instance.Save();
        // Wait in seconds between start and end; endTime already runs past 86400 across midnight.
        float waitFor = endTime - startTime;
        Debug.Log(waitFor);
        yield return 0;
        // Invoke counts scaled time, so the countdown stalls whenever Time.timeScale is 0.
        Invoke("preEndingCall", waitFor);
    }
    /// <summary>
    /// Reschedules the end call for a job restored from a save, from the time left until endTime,
    /// which counts from startDay's midnight.
    /// </summary>
    public IEnumerator ContinueJob() {
        // Same day, endTime 50000, now 40000: the job ends in 10000 seconds.
        float total = ((startDay - DateTime.Now.DayOfYear) * 86400) + (endTime - (DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second));
        Debug.Log("total" + total);
        Invoke("preEndingCall", total);
        yield return 0;
    }
    public void SetAvatar() {
        MapContainer = JobManager.instance.MapContainer;
        myAvatar.SetParent(MapContainer,false);
        ShowJobProgress();
    }
    /// <summary>
    /// The job ends at once if the current seconds since midnight have reached endTime; otherwise
    /// it is rescheduled through ContinueJob.
    /// </summary>
    public void GetChecked() {
        int currTime = DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second;
        if (Mathf.Abs(DateTime.Now.DayOfYear - endDay) < 0) {
            Debug.Log(Mathf.Abs(DateTime.Now.DayOfYear - endDay));
            preEndingCall();
        }
        else if (Mathf.Abs(DateTime.Now.DayOfYear - endDay) >= 0 && currTime >= endTime) {
            preEndingCall();
        }
        else {
            StartCoroutine("ContinueJob");
        }
    }

    /// <summary>
    /// Only shows the result and pauses the game; rewards are applied in EndingCall.
    /// </summary>
    void preEndingCall() {
        if (popUp) {
            popUp.SetParent(UIManager.instance.PopupParent, false);
        }
        popUp.anchoredPosition = UIManager.instance.PopupParent.anchoredPosition;
        popUp.gameObject.SetActive(true);
        Time.timeScale = 0;
        truckerName.text = myTruckData.humanName;
        moneyReward.text = myJob.moneyAmount.ToString();
        xpReward.text = myJob.xpAmount.ToString();

        // Counts the thresholds 700 * 1.2^n that the combined XP passes. For myXP 500 plus 400:
        // 900 > 700, then 900 > 840, then 900 < 1008, so newLvl is 2.
        int newLvl = 0;
        for (int i = 0; i <= newLvl; i++) {
            if (myTruckData.myXP + myJob.xpAmount > (Mathf.Pow(1.2f, newLvl) * 700)) {
                newLvl++;
            }
        }
        // Only shows the level-up marker; no trucker data changes here.
        if (newLvl > myTruckData.myLevel) {
            lvlUp.SetActive(true);
        }
    }
    public void updateTime() {
        if (mySlot.gameObject.activeInHierarchy) {
            mySlot.StartCoroutine("UpdateTimeLeft", myJob);
        }
    }
    /// <summary>
    /// ProcessJob runs before SetData so the slot shows the updated trucker. The job leaves
    /// jobExecutions before both saves. Destroy takes effect after the frame, so the lines after
    /// each Destroy still run.
    /// </summary>
    public void EndingCall() {
        myTruckData.ProcessJob(myJob);
        mySlot.SetData(myTruckData);
        JobManager.instance.StartCoroutine(JobManager.instance.GiveThreeJobs(myTruckData));
        mySlot.AssignJobRect.GetComponent<Button>().interactable = true;
        mySlot.AssignTruckRect.gameObject.SetActive(true);
        // Undoes the pause set in preEndingCall.
        Time.timeScale = 1;
        Debug.Log(myTruckData.truckIndex);
        updateTime();
        EmployeeManager.instance.SetAvailable(myTruckData.truckIndex);
        JobManager.instance.jobExecutions.Remove(this);
        Destroy(myAvatar.gameObject);
        Destroy(popUp.gameObject);
        JobManager.instance.Save();
        EmployeeManager.instance.Save();
        Destroy(gameObject);
    }
    /// <summary>
    /// Places the avatar along the route in proportion to the time passed since startTime on
    /// startDay.
    /// </summary>
    public void ShowJobProgress() {
        if (myAvatar == null) {return;}
        int currTime = DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second;
        float tLength = (int)myJob.myRoute.totalLength;
        // Percent of the job done per second. With timeAmount 3600, after 1800 seconds increment
        // is 50 and newLength is half of totalLength.
        float perSecond = 100 / myJob.timeAmount;
        float increment = (((DateTime.Now.DayOfYear - startDay) * 86400 + currTime - startTime) * perSecond);
        float roadPercent, newLength = tLength * (increment / 100f);
        float nodeLength = 0;
        // Adds up road lengths to find the road holding newLength. Road i runs from locA's node
        // (first road) or routeNode[i-1] to routeNode[i]. Once newLength reaches the full length,
        // no road matches and the avatar stays put.
        for (int i = 0; i < myJob.myRoute.routeRoad.Count; i++) {
            nodeLength += myJob.myRoute.routeRoad[i].Length;
            if (newLength < nodeLength) {
                // Position along this road, from 0 to 100.
                roadPercent = (newLength - (nodeLength - myJob.myRoute.routeRoad[i].Length)) * (100 / myJob.myRoute.routeRoad[i].Length);
                MapNode A = null;
                MapNode B = null;
                if(i==0){
                    A = myJob.locA.myNode;
                }else{
                    A = myJob.myRoute.routeNode[i-1];
                }
                B = myJob.myRoute.routeNode[i];
                Vector2 lerp = Vector2.Lerp(A.GetComponent<RectTransform>().position, B.GetComponent<RectTransform>().position, roadPercent / 100f);
                myAvatar.anchoredPosition = lerp;
                myAvatar.transform.position = lerp;
                break;
            }
        }
    }
    /// <summary>
    /// Updates the position first; true opens the inspector and tints the avatar, false sets it
    /// back to white.
    /// </summary>
    public void HighlightProgress(bool highlight = true) {
            ShowJobProgress();
        if (myAvatar) {
            if (highlight) {
                MapManager.instance.mapInspector.SetTruckerJobInspector(myJob, myTruckData);
                myAvatar.GetComponent<Image>().color = JobManager.instance.selectedColor;
            }
            else {
                myAvatar.GetComponent<Image>().color = Color.white;
            }
        }
    }
    /// <summary>
    /// Switches to the empire employees window; if a drive is running, it pauses and mutes it.
    /// </summary>
    public void AssignNewMission() {
        MenuManager.instance.SetEmpire(true);
        UIManager.instance.CloseAll();
        UIManager.instance.OpenSpecific(UIManager.instance.EmployeesWindow);
        TopBar.instance.gameObject.SetActive(true);
        TopBar.instance.EmpireBtn.gameObject.SetActive (false);
        TopBar.instance.TruckgameBtn.gameObject.SetActive (true);
        if (GameData.instance.GameStarted) {
            Time.timeScale = 0;
            GameManager.instance.Mute(true);
        }

    }


}
