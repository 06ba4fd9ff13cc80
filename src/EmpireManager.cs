/*
 * Manages the player's headquarters: whether it is unlocked, its stage, which city holds it, and
 * the stats panel for employees, total cash and monthly balance. PreLoad reads the account, UI and
 * map singletons, so they must exist when it runs. It either shows the place-headquarters button
 * or loads saved state, pays wages owed for each whole day since the last payment, and marks the
 * saved base city. Leveling up, placing and removing the headquarters each update account fields
 * and sprites together, then save this manager's PlayerPrefs keys and the account. Wages are drawn
 * from the trucker slots held by EmployeeManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EmpireManager : MonoBehaviour {
	/// <summary>
	/// Shared instance; the first component to enable or wake claims it, and later ones leave it
	/// alone.
	/// </summary>
	public static EmpireManager instance;

	public GameObject EmpireCanvas;
	StandardWindow myWindow;

	public RectTransform lvlUpScreen;
	public RectTransform EmpireStats;
	public Button employeesBtn;
	public Button mapBtn;

	public Text[] empireLevelDisplay;
	public Text amountEmployeesLoc;
	public Text totalCashEarnedLoc;
	public Text monthleyBalanceLoc;

	/// <summary>
	/// Each button's position in this list is also its PlayerPrefs key suffix, so reordering the
	/// list changes which saved flag each button reads.
	/// </summary>
	public List<UnlockButton> ToCheck = new List<UnlockButton> ();

	/// <summary>
	/// Time of the last wage payment, stored by Save as DateTime.ToBinary under lastPayDay.
	/// </summary>
	public DateTime lastChecked;

	public Sprite resetImage;

	public CityInfo HeadquarterLocation;

	public Sprite[] StageSprite;
	public Sprite[] StageSpriteicon;

	[Header("UI")]
	public Image StageImage;
	public Image StageImageIcon;

	// Use this for initialization
	void OnEnable () {
		if(instance == null){
			instance = this;
		}
	}

	void Awake(){
		Init ();
	}

	public void Init(){
		if(instance == null){
			instance = this;
		}
	}

	public void PreLoad(){
		myWindow = UIManager.instance.MainMenuWindow;
		if(Account.instance.empireUnlocked == 0){
			Debug.Log ("LOCKED"); 
			MapManager.instance.mapInspector.PlaceEmpireBtn.gameObject.SetActive(true);
			return;
		}else{
			Load ();

			foreach(Text text in empireLevelDisplay){
				text.text = Account.instance.EmpireStage.ToString();
			}

			Debug.Log (Account.instance.empireUnlocked);

			// Owed wages are paid before the balance is refreshed, so the panel already shows
			// them.
			OverduePay ();
			SetEmpireBalance ();
			MapManager.instance.mapInspector.PlaceEmpireBtn.gameObject.SetActive(false);
			SetEmpireLocation (Account.instance.BaseLocation);

			Debug.Log ("UNLOCKED");
		}
	}

	public void UnlockButtons(){
		foreach(UnlockButton button in ToCheck){
			// Either threshold is enough: a button with UnlockLevel 5 unlocks at player level 5
			// even while the empire stage is 0.
			if(Account.instance.PlayerLevel >= button.UnlockLevel || Account.instance.EmpireStage >= button.UnlockEmpireStage){
				button.unlock();
			}
		}
	}

	public void OnLevelHq(){
		Account.instance.EmpireStage++;

		// Stage 1 uses sprite 0. The clamp keeps the index between 0 and 4, so stages above 5
		// reuse the last sprite and stage 0 uses the first.
		StageImage.sprite = StageSprite[Mathf.Clamp (Account.instance.EmpireStage - 1, 0, 4)];
		StageImageIcon.sprite = StageSpriteicon [Mathf.Clamp (Account.instance.EmpireStage - 1, 0, 4)];

		foreach (Text text in empireLevelDisplay) {
			text.text = Account.instance.EmpireStage.ToString ();
		}
		lvlUpScreen.gameObject.SetActive(true);
		EmpireStats.gameObject.SetActive(true);

		AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.EmpireUpgrade,1);

		AnalyticsManager.instance.CreateEvent("Empire","Upgrade to "+ Account.instance.EmpireStage);

		UnlockButtons ();
		SetEmpireBalance ();
		Save ();
		Account.instance.Save ();
	}

	void SetEmpireLocation(int index){

		HeadquarterLocation = CityDatabase.instance.cityDataList [index];

		EmpireStats.gameObject.SetActive(true);
		Debug.Log ("EMPIRE STATS SET ACTIVE~~~~~");

		setHQ(HeadquarterLocation);
	}

	public void removeHeadquarters(){
		if(!HeadquarterLocation){
			return;
		}
		Image nodeImg = HeadquarterLocation.myNode.theImage.GetComponent<Image> ();
		HeadquarterLocation.myNode.theImage.sizeDelta = new Vector2 (20, 20);
		nodeImg.sprite = resetImage;
		nodeImg.color = Color.white;

		// The first owned slot is passed with its own state, so RemoveTrucker picks the right list
		// and container.
		if (EmployeeManager.instance.OwnedTruckers.Count > 0) {
			EmployeeManager.instance.RemoveTrucker (EmployeeManager.instance.OwnedTruckers [0], EmployeeManager.instance.OwnedTruckers [0].myState);
		}


		EmpireStats.gameObject.SetActive (false);
		Debug.Log ("EMPIRE disabeld");

		// These zeroed account fields are the locked state that PreLoad checks for on the next
		// start.
		Account.instance.BaseLocation = 0;
		Account.instance.empireUnlocked = 0;
		Account.instance.EmpireStage = 0;

		StageImage.sprite = StageSprite [0];

		HeadquarterLocation = null;

		mapBtn.interactable = false;
		employeesBtn.interactable = false;

		MapManager.instance.mapInspector.PlaceEmpireBtn.gameObject.SetActive(true);

		foreach(Text text in empireLevelDisplay){
			text.text = Account.instance.EmpireStage.ToString();
		}

		lvlUpScreen.gameObject.SetActive (false);

		Save ();
		Account.instance.Save ();
	}

	public void setHQ(CityInfo HQ){
		Debug.Log ("EMPIRE unlocked");

		HeadquarterLocation = HQ;
		Account.instance.BaseLocation = HQ.cityIndex;
		StageImage.sprite = StageSprite [Mathf.Clamp (Account.instance.EmpireStage - 1, 0, 4)];
		EmpireStats.gameObject.SetActive (true);

		Image nodeImg = HQ.myNode.theImage.GetComponent<Image> ();
		HQ.myNode.theImage.sizeDelta = new Vector2 (50, 50);
		nodeImg.sprite = StageSpriteicon[Mathf.Clamp(Account.instance.EmpireStage-1,0,4)];
		nodeImg.color = Color.white; 

		mapBtn.interactable = true;
		employeesBtn.interactable = true;
	}

	public void PayEmployees(){
		foreach (TruckerSlot Slot in EmployeeManager.instance.OwnedTruckers) {
			// Each owned slot's wage is charged once per call. The pay time is then stamped as
			// now.
			Account.instance.LoseSoftCurrency (Slot.myData.truckerWage);
		}
		SetEmpireBalance ();
		lastChecked = DateTime.Now;
	}

	public void SetEmpireBalance(){
		int hiredCount = 0;
		foreach (TruckerSlot Slot in EmployeeManager.instance.OwnedTruckers) {
			if (Slot.myState == SlotState.Hired)
				hiredCount += 1;
		}
		amountEmployeesLoc.text = hiredCount.ToString ();
		totalCashEarnedLoc.text = Account.instance.totalCashEarned.ToString ();
		// The shown balance is profit minus costs; for example, 500 and 320 show 180.
		monthleyBalanceLoc.text = (Account.instance.monthleyProfit - Account.instance.monthleyCosts).ToString ();
	}

	public void OverduePay(){
		// The difference is truncated toward zero, so partial days never count.
		int daysTilNow = (int)(DateTime.Now - lastChecked).TotalDays;
		Debug.Log (daysTilNow);
		// For example, a last payment 2.7 days ago gives 2, so wages are paid twice and
		// lastChecked becomes now. Under one day nothing is paid and lastChecked is kept, so the
		// time keeps adding up.
		for (int i = 0; i < daysTilNow; i++) {
			PayEmployees ();
		}
	}
		
	void OnApplicationQuit () {
		Save ();
	}

	public void Save () {
		// ToBinary keeps the DateTimeKind, so FromBinary in Load gives back the same local time.
		PlayerPrefs.SetString ("lastPayDay", lastChecked.ToBinary().ToString());

		for (int i = 0; i < ToCheck.Count; i++) {
			PlayerPrefs.SetInt("beingAButton" + i, ToCheck[i].isGone ? 1 : 0);
		}
	}

	void Load () {
		long loadedTime = System.Convert.ToInt64 (PlayerPrefs.GetString ("lastPayDay"));
		Debug.Log (loadedTime);
		lastChecked = DateTime.FromBinary (loadedTime);
		Debug.Log (lastChecked);
		// Zero (a time never set) is treated as invalid, and the time falls back to now.
		if(loadedTime == 0){
			lastChecked = DateTime.Now;
		}

		if(Account.instance.empireUnlocked == 1){
			// BaseLocation indexes cityDataList directly, as SetEmpireLocation does.
			HeadquarterLocation = CityDatabase.instance.cityDataList[Account.instance.BaseLocation];
		}

		for (int i = 0; i < ToCheck.Count; i++) {
			ToCheck [i].isGone = PlayerPrefs.GetInt ("beingAButton" + i) == 0 ? false : true;
			// unlock is called on every button once its saved flag is restored.
			ToCheck[i].unlock();
		}
	}
}
