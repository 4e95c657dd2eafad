// Stand-in for the Firebase SDK (Firebase.Analytics, Firebase.RemoteConfig): logs analytics calls and answers
// remote config values from the defaults set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal string name;
        internal object value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public const string EventAddToCart = "add_to_cart";
        public const string EventBeginCheckout = "begin_checkout";
        public const string EventEcommercePurchase = "ecommerce_purchase";
        public const string EventSelectContent = "select_content";
        public const string EventTutorialBegin = "tutorial_begin";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string EventViewItem = "view_item";
        public const string ParameterContentType = "content_type";
        public const string ParameterCurrency = "currency";
        public const string ParameterItemCategory = "item_category";
        public const string ParameterItemId = "item_id";
        public const string ParameterItemName = "item_name";
        public const string ParameterTransactionId = "transaction_id";
        public const string ParameterValue = "value";

        /// <summary>
        /// Only writes the event to the log; Firebase Analytics sends it, and
        /// SetAnalyticsCollectionEnabled has no effect on it here.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("[Firebase] LogEvent " + name + " {" + string.Join(", ", parameters.Select(p => p.name + ": " + p.value)) + "}");
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            Debug.Log("[Firebase] SetAnalyticsCollectionEnabled " + enabled);
        }

        /// <summary>
        /// screenClass is ignored and nothing is sent, while Firebase Analytics records the current
        /// screen for later events.
        /// </summary>
        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Debug.Log("[Firebase] SetCurrentScreen " + screenName);
        }

        public static void SetUserId(string userId)
        {
            Debug.Log("[Firebase] SetUserId " + userId);
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("[Firebase] SetUserProperty " + name + " = " + property);
        }
    }
}

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        internal object value;

        public bool BooleanValue { get { return value != null && Convert.ToBoolean(value); } }
    }

    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, object> defaults = new Dictionary<string, object>();

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            Debug.Log("[Firebase] RemoteConfig SetDefaults " + string.Join(", ", defaults.Keys));
            FirebaseRemoteConfig.defaults = new Dictionary<string, object>(defaults);
        }

        /// <summary>
        /// No remote values are fetched here: the default set for the key, if any.
        /// </summary>
        public static ConfigValue GetValue(string key, string configNamespace)
        {
            ConfigValue v = new ConfigValue();
            defaults.TryGetValue(key, out v.value);
            return v;
        }
    }
}
