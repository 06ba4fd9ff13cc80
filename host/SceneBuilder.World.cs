// The start's scene builder, part 2: the small world the game is driven in.
// A 3×3 grid of road blocks 200 units apart ("Block_i_j" at x = 200 i, z = 200 j), with a country road of
// three more blocks east from the middle row (Block_3_1 .. Block_5_1), each a crossing of
// two-lane roads (right-hand traffic, lanes 3 units off the axis) with a node network whose lines run
// from each entry to each other exit; a location with four bus stops on each corner block; two gas
// stations on the centre block; a speeding camera, a traffic light and a level-crossing gate.
// Everything sits under "World" (GameManager.world), which GameManager hides until a game starts.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneBuilder
	{
		/// <summary>Grid size of the world (blocks per side) and the block spacing the scripts assume.</summary>
		public const int GridSize = 3;
		public const float BlockSize = 200f;

		/// <summary>
		/// Blocks of the country road east of the grid (no towns): from its end the grid's west side is more than
		/// four connections away, the reach of WorldManager.SetNewBlock, so those blocks are hidden there.
		/// </summary>
		public const int RoadLength = 3;

		/// <summary>
		/// Unity's "Ignore Raycast" layer: the trigger zones on the roads (stops, drop-offs, pumps, camera, light,
		/// crossing) are on it, so the traffic cars' obstacle rays see through them.
		/// </summary>
		const int IgnoreRaycast = 2;

		/// <summary>Road blocks by grid index [i, j].</summary>
		static RoadBlock[,] blocks;

		static readonly Vector3[] Sides = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };
		static readonly string[] SideNames = { "N", "E", "S", "W" };

		/// <summary>Locations on the corner blocks: name, grid i, grid j.</summary>
		static readonly (string name, int i, int j)[] LocationData = {
			("Ashford", 0, 0), ("Brookvale", 2, 0), ("Cedar Hill", 0, 2), ("Dunmore", 2, 2),
		};

		static void BuildWorld()
		{
			Transform world = Make("World").transform;
			gameManager.world = world.gameObject;

			blocks = new RoadBlock[GridSize + RoadLength, GridSize];
			List<(int i, int j)> cells = new List<(int i, int j)>();
			for (int i = 0; i < GridSize; i++)
				for (int j = 0; j < GridSize; j++)
					cells.Add((i, j));
			for (int k = 0; k < RoadLength; k++) cells.Add((GridSize + k, GridSize / 2));
			BuildBlocks(cells, world);

			List<Location> locations = new List<Location>();
			foreach (var l in LocationData) locations.Add(MakeLocation(l.name, blocks[l.i, l.j], l.i, l.j));
			for (int a = 0; a < locations.Count; a++)
			{
				Location loc = locations[a];
				List<Location> adjacent = new List<Location>(), all = new List<Location>();
				for (int b = 0; b < locations.Count; b++)
				{
					if (a == b) continue;
					all.Add(locations[b]);
					if (LocationData[a].i == LocationData[b].i || LocationData[a].j == LocationData[b].j) adjacent.Add(locations[b]);
				}
				// Tier 0: the towns one side away; tiers 1 and 2: every other town.
				loc.Connections = new List<Location.LocationConnection> {
					new Location.LocationConnection { Connections = adjacent },
					new Location.LocationConnection { Connections = new List<Location>(all) },
					new Location.LocationConnection { Connections = new List<Location>(all) },
				};
			}
			worldManager.Locations = locations;

			BuildGasStations(blocks[1, 1]);
			BuildSpeedingCamera(blocks[1, 0]);
			BuildTrafficLight(blocks[0, 1]);
			BuildGate(blocks[2, 1]);
		}

		/// <summary>A block on each cell of `blocks`, joined to its neighbours and given its nodes; WorldManager.SetWorld
		/// finds them in AllBlocks.</summary>
		static void BuildBlocks(IList<(int i, int j)> cells, Transform world)
		{
			foreach (var c in cells)
			{
				blocks[c.i, c.j] = MakeBlock(c.i, c.j, world);
				worldManager.AllBlocks.Add(blocks[c.i, c.j]);
			}
			foreach (var c in cells)
				foreach (Vector3 s in Sides)
				{
					RoadBlock n = BlockAt(c.i + (int)s.x, c.j + (int)s.z);
					if (n != null) blocks[c.i, c.j].RoadBlockConnections.Add(n);
				}
			foreach (var c in cells) BuildNodes(blocks[c.i, c.j], c.i, c.j);
		}

		static RoadBlock BlockAt(int i, int j)
		{
			return i >= 0 && j >= 0 && i < blocks.GetLength(0) && j < blocks.GetLength(1) ? blocks[i, j] : null;
		}

		static Vector3 Centre(int i, int j)
		{
			return new Vector3(i * BlockSize, 0, j * BlockSize);
		}

		/// <summary>Right of a travel direction (Unity's left-handed axes: right of forward is +x).</summary>
		static Vector3 RightOf(Vector3 dir)
		{
			return Vector3.Cross(Vector3.up, dir);
		}

		/// <summary>Whether block (i, j) has a road leaving on side s.</summary>
		static bool HasSide(int i, int j, Vector3 s)
		{
			return BlockAt(i + (int)s.x, j + (int)s.z) != null;
		}

		static RoadBlock MakeBlock(int i, int j, Transform world)
		{
			GameObject go = Make("Block_" + i + "_" + j, world);
			go.transform.position = Centre(i, j);
			RoadBlock rb = go.AddComponent<RoadBlock>();
			rb.Pivot = Make("Pivot", go.transform).transform;
			rb.PropsParent = Make("Props", go.transform).transform;
			bool town = (i == 0 || i == GridSize - 1) && (j == 0 || j == GridSize - 1);
			rb.SpeedLimit = town ? 50 : 70;
			rb.NPCSpeed = town ? 8 : 11;
			rb.GPSMap = Blank<Sprite>("GPS_" + go.name);
			rb.myNodeNetwork = Make("NodeNetwork", go.transform).AddComponent<NodeNetwork>();

			// Two street lamps: a plain light and a lamp post that breaks when the bus hits it.
			GameObject lamp = Make("StreetLight", go.transform, typeof(Light));
			lamp.transform.localPosition = new Vector3(10, 6, 10);
			rb.Lights.Add(lamp);
			GameObject post = MakeTrigger("LampPost", go.transform, new Vector3(0.6f, 6, 0.6f), new Vector3(0, 3, 0), typeof(Rigidbody));
			post.transform.localPosition = new Vector3(-10, 0, -10);
			Destructible d = post.AddComponent<Destructible>();
			d.rigidBody = post.GetComponent<Rigidbody>();
			d.DestrObject = Make("Pole", post.transform).transform;
			d.myLight = Make("Lamp", post.transform, typeof(Light));
			rb.DestructibleLights.Add(d);
			return rb;
		}

		static Node MakeNode(NodeNetwork net, string name, Vector3 pos)
		{
			Node n = Add<Node>(name, net.transform);
			n.transform.position = pos;
			net.Nodes.Add(n);
			return n;
		}

		/// <summary>
		/// Per road side s: Begin (at the edge, inbound lane) → In → Mid (near the centre) → the OutNear of
		/// each other side → OutFar → End (at the edge, outbound lane, 1 unit from the neighbour's Begin).
		/// </summary>
		static void BuildNodes(RoadBlock rb, int i, int j)
		{
			NodeNetwork net = rb.myNodeNetwork;
			Vector3 c = Centre(i, j);
			var begin = new Dictionary<int, Node>();
			var inner = new Dictionary<int, Node>();
			var mid = new Dictionary<int, Node>();
			var outNear = new Dictionary<int, Node>();
			var outFar = new Dictionary<int, Node>();
			var end = new Dictionary<int, Node>();
			for (int k = 0; k < 4; k++)
			{
				Vector3 s = Sides[k];
				if (!HasSide(i, j, s)) continue;
				Vector3 rin = RightOf(-s) * 3, rout = RightOf(s) * 3;
				begin[k] = MakeNode(net, "Begin" + SideNames[k], c + s * 99.5f + rin);
				inner[k] = MakeNode(net, "In" + SideNames[k], c + s * 50 + rin);
				mid[k] = MakeNode(net, "Mid" + SideNames[k], c + s * 8 + rin);
				outNear[k] = MakeNode(net, "OutNear" + SideNames[k], c + s * 12 + rout);
				outFar[k] = MakeNode(net, "OutFar" + SideNames[k], c + s * 60 + rout);
				end[k] = MakeNode(net, "End" + SideNames[k], c + s * 99.5f + rout);
				net.BeginNodes.Add(begin[k]);
				net.EndNodes.Add(end[k]);
				begin[k].NodeConnections.Add(inner[k]);
				inner[k].NodeConnections.Add(mid[k]);
				outNear[k].NodeConnections.Add(outFar[k]);
				outFar[k].NodeConnections.Add(end[k]);
			}
			foreach (int k in begin.Keys)
			{
				foreach (int t in begin.Keys)
				{
					if (t == k) continue;
					mid[k].NodeConnections.Add(outNear[t]);
					NodeNetwork.Line line = new NodeNetwork.Line();
					line.Nodes.AddRange(new[] { begin[k], inner[k], mid[k], outNear[t], outFar[t], end[t] });
					net.Lines.Add(line);
				}
				// A spawn cell per arm, at the arm's outer end: WorldManager spawns only in cells over 122 units
				// away and ahead of the bus, so a bus on one arm gets traffic on the others.
				NodeNetwork.Cell cell = new NodeNetwork.Cell { Pivot = Sides[k] * 90 };
				cell.Nodes.Add(inner[k]);
				cell.Nodes.Add(outFar[k]);
				net.Cells.Add(cell);
			}
		}

		/// <summary>Pose on the inbound lane of side s of a block centre c, dist units out, facing the centre.</summary>
		static void LanePose(Transform t, Vector3 c, Vector3 s, float dist, float sideOffset = 3)
		{
			t.position = c + s * dist + RightOf(-s) * sideOffset;
			t.rotation = Quaternion.LookRotation(-s);
		}

		/// <summary>A location on a block: player start, cargo spawn, drop-off and four bus stops (two on each inbound lane).</summary>
		static Location MakeLocation(string name, RoadBlock rb, int i, int j)
		{
			Vector3 c = Centre(i, j);
			GameObject go = Make(name, rb.transform);
			go.transform.position = c + new Vector3(20, 0, 20);
			Location loc = go.AddComponent<Location>();
			loc.myBlock = rb;
			rb.myLocation = loc;

			List<Vector3> arms = new List<Vector3>();
			foreach (Vector3 s in Sides) if (HasSide(i, j, s)) arms.Add(s);
			loc.PlayerStart = Make(name + "_Start", go.transform).transform;
			LanePose(loc.PlayerStart, c, arms[0], 90);
			loc.CargoSpawn = Make(name + "_CargoSpawn", go.transform).transform;
			LanePose(loc.CargoSpawn, c, arms[0], 20, 10);
			loc.closestNode = rb.myNodeNetwork.Nodes[0];
			foreach (Node n in rb.myNodeNetwork.Nodes)
				if ((n.transform.position - go.transform.position).sqrMagnitude < (loc.closestNode.transform.position - go.transform.position).sqrMagnitude)
					loc.closestNode = n;

			GameObject drop = MakeTrigger(name + "_DropOff", go.transform, new Vector3(8, 3, 16), Vector3.zero);
			drop.layer = IgnoreRaycast;
			drop.transform.position = c + new Vector3(25, 0, 25);
			drop.AddComponent<DropOff>().myLocation = loc;
			loc.DropOffPoint = drop;

			List<BusStop> stops = new List<BusStop>();
			foreach (Vector3 s in arms)
				foreach (float dist in new[] { 35f, 75f })
					stops.Add(MakeBusStop(name + "_Stop" + stops.Count, go.transform, rb, c, s, dist));
			loc.busStop = stops.ToArray();
			return loc;
		}

		/// <summary>
		/// A stop 7 units right of the inbound lane's axis, facing the travel direction; its trigger covers
		/// the lane and the kerb; passengers wait on a 2×8 strip; the bus spawns 30 units before it.
		/// </summary>
		static BusStop MakeBusStop(string name, Transform parent, RoadBlock rb, Vector3 c, Vector3 s, float dist)
		{
			GameObject go = MakeTrigger(name, parent, new Vector3(8, 3, 16), new Vector3(-2, 1.5f, 0));
			go.layer = IgnoreRaycast;
			LanePose(go.transform, c, s, dist, 7);
			BusStop stop = go.AddComponent<BusStop>();
			AISpawn spawn = go.AddComponent<AISpawn>();
			spawn.size = new Vector2(2, 8);
			spawn.total = 0;
			stop.spawn = spawn;
			stop.roadBlock = rb;
			stop.spawnPosition = Make(name + "_BusSpawn", parent).transform;
			LanePose(stop.spawnPosition, c, s, Mathf.Min(dist + 30, 98));
			return stop;
		}

		/// <summary>Two gas stations beside the north and south arms of a block, each with a drive-in zone.</summary>
		static void BuildGasStations(RoadBlock rb)
		{
			Vector3 c = rb.transform.position;
			for (int k = 0; k < 2; k++)
			{
				Vector3 s = k == 0 ? Vector3.forward : Vector3.back;
				GameObject go = Make(k == 0 ? "GasStation_North" : "GasStation_South", rb.transform);
				LanePose(go.transform, c, s, 40, 12);
				GasStation gas = go.AddComponent<GasStation>();
				gas.myBlock = rb;
				GameObject zone = MakeTrigger(go.name + "_Pump", go.transform, new Vector3(6, 3, 14), Vector3.zero);
				zone.layer = IgnoreRaycast;
				zone.transform.localPosition = Vector3.zero;
				zone.AddComponent<DropOff>().myGasStation = gas;
				rb.myGasStations.Add(gas);
			}
		}

		/// <summary>A speed camera across the eastbound lane of the west arm, with its HUD flash, icons and fine text.</summary>
		static void BuildSpeedingCamera(RoadBlock rb)
		{
			rb.SpeedLimit = 30;   // a 30 zone, so a bus at ordinary speed gets flashed
			GameObject go = MakeTrigger("SpeedingCamera", rb.transform, new Vector3(6, 4, 2), new Vector3(0, 2, 0), typeof(AudioSource));
			go.layer = IgnoreRaycast;
			LanePose(go.transform, rb.transform.position, Vector3.left, 60);
			SpeedingCamera cam = go.AddComponent<SpeedingCamera>();
			cam.AudioSource = go.GetComponent<AudioSource>();
			cam.CameraFlash = Blank<AudioClip>("CameraFlash");

			// SpeedingCamera.Start looks up the "SpeedingCanvas" tag and its child "FineText".
			GameObject canvas = Make("SpeedingCanvas", managersCanvas, typeof(RectTransform));
			canvas.tag = "SpeedingCanvas";
			cam.FlashPanel = MenuImage("FlashPanel", canvas.transform);
			cam.SpeedingIcon = MenuImage("SpeedingIcon", canvas.transform);
			cam.Currency = MenuImage("FineCurrency", canvas.transform);
			foreach (Image img in new[] { cam.FlashPanel, cam.SpeedingIcon, cam.Currency }) img.color = new Color(1, 1, 1, 0);
			cam.FineText = MakeText("FineText", canvas.transform, "Fine: ");
			cam.FineText.gameObject.SetActive(false);
		}

		/// <summary>A red-light trigger across the northbound lane of the south arm, just before the crossing.</summary>
		static void BuildTrafficLight(RoadBlock rb)
		{
			GameObject go = MakeTrigger("TrafficLight", rb.transform, new Vector3(6, 4, 2), new Vector3(0, 2, 0));
			go.layer = IgnoreRaycast;
			LanePose(go.transform, rb.transform.position, Vector3.back, 15);
			go.AddComponent<TrafficLightTrigger>();
			Make("RedLamp", go.transform, typeof(Light)).transform.localPosition = new Vector3(4, 5, 0);
		}

		/// <summary>A level-crossing barrier on the westbound lane of the east arm; it lifts while the bus is in its zone.</summary>
		static void BuildGate(RoadBlock rb)
		{
			GameObject go = MakeTrigger("LevelCrossing", rb.transform, new Vector3(8, 4, 30), new Vector3(0, 2, 0));
			go.layer = IgnoreRaycast;
			LanePose(go.transform, rb.transform.position, Vector3.right, 50);
			GateOpener gate = go.AddComponent<GateOpener>();
			gate.gate = Make("Barrier", go.transform).transform;
			gate.gate.localPosition = new Vector3(4, 1, 0);
		}
	}
}
