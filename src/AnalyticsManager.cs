using UnityEngine;

public class AnalyticsManager : MonoBehaviour {
	public static AnalyticsManager instance;

    void Awake () {
		instance =this;
    }
    /// <summary>
    /// Events are skipped when no analytics instance exists.
    /// </summary>
    public void CreateEvent(string Category, string Name){
        if (GoogleAnalyticsV4.instance != null) {
            GoogleAnalyticsV4.instance.LogEvent(Category,Name,string.Empty,0);
        }
    }
    public void CreateScreen(string Name){
    }
}
