/*
 * Keeps the world around the player active and populated. After the game starts, FixedUpdate
 * launches one NPC spawning coroutine whenever the NPC counter is below Density. About every
 * twelfth physics step it also checks the player against the current road block. If the player is
 * 200 units or more away, SetWorld searches every block. If the block's pivot is behind the
 * player, the nearest connected block ahead is chosen. SetNewBlock then shows that block and its
 * neighbourhood, hides the blocks it showed before, and sets lights and gas stations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldManager : MonoBehaviour
{
    public static WorldManager instance;
    public NodeNetwork RoadBlockConnections;

    public List<Location> Locations = new List<Location>();
    public List<RoadBlock> AllBlocks = new List<RoadBlock>();

    private List<NPC> activeNPCs = new List<NPC>();
    /// <summary>
    /// Counter that FixedUpdate compares with Density; it is kept next to activeNPCs, while the
    /// spawn loop itself counts activeNPCs.
    /// </summary>
    public int curNPCs;
    public int Density = 20;

    private bool spawningNPCs;

    private int updateSkip;

    List<RoadBlock> curActiveRoadblocks = new List<RoadBlock>();
    private void OnEnable()
    {
        instance = this;
    }

    /// <summary>
    /// Density is read once per run. Each attempt waits 0.5 seconds, whether or not it spawned, so
    /// the loop fills the world gradually.
    /// </summary>
    IEnumerator SpawnNPCs()
    {
        spawningNPCs = true;

        int curDensity = Density;
        while (activeNPCs.Count < curDensity)
        {
            // This is a snapshot of the list. Entries whose objects were destroyed test false
            // through Unity's bool conversion and are skipped below.
            List<NPC> curActive = new List<NPC>(activeNPCs);
            List<NodeNetwork.Cell> possibleCells = new List<NodeNetwork.Cell>();
            RoadBlock curBlock = GameData.instance.curBlock;
            foreach (NodeNetwork.Cell cell in curBlock.myNodeNetwork.Cells)
            {
                if(cell.Nodes.Count == 0)
                {
                    continue;
                }
                Vector3 dist = (curBlock.Pivot.position + cell.Pivot) - GameData.instance.curPlayer.transform.position;
                // A cell is kept only if it is more than about 122 units away (15000 squared) and
                // more than 25 units ahead along the player's forward axis.
                if (dist.sqrMagnitude > 15000 && Vector3.Dot(GameData.instance.curPlayer.transform.forward, dist) > 25)
                {
                    possibleCells.Add(cell);
                }
            }

            //Spawn
            if (possibleCells.Count > 0)
            {
                int randomCell = Random.Range(0, possibleCells.Count);
                int randomNode = Random.Range(0, possibleCells[randomCell].Nodes.Count);
                Node node = possibleCells[randomCell].Nodes[randomNode];

                if (node != null)
                {
                    //Check if other NPC is near
                    bool spawn = true;
                    foreach (NPC other in curActive)
                    {
                        // Another NPC within about 31.6 units (1000 squared) blocks the spawn.
                        if(other && (other.transform.position - node.transform.position).sqrMagnitude < 1000)
                        {
                            spawn = false;
                        }
                    }
                    // The player being within 50 units (2500 squared) also blocks it.
                    if ((GameData.instance.curPlayer.transform.position - node.transform.position).sqrMagnitude < 2500)
                    {
                        spawn = false;
                    }

                    if (spawn)
                    {
                        curNPCs++;
                        SpawnNPC(node);
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
        spawningNPCs = false;

        yield return null;
    }
    void SpawnNPC(Node node)
    {
        GameObject npc;

        npc = SpawnManager.instance.SpawnNPC();
        // The NPC takes the current block's NPCSpeed when it spawns.
        npc.GetComponent<NPC>().SetNode(node, GameData.instance.curBlock.NPCSpeed);
        npc.SetActive(true);
        activeNPCs.Add(npc.GetComponent<NPC>());
    }
    public void DespawnNPC(NPC npc)
    {
        // Clamping keeps the counter from going below zero when more NPCs are despawned than were
        // counted.
        curNPCs = Mathf.Clamp(curNPCs - 1, 0, 999);
        activeNPCs.Remove(npc);
        SpawnManager.instance.DespawnNPC(npc.gameObject);
    }
    /// <summary>
    /// The counter drops only for a tracked NPC, so repeated calls for the same NPC count once. The
    /// object is not handed back to SpawnManager here.
    /// </summary>
    public void CheckRemove(NPC npc)
    {
        if (activeNPCs.Contains(npc))
        {
            curNPCs = Mathf.Clamp(curNPCs - 1, 0, 999);
            activeNPCs.Remove(npc);
        }
    }

    public void ClearWorld()
    {
        // The loop runs over a copy because DespawnNPC removes entries from activeNPCs.
        List<NPC> removeNPCs = new List<NPC>(activeNPCs);
        foreach (NPC npc in removeNPCs)
        {
            DespawnNPC(npc);
        }

        // The coroutine was started by its string name, and Unity stops a coroutine started that
        // way only by the same name.
        StopCoroutine("SpawnNPCs");
        curNPCs = 0;
        spawningNPCs = false;
    }

    private void FixedUpdate()
    {
        if(GameData.instance.GameStarted == false)
        {
            return;
        }
        if(!GameData.instance.curPlayer)
        {
            return;
        }

        // The spawningNPCs flag stops a second coroutine from starting while one is still running.
        if (!spawningNPCs && curNPCs < Density)
        {
            StartCoroutine("SpawnNPCs");
        }

        // Starting from 0, the block check runs on every twelfth call. After -150 is set it waits
        // 162 calls instead.
        if(updateSkip > 10)
        {
            updateSkip = 0;

            Vector3 distance = GameData.instance.curBlock.Pivot.transform.position - GameData.instance.curPlayer.transform.position;
            // 40000 is 200 units squared; past that distance, a search over every block replaces
            // the neighbour search.
            if (distance.sqrMagnitude >= 40000)
            {
                SetWorld();
            }
            else
            {
                // A dot product below -0.25 means the block's pivot lies behind the player.
                if (!GameData.instance.curBlock || Vector3.Dot(GameData.instance.curPlayer.transform.forward, GameData.instance.curBlock.Pivot.transform.position - GameData.instance.curPlayer.transform.position) < -0.25f)
                {
                    float dist = 0;
                    RoadBlock closeToPlayer = null;
                    foreach (RoadBlock Block in GameData.instance.curBlock.RoadBlockConnections)
                    {
                        // Connected blocks behind the player, or more than 200 units away, are
                        // skipped; the nearest block that remains wins.
                        if (Vector3.Dot(GameData.instance.curPlayer.transform.forward, Block.Pivot.transform.position - GameData.instance.curPlayer.transform.position) < 0)
                        {
                            continue;
                        }
                        float d = (Block.Pivot.transform.position - GameData.instance.curPlayer.transform.position).sqrMagnitude;
                        if (d > 40000)
                        {
                            continue;
                        }
                        if (!closeToPlayer || d < dist)
                        {
                            closeToPlayer = Block;
                            dist = d;
                        }
                    }
                    if (closeToPlayer)
                    {
                        Debug.Log(closeToPlayer.name);
                        SetNewBlock(closeToPlayer);
                    }
                    else
                    {
                        Debug.Log("No suitable better block");
                        // Delays the next check when no forward neighbour qualified.
                        updateSkip = -150;
                    }
                }
            }
        }
        else
        {
            updateSkip++;
        }
    }

    public void SetNewBlock(RoadBlock newBlock)
    {
        // The current block is updated first, so GPS follows the new block before the scenery
        // changes.
        GameData.instance.UpdateCurBlock(newBlock);

        //Disable the old road blocks
        if (!GameData.instance.IsTutorial)
        {
            // Blocks tied to a Location are left active.
            foreach (RoadBlock rb in curActiveRoadblocks)
            {
                if (rb.myLocation != null)
                {
                    continue;
                }
                rb.gameObject.SetActive(false);
            }
        }
        curActiveRoadblocks.Clear();

        //Create the new list
        List<RoadBlock> roadBlocksToSet = new List<RoadBlock>();
        // The list gathers blocks up to four connection steps from newBlock. It is not
        // deduplicated, so a block reached by several paths is activated and reset once per
        // appearance.
        roadBlocksToSet.Add(newBlock);
        roadBlocksToSet.AddRange(newBlock.RoadBlockConnections);
        foreach (RoadBlock rb in newBlock.RoadBlockConnections)
        {
            roadBlocksToSet.Add(rb);

            foreach (RoadBlock r in rb.RoadBlockConnections)
            {
                roadBlocksToSet.Add(r);
                roadBlocksToSet.AddRange(r.RoadBlockConnections);

                //Blocks that are not reachable lie at r.RoadBlockConnections that have connections to other RoadBlocks
                foreach (RoadBlock rrr in r.RoadBlockConnections)
                {
                    roadBlocksToSet.Add(rrr);
                    roadBlocksToSet.AddRange(rrr.RoadBlockConnections);
                }
            }
        }
        
        curActiveRoadblocks = new List<RoadBlock>(roadBlocksToSet);
        // Day means hours 6 to 18. At 19:00 or 05:00, lights are switched on.
        bool day = GameData.instance.Hour > 05 && GameData.instance.Hour < 19;
        foreach (RoadBlock rb in roadBlocksToSet)
        {
            rb.gameObject.SetActive(true);
            rb.ResetDestructibles();
            // Gas stations are shown only in Realistic mode and hidden in the other modes.
            bool activeState = GameData.instance.gameState == GameData.GameState.Realistic;
            if (rb.myGasStations.Count > 0)
            {
                foreach (GasStation gas in rb.myGasStations)
                {
                    gas.gameObject.SetActive(activeState);
                }
            }

            foreach (GameObject g in rb.Lights)
            {
                if (g != null)
                {
                    g.SetActive(!day);
                }
            }
            foreach (Destructible d in rb.DestructibleLights)
            {
                if (d != null)
                {
                    d.SetLight(!day);
                }
            }
        }
    }

    public void SetWorld()
    {
        RoadBlock closeToPlayer = null;

        // Early in the tutorial, with state below 4, the tutorial's start block is used instead of
        // the nearest one.
        if(GameData.instance.IsTutorial && TutorialManager.instance.GetTutState() < 4)
        {
            closeToPlayer = TutorialManager.instance.StartBlock;
        }
        else
        {
            float dist = 0;
            foreach (RoadBlock Block in AllBlocks)
            {
                // Only blocks within 200 units are candidates, and the nearest one is kept.
                if (Block == null) continue;

                float d = (Block.Pivot.transform.position - GameData.instance.curPlayer.transform.position).sqrMagnitude;
                if (d > 40000)
                {
                    continue;
                }
                if (!closeToPlayer || d < dist)
                {
                    closeToPlayer = Block;
                    dist = d;
                }
            }
        }
        // Farther than 200 units from every block (off the map) the current block stays.
        if (closeToPlayer)
        {
            SetNewBlock(closeToPlayer);
        }
    }
}
