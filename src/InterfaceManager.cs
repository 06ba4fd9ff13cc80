/*
 * Drives the in-game driving HUD. It applies a per-vehicle sprite set, shows the controls that
 * match the account's control type, and turns UI events into calls on GameData and the current
 * player. Each frame, Update handles Escape. For arrow or tilt control, Update also computes a
 * steering value and writes it back through GameData.UpdateSteerInput. The ...Changed methods copy
 * GameData values into sliders and texts when invoked. Init must run before the static instance is
 * used, and the bus-door methods share showBusDoorButton to decide when the door button may hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

#region Interface

public class InterfaceManager : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Set only in Init, not in Awake, so code reading it before Init runs gets null.
    /// </summary>
    public static InterfaceManager instance;

    public Image SteeringWheel;
    public Image Dashboard;

    public Button GasButton;
    public Button BrakeButton;
    public GameObject HornButton;
    public Image LeftArrow;
    public Image RightArrow;
    /// <summary>
    /// Held state of the on-screen arrows, written by UpdateLeftArrow and UpdateRighArrow and read
    /// each frame in Update.
    /// </summary>
    bool leftPressed = false;
    bool rightPressed = false;
    /// <summary>
    /// Latched true when both arrows are released with the input off centre, and cleared only when
    /// an arrow is pressed again, so self-centring continues across frames until the input reaches
    /// 0.
    /// </summary>
    bool resetSteering;

    public Text Gear;
    public GPSMap gpsMap;
    public Text Time;
    public GameObject Stats;
    public Toggle IndicatorLeftToggle;
    public Toggle IndicatorRightToggle;
    public Toggle ToggleLight;
    public Slider Energy;
    public Slider Fuel;
    public Slider Health;
    public Slider BrakeLimit;
    public Slider Happiness;
    public WorldMap worldMap; 

    /// <summary>
    /// One sprite set per truck, indexed by Account.CurrentTruck, with index 4 used in the
    /// tutorial.
    /// </summary>
    public List<CustomInterface> CustomInterfaces = new List<CustomInterface>();

    public List<Image> CameraButtons = new List<Image>();

    public Image busdoorButton;
    public Sprite busdoorOpen;
    public Sprite busdoorClose;
    /// <summary>
    /// True after ShowBusDoorButton until the next HideBusDoorButton; it decides whether closing
    /// the doors also hides the button.
    /// </summary>
    bool showBusDoorButton = false;

    public GameObject turnAroundIcon;

    #endregion

    #region Set Interface

    /// <summary>
    /// Must be called before anything uses instance; it also initialises the GPS map.
    /// </summary>
    public void Init()
    {
        instance = this;
        gpsMap.Init();
    }

    void Awake()
    {
        // Both optional elements start hidden; the bus-door and turn-around methods show them
        // later.
        if (busdoorButton != null)
        {
            busdoorButton.gameObject.SetActive(false);
        }
        if (turnAroundIcon != null)
        {
            turnAroundIcon.SetActive(false);
        }
    }

    void Update()
    {
        // Escape closes the pause menu first, then the world map, and opens the pause menu only
        // when neither is open, so one press never closes one screen and opens another.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (MenuManager.instance.Pause.activeSelf)
            {
                MenuManager.instance.ClosePause();
            }
            else if(worldMap.gameObject.activeSelf)
            {
                worldMap.CloseWorldMap();
            }
            else
            {
                OpenPause();
            }
        }
        if (Account.instance.myControlType == Account.ControlType.Arrows)
        {
            // Starts from the current steering value, so the arrows steer gradually instead of
            // jumping.
            float newInput = GameData.instance.GetSteerInput();

            if (rightPressed == true && GameData.instance.GetSteerInput() < 1f)
            {
                // Pressing toward the other side snaps past centre first: from -0.6, pressing
                // right jumps to 0, then moves by deltaTime toward 1, so full lock from centre
                // takes about one second.
                if (newInput < 0f)
                {
                    newInput = 0f;
                }
                newInput = Mathf.MoveTowards(newInput, 1f, UnityEngine.Time.deltaTime);
                resetSteering = false;
            }

            // Left is checked after right, so when both are held the left branch runs last and its
            // value is the one written.
            if (leftPressed == true && newInput > -1f)
            {
                if (newInput > 0f)
                {
                    newInput = 0f;
                }
                newInput = Mathf.MoveTowards(newInput, -1f, UnityEngine.Time.deltaTime);
                resetSteering = false;
            }

            if (rightPressed == false && leftPressed == false)
            {
                if (newInput != 0f)
                {
                    resetSteering = true;
                }
            }

            // Moves back toward centre at 1.5 per second while beyond ±0.1, then snaps anything
            // inside ±0.2 to 0. Because the snap band is wider, the value drops to 0 as soon as it
            // falls under 0.2. For example, 0.5 with deltaTime 0.02 becomes 0.47, and 1 reaches
            // 0.2 in about 0.53 s.
            if (resetSteering == true)
			{
                if (newInput * 10 < -1f)
                {
                    newInput += UnityEngine.Time.deltaTime * 1.5f;

                    if (newInput > 0f)
                    {
                        newInput = 0f;
                    }
                }
                if (newInput * 10 > 1f)
                {
                    newInput -= UnityEngine.Time.deltaTime * 1.5f;

                    if (newInput < 0f)
                    {
                        newInput = 0f;
                    }
                }

                if (newInput * 10 > -2f && newInput * 10 < 2f)
                {
                    newInput = 0f;
                }
            }

            GameData.instance.UpdateSteerInput(newInput);
        }
        else if (Account.instance.myControlType == Account.ControlType.Tilt)
        {
            Vector3 tilt = Vector3.zero;
            // Input.acceleration is the device's acceleration on a given axis from -1 to 1 ( and each axis depends on the current screen orientation ).
            tilt.x = Input.acceleration.x;

            // Clamps the lone x component to ±1 before doubling, so tilt steering ranges from -2
            // to 2.
            if (tilt.sqrMagnitude > 1)
                tilt.Normalize();
            // And it updates and tilt the player based on the current screen orientation.
            GameData.instance.UpdateSteerInput(tilt.x * 2f);
        }
    }
    #endregion

    /// <summary>
    /// The list is only null-checked, so it must hold an entry for every truck index and for index
    /// 4.
    /// </summary>
    public void SetInterface()
    {
        if (CustomInterfaces != null)
        {
            // The stats panel is hidden in Arcade and FreeRide and shown in every other game
            // state.
            if (GameData.instance.gameState == GameData.GameState.Arcade || GameData.instance.gameState == GameData.GameState.FreeRide)
                Stats.SetActive(false);
            else
                Stats.SetActive(true);

            int index = 0;

            if (GameData.instance.IsTutorial)
                index = 4;
            else
                index = Account.instance.CurrentTruck;

            CustomInterface current = CustomInterfaces[index];

            LeftArrow.sprite = current.Arrows;
            RightArrow.sprite = current.Arrows;
            SteeringWheel.sprite = current.SteeringWheel;
            Dashboard.sprite = current.Dashboard;

            GasButton.targetGraphic.GetComponent<Image>().sprite = current.Gas;
            // A fresh SpriteState carries only the pressed sprite, so the highlighted, selected
            // and disabled sprites are cleared to none.
            SpriteState state = new SpriteState();
            state.pressedSprite = current.GasPressed;
            GasButton.spriteState = state;

            BrakeButton.targetGraphic.GetComponent<Image>().sprite = current.Brake;
            SpriteState state2 = new SpriteState();
            state2.pressedSprite = current.BrakePressed;
            BrakeButton.spriteState = state2;

            // The horn button appears only when the current player's CarHorn is 0 or more.
            HornButton.SetActive(GameData.instance.curPlayer.myStats.CarHorn >= 0);
        }

        // Runs even when CustomInterfaces is null, so control visibility still follows the
        // account's control type.
        SetControlType();
    }

    public void resetInterface()
    {
        if (IndicatorLeftToggle != null)
        {
            IndicatorLeftToggle.isOn = false;
        }
        if (IndicatorRightToggle != null)
        {
            IndicatorRightToggle.isOn = false;
        }
        if (ToggleLight != null)
        {
            ToggleLight.isOn = false;
        }
        HideBusDoorButton();
    }  

    public void SetControlType()
    {
        // The wheel shows only for SteeringWheel and the arrows only for Arrows; any other type,
        // such as Tilt, hides both.
        SteeringWheel.gameObject.SetActive(Account.instance.myControlType == Account.ControlType.SteeringWheel);
        LeftArrow.gameObject.SetActive(Account.instance.myControlType == Account.ControlType.Arrows);
        RightArrow.gameObject.SetActive(Account.instance.myControlType == Account.ControlType.Arrows);
    }

    public void UpdateLeftArrow(bool state)
    {
        leftPressed = state;
    }

    public void UpdateRighArrow(bool state)
    {
        rightPressed = state;
    }

    public void LightPressed(bool state)
    {
        if (GameData.instance.curPlayer != null)
        {
            GameData.instance.curPlayer.SetFrontLights(state);
        }
    }

    public void IndicatorLeftPressed(bool state)
    {
        if (GameData.instance.curPlayer != null)
        {
            GameData.instance.curPlayer.SetIndicatorLeft(state);
        }
    }

    public void IndicatorRightPressed(bool state)
    {
        if (GameData.instance.curPlayer != null)
        {
            GameData.instance.curPlayer.SetIndicatorRight(state);
        }
    }

    public void TrailerChanged()
    {
    }

    public void TimeChanged()
    {
        // Zero-pads hour and minute: Hour 7 and Minute 5 give "07:05".
        Time.text = string.Format("{0}{1}:{2}{3}", GameData.instance.Hour < 10 ? "0" : string.Empty, GameData.instance.Hour, GameData.instance.Minute < 10 ? "0" : string.Empty, GameData.instance.Minute);
    }

    public void FuelChanged()
    {
        Fuel.value = GameData.instance.Fuel;
    }

    public void MaxFuelChanged()
    {
        Fuel.maxValue = GameData.instance.MaxFuel;
    }

    public void BrakeInputChanged()
    {
        BrakeLimit.value = GameData.instance.GetBrake();
    }

    public void MaxBrakeInputChanged()
    {
        BrakeLimit.maxValue = GameData.instance.MaxBrake;
    }

    public void HealthChanged()
    {
        Health.value = GameData.instance.Health;
    }

    public void MaxHealthChanged()
    {
        Health.maxValue = GameData.instance.MaxHealth;
        // The value is set again after the new maximum because the slider clamps its value to its
        // range.
        Health.value = GameData.instance.Health;
    }

    public void GearChanged()
    {
        // Gear 0 shows "R", gear 1 shows "N", and any other number shows as itself, so gear 3
        // reads "3".
        Gear.text = GameData.instance.Gear == 0 ? "R" : (GameData.instance.Gear == 1 ? "N" : "" + GameData.instance.Gear);
    }

    public void Unhook()
    {
        GameData.instance.curPlayer.UnhookTrailer();
    }

    public void SwitchCamera(int index)
    {
        // index must also be a valid position in CameraButtons; every button is reset to white,
        // then only the selected one turns green.
        GameData.instance.curPlayer.SwitchCamera(index);

        foreach (Image image in CameraButtons)
	    {
            image.color = Color.white;
	    }

        CameraButtons[index].color = Color.green;
    }

    public void StartMission()
    {
        MissionScreen.instance.OpenMissionSelection(0);
    }

    public void OpenWorldMap()
    {
		if (!GameData.instance.IsTutorial)
		{
			worldMap.OpenWorldMap();
		}
    }

    public void OpenPause()
    {
        MenuManager.instance.OpenPause();
    }

    public void PlayHorn()
    {
        GameData.instance.curPlayer.PlayHorn();
    }

	public void UpdateThrottle(float input)
	{
		GameData.instance.UpdateThrottle(input);
	}
	 
	public void UpdateBrake(float input)
	{
		GameData.instance.UpdateBrake(input);
		// Brake lights are on for any positive brake input and off at 0.
		GameData.instance.curPlayer.SetBrakeLights(input > 0);
	}   

    #region Bus Door
    public void ShowBusDoorButton()
    {
        // Does nothing unless the button exists and the current player is a BusPlayer.
        if (busdoorButton == null || GameData.instance.curPlayer as BusPlayer == null)
            return;

        busdoorButton.gameObject.SetActive(true);
        SetBusDoorImageState();

        showBusDoorButton = true;
    }

    public void HideBusDoorButton()
    {
        BusPlayer busPlayer = GameData.instance.curPlayer as BusPlayer;
        if (busdoorButton == null || busPlayer == null)
            return;

        // Only door 0 is checked. An open door keeps the button on screen so it can still be
        // closed, and OnOpenBusButtonClick hides it after closing because showBusDoorButton is now
        // false.
        if (busPlayer.doors[0].doorState == BusPlayer.DoorType.Closed)
        {
            busdoorButton.gameObject.SetActive(false);
        }

        showBusDoorButton = false;
    }

    private void SetBusDoorImageState()
    {
        BusPlayer busPlayer = GameData.instance.curPlayer as BusPlayer;
        if (busPlayer == null)
            return;

        // The first door stands for all doors; states other than Open and Closed leave the sprite
        // unchanged.
        switch (busPlayer.doors[0].doorState)
        {
            case    BusPlayer.DoorType.Open:
                busdoorButton.sprite = busdoorOpen;
                break;
            case BusPlayer.DoorType.Closed:
                busdoorButton.sprite = busdoorClose;
                break;
        }
    }

    public void OnOpenBusButtonClick()
    {
        BusPlayer busPlayer = GameData.instance.curPlayer as BusPlayer;
        if (busPlayer == null || busdoorButton == null)
            return;

        // Opens or closes all doors according to door 0's state and swaps the sprite to match.
        switch (busPlayer.doors[0].doorState)
        {
            case BusPlayer.DoorType.Open:
                busPlayer.CloseAllDoors();
                busdoorButton.sprite = busdoorClose;

                if (!showBusDoorButton)
                {
                    busdoorButton.gameObject.SetActive(false);
                }

                break;
            case BusPlayer.DoorType.Closed:
                busPlayer.OpenAllDoors();
                busdoorButton.sprite = busdoorOpen;

                break;
        }
    }
    #endregion

    /// <summary>
    /// Does nothing if no icon is assigned.
    /// </summary>
    public void ShowTurnAroundIcon(bool value)
    {
        if (turnAroundIcon != null)
        {
            turnAroundIcon.SetActive(value);
        }
    }

    /// <summary>
    /// Sprite set for one vehicle's HUD; Name is not read in this class.
    /// </summary>
    [Serializable]
    public class CustomInterface
    {
        public string Name;

        public Sprite Arrows;
        public Sprite SteeringWheel;
        public Sprite Dashboard;
        public Sprite Gas;
        public Sprite GasPressed;
        public Sprite Brake;
        public Sprite BrakePressed;
    }

}
#endregion
