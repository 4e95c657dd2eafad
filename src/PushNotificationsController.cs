/*
 * Wraps the OneSignal push SDK. Start initialises it with an app id, an opened-notification
 * handler and auto-prompt enabled. Opening a notification logs its body and opens its launch URL
 * when it has one. ModifyTagIfNotEqual stores its arguments in static fields and requests all
 * tags, and TagsReceived rewrites the tag when its value differs and then clears those fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class PushNotificationsController : Singleton<PushNotificationsController>
{
	/// <summary>
	/// These statics carry one ModifyTagIfNotEqual request to TagsReceived; a second call made
	/// before the callback runs overwrites them.
	/// </summary>
	static string requestedKey = string.Empty;
	static string requestedValue = string.Empty;
	static string newValue = string.Empty;

	void Start ()
    {
		// Call StartInit when your app starts.
		OneSignal.StartInit ("YOUR_ONESIGNAL_APP_ID", null)
			.HandleNotificationOpened (HandleNotificationOpened)
			.Settings(new Dictionary<string, bool>() {
				{ "kOSSettingsAutoPrompt", true},
				{ "kOSSettingsInAppLaunchURL", false} })
			.EndInit();

		// Incoming notifications are shown as notifications even while the app is in focus.
		OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
	}

	// Gets called when the player opens the notification.
	private static void HandleNotificationOpened (OSNotificationOpenedResult result)
	{
		Debug.Log (result);
		OSNotificationPayload payload = result.notification.payload;
		string message = payload.body;

		Debug.Log ("Push Mesasge:" + message);

		// Check if this notification has an openURL attached and if so go to that website.
		if (payload.launchURL != null)
		{
			Debug.Log ("LaunchURL:" + payload.launchURL);
			Application.OpenURL (payload.launchURL);
		}
	}

	public static void SendTag (string key, string value)
	{
		OneSignal.SendTag (key, value);
	}

	public static void DeleteTag (string key)
	{
		OneSignal.DeleteTag (key);
	}

	public static void ModifyTagIfNotEqual (string key, string compareVal, string newVal)
	{
		requestedKey = key;
		requestedValue = compareVal;
		newValue = newVal;

		OneSignal.GetTags (TagsReceived);
	}

	private static void TagsReceived (Dictionary<string, object> tags)
	{
		foreach (KeyValuePair<string, object> tag in tags)
		{
			print (tag.Key + ":" + tag.Value);
			// string.Equals(object) is true only for a string with the same text, so a non-string
			// value always counts as different; a key absent from tags sends nothing.
			if (requestedKey.Equals (tag.Key) && !requestedValue.Equals(tag.Value))
			{
				OneSignal.SendTag (requestedKey, newValue);
			}
		}
		// Cleared so the next request starts empty.
		requestedKey = string.Empty;
		requestedValue = string.Empty;
		newValue = string.Empty;
	}
}
