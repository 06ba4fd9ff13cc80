using UnityEngine;

/// <summary>
/// Fuel stop that opens the shop and can attach itself to its nearest road block.
/// </summary>
public class GasStation : MonoBehaviour {
    public RoadBlock myBlock;
    public void OpenGasStation()
    {
        MenuManager.instance.OpenFuelShop();
    }
    /// <summary>
    /// Picks the block whose pivot is nearest to this station. It stays null if the scene has no
    /// blocks.
    /// </summary>
    public void SetLocation()
    {
        RoadBlock doxri = null;
        RoadBlock[] cityBlocks = FindObjectsOfType(typeof(RoadBlock)) as RoadBlock[];
        foreach (RoadBlock b in cityBlocks)
        {
            if (doxri)
            {
                if ((transform.position - b.Pivot.transform.position).sqrMagnitude < (transform.position - doxri.Pivot.transform.position).sqrMagnitude)
                {
                    doxri = b;
                }
            }
            else
            {
                doxri = b;
            }
        }
        myBlock = doxri;
    }
}
