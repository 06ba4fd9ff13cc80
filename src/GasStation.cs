/*
 * Opens the fuel shop on request, and SetLocation stores as myBlock the scene RoadBlock whose
 * pivot lies nearest this station; with no blocks in the scene myBlock becomes null.
 */
using UnityEngine;

public class GasStation : MonoBehaviour {
    public RoadBlock myBlock;
    public void OpenGasStation()
    {
        MenuManager.instance.OpenFuelShop();
    }
    public void SetLocation()
    {
        RoadBlock nearest = null;
        RoadBlock[] cityBlocks = FindObjectsOfType(typeof(RoadBlock)) as RoadBlock[];
        foreach (RoadBlock b in cityBlocks)
        {
            if (nearest)
            {
                // The comparison is strict, so on equal distances the block found first is kept.
                if ((transform.position - b.Pivot.transform.position).sqrMagnitude < (transform.position - nearest.Pivot.transform.position).sqrMagnitude)
                {
                    nearest = b;
                }
            }
            else
            {
                nearest = b;
            }
        }
        myBlock = nearest;
    }
}
