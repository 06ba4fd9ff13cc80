/*
 * Holds one road block's nodes, with begin and end subsets and groupings into lines and
 * pivot-keyed cells. NPC routing reads Nodes and BeginNodes.
 */
using UnityEngine;
using System.Collections.Generic;

public class NodeNetwork : MonoBehaviour
{
    [System.Serializable]
    public class Line
    {
        public List<Node> Nodes = new List<Node>();
    }

    [System.Serializable]
    public class Cell
    {
        public Vector3 Pivot;
        public List<Node> Nodes = new List<Node>();
    }

    public List<Node> Nodes = new List<Node>();
    public List<Node> EndNodes = new List<Node>();
    /// <summary>
    /// NPC.UpdatePoint searches these nodes when a node in a neighbouring block has no connections.
    /// </summary>
    public List<Node> BeginNodes = new List<Node>();

    public List<Line> Lines = new List<Line>();

    public List<Cell> Cells = new List<Cell>();
}
