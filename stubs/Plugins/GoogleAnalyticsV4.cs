// Stand-in for the Google Analytics plugin's GoogleAnalyticsV4 component (not on this
// machine): each call is logged through Debug.Log.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance;

    void Awake() { instance = this; }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GA event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        Debug.Log("GA transaction: " + transID + " " + revenue + " " + currencyCode);
    }

    public void LogScreen(string title)
    {
        Debug.Log("GA screen: " + title);
    }
}
