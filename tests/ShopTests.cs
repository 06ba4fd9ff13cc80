// J20–J24: achievements, shop and in-app packs, free gold by video, loading screen and ads,
// sound, rating and social buttons, driven through the calls the menu's buttons make.
// Purchases stay unpaid; only a test's own UnityPurchasing.ApproveNextPurchaseForTest() pays one.
using System;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using WelbeVel.Purchasing.Impl;
using Xunit;

namespace Tests
{
	public class ShopTests : GameTest
	{
		/// <summary>
		/// Returns the manager's entry for this type; List.Find gives null when no entry matches,
		/// so callers reading its fields rely on the type being present.
		/// </summary>
		static AchievementManager.Achievement Achievement(AchievementManager.AchievementType t)
		{
			return AchievementManager.instance.Achievements.Find(a => a.achievementType == t);
		}

		static GameObject Object(string name) { return SceneBuilder.FindObject(name); }
		/// <summary>
		/// activeInHierarchy is false when any parent is hidden, even if the object's own flag is
		/// set.
		/// </summary>
		static bool Active(string name) { return Object(name).activeInHierarchy; }

		void OpenShop()
		{
			// Opens the shop from the top bar, then waits half a second before callers read or tap
			// anything in it.
			Run("call TopBar.OpenShop");
			Run("wait 0.5");
		}

		/// <summary>Taps a pack's buy button; the store answers unpaid unless this test approves the purchase.</summary>
		string Buy(string button, bool approve)
		{
			// Approval is set before the tap so that it applies to the purchase this tap starts;
			// without it the store answers unpaid, which tests check through the returned output.
			if (approve) UnityPurchasing.ApproveNextPurchaseForTest();
			string output = Run("call " + button);
			Run("wait 0.5");
			return output;
		}

		// ---------------------------------------------------------------- J20 achievements

		[Fact]
		public void J20_BuyingABusFinishesAStageWhoseRewardIsClaimedOnce()
		{
			// The purchase must leave nothing of the 15000, so the final balance of 5 can only be
			// one payment of stage I's reward.
			Start(("TutorialCompleted", 1), ("SoftCurrency", 15000));
			Run("call TopBar.OpenGarage");
			Run("call Garage.ChangeTruck 1");
			Run("call Garage.BuyTruck true");
			Run("wait 0.5");
			// The bus is only bought once the confirmation's payment runs; the achievement popup
			// is checked after it.
			Run("call ConfirmPurchase.ProcessPayment");
			Run("wait 0.5");
			Assert.True(Active("AchievementPopup"));

			Run("call MenuManager.OpenAchievementMenu");   // the popup's button
			Run("wait 0.5");
			string screen = Run("show");
			Assert.Contains("AchievementCard3/Title: BuyTruck I", screen);
			Assert.Contains("AchievementCard3/RewardPanel/Reward: 5", screen);
			// The first claim pays stage I (5) and moves the card to stage II; the second finds
			// stage II at 1 of 5, so it pays nothing.
			Run("call AchievementCard3/AchievementCard.Claim");
			Run("call AchievementCard3/AchievementCard.Claim");
			Assert.Equal(5, Account.instance.SoftCurrency);
			screen = Run("show");
			Assert.Contains("AchievementCard3/Title: BuyTruck II", screen);
			Assert.Contains("AchievementCard3/Amount: 1/5", screen);
		}

		[Fact]
		public void Achievement_AdvancesOneStagePerCallAndPaysEachStageOnce()
		{
			// DriveDistance goals 1.000, 5.000 and 20.000 pay 5, 10 and 25.
			Start(("TutorialCompleted", 1), ("SoftCurrency", 0));
			// 25000 passes all three goals (1000, 5000, 20000) in one call, yet curStage only
			// reaches 1.
			Run("call AchievementManager.IncrementAchievement DriveDistance 25000");
			AchievementManager.Achievement a = Achievement(AchievementManager.AchievementType.DriveDistance);
			Assert.Equal(1, a.curStage);
			Run("call MenuManager.OpenAchievementMenu");
			// Four claims pay 5 + 10 + 25 = 40; the fourth finds every stage paid and adds
			// nothing.
			for (int i = 0; i < 4; i++) Run("call AchievementCard0/AchievementCard.Claim");
			Assert.Equal(40, Account.instance.SoftCurrency);
			Assert.True(a.Completed);
			// Once completed, a further increment leaves curAmount at 25000.
			Run("call AchievementManager.IncrementAchievement DriveDistance 1000");
			Assert.Equal(25000, a.curAmount);
			// The completion and the balance of 40 both have to survive a restart.
			Restart();
			Assert.True(Achievement(AchievementManager.AchievementType.DriveDistance).Completed);
			Assert.Equal(40, Account.instance.SoftCurrency);
		}

		[Fact]
		public void Achievement_ANextGoalPassedBeforeTheClaimWaitsForIt()
		{
			Start(("TutorialCompleted", 1), ("SoftCurrency", 0));
			Run("call AchievementManager.IncrementAchievement DriveDistance 1000");
			Run("call AchievementManager.IncrementAchievement DriveDistance 5000");   // stage I still unclaimed
			Run("call MenuManager.OpenAchievementMenu");
			Run("call AchievementCard0/AchievementCard.Claim");
			Run("call AchievementCard0/AchievementCard.Claim");
			Assert.Equal(15, Account.instance.SoftCurrency);   // stages I and II: 5 + 10
		}

		// ---------------------------------------------------------------- J21 shop and packs

		[Fact]
		public void J21_APackIsUnpaidUntilTheStoreApprovesIt()
		{
			Start(("TutorialCompleted", 1), ("HardCurrency", 0));
			OpenShop();
			string screen = Run("show");
			Assert.Contains("Pack gold_small/Price: 0.99", screen);
			Assert.Contains("Pack gold_small/Reward: 50", screen);

			// The object path is quoted because the pack's name holds a space.
			Assert.Contains("not paid", Buy("\"Pack gold_small/UnibillMenuItem.OnClick\"", false));
			Assert.Equal(0, Account.instance.HardCurrency);

			// The approved tap adds 50 gold from 0, and the test expects it saved, shown on the
			// top bar and counted once toward BuyIAP.
			Buy("\"Pack gold_small/UnibillMenuItem.OnClick\"", true);
			Assert.Equal(50, Account.instance.HardCurrency);
			Assert.Equal(50, PlayerPrefs.GetInt("HardCurrency"));
			Assert.Contains("TopBar/HardCurrency: 50", Run("show"));
			Assert.Equal(1, Achievement(AchievementManager.AchievementType.BuyIAP).curAmount);
		}

		[Fact]
		public void NoAdsPack_BoughtThroughItsButton_StopsInterstitials()
		{
			Start(("TutorialCompleted", 1));
			OpenShop();
			// The unpaid attempt must leave NoAds at 0.
			Assert.Contains("not paid", Buy("NoAdsButton.BuyNoAds", false));
			Assert.Equal(0, Account.instance.NoAds);

			Buy("NoAdsButton.BuyNoAds", true);
			Assert.Equal(1, Account.instance.NoAds);
			Run("call MenuManager.CloseShop");
			Run("wait 0.5");
			Run("call MenuManager.OpenGarage");   // the first garage visit goes through the loading screen's ad
			string output = Run("wait 1");
			// With NoAds at 1, the loading screen's wait prints no interstitial line, yet the
			// garage still opens.
			Assert.DoesNotContain("Ad shown: interstitial", output);
			Assert.True(Active("Garage"));
		}

		[Fact]
		public void BusPack_Approved_UnlocksAndEquipsItsBusFullyUpgraded()
		{
			Start(("TutorialCompleted", 1), ("HardCurrency", 0));
			OpenShop();
			// The golden bus offer is shown before the purchase and must be hidden after it.
			Assert.True(Active("GoldenTruckOffer"));
			UnityPurchasing.ApproveNextPurchaseForTest();
			Run("call \"Pack a29_pack_goldbus/UnibillMenuItem.OnClick\"");
			Run("wait 1");
			// Index 5 of AllTrucks is this pack's bus; the pack unlocks it, makes it current, sets
			// its engine counter to 4 and adds 100 gold to the starting 0.
			Stats bus = Database.instance.AllTrucks[5].myStats;
			Assert.True(bus.Unlocked);
			Assert.Equal(5, Account.instance.CurrentTruck);
			Assert.Equal(4, bus.EngineUpgradeCounter);
			Assert.Equal(100, Account.instance.HardCurrency);
			Assert.Contains("Garage/Name: Golden Cruiser", Run("show"));
			Assert.False(Active("GoldenTruckOffer"));
			// The unlock must still hold after a restart.
			Restart();
			Assert.True(Database.instance.AllTrucks[5].myStats.Unlocked);
		}

		[Fact]
		public void PurchasingConfiguration_ASecondCopyLeavesTheFirstInPlace()
		{
			Start(("TutorialCompleted", 1));
			PurchasingConfiguration first = PurchasingConfiguration.Instance;
			// A second copy of the store object is created; after a frame, Instance must still be
			// the first one.
			UnityEngine.Object.Instantiate(first.gameObject);   // the first scene's store object, loaded again
			Run("wait 0.1");
			Assert.Same(first, PurchasingConfiguration.Instance);
			OpenShop();
			// Purchases still go through the store after the copy, answering unpaid as usual.
			Assert.Contains("not paid", Buy("NoAdsButton.BuyNoAds", false));
		}

		// ---------------------------------------------------------------- J22 free gold

		[Fact]
		public void J22_ShopVideoPaysFiveGoldThreeTimesThenLocks()
		{
			// Each of three videos pays 5, giving 15; after that the button is disabled.
			Start(("TutorialCompleted", 1), ("HardCurrency", 0));
			OpenShop();
			for (int i = 0; i < 3; i++)
			{
				Assert.True(Object("VideoRewardButton").GetComponent<Button>().interactable);
				Run("call UnibillManager.WatchVideoForGold");
				Run("wait 0.1");
			}
			Assert.Equal(15, Account.instance.HardCurrency);
			Assert.False(Object("VideoRewardButton").GetComponent<Button>().interactable);
			// The remaining lock time must read as 2 or 3 hours, in h:mm:ss form.
			Assert.Matches(@"VideoRewardDisabled/LockedTime: [23]:\d\d:\d\d", Run("show"));
			Restart();
			// The lock must hold after a restart.
			Assert.False(Object("VideoRewardButton").GetComponent<Button>().interactable);
		}

		[Fact]
		public void VideoLock_LiftsThreeHoursAfterTheFirstVideo()
		{
			DateTime now = DateTime.Now;
			// Seeds the state after three videos whose cooldown began 3 hours ago today, in
			// seconds of the day; at 14:00:00, for example, that is 50400 − 10800 = 39600.
			Start(("TutorialCompleted", 1), ("cooldownStarted", 1), ("clicksPerHourCounter", 3), ("cooldownStartDay", now.DayOfYear),
				("cooldownStartTime", now.Hour * 3600 + now.Minute * 60 + now.Second - 3 * 3600));
			Assert.True(Object("VideoRewardButton").GetComponent<Button>().interactable);
		}

		[Fact]
		public void DailyPopupOffersTenGoldOnceADayFromTheSecondLaunch()
		{
			// The popup is not shown on the first launch; on the second it is, and its video pays
			// 10 gold and closes it.
			Start(("TutorialCompleted", 1), ("HardCurrency", 0));
			Assert.False(Active("FreeGoldCanvas"));
			Restart();
			Assert.True(Active("FreeGoldCanvas"));
			Run("call FreeGoldPopup.ShowVideo");
			Run("wait 0.1");
			Assert.Equal(10, Account.instance.HardCurrency);
			Assert.False(Active("FreeGoldCanvas"));
			Restart();
			// A third launch on the same day shows the popup no more.
			Assert.False(Active("FreeGoldCanvas"));
		}

		// ---------------------------------------------------------------- J23 loading screen and ads

		[Fact]
		public void J23_LoadingScreenShowsAnAdThenOpensTheGarage()
		{
			Start(("TutorialCompleted", 1));
			Run("call MenuManager.OpenGarage");
			// 0.04 s after the call the overlay covers the screen and the garage is not yet open.
			Run("wait 0.04");
			Assert.True(Active("OverLay"));
			Assert.False(Active("Garage"));
			// Within the next second the interstitial is shown, the garage opens and the overlay
			// is hidden.
			Assert.Contains("Ad shown: interstitial", Run("wait 1"));
			Assert.True(Active("Garage"));
			Assert.False(Active("OverLay"));
		}

		[Fact]
		public void LoadingScreen_HoldsASceneLoadAtNinetyPercentUntilTheAdHasClosed()
		{
			Start(("TutorialCompleted", 1));
			Run("call LoadingScreen.Load Game");
			// The ad starts within 0.02 s while the bar is held at 0.9.
			Assert.Contains("Ad shown: interstitial", Run("wait 0.02"));
			Image bar = Object("LoadingBar").GetComponent<Image>();
			Assert.Equal(0.9f, bar.fillAmount);
			Run("wait 0.1");   // the ad has closed; the scene shows after SceneDelay (0.2 s)
			Assert.Equal(0.9f, bar.fillAmount);
			// The black overlay stays up during the scene delay.
			Assert.True(Active("BlackOverLay"));
			Run("wait 1");
			Assert.False(Active("OverLay"));
		}

		[Fact]
		public void LoadingScreen_WithNoAdAFakeLoadStillCallsBackAndCloses()
		{
			Start(("TutorialCompleted", 1));
			// A bare loading screen is built in code with only its two overlays set and nothing
			// else attached; LoadFake must still run the callback within 2 s and hide both
			// overlays.
			var screen = new GameObject("BareLoadingScreen").AddComponent<WelbeVel.LoadingScreen.LoadingScreen>();
			screen.OverLay = new GameObject("BareOverLay");
			screen.BlackOverLay = new GameObject("BareBlackOverLay");
			bool called = false;
			screen.LoadFake(() => called = true);
			Run("wait 2");
			Assert.True(called);
			Assert.False(screen.OverLay.activeSelf);
			Assert.False(screen.BlackOverLay.activeSelf);
		}

		[Fact]
		public void ShowAdWhenLoaded_AnAdClosingWithNoListenerClearsItsHandlers()
		{
			Start(("TutorialCompleted", 1));
			Run("call ShowAdWhenLoaded.Show");
			// With no listener set, the closing ad must throw nothing and must leave onContinue
			// null.
			Assert.DoesNotContain("Exception", Run("wait 0.1"));
			Assert.Null(AdsHandler.Instance.onContinue);
		}

		[Fact]
		public void ShowAdWhenLoaded_AFailedAdWithNoListenerClearsItsHandlers()
		{
			Start(("TutorialCompleted", 1));
			Run("call ShowAdWhenLoaded.Show");
			// handleFailed is invoked directly, as the ad network would; Show must have set it, or
			// this call throws.
			AdsHandler.Instance.handleFailed();   // the ad network reports the ad failed to load
			Assert.Null(AdsHandler.Instance.onContinue);
			Assert.Null(AdsHandler.Instance.handleFailed);
		}

		[Fact]
		public void ShowMediatedAdOnLoad_AFailedAdWithNoListenerClearsItsHandlers()
		{
			Start(("TutorialCompleted", 1));
			var ad = new GameObject("MediatedAd").AddComponent<ShowMediatedAdOnLoad>();
			// The timeout is set before Show; a failure reported within it must clear
			// handleFailed.
			ad.timeoutLength = 5;
			ad.Show();
			AdsHandler.Instance.handleFailed();   // the ad network reports the ad failed to load
			Assert.Null(AdsHandler.Instance.handleFailed);
		}

		// ---------------------------------------------------------------- J24 sound, rate, social

		[Fact]
		public void J24_MuteIsSavedAndAppliedOnTheNextStart()
		{
			Start(("TutorialCompleted", 1));
			// Muting pauses the audio listener, and the test expects the setting saved.
			Run("click TopBar/MuteMusic");
			Assert.True(AudioListener.pause);
			// After a restart the saved value 1 pauses audio again and checks the toggle.
			Restart();
			Assert.Equal(1, Account.instance.SoundMuted);
			Assert.True(AudioListener.pause);
			Assert.Contains("TopBar/MuteMusic: [x]", Run("show"));
			// Unmuting resumes audio and saves 0.
			Run("click TopBar/MuteMusic");
			Assert.False(AudioListener.pause);
			Assert.Equal(0, PlayerPrefs.GetInt("SoundMuted"));
		}

		[Fact]
		public void Rate_AfterAPurchaseOpensTheStorePageOnce()
		{
			Start(("TutorialCompleted", 1), ("SoftCurrency", 20000));
			for (int visit = 0; visit < 2; visit++)
			{
				Run("call TopBar.OpenGarage");
				Run("call Garage.UpgradeSelected true");
				Run("wait 0.5");
				Run("call ConfirmPurchase.ProcessPayment");
				Run("wait 0.5");
				Run("call TopBar.Back");
				Run("wait 0.5");
				// Checks that the rate screen appears after the first visit's purchase only.
				Assert.Equal(visit == 0, Active("RateScreen"));
				if (visit == 0)
					Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", Run("call MenuManager.Rate"));
				Run("wait 0.5");
			}
			Assert.Equal(1, PlayerPrefs.GetInt("NoRate"));
		}

		[Theory]
		[InlineData("Facebook", "https://www.facebook.com/")]
		[InlineData("Instagram", "https://instagram.com/")]
		public void Social_PaysTwoGoldOnceAndHidesItsButton(string network, string url)
		{
			Start(("TutorialCompleted", 1), ("HardCurrency", 0));
			// Each network's button opens its page and pays 2 gold.
			Assert.Contains("OpenURL: " + url, Run("call MenuManager." + network));
			Assert.Equal(2, Account.instance.HardCurrency);
			Restart();
			// After a restart the button is hidden and the gold stays at 2, so the reward is not
			// paid again.
			Assert.False(Active(network + "Button"));
			Assert.Equal(2, Account.instance.HardCurrency);
		}
	}
}
