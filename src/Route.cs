/*
 * A path of roads and nodes between two map nodes, with a cached total length.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Route {
      public MapNode lastNode;
      public MapNode endNode;
      public float totalLength;
      public List<MapConnection> routeRoad = new List<MapConnection>();
      public List<MapNode> routeNode = new List<MapNode>();

      public Route (MapNode _lastNode, MapNode _endNode){
        lastNode = _lastNode;
        endNode = _endNode;
        // routeRoad is still empty here, so this is 0 until TotalDistance runs again after the
        // roads are added.
        totalLength = TotalDistance();
      }

      public float TotalDistance(){
        float amount = 0;
        foreach (MapConnection road in routeRoad) {
          amount += road.Length;
        }
        totalLength = amount;
        return (amount);
      }
}
