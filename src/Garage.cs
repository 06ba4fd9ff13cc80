/*
 * Runs the truck garage menu: a 3D preview of the chosen truck plus its name, ownership and price
 * panel, and upgrade stats. OpenGarage copies the account's current truck into curTruck.
 * SelectTruck then builds the previews on first use, one per Database truck under the matching
 * Trucks slot, and refreshes every panel. ChangeTruck and SetTruckTo move the index and call
 * SelectTruck again. Purchases pass a cost and Upgrade or UnlockTruck as the callback to
 * ConfirmPurchase.HandlePayment. CloseGarage destroys the previews, so the next opening rebuilds
 * them. Database.AllTrucks, Trucks and PreviewInstances must share the same indexing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Garage : MonoBehaviour {

	public static Garage instance;

	public Transform TruckCamera;

	/// <summary>
	/// Index of the truck being viewed, which can differ from Account.instance.CurrentTruck, the
	/// equipped one.
	/// </summary>
	int curTruck;
	Player selectedTruck;
	/// <summary>
	/// Selected upgrade tab: 0 engine, 1 tires, 2 exhaust. Kept across openings, so OpenGarage
	/// restores it.
	/// </summary>
	int curUpgrade;
	int curSoftCost;
	int curHardCost;

	public Text Name;
	public Text BuySoftPrice;
	public Text BuyHardPrice;
	public GameObject LicenseRequired;
	public Text LicenseText;

	public Text SoftPrice;
	public Text HardPrice;

	public GameObject Equipped;
	public GameObject NotEquipped;
	public GameObject BuyButton;
	public GameObject EquipButton;
	public GameObject BuyUpgradesButtons;
	public UnityEngine.UI.Button CustomizeButton;

	public GameObject IAPbutton;
	public UnibillMenuItem IAPPack;
	public GameObject GoldBonus;
	public Text GoldTextBonus;

	public List<Transform> Trucks = new List<Transform>();
	public List<UpgradeSelectButton> UpgradeButtons = new List<UpgradeSelectButton>();

	[Header ("Stats")]
	public Sprite StatBoughtSprite;
	public Sprite StatAddedSprite;
	public Sprite StatEmptySprite;

	public Text HorsePowerAmount;
	public List<Image> HorsePowerBlocks;
	public Text AccelerationAmount;
	public List<Image> AccelerationBlocks;
	public Text BrakeAmount;
	public List<Image> BrakeBlocks;
	public Text FuelAmount;

	/// <summary>
	/// One inert copy of each database truck, built by SetupVehicles and destroyed by
	/// ClearVehicles.
	/// </summary>
	GameObject[] PreviewInstances;
	[HideInInspector]
	public GameObject CurrentPreviewModel;

	/// <summary>
	/// Only the first instance registers itself and hides its object; any later Init returns early.
	/// </summary>
	public void Init () {
		if (instance != null) {
			return;
		}

		instance = this;

		gameObject.SetActive (false);
	}

	void SetupVehicles () {
		// Each copy is made display-only: sound controller off, its AudioListener disabled so it
		// does not compete with the scene's listener, rigidbody kinematic, frozen and
		// non-colliding, and audio muted. Trucks must have a slot for every database truck.
		PreviewInstances = new GameObject[Database.instance.AllTrucks.Count];

		for (int i = 0; i < PreviewInstances.Length; i++) {
			PreviewInstances [i] = Instantiate (Database.instance.AllTrucks [i].gameObject) as GameObject;
			PreviewInstances [i].GetComponent<TruckControls.SoundController> ().enabled = false;
			PreviewInstances [i].transform.parent = Trucks [i].transform;
			PreviewInstances [i].GetComponent<AudioListener> ().enabled = false;
			PreviewInstances [i].GetComponent<Rigidbody> ().detectCollisions = false;
			PreviewInstances [i].GetComponent<Rigidbody> ().useGravity = false;
			PreviewInstances [i].gameObject.GetComponent<Rigidbody> ().isKinematic = true;
			PreviewInstances [i].transform.rotation = Quaternion.identity;
			PreviewInstances [i].gameObject.GetComponent<Rigidbody> ().constraints = RigidbodyConstraints.FreezeAll;
			PreviewInstances [i].gameObject.GetComponent<AudioSource> ().mute = true;
			PreviewInstances [i].transform.localPosition = new Vector3 (0, 0, 0);
		}
		CurrentPreviewModel = PreviewInstances [0];
		VehiclesAreSetup = true;
	}

	/// <summary>
	/// Resetting the flag makes the next SelectTruck rebuild the previews.
	/// </summary>
	void ClearVehicles () {
		foreach (GameObject preview in PreviewInstances) {
			Destroy (preview);
		}
		VehiclesAreSetup = false;
	}

	bool VehiclesAreSetup = false;

	public int CurrentVehicleIndex {
		get {
			return curTruck;
		}
	}

	/// <summary>
	/// The early return avoids re-running setup while the garage is already shown. SelectTruck must
	/// run before SetUpgradeLevels, because it sets selectedTruck.
	/// </summary>
	public void OpenGarage () {
		if (gameObject.activeSelf)
			return;
		
		curTruck = Account.instance.CurrentTruck;
		SelectTruck ();
		SetUpgradeLevels ();
		SelectUpgrade (curUpgrade);
		MenuManager.instance.MenuTrucks.SetActive (true);
		FadeManager.instance.DoFade (null, gameObject.GetComponent<CanvasGroup> ());
		AnalyticsManager.instance.CreateScreen ("Garage");
	}

	public void CloseGarage () {

		ClearVehicles ();

		FadeManager.instance.DoFade (gameObject.GetComponent<CanvasGroup> (), null);
		MenuManager.instance.MenuTrucks.SetActive (false);
	}

	void SetUpgradeLevels () {
		UpgradeButtons [0].SetButton (selectedTruck.myStats.EngineUpgradeCounter);
		UpgradeButtons [1].SetButton (selectedTruck.myStats.TiresUpgradeCounter);
		UpgradeButtons [2].SetButton (selectedTruck.myStats.ExhaustUpgradeCounter);
	}

	void DeselectUpgrades () {
		foreach (UpgradeSelectButton button in UpgradeButtons) {
			button.SetSelection (false);
		}
	}

	public void SelectUpgrade (int index) {
		DeselectUpgrades ();
		if (index == 0) {
			// Price grows with the square of the next level: base 500 at counter 2 costs 500 * 3^2
			// = 4500. Counter 4 is the cap, so the buy buttons are hidden there.
			curSoftCost = selectedTruck.myStats.EngineSoftPrice * (int)Mathf.Pow ((selectedTruck.myStats.EngineUpgradeCounter + 1), 2);
			curHardCost = selectedTruck.myStats.EngineHardPrice * (int)Mathf.Pow ((selectedTruck.myStats.EngineUpgradeCounter + 1), 2);
			BuyUpgradesButtons.SetActive (selectedTruck.myStats.EngineUpgradeCounter >= 4 ? false : true);
		} else if (index == 1) {
			curSoftCost = selectedTruck.myStats.TiresSoftPrice * (int)Mathf.Pow ((selectedTruck.myStats.TiresUpgradeCounter + 1), 2);
			curHardCost = selectedTruck.myStats.TiresHardPrice * (int)Mathf.Pow ((selectedTruck.myStats.TiresUpgradeCounter + 1), 2);
			BuyUpgradesButtons.SetActive (selectedTruck.myStats.TiresUpgradeCounter >= 4 ? false : true);
		} else if (index == 2) {
			curSoftCost = selectedTruck.myStats.ExhaustSoftPrice * (int)Mathf.Pow ((selectedTruck.myStats.ExhaustUpgradeCounter + 1), 2);
			curHardCost = selectedTruck.myStats.ExhaustHardPrice * (int)Mathf.Pow ((selectedTruck.myStats.ExhaustUpgradeCounter + 1), 2);
			BuyUpgradesButtons.SetActive (selectedTruck.myStats.ExhaustUpgradeCounter >= 4 ? false : true);
		}
			
		SoftPrice.text = MenuManager.instance.ConvertToMoney (curSoftCost);
		HardPrice.text = MenuManager.instance.ConvertToMoney (curHardCost);
		UpgradeButtons [index].SetSelection (true);
		curUpgrade = index;
		SetUpgradeLevels ();

		SetStats ();
	}

	void SetStats () {
		//Amount
		float hp = (selectedTruck.myStats.MaxPowerStart + ((selectedTruck.myStats.MaxPowerEnd - selectedTruck.myStats.MaxPowerStart) / 5) * selectedTruck.myStats.EngineUpgradeCounter);
		float accel = (selectedTruck.myStats.EngineInertiaStart + ((selectedTruck.myStats.EngineInertiaEnd - selectedTruck.myStats.EngineInertiaStart) / 5) * selectedTruck.myStats.ExhaustUpgradeCounter);
		float brake = (selectedTruck.myStats.TiresStart + ((selectedTruck.myStats.TiresEnd - selectedTruck.myStats.TiresStart) / 5) * selectedTruck.myStats.TiresUpgradeCounter);

		HorsePowerAmount.text = Mathf.Round (hp).ToString ();
		AccelerationAmount.text = Mathf.Round (accel).ToString ();
		BrakeAmount.text = Mathf.Round (brake).ToString ();
		FuelAmount.text = selectedTruck.myStats.MaxFuel.ToString ();
		//SetBlocks
		SetBlocks ();
	}

	/// <summary>
	/// Block rows pair engine with horsepower, tires with brake, and exhaust with acceleration,
	/// matching the tab indices in SelectUpgrade.
	/// </summary>
	void SetBlocks () {
		bool isSelected = false;
		isSelected = curUpgrade == 0 ? true : false;
		SetBlock (HorsePowerBlocks, selectedTruck.myStats.EngineUpgradeCounter, isSelected);
		isSelected = curUpgrade == 1 ? true : false;
		SetBlock (BrakeBlocks, selectedTruck.myStats.TiresUpgradeCounter, isSelected);
		isSelected = curUpgrade == 2 ? true : false;
		SetBlock (AccelerationBlocks, selectedTruck.myStats.ExhaustUpgradeCounter, isSelected);
	}

	/// <summary>
	/// Each list needs at least five images. Blocks 0 to counter count as bought, so counter 0
	/// lights one block. When viewing the equipped truck's selected stat, the next block is
	/// previewed in green: counter 1 gives bought, bought, green, empty, empty.
	/// </summary>
	void SetBlock (List<Image> blocks, int counter, bool isSelected) {
		for (int i = 0; i < 5; i++) {
			if (i <= counter) {
				blocks [i].color = Color.white;
				blocks [i].sprite = StatBoughtSprite;
			} else if (Account.instance.CurrentTruck == curTruck && isSelected && i == counter + 1) {
				blocks [i].color = Color.green;
				blocks [i].sprite = StatAddedSprite;
			} else {
				blocks [i].color = Color.white;
				blocks [i].sprite = StatEmptySprite;
			}
		}
	}

	/// <summary>
	/// Picks the soft or hard price computed by SelectUpgrade and hands it, with Upgrade as the
	/// callback, to ConfirmPurchase.
	/// </summary>
	public void UpgradeSelected (bool withSoft) {
		int cost = withSoft ? curSoftCost : curHardCost;
		ConfirmPurchase.instance.HandlePayment (cost, withSoft, Upgrade);
	}

	/// <summary>
	/// Raises the counter for the current tab, saves, then calls SelectUpgrade to recompute prices
	/// and hide the buy buttons at the cap. The achievement fires on the upgrade that brings all
	/// three counters to exactly 4.
	/// </summary>
	public void Upgrade () {
		if (curUpgrade == 0) {
			selectedTruck.myStats.EngineUpgradeCounter++;
			AnalyticsManager.instance.CreateEvent ("Truck", "Upgrade: " + selectedTruck.myStats.Name + " Engine " + selectedTruck.myStats.EngineUpgradeCounter);
		} else if (curUpgrade == 1) {
			selectedTruck.myStats.TiresUpgradeCounter++;
			AnalyticsManager.instance.CreateEvent ("Truck", "Upgrade: " + selectedTruck.myStats.Name + " Tires " + selectedTruck.myStats.TiresUpgradeCounter);
		} else if (curUpgrade == 2) {
			selectedTruck.myStats.ExhaustUpgradeCounter++;
			AnalyticsManager.instance.CreateEvent ("Truck", "Upgrade: " + selectedTruck.myStats.Name + " Exhaust " + selectedTruck.myStats.ExhaustUpgradeCounter);
		}
		Debug.Log ("Currente engine is " + selectedTruck.myStats.EngineUpgradeCounter);
		Database.instance.Save ();
		SelectUpgrade (curUpgrade);

		if (selectedTruck.myStats.EngineUpgradeCounter == 4 && selectedTruck.myStats.TiresUpgradeCounter == 4 && selectedTruck.myStats.ExhaustUpgradeCounter == 4) {
			AchievementManager.instance.IncrementAchievement (AchievementManager.AchievementType.FullyUpgradeTruck, 1);
			AnalyticsManager.instance.CreateEvent ("Truck", "Upgrade: " + selectedTruck.myStats.Name + " Full Upgrade");
		}
	}

	public void SelectTruck () {
		if (!VehiclesAreSetup) {
			SetupVehicles ();
		}

		selectedTruck = Database.instance.AllTrucks [curTruck];
		Name.text = selectedTruck.myStats.Name;

		if (IAPbutton != null) {
			IAPbutton.SetActive (false);
		}
		if (IAPPack != null) {
			IAPPack.gameObject.SetActive (false);
		}
		GoldBonus.SetActive (false);
		// Example: a multiplier of 1.25 becomes (1.25 - 1) * 100 = 25, shown as a 25% bonus.
		if (selectedTruck.myStats.GoldMultiplier > 1) {
			float gold = selectedTruck.myStats.GoldMultiplier;
			gold -= 1;
			gold *= 100;
			GoldBonus.SetActive (true);
			GoldTextBonus.text = gold.ToString () + "% more Cash!";
		}

		//Set Current Truck Panel
		if (Account.instance.CurrentTruck == curTruck) {
			Equipped.SetActive (selectedTruck.myStats.CanUpgrade);
			NotEquipped.SetActive (false);
			LicenseRequired.SetActive (false);
			BuyUpgradesButtons.SetActive (true);
		} else {//Set allow buy / edit
			Equipped.SetActive (false);
			NotEquipped.SetActive (true);
			BuyUpgradesButtons.SetActive (false);
			// Trucks that cannot be customized get no currency purchase. The scene is scanned for
			// a UnibillPack whose ID matches BoughtByIAP; if none is found, the generic IAP button
			// is shown instead. An unlocked truck swaps that for the equip button.
			if (!selectedTruck.myStats.CanCustomize) {
				BuyButton.SetActive (false);
				EquipButton.SetActive (false);
				LicenseRequired.SetActive (false);

				//Can buy with IAP
				UnibillPack iaPack = null;
				foreach (UnibillPack myPack in FindObjectsOfType(typeof(UnibillPack)) as UnibillPack[]) {
					if (myPack.ID == selectedTruck.myStats.BoughtByIAP) {
						iaPack = myPack;
						break;
					}
				}

				//Set Button
				if (iaPack!=null) {
					IAPPack.myPack = iaPack;
					IAPPack.SetPack ();
					IAPPack.gameObject.SetActive (true);
				} else if (IAPbutton != null) {
					IAPbutton.SetActive (true);
				}
				//FTUE CHANGE SO HE CAN HAVE ALL TRUCKS FOR FTUE
				if (selectedTruck.myStats.Unlocked) {
					if (IAPbutton != null) {
						IAPbutton.SetActive (false);
					}
					EquipButton.SetActive (true);
				}
			} else if (selectedTruck.myStats.Unlocked) {
				EquipButton.SetActive (true);
				BuyButton.SetActive (false);
				LicenseRequired.SetActive (false);
				if (IAPbutton != null) {
					IAPbutton.SetActive (false);
				}
			} else {
				EquipButton.SetActive (false);
				BuyButton.SetActive (true);
				BuySoftPrice.text = MenuManager.instance.ConvertToMoney (selectedTruck.myStats.SoftCost);
				BuyHardPrice.text = MenuManager.instance.ConvertToMoney (selectedTruck.myStats.HardCost);
				if (selectedTruck.myStats.licenseRequired > Account.instance.License) {
					LicenseRequired.SetActive (true);
					LicenseText.text = selectedTruck.myStats.licenseRequired.ToString () + " License required";
				} else {
					LicenseRequired.SetActive (false);
				}
			}
		}





		//Camera focus
		TruckCamera.transform.position = Trucks [curTruck].position;
		//SetUpgradePanels
		if (Account.instance.CurrentTruck == curTruck) {
			SelectUpgrade (0);
		} else {
			SetStats ();
		}

		//Select preview instance
		foreach (GameObject preview in PreviewInstances) {
			preview.SetActive (false);
		}
		CurrentPreviewModel = PreviewInstances [curTruck];
		CurrentPreviewModel.SetActive (true);

		// The customize button follows the preview's Stats.CanCustomize and is dimmed to half
		// alpha when customizing is not allowed.
		if (CustomizeButton != null) {
			CustomizeButton.interactable = CurrentPreviewModel.GetComponent<Stats> ().CanCustomize;
			CustomizeButton.GetComponent<CanvasGroup> ().alpha = CurrentPreviewModel.GetComponent<Stats> ().CanCustomize == true ? 1 : 0.5f;
		} 
	}

	public void SetTruckTo (int truckIndex) {
		curTruck = truckIndex;
		SelectTruck ();
	}

	/// <summary>
	/// Steps of one wrap around: with 6 trucks, index 5 + 1 becomes 0, and 0 - 1 becomes 5.
	/// </summary>
	public void ChangeTruck (int change) {
		curTruck += change;
		if (curTruck == Database.instance.AllTrucks.Count) {
			curTruck = 0;
		} else if (curTruck < 0) {
			curTruck = Database.instance.AllTrucks.Count - 1;
		} 
		SelectTruck ();
	}

	public void BuyTruck (bool withSoft) {
		int cost = withSoft ? selectedTruck.myStats.SoftCost : selectedTruck.myStats.HardCost; 

		ConfirmPurchase.instance.HandlePayment (cost, withSoft, UnlockTruck);
	}

	/// <summary>
	/// Makes the viewed truck the equipped one, marks it unlocked, saves both stores, and tells
	/// EmployeeManager. Truck index 5 gets all three counters at 4, the cap SelectUpgrade allows,
	/// before SelectTruck refreshes the panels.
	/// </summary>
	public void UnlockTruck () {
		Account.instance.CurrentTruck = curTruck;
		selectedTruck = Database.instance.AllTrucks [curTruck];
		selectedTruck.myStats.Unlocked = true;
		Account.instance.Save ();
		Database.instance.Save ();
		EmployeeManager.instance.UnlockTruck (curTruck);
		AnalyticsManager.instance.CreateEvent ("Truck", "Buy: " + Database.instance.AllTrucks [curTruck].myStats.Name);
		//FTUE CHANGE SO HE STARTS FULLY UPGRADED
		if (curTruck == 5) {
			selectedTruck.myStats.EngineUpgradeCounter = 4;
			selectedTruck.myStats.ExhaustUpgradeCounter = 4;
			selectedTruck.myStats.TiresUpgradeCounter = 4;
		}
		SelectTruck ();
		AchievementManager.instance.IncrementAchievement (AchievementManager.AchievementType.BuyTruck, 1);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Unlike UnlockTruck, this only changes and saves the account's current truck; its Database
	/// entry is left untouched.
	/// </summary>
	public void EquipTruck () {
		Account.instance.CurrentTruck = curTruck;
		Account.instance.Save ();
		SelectTruck ();
	}
}
