using UnityEngine;

/// <summary>
/// The customisation screen, opened from the garage and closed by the top bar's back button.
/// No customisation data exists, so leaving the screen only checks that the equipped bus may be
/// customised at all.
/// </summary>
public class CustomizationHandler : MonoBehaviour
{
    public static CustomizationHandler instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Called before the screen closes; warns when the equipped bus does not allow customising.
    /// </summary>
    public void ValidateSetup()
    {
        Stats stats = Database.instance.AllTrucks[Account.instance.CurrentTruck].myStats;
        if (!stats.CanCustomize)
        {
            Debug.LogWarning(stats.Name + " cannot be customized");
        }
    }
}
