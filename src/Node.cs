/*
 * A traffic graph vertex with outgoing connections, lane-switch neighbours and A-star neighbours.
 * It also runs in edit mode.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]

public class Node : MonoBehaviour
{
    [System.NonSerialized]
    public Node replacementNode;

	public List<Node> NodeConnections = new List<Node>();

    public List<Node> SwitchLaneNodes = new List<Node>();

    public List<Node> AStarNodes = new List<Node>();
}
