using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A city on the empire map: its node and the shortest routes over the map roads to every other
/// city it can reach. Road i of a route ends at routeNode[i]; the first road starts at myNode.
/// </summary>
public class CityInfo : MonoBehaviour {
	public int cityIndex;
	public MapNode myNode;
	public List<Route> routes = new List<Route> ();

	/// <summary>
	/// Fills routes with the shortest path (by road Length) from myNode to each other city.
	/// </summary>
	public void BuildRoutes (List<CityInfo> cities) {
		routes.Clear ();
		Dictionary<MapNode, float> dist = new Dictionary<MapNode, float> ();
		Dictionary<MapNode, MapConnection> viaRoad = new Dictionary<MapNode, MapConnection> ();
		Dictionary<MapNode, MapNode> fromNode = new Dictionary<MapNode, MapNode> ();
		List<MapNode> open = new List<MapNode> { myNode };
		dist [myNode] = 0;
		while (open.Count > 0) {
			MapNode node = open [0];
			foreach (MapNode n in open) {
				if (dist [n] < dist [node])
					node = n;
			}
			open.Remove (node);
			foreach (MapConnection road in node.roads) {
				foreach (MapNode next in road.nodes) {
					float d = dist [node] + road.Length;
					if (next == node || (dist.ContainsKey (next) && dist [next] <= d))
						continue;
					dist [next] = d;
					viaRoad [next] = road;
					fromNode [next] = node;
					if (!open.Contains (next))
						open.Add (next);
				}
			}
		}
		foreach (CityInfo city in cities) {
			if (city == this || !fromNode.ContainsKey (city.myNode))
				continue;
			Route route = new Route (myNode, city.myNode);
			for (MapNode n = city.myNode; n != myNode; n = fromNode [n]) {
				route.routeNode.Insert (0, n);
				route.routeRoad.Insert (0, viaRoad [n]);
			}
			route.TotalDistance ();
			routes.Add (route);
		}
	}

	/// <summary>
	/// Called by the city's map button: shows this city in the map inspector.
	/// </summary>
	public void Select () {
		MapManager.instance.mapInspector.SetCity (this);
	}
}
