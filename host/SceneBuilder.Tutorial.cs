// The start's scene builder, tutorial part: the driving tutorial's own small road far west of the
// main world (the tutorial starts the game without showing the main world). Four road blocks made
// like the main world's (a road north from a dead end, a corner, a dead end east): the start block
// with the spawn point, the first stop (passengers board, the bus is held there) and a barrier; the
// end block with the last stop (passengers leave); a fuel reminder and a finish trigger on the way.
// The stops sit under their own always-active root so that their Awake (which hides them, as every
// stop does) runs at scene load, before the TutorialManager hides the tutorial world.
using System;
using UnityEngine;

namespace Host
{
	public static partial class SceneBuilder
	{
		/// <summary>Where the tutorial road lies: far from the main world's blocks.</summary>
		public static readonly Vector3 TutorialOffset = new Vector3(-2000f, 0f, 0f);

		/// <summary>Builds the tutorial world; the result links it into the TutorialManager made afterwards.</summary>
		static Action<TutorialManager> BuildTutorialWorld()
		{
			Transform world = Make("TutorialWorld").transform;
			Transform stops = Make("TutorialStops").transform;

			// The main world's block maker works on the grid `blocks`; the tutorial blocks get a grid
			// of their own while they are made, and are moved to TutorialOffset at the end.
			RoadBlock[,] mainGrid = blocks;
			blocks = new RoadBlock[GridSize, GridSize];
			(int i, int j)[] cells = { (0, 0), (0, 1), (0, 2), (1, 2) };
			// Found by WorldManager.SetWorld once the bus leaves the start block.
			BuildBlocks(cells, world);
			// No traffic on the tutorial road: its blocks have no cells for WorldManager to spawn cars in.
			foreach (var c in cells)
			{
				blocks[c.i, c.j].gameObject.name = "TutorialBlock_" + c.i + "_" + c.j;
				blocks[c.i, c.j].myNodeNetwork.Cells.Clear();
			}
			RoadBlock start = blocks[0, 1], end = blocks[0, 2];
			blocks = mainGrid;
			Vector3 cs = Centre(0, 1), ce = Centre(0, 2);

			// The bus starts on the start block's south arm, heading north to the first stop.
			Transform spawn = Make("TutorialPlayerSpawn", world).transform;
			LanePose(spawn, cs, Vector3.back, 90);
			BusStopTutorial first = MakeTutorialStop("TutorialStopStart", stops, start, cs, Vector3.back, 40, true, 3);
			first.lockBus = true;
			BusStopTutorial last = MakeTutorialStop("TutorialStopEnd", stops, end, ce, Vector3.back, 40, false, 0);

			// A barrier across the northbound lane past the first stop, lifted when the GPS part starts.
			GameObject barrier = Make("RoadBlocking", world, typeof(BoxCollider));
			barrier.transform.position = cs + Vector3.back * 25 + Vector3.right * 3;
			barrier.GetComponent<BoxCollider>().size = new Vector3(8, 3, 1);
			barrier.GetComponent<BoxCollider>().center = new Vector3(0, 1.5f, 0);

			Transform park = Make("LearnParkLocation", world).transform;
			park.position = ce + new Vector3(60, 0, 10);
			Transform cargoSpawn = Make("CargoSpawnLocation", world).transform;
			cargoSpawn.position = ce + new Vector3(20, 0, 10);
			Transform cargoDrop = Make("CargoDropLocation", world).transform;
			cargoDrop.position = ce + new Vector3(90, 0, 10);
			GameObject fuel = MakeTutorialTrigger("FuelTrigger", world, cs + Vector3.forward * 60, false);
			GameObject finish = MakeTutorialTrigger("FinishTrigger", world, ce + Vector3.back * 80, false);
			GameObject parking = MakeTutorialTrigger("ParkingTrigger", world, park.position, true);
			GameObject cargo = MakeTutorialTrigger("CargoTrigger", world, cargoSpawn.position, true);
			GameObject drop = MakeTutorialTrigger("DropInstructionTrigger", world, cargoDrop.position, true);

			world.position = TutorialOffset;
			stops.position = TutorialOffset;

			return tm =>
			{
				tm.TutorialWorld = world.gameObject;
				tm.PlayerSpawn = spawn;
				tm.StartBlock = start;
				tm.EndBlock = end;
				tm.busStopStart = first;
				tm.BusStopEnd = last;
				tm.roadBlocking = barrier;
				tm.LearnParkLocation = park;
				tm.CargoSpawnLocation = cargoSpawn;
				tm.CargoDropLocation = cargoDrop;
				tm.FuelTrigger = fuel;
				tm.finishTrigger = finish;
				tm.ParkingTrigger = parking;
				tm.CargoTrigger = cargo;
				tm.DropInstructionTrigger = drop;
			};
		}

		/// <summary>A tutorial stop on the inbound lane of side s (like the main world's stops), with `passengers` waiting.</summary>
		static BusStopTutorial MakeTutorialStop(string name, Transform parent, RoadBlock rb, Vector3 c, Vector3 s, float dist, bool enter, int passengers)
		{
			GameObject go = MakeTrigger(name, parent, new Vector3(8, 3, 16), new Vector3(-2, 1.5f, 0));
			LanePose(go.transform, c, s, dist, 7);
			BusStopTutorial stop = go.AddComponent<BusStopTutorial>();
			AISpawn spawn = go.AddComponent<AISpawn>();
			spawn.size = new Vector2(2, 8);
			spawn.total = passengers;
			stop.spawn = spawn;
			stop.roadBlock = rb;
			stop.enterBus = enter;
			stop.spawnPosition = Make(name + "_BusSpawn", parent).transform;
			LanePose(stop.spawnPosition, c, s, Mathf.Min(dist + 30, 98));
			// Where a held bus is put: on the lane beside the stop.
			stop.lockLocation = Make(name + "_Lock", parent).transform;
			LanePose(stop.lockLocation, c, s, dist);
			return stop;
		}

		/// <summary>A trigger zone across the road that moves the tutorial on.</summary>
		static GameObject MakeTutorialTrigger(string name, Transform parent, Vector3 position, bool requiresHelpers)
		{
			GameObject go = MakeTrigger(name, parent, new Vector3(14, 4, 4), new Vector3(0, 2, 0));
			go.transform.position = position;
			go.AddComponent<TutorialTrigger>().requiresHelpers = requiresHelpers;
			return go;
		}
	}
}
