// Stand-in for Unity Analytics (UnityEngine.Analytics; the service is not on this machine):
// each call is logged through Debug.Log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum Gender { Male, Female, Unknown }

    public static class Analytics
    {
        /// <summary>
        /// Only logs and returns nothing, unlike Unity Analytics, which sends the event and returns
        /// an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics event: " + customEventName + " {" + data + "}");
        }

        public static void Transaction(string productId, decimal amount, string currency)
        {
            Debug.Log("Analytics transaction: " + productId + " " + amount + " " + currency);
        }

        public static void SetUserGender(Gender gender)
        {
            Debug.Log("Analytics user gender: " + gender);
        }

        public static void SetUserBirthYear(int birthYear)
        {
            Debug.Log("Analytics user birth year: " + birthYear);
        }
    }
}
