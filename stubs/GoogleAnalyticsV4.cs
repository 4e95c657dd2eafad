// Stand-in for the Google Analytics plugin's GoogleAnalyticsV4 component: one tracker kept across scene
// loads, writing each hit to the log.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    private static GoogleAnalyticsV4 instance;

    // The tracker outlives scene loads; a scene loaded again drops its own copy and keeps the first.
    void Awake()
    {
        if (instance) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void StartSession()
    {
        Debug.Log("[GoogleAnalytics] StartSession");
    }

    public void LogScreen(string title)
    {
        Debug.Log("[GoogleAnalytics] Screen " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("[GoogleAnalytics] Event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity)
    {
        Debug.Log("[GoogleAnalytics] Item " + transID + " " + name + " " + sku + " " + category + " " + price + " x" + quantity);
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        Debug.Log("[GoogleAnalytics] Transaction " + transID + " " + affiliation + " " + revenue + " " + currencyCode);
    }
}
