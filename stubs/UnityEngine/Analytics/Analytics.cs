// Stand-in for Unity Analytics (UnityEngine.Analytics; the service is not on this machine):
// each call is logged through Debug.Log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum Gender { Male, Female, Unknown }

    public static class Analytics
    {
//REVIEW11         public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
//REVIEW11         {
//REVIEW11             string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
//REVIEW11             Debug.Log("Analytics event: " + customEventName + " {" + data + "}");
//REVIEW11         }

//REVIEW17         public static void Transaction(string productId, decimal amount, string currency)
//REVIEW17         {
//REVIEW17             Debug.Log("Analytics transaction: " + productId + " " + amount + " " + currency);
//REVIEW17         }

//REVIEW22         public static void SetUserGender(Gender gender)
//REVIEW22         {
//REVIEW22             Debug.Log("Analytics user gender: " + gender);
//REVIEW22         }

//REVIEW27         public static void SetUserBirthYear(int birthYear)
//REVIEW27         {
//REVIEW27             Debug.Log("Analytics user birth year: " + birthYear);
//REVIEW27         }
    }
}
