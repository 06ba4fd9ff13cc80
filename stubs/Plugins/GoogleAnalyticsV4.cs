// Stand-in for the Google Analytics plugin's GoogleAnalyticsV4 component (not on this
// machine): each call is logged through Debug.Log.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance;

    void Awake() { instance = this; }

//REVIEW10     public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
//REVIEW10     {
//REVIEW10         Debug.Log("GA event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
//REVIEW10     }

//REVIEW15     public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
//REVIEW15     {
//REVIEW15         Debug.Log("GA transaction: " + transID + " " + revenue + " " + currencyCode);
//REVIEW15     }

//REVIEW20     public void LogScreen(string title)
//REVIEW20     {
//REVIEW20         Debug.Log("GA screen: " + title);
//REVIEW20     }
}
