using UnityEngine;

/// <summary>
/// Fixed game tables: experience per level and the base mission rewards and texts per category.
/// </summary>
public class Constants : MonoBehaviour
{
    public static Constants instance;

    /// <summary>
    /// Experience needed to finish each level, indexed by level.
    /// </summary>
    public int[] ExperienceRequired;

    public float BaseXPReward;

    /// <summary>
    /// Base cash reward of a regular mission, indexed by its category.
    /// </summary>
    public int[] BaseRewards;

    public string[] CategoryTitles;
    public string[] CategoryDescriptions;

    void Awake()
    {
        instance = this;
    }
}
