// Free ride (J6) and pause and quit (J7).
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MenuTests : GameTest
	{
		[Fact]
		public void J6_FreeRideStartsAtTheLastLocationWithoutAMissionAndCloseToMenuReturns()
		{
			// Location 3 proves the player starts at that location's PlayerStart. A free ride sets
			// no mission and raises the saved FreeRide achievement counter.
			Start(("TutorialCompleted", 1), ("LastLocation", 3));
			Run("call MenuManager.PlayFreeRide");
			Run("wait 1");
			Assert.Equal(WorldManager.instance.Locations[3].PlayerStart.position, GameData.instance.curPlayer.transform.position);
			Assert.Null(GameData.instance.curMission);
			Assert.False(MenuManager.instance.MainMenu.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("FreeRidecurAmount"));
			// Closing to the menu must show the main menu again and drop the player object.
			Run("call MenuManager.CloseToMenu");
			Run("wait 1");
			Assert.True(MenuManager.instance.MainMenu.activeSelf);
			Assert.Null(GameData.instance.curPlayer);
		}

		[Fact]
		public void J7_PauseFreezesTimeAndMutesResumeRestoresAndQuitSavesTheClock()
		{
			Start(("TutorialCompleted", 1));
			Run("call MenuManager.PlayFreeRide");
			Run("wait 1");
			// Escape opens the pause screen with time scale 0 and audio paused. The clock text
			// must not change over five seconds of waiting.
			Run("key Escape");
			Run("wait 0.5");
			Assert.Contains("Pause/Title: Paused", Run("show"));
			Assert.Equal(0f, Time.timeScale);
			Assert.True(AudioListener.pause);
			string clock = InterfaceManager.instance.Time.text;
			Run("wait 5");
			Assert.Equal(clock, InterfaceManager.instance.Time.text);
			Run("call MenuManager.ClosePause");
			Assert.Equal(1f, Time.timeScale);
			Assert.False(AudioListener.pause);
			Run("call MenuManager.OpenQuitConfirm");
			Run("wait 0.5");
			Assert.Contains("Do you really want to quit?", Run("show"));
			// The clock in minutes since midnight, e.g. 9:30 → 570. Quit saves this as
			// CurrentTime, and a restart reads it back.
			int minutes = GameData.instance.Hour * 60 + GameData.instance.Minute;
			Run("call MenuManager.Quit");   // the confirm's Quit button
			Assert.Equal(minutes, PlayerPrefs.GetInt("CurrentTime"));
			Restart();
			Assert.Equal(minutes, Account.instance.lastRecordedTime);
		}

		[Fact]
		public void QuittingFromTheMenuKeepsTheSavedClock()
		{
			// 9 × 60 = 540. Quitting from the main menu with no ride running leaves this stored
			// value as it was.
			Start(("TutorialCompleted", 1), ("CurrentTime", 9 * 60));
			Run("call MenuManager.Quit");
			Assert.Equal(9 * 60, PlayerPrefs.GetInt("CurrentTime"));
		}
	}
}
