/*
 * A map point with its screen image, neighbouring nodes and road objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapNode : MonoBehaviour {
    public RectTransform theImage;
    public List<MapNode> connections = new List<MapNode>();
    public List<MapConnection> roads = new List<MapConnection>();
}
