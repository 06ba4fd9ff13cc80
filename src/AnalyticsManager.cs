using UnityEngine;

public class AnalyticsManager : MonoBehaviour {
	public static AnalyticsManager instance;

    void Awake () {
		instance =this;
    }
    /// <summary>
    /// Both hand on to WelbeVel.Analytics.AnalyticsManager, which logs to every analytics service.
    /// </summary>
    public void CreateEvent(string Category, string Name){
        WelbeVel.Analytics.AnalyticsManager.CreateEvent(Category, Name);
    }
    public void CreateScreen(string Name){
        WelbeVel.Analytics.AnalyticsManager.CreateScreen(Name);
    }
}
