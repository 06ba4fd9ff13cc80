// J16–J19: garage, licence upgrade, confirm purchase, experience and level up, driven through the
// calls the menu's buttons make.
using UnityEngine;
using Host;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Two wrappers sit above the button calls. OpenGarage takes the buses to step through, so a
	/// negative value steps back. It waits half a second so that show reads the settled screen. Buy
	/// waits after both the button and Confirm.
	/// </summary>
	public class GarageTests : GameTest
	{
		/// <summary>
		/// Reads the stats of the bus at index i in the database's truck list. Index 1 is the Metro
		/// Twin that J16 buys.
		/// </summary>
		static Stats Bus(int i) { return Database.instance.AllTrucks[i].myStats; }

		static AchievementManager.Achievement Achievement(AchievementManager.AchievementType t)
		{
			// List.Find returns the first achievement of that type, or null when there is none. A
			// missing type therefore surfaces as a NullReferenceException at the caller's assert.
			return AchievementManager.instance.Achievements.Find(a => a.achievementType == t);
		}

		/// <summary>
		/// activeInHierarchy is false when the object or any parent is switched off. This checks
		/// that the element is really on screen, not only its own flag.
		/// </summary>
		static bool Active(string name) { return SceneBuilder.FindObject(name).activeInHierarchy; }

		/// <summary>Opens the garage, moved on by `change` buses, and returns the screen once it shows.</summary>
		string OpenGarage(int change = 0)
		{
			Run("call TopBar.OpenGarage");
			if (change != 0) Run("call Garage.ChangeTruck " + change);
			Run("wait 0.5");
			return Run("show");
		}

		/// <summary>Taps a purchase button, then Confirm once the dialog's fade has ended.</summary>
		void Buy(string button)
		{
			Run("call " + button);
			Run("wait 0.5");
			Run("call ConfirmPurchase.ProcessPayment");
			Run("wait 0.5");
		}

		[Fact]
		public void J16_GarageBuysEquipsAndUpgradesABusAndKeepsIt()
		{
			// 20000 cash covers the 15.000 Metro Twin and its first engine upgrade.
			Start(("TutorialCompleted", 1), ("SoftCurrency", 20000), ("HardCurrency", 100));
			string screen = OpenGarage(1);
			Assert.Contains("Garage/Name: Metro Twin", screen);
			Assert.Contains("BuySoft/Price: 15.000", screen);

			// 20000 - 15000 = 5000. Buying also makes the new bus the current one.
			Buy("Garage.BuyTruck true");
			Assert.Equal(5000, Account.instance.SoftCurrency);
			Assert.Equal(1, Account.instance.CurrentTruck);

			Buy("Garage.UpgradeSelected true");   // the engine, 1.200 at level 1
			// 5000 - 1200 = 3800. The engine shows LEVEL 2 while its counter is 1. The next price,
			// 4.800, is 1200 × 2², the square rule the upgrade test checks. An owned bus no longer
			// shows a buy price.
			screen = Run("show");
			Assert.Equal(3800, Account.instance.SoftCurrency);
			Assert.Contains("EngineButton/Level: LEVEL 2", screen);
			Assert.Contains("UpgradeSoft/Price: 4.800", screen);
			Assert.DoesNotContain("BuySoft/Price", screen);

			// Step back to bus 0, equip it, then restart. This checks that the equip choice was
			// saved and that the bought bus and its upgrade survive a reload.
			Run("call Garage.ChangeTruck -1");
			Run("call Garage.EquipTruck");
			Restart();
			Assert.Equal(0, Account.instance.CurrentTruck);
			Assert.True(Bus(1).Unlocked);
			Assert.Equal(1, Bus(1).EngineUpgradeCounter);
		}

		[Fact]
		public void Garage_ShowsTheLicenceALockedBusNeedsAndThePackOfAnInAppBus()
		{
			Start(("TutorialCompleted", 1), ("HardCurrency", 1000));
			// Bus 2 needs ClassB, so 1000 gold is not enough to buy it while the account has no
			// such licence.
			Assert.Contains("LicenseText: ClassB License required", OpenGarage(2));
			// The licence note lies over the buy buttons: a ClassA press buys nothing.
			Assert.Contains("locked: BuyHard", Run("click BuyHard"));
			Assert.False(Active("ConfirmPurchaseScreen"));
			Assert.False(Bus(2).Unlocked);

			// Bus 5 is the pack bus. It shows the pack's promotion and cash bonus instead of a buy
			// button or a licence note.
			Run("call Garage.SetTruckTo 5");
			string screen = Run("show");
			Assert.Contains("Garage/IAPPack/PromotionalText: The Golden Cruiser", screen);
			Assert.Contains("GoldTextBonus: 50% more Cash!", screen);
			Assert.False(Active("BuyButton"));
			Assert.False(Active("LicenseRequired"));
			// The Harbour Shuttle (x1) browsed to from it shows no bonus.
			Run("click PreviousTruck");
			// The bonus text belongs to the pack bus only, so it has to vanish once the garage
			// moves off it.
			screen = Run("show");
			Assert.Contains("Garage/Name: Harbour Shuttle", screen);
			Assert.DoesNotContain("GoldTextBonus", screen);
		}

		[Fact]
		public void Garage_AnInAppBusReachedFromAnOwnedBusOffersNoEquip()
		{
			// Bus 1 is owned and current. One step back reaches bus 0, which offers Equip, and one
			// more step back reaches the pack bus.
			Start(("TutorialCompleted", 1), ("TruckUnlocked1", 1), ("CurrentTruck", 1));
			OpenGarage(-1);
			Assert.True(Active("EquipButton"));
			Run("call Garage.ChangeTruck -1");   // the Golden Cruiser, sold only as a pack
			Assert.False(Active("EquipButton"));
		}

		[Fact]
		public void Upgrade_CostsTheSquareOfTheNextLevelUpToLevelFour()
		{
			// Engine at 3, tyres and exhaust at the top level 4 (base prices 1.000 and 10 gold).
			Start(("TutorialCompleted", 1), ("SoftCurrency", 20000), ("TruckEngine0", 3), ("TruckTires0", 4), ("TruckExhaust0", 4));
			// Engine level 3 means the next level is 4: 1.000 × 4² = 16.000 cash, and 10 × 4² =
			// 160 gold.
			string screen = OpenGarage();
			Assert.Contains("UpgradeSoft/Price: 16.000", screen);
			Assert.Contains("UpgradeHard/Price: 160", screen);

			// 20000 - 16000 = 4000. The engine now matches the tyres and exhaust at 4, so the bus
			// is fully upgraded. The buy buttons hide and the full-upgrade achievement reaches
			// stage 1.
			Buy("Garage.UpgradeSelected true");
			Assert.Equal(4000, Account.instance.SoftCurrency);
			Assert.Equal(4, Bus(0).EngineUpgradeCounter);
			Assert.False(Active("BuyUpgradesButtons"));
			Assert.Equal(1, Achievement(AchievementManager.AchievementType.FullyUpgradeTruck).curStage);

			// Selecting another part that is already at 4 must keep the buttons hidden too.
			Run("call Garage.SelectUpgrade 1");
			Assert.False(Active("BuyUpgradesButtons"));
		}

		[Fact]
		public void J17_LicenceUpgradeBuysClassBThroughConfirmPurchase()
		{
			// Level 5 opens class B. 6000 cash covers its 5.000 price and leaves 1000.
			Start(("TutorialCompleted", 1), ("PlayerLevel", 5), ("SoftCurrency", 6000));
			Run("call TopBar.UpgradeLicense");
			Run("wait 0.5");
			Assert.Contains("BuyBSoft/Price: 5.000", Run("show"));

			Run("click BuyBSoft");
			Run("wait 0.5");
			Run("click ConfirmButton");
			Run("wait 0.5");
			// The licence is saved as its enum number under licenseType, 1 for ClassB.
			Assert.Equal(Account.LicenseType.ClassB, Account.instance.License);
			Assert.Equal(1000, Account.instance.SoftCurrency);
			Assert.Equal(1, PlayerPrefs.GetInt("licenseType"));
			Assert.Contains("TopBar/License: ClassB License", Run("show"));
			Assert.True(Active("BPurchased"));
			Assert.Contains("locked: BuyBSoft", Run("click BuyBSoft"));   // owned: not sold again
			Assert.Equal(1, Achievement(AchievementManager.AchievementType.GetLicense).curAmount);
		}

		[Theory]
		[InlineData(4, true, true)]
		[InlineData(5, false, true)]
		[InlineData(15, false, false)]
		public void LicenceB_OpensAtLevelFive_C_AtLevelFifteen(int level, bool bLocked, bool cLocked)
		{
			// Level 4 keeps both licences locked, 5 opens B only, and 15 opens both. Tapping B's
			// gold button reports locked exactly when B's lock shows.
			Start(("TutorialCompleted", 1), ("PlayerLevel", level));
			Run("call TopBar.UpgradeLicense");
			Run("wait 0.5");
			Assert.Equal(bLocked, Active("BLocked"));
			Assert.Equal(cLocked, Active("CLocked"));
			Assert.Equal(bLocked, Run("click BuyBHard").Contains("locked:"));
		}

		[Fact]
		public void J18_ConfirmPurchaseWithGoldDeductsItAndRunsThePurchase()
		{
			// 10 gold is exactly the price of bus 0's first engine upgrade. The balance must drop
			// to 0 both in the account and in the saved pref.
			Start(("TutorialCompleted", 1), ("HardCurrency", 10));
			Run("call TopBar.OpenGarage");
			Buy("Garage.UpgradeSelected false");   // the engine, 10 gold at level 1
			Assert.Equal(0, Account.instance.HardCurrency);
			Assert.Equal(1, Bus(0).EngineUpgradeCounter);
			Assert.Equal(1, Achievement(AchievementManager.AchievementType.SpendGold).curAmount);
			Assert.Equal(0, PlayerPrefs.GetInt("HardCurrency"));
		}

		[Theory]
		[InlineData(1000, true)]
		[InlineData(999, false)]
		public void ConfirmPurchase_AnExactBalanceIsEnough_OneShortShowsNotEnough(int money, bool enough)
		{
			// Bus 0's first engine upgrade costs 1.000. With 1000 the confirm screen opens. With
			// 999 the not-enough screen opens, and closing it leaves the money and the engine
			// level unchanged.
			Start(("TutorialCompleted", 1), ("SoftCurrency", money));
			Run("call TopBar.OpenGarage");
			Run("call Garage.UpgradeSelected true");   // the engine, 1.000
			Run("wait 0.5");
			Assert.Equal(enough, Active("EnoughCurrencyScreen"));
			Assert.Equal(!enough, Active("NotEnoughCurrencyScreen"));
			if (enough) Run("call ConfirmPurchase.ProcessPayment");
			else Run("call ConfirmPurchase.CloseNotEnoughCurrency");
			Run("wait 0.5");
			Assert.Equal(enough ? 0 : 999, Account.instance.SoftCurrency);
			Assert.Equal(enough ? 1 : 0, Bus(0).EngineUpgradeCounter);
		}

		[Fact]
		public void J19_ExperienceRaisesOneLevelAtATimeWithTheLevelUpScreen()
		{
			// Thresholds: 500 at level 0, 750 at level 1, 1.000 at level 2.
			Start(("TutorialCompleted", 1), ("Experience", 1400), ("HardCurrency", 0));
			// Starting from 1400, the level 0 threshold of 500 leaves 900. The level 1 screen then
			// shows with +2 gold.
			string screen = Run("show");
			Assert.Contains("LevelUpScreen/LevelText: Level 1", screen);
			Assert.Contains("LevelUpScreen/RewardText: +2", screen);
			Assert.Equal(900, Account.instance.Experience);

			// Closing the screen lets the remaining 900 pass the 750 threshold for level 1. The
			// player ends at level 2 with 150 left, and the two levels together paid 4 gold.
			Run("call LevelUpScreen.CloseLevelUp");
			Assert.Equal(2, Account.instance.PlayerLevel);
			Assert.Equal(150, Account.instance.Experience);
			Assert.Equal(4, Account.instance.HardCurrency);
			Assert.Contains("TopBar/Level: Level 2", Run("show"));
		}

		[Fact]
		public void LevelUp_PaysTenGoldAtTheMaxLevel()
		{
			// Start one level below the maximum with exactly that level's threshold, 500 + 250 ×
			// level. This reaches the maximum at once, and that step pays 10 gold, which is saved
			// straight away.
			const int level = SceneBuilder.MaxLevel - 1;
			Start(("TutorialCompleted", 1), ("PlayerLevel", level), ("Experience", 500 + 250 * level), ("HardCurrency", 0));
			Assert.Equal(level + 1, Account.instance.PlayerLevel);
			Assert.Equal(10, PlayerPrefs.GetInt("HardCurrency"));
			Assert.Contains("LevelUpScreen/RewardText: +10", Run("show"));
		}
	}
}
