/*
 * Runs two step-driven tutorials: a bus tutorial indexed by tutState over TutorialWindows, and an
 * empire tutorial indexed by EmpiretutState over EmpireTutorial. Opening a step fades its window
 * in through FadeManager, as a crossfade when a close-and-next call set closeCurWindow. It then
 * applies that step's world changes, such as pausing with timeScale 0, toggling triggers and bus
 * stops, or turning the GPS on. The close methods fade out and advance the index. The
 * close-and-next methods advance the index and open the next step at once. All of them do nothing
 * during a fade. Update watches the bus at step 5.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Set only by Init, not in Awake, so other scripts can use it only after Init has run.
    /// </summary>
    public static TutorialManager instance;

    public List<GameObject> TutorialWindows = new List<GameObject>(); 

    public List<GameObject> EmpireTutorial = new List<GameObject>();

    bool isActive = false;

    GameObject curTutorialWindow;

    int EmpiretutState = 0;

    int tutState = 0;

    /// <summary>
    /// True only between a close-and-next call and the next window opening, so that opening
    /// crossfades from the old window.
    /// </summary>
    bool closeCurWindow; 

 



    [Header("World stuff")]
    public GameObject TutorialWorld;
    public Transform PlayerSpawn;
    public RoadBlock StartBlock;
    public RoadBlock EndBlock;

    [Header("Locations")]
    public Transform LearnParkLocation;
    public Transform CargoSpawnLocation;
    public Transform CargoDropLocation;

    public GameObject ParkingTrigger;
    public GameObject CargoTrigger;
    public GameObject FuelTrigger;
    public GameObject DropInstructionTrigger;

    [Header("Interface stuff")]
    public GameObject GPSMap;
    public GameObject Viewports;
    public GameObject TimeWindow;
    public GameObject Stats;

    [Header("Bus Game")]
    public BusStopTutorial busStopStart;
    public BusStopTutorial BusStopEnd;

    public GameObject roadBlocking;

    public GameObject finishTrigger;

    public GameObject closeDoorWindow;

    /// <summary>
    /// Restarted at step 4. At step 5 it grows only while every passenger is aboard.
    /// </summary>
    float timer;

    void Awake()
    {
        // Awake already uses GameData, GPS and the scene references through ResetTutorial, so
        // those must exist by then.
        ResetTutorial();
    }

    public void Init()
    {
        
        instance = this;

        gameObject.SetActive(true);

        ResetUI(); 
    }

    public void ResetTutorial()
    {
        GameData.instance.IsTutorial = false;

        GPS.instance.ResetGPS();
       
        TutorialWorld.SetActive(false);
        busStopStart.gameObject.SetActive(false);
        ParkingTrigger.SetActive(false);
        CargoTrigger.SetActive(false);
        FuelTrigger.SetActive(false);
        DropInstructionTrigger.SetActive(false);
        finishTrigger.SetActive(false);

        closeDoorWindow.SetActive(false);

        ResetUI();
    }

    public void ResetUI()
    {
        foreach (GameObject go in TutorialWindows)
        {
            if (go != null)
            {  go.SetActive(false); }
        }

        foreach (GameObject go2 in EmpireTutorial)
        {
            if (go2 != null)
            {
                go2.SetActive(false);
            } 
        }

       
    }

    public void StartTutorial()
    {
        Debug.Log("StartTutorial");
        // Every start begins from the first window.
        tutState = 0;
        
        
        isActive = true;

        if (TutorialWindows != null)
        {
            foreach (GameObject go in TutorialWindows)
            {
                if(go != null)
                go.SetActive(false);
            }
        }

        if(GPSMap != null)
            GPSMap.SetActive(false);

        if (Viewports != null)
            Viewports.SetActive(false);

        if (TimeWindow != null)
            TimeWindow.SetActive(false);

        if (Stats != null)
            Stats.SetActive(false);

        ShowNextTutorial();


        AnalyticsManager.instance.CreateEvent("Tutorial", "Start");
        
    }

    public void StartEmpireTutorial()
    {
        // A value of 1 marks the empire tutorial as done, and then it never reopens.
        if(Account.instance.EmpireTutorialCompleted == 1)
        {
            return;
        }
     
        Debug.Log("StartEmpireTutorial");

        EmpireManager.instance.removeHeadquarters();

        EmpiretutState = 0;
        foreach (GameObject go in EmpireTutorial)
        {
            go.SetActive(false);
        }

        showNextEmpireTut();
    }

    public void QuitTutorial()
    {
        Debug.Log("QuitTutorial");
        // Stops any pending delayed CloseAndNext so it cannot reopen a window after quitting.
        CancelInvoke("CloseAndNext");

        foreach (GameObject go in TutorialWindows)
        {
                go.SetActive(false);
        }
        // A window that paused the game is gone, so the game runs again.
        Time.timeScale = 1f;
    }

    public void ShowNextTutorial()
    {
        ResetUI();

        // tutState must be a valid index. A null entry shows nothing and leaves the state
        // unchanged.
        if (TutorialWindows[tutState] != null)
        {
            OpenTutorialWindow(TutorialWindows[tutState]);
        }
    }
    public void showNextEmpireTut()
    {
        ResetUI();

        OpenEmpireTutorial(EmpireTutorial[EmpiretutState]);

    }

    public int GetTutState()
    {
        return tutState;
    }

    void OpenTutorialWindow(GameObject tut)
    {
        // During a fade the current window is hidden at once and only the new one fades in.
        if (FadeManager.instance.inTransition)
        {
            curTutorialWindow.SetActive(false);

            FadeManager.instance.DoFade(null, tut.GetComponent<CanvasGroup>());

        }
        else if (closeCurWindow)
        {
            
            FadeManager.instance.DoFade(curTutorialWindow.GetComponent<CanvasGroup>(), tut.GetComponent<CanvasGroup>());

        }
        else
        {
            
            FadeManager.instance.DoFade(null, tut.GetComponent<CanvasGroup>());
        }

        curTutorialWindow = tut;

        closeCurWindow = false;

        // Actions per step. Steps 3, 6, 12 and values above 13 only show their window.
        switch (tutState)
        {
            case 0: //close road blocking
                roadBlocking.SetActive(true);
                break;
            case 1:

              
                busStopStart.gameObject.SetActive(true);
                // Clearing isTriggered lets the stop fire again at this step.
                busStopStart.isTriggered = false;

                SetTutorial();
                break;
            case 2:
                busStopStart.gameObject.SetActive(true);

                busStopStart.isTriggered = false;

                // Pauses the game while the window is shown. CloseTutorialWindow sets timeScale
                // back to 1.
                Time.timeScale = 0f;
                break;
            case 4:
                Viewports.SetActive(true);

                // Gives step 5 a fresh count for its 2-second wait.
                timer = 0f;
				break;
            case 5:
                break;
            case 7:
                Time.timeScale = 0f;

                InterfaceManager.instance.HideBusDoorButton();

                busStopStart.gameObject.SetActive(false);

                GameData.instance.curPlayer.GetComponent<Rigidbody>().isKinematic = false;

                GPSMap.SetActive(true);

                GPS.instance.gpsEnabled = true;

                // Points the GPS route from StartBlock to EndBlock and opens the road with the
                // fuel trigger.
                GameData.instance.UpdateGPSBlocks(StartBlock, EndBlock);

                roadBlocking.SetActive(false);

                FuelTrigger.SetActive(true);

                break;
            case 8:
                Time.timeScale = 0f;

                FuelTrigger.SetActive(false);

                finishTrigger.SetActive(true);

                BusStopEnd.gameObject.SetActive(true);
                break;
            case 9:
                Time.timeScale = 0f;

                finishTrigger.SetActive(false);

                BusStopEnd.gameObject.SetActive(true);

               

                break;
            case 10:
                Time.timeScale = 0f;

                break;
            case 11:
                Time.timeScale = 0f;

                break;
            case 13:
                Time.timeScale = 0f;
                break;
        }

    }

    public void CloseTutorialWindow()
    {
        if (FadeManager.instance.inTransition)
            return;

        FadeManager.instance.DoFade(curTutorialWindow.GetComponent<CanvasGroup>(), null);
        // This only advances the index. The next window opens when a trigger, HookTrailer or
        // Update calls for it.
        tutState++;
        Time.timeScale = 1f;

     

        closeCurWindow = false;
   
    }

    public void CloseEmpireWindow()
    {
        if (FadeManager.instance.inTransition)
            return;

        FadeManager.instance.DoFade(curTutorialWindow.GetComponent<CanvasGroup>(), null);
        // This only advances the index. HireATrucker, SendOnMission or a close-and-next call opens
        // the next window.
        EmpiretutState++;


        closeCurWindow = false;
      
    }

    public void CloseAndNext()
    {
        if (FadeManager.instance.inTransition)
            return;

        // Advances first, so ShowNextTutorial opens the following window and crossfades from the
        // current one.
        tutState++;
        
        closeCurWindow = true;

        ShowNextTutorial();
		
    }

    public void EmpireCloseAndNext()
    {
        if (FadeManager.instance.inTransition)
            return;

        EmpiretutState++;

        closeCurWindow = true;

        showNextEmpireTut();

    }

    void OpenEmpireTutorial(GameObject tut)
    {
        if (FadeManager.instance.inTransition)
        {
            curTutorialWindow.SetActive(false);

            FadeManager.instance.DoFade(null, tut.GetComponent<CanvasGroup>());

        }
        else if (closeCurWindow)
        {

            FadeManager.instance.DoFade(curTutorialWindow.GetComponent<CanvasGroup>(), tut.GetComponent<CanvasGroup>());

        }
        else
        {

            FadeManager.instance.DoFade(null, tut.GetComponent<CanvasGroup>());
        }
        // The empire button stays hidden while any empire step is showing.
        TopBar.instance.EmpireBtn.gameObject.SetActive(false);
        curTutorialWindow = tut;

        closeCurWindow = false;

        switch (EmpiretutState)
        {
            case 0:
                break;
            case 1:
                // The back button stays disabled from this step until step 7 enables it again.
                TopBar.instance.BackBtn.interactable = false;
                UIManager.instance.CloseAll();
                UIManager.instance.OpenSpecific(MapManager.instance.myWindow);
                break;
            case 2:
                
                break;
            case 3:
                UIManager.instance.CloseAll();
                UIManager.instance.OpenSpecific (UIManager.instance.allMainWindows[2]);
                break;
            case 4:
                EmployeeManager.instance.AddEployeeSlots();
                break;
            case 5:
                
                break;
            case 6:

                break;
            case 7:
                TopBar.instance.BackBtn.interactable = true;
                // Step 7 unlocks the empire, opens the main menu and saves. The completion flag is
                // set only by EndEmpireTut.
                Account.instance.empireUnlocked = 1;
                UIManager.instance.CloseAll();
                UIManager.instance.OpenSpecific(UIManager.instance.MainMenuWindow);
                EmpireManager.instance.OnLevelHq();
                Account.instance.Save();
                break;
        }



    }

    public void SetTutorial()
    {
        // Tutorial mode makes every NPC collision count as an accident without a violation.
        GameData.instance.IsTutorial = true;

        GameManager.instance.StartGameAfterLoading();

        Debug.Log("Change Location!");
        TutorialWorld.SetActive(true);

        GPSMap.SetActive(false);

        Viewports.SetActive(false);

        TimeWindow.SetActive(false);

        Stats.SetActive(false);
        

    }

    public void HookTrailer()
    {
        if (!isActive)
            return;

        // Reopens the current window only when the bus tutorial is running and has reached step 5.
        if(tutState != 5) { return; }
        
        
        OpenTutorialWindow(TutorialWindows[tutState]);
    }
    
    public void TutorialCompleted()
    {
        // Fades out the window, advances tutState and restores timeScale before the world is torn
        // down.
        CloseTutorialWindow();

        Debug.Log("Completed");
        Account.instance.TutorialCompleted = 1;

        Account.instance.Save();

        // Order: save the completion, reset the world, leave the game, clear the tutorial objects,
        // then bring the HUD back.
        GameManager.instance.ResetWorld();

        GameManager.instance.QuitGameAfterLoading();

        ResetTutorial();
        GameData.instance.IsTutorial = false;

        GPSMap.SetActive(true);

        Viewports.SetActive(true);

        TimeWindow.SetActive(true);

        Stats.SetActive(true);
    }

    public void HireATrucker()
    {
        if (Account.instance.EmpireTutorialCompleted == 1)
        {
            return;
        }
        // This leaves EmpiretutState unchanged and opens the window at whatever index the close
        // methods left.
        showNextEmpireTut();
    }

    public void SendOnMission()
    {
        if (Account.instance.EmpireTutorialCompleted == 1)
        {
            return;
        }
        showNextEmpireTut();
    }
    public void EndEmpireTut()
    {
        Account.instance.EmpireTutorialCompleted = 1;

        Account.instance.Save();

        ResetUI();
    }

    void Update()
    {
        BusPlayer curBus = (BusPlayer)GameData.instance.curPlayer;

        // At step 5 the door button shows every frame. Two seconds after all passengers are
        // aboard, an open front door moves to step 6 and a closed one skips to step 7.
        switch (tutState)
        {
            case 5:

               InterfaceManager.instance.ShowBusDoorButton();

                if (curBus != null && curBus.AllPassengersAreInTheBus())
                {
                    timer += Time.deltaTime;

                    if (timer > 2 && curBus.doors[0].doorState == BusPlayer.DoorType.Open)
                    {
                        tutState++;

                        ShowNextTutorial();
                    }
                    else if (timer > 2 && curBus.doors[0].doorState == BusPlayer.DoorType.Closed)
                    {
                        tutState = 7;

                        ShowNextTutorial();
                    }
                }
               
                break;

            case 7:
                // At step 7 these are applied again every frame, so the button stays hidden, the
                // stop stays off and the bus keeps physics.
                InterfaceManager.instance.HideBusDoorButton();

                busStopStart.gameObject.SetActive(false);

                GameData.instance.curPlayer.GetComponent<Rigidbody>().isKinematic = false;
                break;
        }
    }
}
