using UnityEngine;
using UnityEngine.UI;

public class TopBar : MonoBehaviour
{
    public static TopBar instance;		// object access
    public Button EmpireBtn;		// Empire  button access
    public Button GarageBtn;			// Garage  button access
    public Button TruckgameBtn;	// TruckgameBtn button button access
    public Button BackBtn;				// Back    button access
    public Text SoftCurrency;	// soft currency text access
    public Text HardCurrency;	// hard currency text access
    public Text Fuel;					// fuel text access
    public Text License;				// License text access
    public Text Level;					// level text access
    public Slider LevelFill;		// level fill line access
    public Toggle MuteMusic;		// mute music toggle access


    // Use this for initialization
    public void Init()
    {
        instance = this;	// initialize instance so it is accessible elsewhere
    }
    // executes when gameobject is set to active
    void OnEnable()
    {
        // OnEnable can run before these singletons are set. Start repeats the update without the
        // check.
        if (Account.instance != null && MenuManager.instance != null && Constants.instance != null)	// if account, menu manager and constants all exist
        {
            UpdateTopBar();	// call updatetopbar
        }
    }

    // executes once before the first frame
    void Start()
    {
        UpdateTopBar();		// call updatetopbar
    }


    // edits visibility state of both back and empire buttons, depending on state passed through
    public void ShowBackButton(bool state)
    {
        BackBtn.gameObject.SetActive(state);		// toggle back button gameobject to state passed through
        BackBtn.interactable = true;		// make back button interactable
        if (!GameData.instance.IsTutorial)		// if not currently going through tutorial
        {
            // During the tutorial the empire button is left as it is.
            EmpireBtn.gameObject.SetActive(!state);		// opposite of back button state passed through
        }
    }


    // Upadte is called once per frame
    void Update()
    {
        // On Android the back key arrives as Escape.
        if (Input.GetKeyDown(KeyCode.Escape) && !GameData.instance.IsTutorial)			// if back key was pressed and passed through and not in tutorial
        {
            Back();		// call Back
        }
    }


    // updates total bar visuals
    public void UpdateTopBar()
    {
        SoftCurrency.text = MenuManager.instance.ConvertToMoney(Account.instance.SoftCurrency);		// edit text of soft currencey value
        HardCurrency.text = MenuManager.instance.ConvertToMoney(Account.instance.HardCurrency);		// edit text of hard currency value
        Fuel.text         = MenuManager.instance.ConvertToMoney(Account.instance.Fuel)			  ;		// edit text of fuel value
        Level.text        = "Level " + Account.instance.PlayerLevel;							// edit text of level

        // The index stays within [0, MaxLevel - 1], so the top level reuses the last entry. With
        // MaxLevel 50, level 50 reads index 49. ExperienceRequired needs at least MaxLevel
        // entries.
        int MaxXP = Constants.instance.ExperienceRequired[Mathf.Clamp(Account.instance.PlayerLevel, 0, Account.instance.MaxLevel - 1)];     // get the max amount of xp for level

        LevelFill.maxValue = MaxXP;															// edit maximum level value
        LevelFill.value    = Account.instance.Experience;									// edit current level value
        License.text       = Account.instance.License + " License";							// edit license text value
        // SoundMuted is stored as an int; 1 means muted.
        MuteMusic.isOn     = Account.instance.SoundMuted == 1;								// edit muting value of music
    }


    // executes if the mute toggle is used
    public void MutePressed(bool state)
    {
        // Without a GameManager the toggle only changes its own state.
        if (GameManager.instance != null)			// if game manager is not null
        {
            GameManager.instance.DisableSounds(state);		// disable sounds for game as the toggle says
        }
    }


    // executes when returning back to playing game by clicking on the topbar
    public void BackToGame()
    {
        if (GameData.instance.GameStarted)		// if game has officially started
        {
            MenuManager.instance.OpenPause();	// open pause menu
        }
    }

    // executes when back button or escape is used
    public void Back()
    {
        // Runs before the transition check, so the garage button comes back even when the rest is
        // skipped.
        GarageBtn.gameObject.SetActive(true);			// activate garage button assit
        if (FadeManager.instance.inTransition) return;	// prevent fading if already in a fade

        // Only the first active screen in this chain is handled. Customization is checked before
        // the garage it is shown over.
        if (CustomizationHandler.instance != null && CustomizationHandler.instance.gameObject.activeSelf)		// if customization handler is not null and the customization handler is activew
        {
            CustomizationHandler.instance.ValidateSetup();		// call validate setup

            FadeManager.instance.DoFade(CustomizationHandler.instance.gameObject.GetComponent<CanvasGroup>(), null, null);			// do fade on canvas
        }
        // function if garage is active
        else if (Garage.instance.gameObject.activeSelf)			// if garage is active
        {
            FadeManager.instance.DoFade(Garage.instance.gameObject.GetComponent<CanvasGroup>(), null, null);		// do fade on garage canvas

            MenuManager.instance.MenuTrucks.SetActive(false);		// hide trucks
            MenuManager.instance.CheckAskForRating();				// call checkaskforraing
        }
        // function if misison screen is active
        else if (MissionScreen.instance.gameObject.activeSelf)	// if misison screen is active
        {
            MissionScreen.instance.GoBack();					// call goback
        }
        // function if empire canvas is active
        else if (EmpireManager.instance.EmpireCanvas.activeSelf)			// if empire canvas is active
        {
            if (UIManager.instance.EmployeesWindow.enabled)
            {
                EmployeeManager em = EmployeeManager.instance;
                // The content the scroll rect shows tells which employee subwindow is open.
                if (em.thatScrollrect.GetComponent<ScrollRect>().content == em.myEmployeesContainer)
                {
                    // go back to main menu
                    UIManager.instance.OpenSpecific(UIManager.instance.MainMenuWindow);
                }
                else
                {
                    // open my employees subwindow
                    EmployeeManager.instance.toMyEmployees();       // got to my employees if hiring subwindow is open
                }
            }
            else if (UIManager.instance.WorldmapWindow.enabled)
            {
                // go back to main menu
                UIManager.instance.OpenSpecific(UIManager.instance.MainMenuWindow);
            }
            else if (UIManager.instance.MainMenuWindow.enabled)
            {
                // close empire
                EmpireManager.instance.EmpireCanvas.SetActive(false);
            }
        }
        // function if all else else fails
        else
        {
            // Reached only when no other screen is active, meaning the main menu.
            MenuManager.instance.OpenQuitConfirm();		// if back button is pressed in the main menu his opens quit screen
        }
        // Runs after every branch, but not when a fade blocked the back action.
        MenuManager.instance.CheckCurrentScreen();		// check current screen
    }


    // executes if upgrade liscense button is pressed
    public void UpgradeLicense()
    {
        MenuManager.instance.OpenUpgradeLicense();		// call OpenUpgradeLicense
    }


    // executes if more games is clicked
    public void MoreGames()
    {
        // Open play store page
        try
        {
            // The catch retries with the store's market link scheme.
            Application.OpenURL("https://play.google.com/store/apps/developer?id=WelbeVel");				// opens developer page
        }
        catch
        {
            Application.OpenURL("market://search?q=pub:WelbeVel");		// fall back to market search link
        }

        AnalyticsManager.instance.CreateEvent("Social", "More Games");		// send analytics data stating that more games was clicked
    }


    // executes when shop is opened
    public void OpenShop()
    {
        MenuManager.instance.OpenShop();		// open shop menu
    }


    // executes when garage is opened
    public void OpenGarage()
    {
        // Both buttons are hidden while the garage is open. Back and ShowBackButton bring them
        // back.
        GarageBtn.gameObject.SetActive(false);		// disable garaeg button
        EmpireBtn.gameObject.SetActive(false);		// disable empire button
        Garage.instance.OpenGarage();				// open garage
    }
}
