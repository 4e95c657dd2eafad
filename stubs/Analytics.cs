// Stand-in for Unity Analytics (UnityEngine.Analytics): records nothing remotely, writes each call to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum Gender { Male, Female, Unknown }

    public static class Analytics
    {
        /// <summary>
        /// Only logs the event and returns nothing; Unity Analytics sends it and returns an
        /// AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("[Analytics] CustomEvent " + customEventName + " {" + string.Join(", ", eventData.Select(kv => kv.Key + ": " + kv.Value)) + "}");
        }

        public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Debug.Log("[Analytics] Transaction " + productId + " " + amount + " " + currency);
        }

        public static void SetUserGender(Gender gender)
        {
            Debug.Log("[Analytics] SetUserGender " + gender);
        }

        public static void SetUserBirthYear(int birthYear)
        {
            Debug.Log("[Analytics] SetUserBirthYear " + birthYear);
        }
    }
}
