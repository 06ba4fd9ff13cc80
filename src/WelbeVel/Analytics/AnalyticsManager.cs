/*
 * Static wrappers that send events, transactions, screen views and user demographics to analytics.
 * Events and transactions go to Unity Analytics and also to Google Analytics when a
 * GoogleAnalyticsV4 instance exists. Screens go only to Google, and gender and birth year go only
 * to Unity.
 */
namespace WelbeVel.Analytics
{
    using System.Collections.Generic;

    using UnityEngine.Analytics;

    public static class AnalyticsManager
    {
        public static void CreateEvent(string Category, string Name)
        {
            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogEvent(Category, Name, string.Empty, 0);
            }
            
            // Unity receives the name as a single parameter keyed by the category, so ("Menu",
            // "Open") sends {"Menu": "Open"}.
            UnityEngine.Analytics.Analytics.CustomEvent(Category, new Dictionary<string, object> { { Category, Name } });
            
        }

        public static void Transaction(string productID, decimal amount, string currency)
        {
            UnityEngine.Analytics.Analytics.Transaction(productID, amount, currency);
            if (GoogleAnalyticsV4.instance != null)
            {
                // The decimal amount is narrowed to double for the Google call.
                GoogleAnalyticsV4.instance.LogTransaction(productID, string.Empty, (double)amount, 0, 0, currency);
            }
        }

        public static void SetGender(Gender gender)
        {
            UnityEngine.Analytics.Analytics.SetUserGender(gender);
        }

        public static void SetUserBirthYear(int birthYear)
        {
            UnityEngine.Analytics.Analytics.SetUserBirthYear(birthYear);
        }

        public static void CreateScreen(string Name)
        {
            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogScreen(Name);
            }
        }
    }
}
