/*
 * Plans a route across road blocks and draws it as a raised line over the road nodes. SetGPS
 * starts CalcFastestRoute, which grows branching routes along block connections toward the end
 * block, one round every 0.1 s, and stores the first route to reach it in fastestRoute. That
 * search then runs CalcNodeRoute, which picks the node line inside the player's current block that
 * leads toward the next route block. UpdateLineRenderer draws that line after the previous one and
 * is what sets gpsEnabled. FixedUpdate and CurBlockChanged rerun CalcNodeRoute as the player moves
 * between blocks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GPS : MonoBehaviour {
    /// <summary>
    /// Set in Awake; other scripts reach the GPS through it.
    /// </summary>
    public static GPS instance;
    public bool gpsEnabled;
    /// <summary>
    /// Blocks from start to end block in driving order; after a failed search it holds only the
    /// start block.
    /// </summary>
    public List<RoadBlock> fastestRoute = new List<RoadBlock>();
    List<Node> nodeRoute = new List<Node>();
    List<Route> possibleRoutes = new List<Route>();
    /// <summary>
    /// Position of the player's block in fastestRoute; CalcNodeRoute aims at the block after it.
    /// </summary>
    private int curRoadBlockIndex;
	public LineRenderer lineRenderer;
    /// <summary>
    /// Line drawn before curLine, so the strip shows where the player came from as well as where to
    /// go.
    /// </summary>
    NodeNetwork.Line lastLine;
    NodeNetwork.Line curLine;
    /// <summary>
    /// Full line kept while curLine is a copy cut short at the bus stop; CalcNodeRoute puts it back
    /// before starting.
    /// </summary>
    NodeNetwork.Line originalCurLine;
    Node lastNode;
    /// <summary>
    /// Block seen in the previous FixedUpdate, used to notice block changes.
    /// </summary>
    RoadBlock lastblock;

    /// <summary>
    /// One branch of the search: the block it stands on, the block it came from, and Seed, every
    /// block it has visited in order.
    /// </summary>
    [System.Serializable]
    class Route
    {
        public RoadBlock curBlock;
        public RoadBlock prevBlock;
        public List<RoadBlock> Seed = new List<RoadBlock>();
    }

    public void Awake()
    {
        instance = this;
        gpsEnabled = false;
		lineRenderer.gameObject.SetActive (false);
    }

    /// <summary>
    /// With curLine null, UpdateLineRenderer returns early until CalcNodeRoute picks a line again.
    /// </summary>
    public void ResetGPS()
    {
        gpsEnabled = false;
		lineRenderer.gameObject.SetActive (false);
		lineRenderer.SetVertexCount(0);
		curLine = originalCurLine = null;
    }

    void FixedUpdate()
    {
        if(!gpsEnabled){
            return;
        }
        UpdateLineRenderer();
        // Comparing with lastblock makes the line be recalculated once per block change rather
        // than every step.
        if (GameData.instance.curBlock != lastblock)
        {
            StartCoroutine("CalcNodeRoute");
        }
            lastblock = GameData.instance.curBlock;
    }

    public void CurBlockChanged()
    {
        if (!gpsEnabled || (GameData.instance.IsTutorial && TutorialManager.instance.GetTutState() < 5))
        {
            return;
        }
		// A block off the route triggers a full recalculation from that block; a block on the route
		// only advances the index.
		if (!fastestRoute.Contains (GameData.instance.curBlock) && GameData.instance.curBlock != GameData.instance.endBlock) {
			GameData.instance.UpdateGPSBlocks(GameData.instance.curBlock, GameData.instance.endBlock);
				curRoadBlockIndex = 0;
		} else {
			// A block on the route moves the index, so the next block CalcNodeRoute aims at moves
			// along with it.
			curRoadBlockIndex = fastestRoute.IndexOf (GameData.instance.curBlock);
			StartCoroutine("CalcNodeRoute");
		}
    }

    public void SetGPS()
    {
        // Without both blocks no search can run, so the GPS state is left as it is.
        if (GameData.instance.startBlock == null || GameData.instance.endBlock == null)
        {
            Debug.LogWarning("City block is NULL");
            return;
        }
        // A search still running for the old blocks is stopped, so only one fills the branch list.
        StopCoroutine("CalcFastestRoute");
        // Start and end in the same block need no route, so the GPS is switched off and the
        // calculating indicator hidden.
        if (GameData.instance.startBlock != GameData.instance.endBlock)
        {
            StartCoroutine("CalcFastestRoute");
        }else{
            gpsEnabled = false;
			lineRenderer.gameObject.SetActive (false);
            GPSMap.instance.CalculatingGPS.SetActive(false);
        }
    }

    /// <summary>
    /// Treats the nodes as a polyline and returns the nearest point on it, the index i of the
    /// segment from list[i] to list[i+1], and that segment's direction. Each projection is clamped
    /// to its segment, and distances are compared squared. Example: point (5, 0, 3) against a
    /// segment from (0, 0, 0) to (10, 0, 0) projects to length 5, giving (5, 0, 0) at squared
    /// distance 9. With fewer than two nodes no segment is tested and a default LineInfo comes
    /// back.
    /// </summary>
    public static Math3D.LineInfo ProjectPointOnLines(Vector3 point, Node[] list)
    {
        var line = new Math3D.LineInfo();
        float closestDistance = float.MaxValue;   //Hopefully line will never get this long!
        for (var i = 0; i < list.Length - 1; ++i)
        {
            var lineStart = list[i].transform.position;
            var lineEnd = list[i + 1].transform.position;
            var lineVec = lineEnd - lineStart;
            var lineNormal = lineVec.normalized;
            var projectedLength = Vector3.Dot(lineVec.normalized, (point - lineStart));
            projectedLength = Mathf.Clamp(projectedLength, 0.0f, lineVec.magnitude);
            var pointOnLine = lineStart + lineVec.normalized * projectedLength;
            var distance = Vector3.SqrMagnitude(pointOnLine - point);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                line.collision = pointOnLine;
                line.lineNumber = i;
                line.lineNormal = lineNormal;
            }
        }
        return line;
    }


    private void UpdateLineRenderer()
    {
        if (curLine == null)
        {
            return;
        }
        int currentNodes = 0;
        int Position = 0;

        if (lastLine != null)
        {
            currentNodes += lastLine.Nodes.Count;
        }
        currentNodes += curLine.Nodes.Count;
        // The vertex count is set to both lines' node counts first, so every SetPosition index
        // below is in range.
        lineRenderer.SetVertexCount(currentNodes);

        if (lastLine != null)
        {
            foreach (Node node in lastLine.Nodes)
            {
                lineRenderer.SetPosition(Position, node.transform.position + new Vector3(0, 5, 0));
                Position++;
            }
        }
        foreach (Node node in curLine.Nodes)
        {
            lineRenderer.SetPosition(Position, node.transform.position + new Vector3(0, 5, 0));
            Position++;
        }
        lineRenderer.gameObject.SetActive (true);
        gpsEnabled = true;
    }


    IEnumerator CalcNodeRoute()
    {
        // Restoring first makes lastLine the whole previous line, not the copy that stopped at the
        // bus stop.
        if (originalCurLine != null)
        {
            curLine = originalCurLine;
            originalCurLine = null;
        }
        // The line being replaced is kept, so both are drawn together.
        lastLine = curLine;
        Node bestNode = null;
        float closest = 0;
        Transform player;
        // Falls back to searching the scene when GameData has no current player.
        if(GameData.instance.curPlayer == null){
            Debug.LogError("Couldn't find player, found it myself");
            player = FindObjectOfType<Player>().transform;
        }else{
            player = GameData.instance.curPlayer.transform;
        }
        // The first begin node seeds the minimum, then any nearer one replaces it, giving the
        // begin node closest to the player.
        foreach (Node beginNode in GameData.instance.curBlock.myNodeNetwork.BeginNodes)
        {
            if (!bestNode)
            {
                bestNode = beginNode;
                closest = (player.position - beginNode.transform.position).sqrMagnitude;
            }
            else
            {
                float dist = (player.position - beginNode.transform.position).sqrMagnitude;
                if (dist < closest)
                {
                    bestNode = beginNode;
                    closest = dist;
                }
            }
        }
        closest = 0;
        // The index is clamped, so on the last route block the next block is that block itself;
        // with four blocks and index 3, Clamp(4, 0, 3) gives 3.
        RoadBlock nextBlock = fastestRoute[Mathf.Clamp(curRoadBlockIndex + 1, 0, fastestRoute.Count-1)];
        foreach (NodeNetwork.Line line in GameData.instance.curBlock.myNodeNetwork.Lines)
        {
            if (line.Nodes[0] == bestNode)
            {
                float dist = (nextBlock.Pivot.position - line.Nodes[line.Nodes.Count - 1].transform.position).sqrMagnitude;
                // A closest of 0 stands for none chosen yet; the line starting at bestNode whose
                // last node lies nearest the next block's pivot wins, and if no line starts there
                // curLine keeps its previous value.
                if (closest == 0 || dist < closest)
                {
                    curLine = line;
                    closest = dist;
                }
            }
        }

        // In the start or end block the line is cut at the node nearest the current bus stop, so
        // the drawn route ends there; null nodes are skipped.
        if (GameData.instance.curBlock == GameData.instance.endBlock || GameData.instance.curBlock == GameData.instance.startBlock)
        {
            Node closestNode = null;
            float dist = 0;
            Vector3 endPos = MissionManager.instance.GetCurrentBusStop().transform.position;
            foreach (Node node in curLine.Nodes)
            {
                if (node == null)
                {
                    continue;
                }
                if (closestNode)
                {
                    if ((endPos - node.transform.position).sqrMagnitude >= dist)
                    {
                        continue;
                    }
                }
                dist = (endPos - node.transform.position).sqrMagnitude;
                closestNode = node;
            }
            NodeNetwork.Line newCurLine = new NodeNetwork.Line();
            for (int i = 0; i < curLine.Nodes.Count; i++)
            {
                newCurLine.Nodes.Add(curLine.Nodes[i]);
                // The copy includes the nearest node itself and stops right after it.
                if (curLine.Nodes[i] == closestNode)
                {
                    break;
                }
            }
            originalCurLine = curLine;
            curLine = newCurLine;
        }
        if (lastLine != null && lastLine.Nodes.Count > 0)
        {
            // If the previous line begins within 30 units of the new one (squared, 900), a
            // reversed copy is drawn, so the strip runs back to the shared start and then
            // continues along curLine.
            if ((lastLine.Nodes[0].transform.position - curLine.Nodes[0].transform.position).sqrMagnitude < 30*30)
            {
                NodeNetwork.Line l = new NodeNetwork.Line();
                // Reversing a copy leaves the network's own line in its original order.
                l.Nodes = new List<Node>(lastLine.Nodes);
                l.Nodes.Reverse();
                lastLine = l;
            }
        }
        UpdateLineRenderer();
        // All work happens before this single yield, in the first step of the coroutine.
        yield return null;
    }
    /// <summary>
    /// Greedy branching search on the block grid. Each round, every route scores its current
    /// block's connections by how much they close the grid distance to the end block and steps to
    /// the best; a tie forks the route, and forks appended to possibleRoutes are still visited in
    /// the same round because the loop rereads Count. The first route with the end block as a
    /// connection becomes fastestRoute. The search also stops above 5000 routes or when none are
    /// left, and CalcNodeRoute runs after every exit.
    /// </summary>
    IEnumerator CalcFastestRoute()
    {
        RoadBlock startBlock = GameData.instance.startBlock, endBlock = GameData.instance.endBlock;
        GPSMap.instance.CalculatingGPS.SetActive(true);
        // Starting from the start block alone means a failed search still leaves a one-block
        // route.
        fastestRoute.Clear();
        fastestRoute.Add(startBlock);
        RoadBlock curBlock = startBlock;
        Vector2 targetIndex = GetIndex(endBlock);
        if (Application.isEditor)
        {
            Debug.Log("------------Calculating new route with:---------------------");
            Debug.Log(startBlock.gameObject.name);
            Debug.Log(endBlock.gameObject.name);
        }
        possibleRoutes.Clear();
        Route newRoute = new Route();
        newRoute.curBlock = curBlock;
        newRoute.Seed.Add(curBlock);
        possibleRoutes.Add(newRoute);
        bool doBreak = false;
        bool forBreak = false;
        while (!doBreak)
        {
            for (int i = 0; i < possibleRoutes.Count; i++)
            {
                forBreak = false;
                // The route block's grid offset from the target, the baseline each connection is
                // scored against.
                Vector2 dif = GetIndex(possibleRoutes[i].curBlock) - targetIndex;
                List<RoadBlock> closestBlocks = new List<RoadBlock>();
                // 99 marks that no candidate has been scored yet.
                int bestValue = 99;
                foreach (RoadBlock connection in possibleRoutes[i].curBlock.RoadBlockConnections)
                {

                    if (connection == endBlock)
                    {
                        possibleRoutes[i].Seed.Add(connection);
                        // The route's own Seed list becomes fastestRoute, so it ends with the end
                        // block.
                        fastestRoute = possibleRoutes[i].Seed;
                        Debug.Log("Fasest route here!");
                        possibleRoutes.Clear();
                        GPSMap.instance.CalculatingGPS.SetActive(false);
                        doBreak = true;
                        break;
                    }
                    // The block just left is skipped, unless it is the only connection: then the
                    // route is a dead end, is removed, and the round ends at once, leaving later
                    // routes to the next round.
                    if (connection == possibleRoutes[i].prevBlock)
                    {
                        if (possibleRoutes[i].curBlock.RoadBlockConnections.Count == 1)
                        {
                            Debug.LogError("Dead End detected, aborting");
                            possibleRoutes.RemoveAt(i);
                            forBreak = true;
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    Vector2 cIndex = GetIndex(connection);
                    Vector2 curDif = cIndex - targetIndex;
                    // Gain toward the target along each axis, from the route's own block: how much
                    // nearer the step comes. From dif (3, -2), stepping to a block one tile closer in
                    // X gives 1, and stepping past the target's row or column counts as a loss.
                    int value = Mathf.RoundToInt(Mathf.Abs(dif.x) - Mathf.Abs(curDif.x) + Mathf.Abs(dif.y) - Mathf.Abs(curDif.y));
                    // A strictly better score restarts the candidate list only for a block this
                    // route has not visited; an equal score is added even if visited.
                    if (bestValue == 99 || value > bestValue)
                    {
                        if (!closestBlocks.Contains(connection) && !possibleRoutes[i].Seed.Contains(connection))
                        {
                            closestBlocks.Clear();
                            closestBlocks.Add(connection);
                            bestValue = value;
                            continue;
                        }
                    }
                    if (value == bestValue)
                    {
                        closestBlocks.Add(connection);
                    }
                }
                if (forBreak)
                {
                    break;
                }
                if (doBreak)
                {
                    break;
                }
                // With one candidate the route advances in place; with none the loop below runs
                // zero times and the route stays where it is.
                if (closestBlocks.Count == 1)
                {
                    possibleRoutes[i].prevBlock = possibleRoutes[i].curBlock;
                    possibleRoutes[i].curBlock = closestBlocks[0];
                    possibleRoutes[i].Seed.Add(closestBlocks[0]);
                }
                else
                {
                    bool doSuperBreak = false;
                    for (int r = 0; r < closestBlocks.Count; r++)
                    {
                        Route curRoute;
                        // The last candidate moves the existing route, and each earlier candidate
                        // goes to a copy of it with its own Seed list.
                        if (r == closestBlocks.Count - 1)
                        {
                            curRoute = possibleRoutes[i];
                        }
                        else
                        {
                            curRoute = new Route();
                            curRoute.curBlock = possibleRoutes[i].curBlock;
                            curRoute.Seed = new List<RoadBlock>(possibleRoutes[i].Seed);
                            possibleRoutes.Add(curRoute);
                        }
                        curRoute.prevBlock = curRoute.curBlock;
                        curRoute.curBlock = closestBlocks[r];
                        curRoute.Seed.Add(closestBlocks[r]);
                    }
                    if (doSuperBreak)
                    {
                        break;
                    }
                }
            }
            // Caps the branching so a search that keeps forking ends with the route left at the
            // start block.
            if (possibleRoutes.Count > 5000)
            {
                Debug.LogError("Possible routes exceeds 5000, aborting");
                GPSMap.instance.CalculatingGPS.SetActive(false);
                doBreak = true;
                break;
            }
            // Every route ran into a dead end: the route keeps only the start block.
            if (possibleRoutes.Count == 0)
            {
                GPSMap.instance.CalculatingGPS.SetActive(false);
                doBreak = true;
                break;
            }
            // One round per 0.1 s spreads the search over frames.
            yield return new WaitForSeconds(0.1f);
        }

        StartCoroutine("CalcNodeRoute");
        yield return null;

    }

    /// <summary>
    /// Converts a block's pivot, or its transform when it has no pivot, to grid coordinates by
    /// dividing world X and Z by 200; a pivot at x 400, z -600 gives (2, -3).
    /// </summary>
    Vector2 GetIndex(RoadBlock block)
    {
        if (block.Pivot == null)
        {
            Debug.LogWarning(block + "does not have a pivot");
            return new Vector2(block.transform.position.x / (200f), block.transform.position.z / (200f));
        }
        return new Vector2(block.Pivot.position.x / (200f), block.Pivot.position.z / (200f));
    }
}
