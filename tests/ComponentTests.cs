/*
 * Checks single scene components one by one by driving a freshly built game through the typed
 * commands of GameTest, then reading transforms, UI values and components straight from the scene.
 * Each test first saves its preferences with Start, reaches a state through menu calls and goto,
 * wait, hold, drag or tap, and then asserts on what the frame loop has left behind. Obj looks each
 * object up by name on every call rather than keeping a reference. Angle folds Euler angles so
 * they can be compared across the 0/360 seam.
 */
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class ComponentTests : GameTest
	{
		static Transform Obj(string name) { return SceneBuilder.FindObject(name).transform; }
		/// <summary>
		/// Unity reports Euler angles in 0..360, so a barrier lifted to -90 reads 270;
		/// DeltaAngle(0, 270) gives -90, which lets ranges such as -91..-85 work.
		/// </summary>
		static float Angle(float a) { return Mathf.DeltaAngle(0f, a); }

		/// <summary>
		/// TutorialCompleted is saved before the scene is built, and the 2 s wait lets the free
		/// ride settle before any goto.
		/// </summary>
		void FreeRide()
		{
			Start(("TutorialCompleted", 1));
			Run("call MenuManager.PlayFreeRide");
			Run("wait 2");
		}

		[Fact]
		public void J30_GateLiftsWhileTheBusIsInItsZoneAndLowersAfterItLeaves()
		{
			FreeRide();
			Run("goto LevelCrossing");
			Run("wait 2.5");
			// Inside the crossing's zone for 2.5 s, the barrier has turned to about -90 on z.
			Assert.InRange(Angle(Obj("Barrier").eulerAngles.z), -91f, -85f);
			Run("goto Block_0_0");
			Run("wait 2.5");
			Assert.InRange(Angle(Obj("Barrier").eulerAngles.z), -5f, 1f);
			Run("goto LevelCrossing");                // gone to another block while the barrier still lifts
			Run("wait 0.5");
			Run("goto Block_0_0");
			// Leaving 0.5 s into the lift must still end lowered: 4.5 s later the barrier is back
			// near 0.
			Run("wait 4.5");
			Assert.InRange(Angle(Obj("Barrier").eulerAngles.z), -5f, 1f);
		}

		[Fact]
		public void LampPostBreaksUnderTheBusAndStandsAgainLitWhenTheBusComesBackAtNight()
		{
			FreeRide();
			Destructible post = Obj("LampPost").GetComponent<Destructible>();
			Run("goto LampPost");
			// A non-kinematic body means the post has been knocked loose and is under physics.
			Assert.False(post.rigidBody.isKinematic);
			Assert.False(post.myLight.activeSelf);
			// The clock is set to 22:00 so the reset that follows happens at night and relights
			// the lamp.
			GameData.instance.UpdateTime(22, 0);
			Run("goto Block_5_1");
			Run("goto Block_0_0");                    // back on its block: reset
			Assert.True(post.rigidBody.isKinematic);
			// The reset puts the post back exactly on its DestrObject anchor.
			Assert.Equal(post.transform.position, post.DestrObject.position);
			Assert.True(post.myLight.activeSelf);
		}

		[Fact]
		public void PropsTurnTreesToTheCameraWindmillsAndTheLoadingSpinner()
		{
			FreeRide();
			Run("goto Tree");
			Run("hold 0.5 0 1 2");                    // turning: the camera's heading changes
			float yaw = GameManager.instance.mainCamera.transform.eulerAngles.y;
			// With precision 0 both sides are rounded to whole degrees, so the heading must have
			// moved by at least half a degree.
			Assert.NotEqual(0f, Angle(yaw), 0);
			Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(yaw, Obj("Tree").eulerAngles.y)), 0f, 1f);   // a frame behind
			Assert.NotEqual(0f, Angle(Obj("Blades").eulerAngles.z), 0);
			Rotator mill = Obj("Windmill").GetComponent<Rotator>();
			mill.myAxis = Rotator.Axis.X;             // spun on X: past 90 degrees, to 135 in 3 s
			// Zeroing the turn first gives the 3 s spin a known start: 135° about X leaves up.y at
			// cos 135° ≈ -0.71, below -0.5.
			mill.objectToRotate.localEulerAngles = Vector3.zero;
			Run("wait 3");
			Assert.True(mill.objectToRotate.up.y < -0.5f);
			// The loading screen's spinner turns while the screen shows.
			Run("call MenuManager.CloseToMenu");
			Run("wait 0.1");
			Assert.NotEqual(0f, Angle(Obj("Spinner").eulerAngles.z), 0);
		}

		[Fact]
		public void HudShowsPassengersHappinessSpeedAndNeedleWhileDrivingEmotionsFaceTheCameraAndTheFuelWarningBlinks()
		{
			Start(("TutorialCompleted", 1));
			foreach (string line in new[] { "call MenuManager.PlayRealistic", "wait 1", "call MissionScreen.SelectMissionType 0", "wait 1",
				"call MissionScreen.AcceptMission", "wait 3", "goto stop", "call InterfaceManager.OnOpenBusButtonClick", "wait 6" })
				Run(line);
			BusPlayer bus = (BusPlayer)GameData.instance.curPlayer;
			Assert.True(bus.TotalPassengersInBus() > 0);
			// The show output lists each Text by its path and value, so the HUD count must match
			// the bus's own count.
			Assert.Contains("Stats/PassengerCount/PassengerAmount: " + bus.TotalPassengersInBus(), Run("show"));
			Image mood = Obj("HappinessMeter").GetComponent<HappinessMeter>().spriteFull;
			// Happiness starts at 0, which puts the meter in its red band.
			Assert.Equal(0f, InterfaceManager.instance.Happiness.value);
			Assert.Equal(Color.red, mood.color);
			Run("call BusPlayer.SetEmotion Happy");    // as PassengerManager does: the icons face the camera
			Run("wait 0.1");
			Transform icon = System.Array.Find(bus.passengerSeats, seat => seat.passenger != null).passenger.emotions[(int)Passengers.Emotion.Happy].transform;
			Assert.True(icon.gameObject.activeInHierarchy);
			// A dot product above 0.999 means the icon faces the camera to within about 2.6°.
			Assert.True(Vector3.Dot(icon.forward, (Camera.main.transform.position - icon.position).normalized) > 0.999f);
			// A second click closes the doors; the hold then gives full throttle for 4 s.
			Run("call InterfaceManager.OnOpenBusButtonClick");
			Run("hold 1 0 0 4");
			Text speed = Obj("CurrentSpeed").GetComponent<Text>();
			// The HUD rounds speed to whole units with the "{0:0}" format.
			Assert.Equal(string.Format("{0:0}", GameData.instance.GetSpeed()), speed.text);
			Assert.True(GameData.instance.GetSpeed() > 5f);
			Assert.Equal(new Color32(104, 230, 202, 255), (Color32)speed.color);   // under the limit
			float needle = Obj("SpeedNeedle").GetChild(0).localEulerAngles.z;
			Assert.True(Angle(needle) < 119f);                                       // moved from its rest at 120

			Image warning = Obj("FuelWarning").GetComponent<Image>();
			Run("call Blinking.Play");
			Run("wait 0.6");
			// 0.6 s into the blink the warning is fully opaque red; 0.5 s later its alpha is 0.
			Assert.Equal(Color.red, warning.color);
			Run("wait 0.5");
			Assert.Equal(new Color(1, 0, 0, 0), warning.color);
		}

		[Fact]
		public void GarageAndMenuAnswerDragsTouchesAndCameraSize()
		{
			Start(("TutorialCompleted", 1));
			// Settings side window: a click slides it open, a drag follows the finger and snaps to its side.
			RectTransform side = Obj("SideWindow").GetComponent<RectTransform>();
			Run("click SideWindow");
			Run("wait 0.5");
			// A click slides the window to x = 0 (open); a 40-unit drag left then snaps it to -300
			// (closed).
			Assert.Equal(0f, side.anchoredPosition.x);
			Run("drag SideWindow -40 0 0.2");           // a drag to the left closes it
			Assert.Equal(-300f, side.anchoredPosition.x);
			// A button that scales with the menu camera.
			RectTransform sb = Obj("SelectableButton").GetComponent<RectTransform>();
			Camera menuCam = Obj("MenuCamera").GetComponent<Camera>();
			// The orthographic size is set before the garage opens, so the button is sized against
			// 50 and comes out at 100 × 40.
			menuCam.orthographicSize = 50f;
			Run("call MenuManager.OpenGarage");
			Run("wait 2");
			Assert.Equal(new Vector2(100f, 40f), sb.sizeDelta);
			// Dragging the garage panel spins the buses; one finger orbits the garage camera.
			Transform slot = Obj("TruckSlot0");
			Run("drag CameraTouchPanel 300 100 0.5");
			Assert.NotEqual(0f, Angle(slot.eulerAngles.y), 0);
			// The orbit keeps the garage camera's pitch between 20° and 88°, with 0.1° of slack.
			Assert.InRange(Obj("TruckCamera").eulerAngles.x, 19.9f, 88.1f);
			Assert.NotEqual(0f, Angle(Obj("TruckCamera").eulerAngles.y), 0);
		}

		[Fact]
		public void CompanyMapPinchZoomsItsCameraAndContent()
		{
			Start(("TutorialCompleted", 1), ("empireIsUnlocked", 1));
			Run("call MenuManager.SetEmpire true");
			Run("wait 2");
			UIManager.instance.OpenSpecific(MapManager.instance.myWindow);   // the map button
			Run("wait 1");
			Camera cam = Obj("MapCamera").GetComponent<Camera>();
			// The map camera opens at size 300, and spreading the fingers lowers it.
			Assert.Equal(300f, cam.orthographicSize);
			Run("pinch 40 0.5");                       // spreading: zoom in
			Assert.True(cam.orthographicSize < 300f);
			// Content height stays twice the orthographic size, which is half the visible height,
			// to 3 decimals.
			Assert.Equal(cam.orthographicSize * 2f, Obj("MapContent").GetComponent<RectTransform>().sizeDelta.y, 3);
		}

		[Fact]
		public void LoadingScreenCyclesItsTextFillsAndShowsTheHeldProgress()
		{
			Start(("TutorialCompleted", 1));
			Text text = Obj("LoadingText").GetComponent<Text>();
			Image circle = Obj("LoadingCircle").GetComponent<Image>();
			Run("call LoadingScreen.ShowLoadingScreen");
			Run("wait 0.1");
			// The text gains one dot at a time: four dots at 0.1 s, five after 2.1 s.
			Assert.Equal("Loading....", text.text);
			// The circle fills over about one second: 0.05–0.3 at 0.1 s, nearly full at 1 s.
			Assert.InRange(circle.fillAmount, 0.05f, 0.3f);
			Run("wait 0.9");
			Assert.InRange(circle.fillAmount, 0.95f, 1f);
			Run("wait 1.1");
			Assert.Equal("Loading.....", text.text);
			// A requested progress of 1 is held at 90%, on both the label and the bar.
			Run("call LoadingScreen.Load 1");
			Run("wait 0.1");
			Assert.Equal("90%", Obj("Percent").GetComponent<Text>().text);
			Assert.Equal(0.9f, Obj("LoadingBar").GetComponent<Image>().fillAmount, 3);
		}

		[Fact]
		public void CamerasCullEffectsAndTheGpsCameraGetsItsOwnRoadColours()
		{
			FreeRide();
			Assert.Equal(100f, GameManager.instance.mainCamera.GetComponent<Camera>().layerCullDistances[LayerMask.NameToLayer("TransparentFX")]);
			Renderer ground = Obj("Block_0_0").FindChild("Ground").GetComponent<Renderer>();
			Material[] mats = ground.sharedMaterials;
			Run("wait 0.1");
			// Assert.Equal compares the arrays element by element, so a renderer that swapped in
			// fresh materials would fail here.
			Assert.Equal(mats, ground.sharedMaterials);   // the same materials each frame, no new copies
			// Reading Renderer.material gives an instance whose name gains a suffix, hence
			// StartsWith and not Equal.
			Assert.StartsWith("GPSRoads", ground.material.name);
			Assert.StartsWith("GPSGrass", ground.materials[1].name);
		}

		[Fact]
		public void BatchingButtonSwapsTheIndustrialAreaForABatchedCopyAndBack()
		{
			FreeRide();
			Run("goto Block_2_2");
			Transform area = Obj("IndustrialArea");
			// GUI rows count from the top and taps from the bottom: on a 720-pixel screen, the
			// button's middle row 275 becomes y = 445.
			Run("tap 275 445");                        // the GUI button at (250, 250)-(300, 300) from the top
			Assert.False(area.GetChild(0).gameObject.activeSelf);
			Assert.NotNull(area.FindChild("Industrial_Batched"));
			// A second tap on the same spot restores the original area and removes the batched
			// copy.
			Run("tap 275 445");
			Assert.True(area.GetChild(0).gameObject.activeSelf);
			Assert.Null(area.FindChild("Industrial_Batched"));
		}

		[Fact]
		public void TrafficCarDespawnsOnceNoCameraSeesIt()
		{
			FreeRide();
			Run("wait 3");
			NPC car = Object.FindObjectOfType<NPC>();
			Assert.NotNull(car);
			Run("goto Block_5_1");
			// Unity's overloaded == reports a destroyed object as null even though the C#
			// reference is still set, so Assert.Null would not see it.
			Assert.True(car == null);
		}

		[Fact]
		public void MissionDifficultyMapsItsCurveIntoTheAngryRange()
		{
			Start();
			// get_AngrySpeed is the property's getter, called directly; the command prints the
			// returned value after "=>".
			Assert.Contains("=> 2", Run("call MissionDifficulty.get_AngrySpeed"));
		}

		[Fact]
		public void J31_DoTweenDemosAnimateTheirTargets()
		{
			Start();
			// The targets' expected positions are offsets from this root, taken before any tween
			// runs.
			Vector3 o = Obj("DOTweenDemos").position;
			Run("wait 0.9");                          // one second in: at the far end of each move
			Assert.True(Vector3.Distance(o + new Vector3(-2, 2, 0), Obj("CubeA").position) < 0.05f);
			Assert.True(Vector3.Distance(o + new Vector3(1, 2, 0), Obj("CubeB").position) < 0.05f);
			// Precision 1 for the height and 0 for the 135° turn leave room for the tween's last
			// frame.
			Assert.Equal(2f, Obj("Cube").position.y, 1);
			Assert.Equal(135f, Obj("Cube").eulerAngles.y, 0);
			Run("wait 1");
			Assert.Equal(0.2f, Obj("Cube").localScale.y, 1);
			Assert.Equal(o.x + 4f, Obj("Cube").position.x, 1);
			Run("wait 7");                            // four yoyo loops: back where it started
			// After the yoyo loops the cube must be back exactly where it started.
			Assert.Equal(o, Obj("Cube").position);
		}
	}
}
