// The start's scene builder, props part (after the world, menu and company are made): the scene's small
// decorating and demo components. On every road block a ground renderer whose road and grass materials
// swap for the GPS camera (MinimapColor); on the town blocks a tree sprite (BillBoard), a windmill
// (Rotator) and statically batched houses (Batcher), and in Dunmore an industrial area with the batching
// test button (BatcherRuntime); traffic cars that despawn once no camera sees them (NPCRemove); passengers'
// emotion icons facing the camera (LookAtCamera); the main camera's cull distance for effects
// (LayerDistance); a blinking fuel warning on the HUD (Blinking); the loading screen's text, spinner,
// fill animation and progress bar; the garage camera's touch orbit; the company map's pinch zoom; a
// mission difficulty curve; and the DOTween demos (Basics, Sequences).
using UnityEngine;
using UnityEngine.UI;
using LoadingScreenC = WelbeVel.LoadingScreen.LoadingScreen;

namespace Host
{
	public static partial class SceneBuilder
	{
		static void BuildProps()
		{
			foreach (RoadBlock rb in blocks)
			{
				if (rb == null) continue;
				Renderer ground = Make("Ground", rb.transform, typeof(Renderer)).GetComponent<Renderer>();
				ground.materials = new[] { Blank<Material>("Road"), Blank<Material>("Grass") };
				ground.gameObject.AddComponent<MinimapColor>().myRenderer = ground;
			}
			foreach (var l in LocationData)
			{
				RoadBlock rb = blocks[l.i, l.j];
				Make("Tree", rb.PropsParent, typeof(Renderer), typeof(BillBoard)).transform.localPosition = new Vector3(20, 0, 30);
				GameObject mill = Make("Windmill", rb.PropsParent, typeof(Renderer));
				mill.transform.localPosition = new Vector3(-30, 0, 40);
				Rotator rot = mill.AddComponent<Rotator>();
				rot.objectToRotate = Make("Blades", mill.transform).transform;
				rot.myAxis = Rotator.Axis.Z;
				rot.speed = 45f;
				GameObject houses = Make("Houses", rb.PropsParent, typeof(Batcher));
				Make("House", houses.transform, typeof(Renderer)).transform.localPosition = new Vector3(30, 0, -30);
			}
			GameObject industry = Make("IndustrialArea", blocks[GridSize - 1, GridSize - 1].PropsParent, typeof(BatcherRuntime));
			industry.GetComponent<BatcherRuntime>().testingbuttonTexture = Blank<Texture>("BatchButton");
			Make("Industrial", industry.transform, typeof(Renderer)).transform.localPosition = new Vector3(-40, 0, -40);

			foreach (SpawnManager.TrafficCar tc in Find<SpawnManager>().NPCs)
			{
				tc.Car.AddComponent<Renderer>();
				tc.Car.AddComponent<NPCRemove>().myNPC = tc.Car.GetComponent<NPC>();
			}
			foreach (Passengers p in Find<Database>().AllPassengers)
				foreach (GameObject e in p.emotions) e.AddComponent<LookAtCamera>();

			LayerDistance ld = gameManager.mainCamera.gameObject.AddComponent<LayerDistance>();
			ld.Layer = "TransparentFX";
			ld.Objects = 100f;

			InterfaceManager im = Find<InterfaceManager>();
			Blinking blink = Make("FuelWarning", im.transform, typeof(RectTransform), typeof(Image)).AddComponent<Blinking>();
			blink.colorOn = Color.red;
			blink.colorOff = new Color(1, 0, 0, 0);
			blink.blinkDelay = 0.5f;

			LoadingScreenC ls = Find<LoadingScreenC>();
			Transform overlay = ls.OverLay.transform;
			Transform loadingText = overlay.FindChild("LoadingText");
			loadingText.gameObject.AddComponent<LoadingText>().textComponent = loadingText.GetComponent<Text>();
			GameObject spinner = Make("Spinner", overlay, typeof(RectTransform), typeof(Image));
			spinner.AddComponent<ObjectRotator>().target = spinner.transform;
			spinner.GetComponent<ObjectRotator>().speed = new Vector3(0, 0, -6);
			GameObject circle = Make("LoadingCircle", overlay, typeof(RectTransform), typeof(Image), typeof(LoadingAnimation));
			circle.GetComponent<LoadingAnimation>().image = circle.GetComponent<Image>();
			ProgressBar bar = ls.gameObject.AddComponent<ProgressBar>();
			bar.Bar = ls.loadingBar;
			bar.Text = MakeText("Percent", overlay, "");

			Find<Garage>().TruckCamera.gameObject.AddComponent<TouchCameraOrbit>();

			Transform map = Find<MapManager>().myWindow.transform;
			PinchZoom zoom = Add<PinchZoom>("MapZoom", map);
			zoom.myCamera = Make("MapCamera", map, typeof(Camera)).GetComponent<Camera>();
			zoom.holdLocation = Make("MapContent", zoom.transform, typeof(RectTransform)).GetComponent<RectTransform>();
			zoom.minZoom = 50f; zoom.maxZoom = 300f; zoom.zoomSpeed = 2f;

			MissionDifficulty md = Add<MissionDifficulty>("MissionDifficulty", Managers);
			md.Happy = Curve(0, 0, 1, 1);
			md.CurrentMission = 5; md.TotalMissions = 10;
			md.MinAngry = 1; md.MaxAngry = 3;

			Transform demos = Make("DOTweenDemos").transform;
			demos.position = new Vector3(0, 0, 5000);
			Basics basics = Add<Basics>("Basics", demos);
			basics.cubeA = Make("CubeA", basics.transform).transform;
			basics.cubeB = Make("CubeB", basics.transform).transform;
			basics.cubeB.localPosition = new Vector3(3, 0, 0);
			Sequences seq = Add<Sequences>("Sequences", demos);
			seq.target = Make("Cube", seq.transform).transform;
		}
	}
}
