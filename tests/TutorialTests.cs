/*
 * Plays the first-launch tutorial through its windows with call, goto and wait commands. Along the
 * way it checks passenger counts, the window texts, the GPS map and road barrier, the absence of
 * traffic, and the saved completion flag. It also checks that career then opens its mode popup
 * instead of the tutorial. Other tests check the door step's two-second delay and that stop
 * windows pause time until they are closed or the tutorial is quit.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class TutorialTests : GameTest
	{
		void Steps(params string[] lines)
		{
			foreach (string line in lines) Run(line);
		}

		/// <summary>
		/// Casts the current player to BusPlayer; the cast throws if the player is another type.
		/// </summary>
		static BusPlayer Bus { get { return (BusPlayer)GameData.instance.curPlayer; } }

		/// <summary>A first launch: the career toggle starts the tutorial; on to the first stop, the doors opened
		/// and everyone boards. `closeDoors` closes them again (which brings the "all in" window).</summary>
		void BoardAtTheFirstStop(bool closeDoors = true)
		{
			// A start with nothing saved is a first launch, so the career toggle opens the
			// tutorial; "wait 8" leaves time for everyone to board.
			Start();
			Steps("call MenuManager.ToggleCareer true", "wait 2",
				"call TutorialManager.CloseAndNext", "wait 1",            // welcome -> drive to the stop
				"call TutorialManager.CloseTutorialWindow", "wait 1",
				"goto TutorialStopStart", "wait 1",                        // the stop's window
				"call TutorialManager.CloseTutorialWindow",
				"call InterfaceManager.OnOpenBusButtonClick", "wait 8");
			// A second door click closes the doors again; passing false leaves them open.
			if (closeDoors) Steps("call InterfaceManager.OnOpenBusButtonClick", "wait 1");
		}

		[Fact]
		public void J29_FirstCareerAttemptRunsTheTutorialThenCareerOpens()
		{
			BoardAtTheFirstStop();
			// Three passengers have boarded at the first stop.
			Assert.Equal(3, Bus.TotalPassengersInBus());
			Assert.Contains("All passengers are in.", Run("show"));
			Steps("call TutorialManager.CloseAndNext", "wait 1", "call TutorialManager.CloseAndNext", "wait 3");
			// Doors closed: straight to the GPS step, the barrier lifted and the map shown.
			Assert.Contains("Follow the GPS route", Run("show"));
			Assert.True(TutorialManager.instance.GPSMap.activeSelf);
			Assert.False(TutorialManager.instance.roadBlocking.activeSelf);
			Steps("call TutorialManager.CloseTutorialWindow", "wait 5");
			// No NPC may exist anywhere while driving the tutorial road.
			Assert.Empty(Object.FindObjectsOfType<NPC>());   // no traffic on the tutorial road
			Steps("goto FuelTrigger", "wait 0.5");
			Assert.Contains("Low on fuel?", Run("show"));
			Steps("call TutorialManager.CloseTutorialWindow", "wait 1", "goto FinishTrigger", "wait 0.5",
				"call TutorialManager.CloseTutorialWindow", "wait 1", "goto TutorialStopEnd", "wait 0.5");
			Assert.Contains("let the passengers out", Run("show"));
			Steps("call TutorialManager.CloseTutorialWindow", "call InterfaceManager.OnOpenBusButtonClick", "wait 8");
			// Opening the doors at the end stop lets all three passengers out.
			Assert.Equal(0, Bus.TotalPassengersInBus());
			Steps("call TutorialManager.CloseAndNext", "wait 1", "call TutorialManager.CloseAndNext", "wait 1",
				"call TutorialManager.TutorialCompleted", "wait 2");
			Assert.Equal(1, PlayerPrefs.GetInt("TutorialCompleted"));
			string menu = Run("show");
			Assert.Contains("not driving", menu);
			Assert.Contains("MainMenu/CareerToggle", menu);
			Assert.DoesNotContain("TutorialWindow", menu);
			// Career now opens its popup instead of the tutorial.
			Steps("call MenuManager.ToggleCareer true", "wait 2");
			string career = Run("show");
			Assert.Contains("Choose a game mode", career);
			Assert.DoesNotContain("Welcome", career);
		}

		[Fact]
		public void DoorStepWaitsTwoSecondsThenAsksToCloseOpenDoors()
		{
			BoardAtTheFirstStop();
			// The helper closed the doors; this click opens them again so the door step has open
			// doors to warn about.
			Run("call InterfaceManager.OnOpenBusButtonClick");
			Steps("call TutorialManager.CloseAndNext", "wait 1", "call TutorialManager.CloseAndNext", "wait 1");
			Assert.Contains("Check that the doors are closed.", Run("show"));   // under two seconds: still waiting
			Run("wait 1.5");
			// After a further 1.5 s, over two seconds in all, the step asks for the doors to be
			// closed.
			Assert.Contains("Close the doors before you drive on.", Run("show"));
		}

		[Fact]
		public void TheStopWindowPausesTheGameUntilClosedAndTheDrivingWindowDoesNot()
		{
			Start();
			Steps("call MenuManager.ToggleCareer true", "wait 2", "call TutorialManager.CloseAndNext", "wait 1");
			Assert.Equal(1f, Time.timeScale);                              // "drive to the stop"
			Steps("call TutorialManager.CloseTutorialWindow", "wait 1", "goto TutorialStopStart", "wait 1");
			Assert.Equal(0f, Time.timeScale);
			// With timeScale at 0, Time.time must not move over a one-second wait.
			float clock = Time.time;
			Run("wait 1");
			Assert.Equal(clock, Time.time);
			Run("call TutorialManager.CloseTutorialWindow");
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void QuittingTheTutorialAtAPausingWindowLetsTheGameRunAgain()
		{
			Start();
			Steps("call MenuManager.ToggleCareer true", "wait 2", "call TutorialManager.CloseAndNext", "wait 1",
				"call TutorialManager.CloseTutorialWindow", "wait 1", "goto TutorialStopStart", "wait 1");
			Assert.Equal(0f, Time.timeScale);
			// Quitting the tutorial from a pausing window must restore timeScale to 1.
			Run("call TutorialManager.QuitTutorial");
			Assert.Equal(1f, Time.timeScale);
		}
	}
}
