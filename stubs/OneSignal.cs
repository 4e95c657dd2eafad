// Stand-in for the OneSignal push SDK: keeps the tags sent, logs each call, and hands a notification that the
// host or a test opens (OneSignal.OpenNotification) to the registered handler.
using System.Collections.Generic;
using UnityEngine;

public class OSNotificationPayload
{
    public string body;
    public string launchURL;
}

public class OSNotification
{
    public OSNotificationPayload payload = new OSNotificationPayload();
}

public class OSNotificationOpenedResult
{
    public OSNotification notification = new OSNotification();
}

public class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void TagsReceived(Dictionary<string, object> tags);

    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;
    static Dictionary<string, object> tags = new Dictionary<string, object>();
    static NotificationOpened openedHandler;

    public class UnityBuilder
    {
        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            openedHandler = inNotificationOpenedDelegate;
            return this;
        }

        public UnityBuilder Settings(Dictionary<string, bool> settings)
        {
            return this;
        }

        public void EndInit()
        {
            Debug.Log("[OneSignal] EndInit");
        }
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber)
    {
        Debug.Log("[OneSignal] StartInit " + appID);
        return new UnityBuilder();
    }

    public static void SendTag(string tagName, string tagValue)
    {
        Debug.Log("[OneSignal] SendTag " + tagName + " = " + tagValue);
        tags[tagName] = tagValue;
    }

    public static void DeleteTag(string key)
    {
        Debug.Log("[OneSignal] DeleteTag " + key);
        tags.Remove(key);
    }

    /// <summary>
    /// Answers at once with the tags that SendTag and DeleteTag left.
    /// </summary>
    public static void GetTags(TagsReceived inTagsReceivedDelegate)
    {
        Debug.Log("[OneSignal] GetTags");
        inTagsReceivedDelegate(new Dictionary<string, object>(tags));
    }

    /// <summary>
    /// Not in OneSignal: the user opens a notification with this body and link (null for none).
    /// </summary>
    public static void OpenNotification(string body, string launchURL)
    {
        Debug.Log("[OneSignal] Notification opened: " + body);
        OSNotificationOpenedResult result = new OSNotificationOpenedResult();
        result.notification.payload.body = body;
        result.notification.payload.launchURL = launchURL;
        if (openedHandler != null)
            openedHandler(result);
    }
}
