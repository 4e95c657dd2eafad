/*
 * A string-keyed publish/subscribe hub: each event name maps to one CustomEvent, and its listeners
 * receive a label and an integer. The static instance property finds the manager in the scene on
 * first use, caches it and initialises its dictionary, so the static methods work before the
 * manager's own lifecycle calls run. Listeners stay registered until they are removed, and
 * triggering a name that has no listeners does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A concrete subclass gives the two-argument UnityEvent a non-generic type that Unity can
/// serialize.
/// </summary>
[System.Serializable]
public class CustomEvent : UnityEngine.Events.UnityEvent<string, int>
{ }

public class EventManager : MonoBehaviour {
    
    // private variables
    private Dictionary<string, CustomEvent> eventDictionary;
    private static EventManager eventManager;

    public static EventManager instance
    {
        get
        {
            if (!eventManager)
            {
                // The scene is searched only while no manager is cached; if none is found, the
                // error is logged and null is returned.
                eventManager = FindObjectOfType (typeof (EventManager)) as EventManager;

                if (!eventManager)
                {
                    Debug.LogError ("There needs to be one active EventManger script on a GameObject in your scene.");
                }
                else
                {
                    eventManager.Init (); 
                }
            }

            return eventManager;
        }
    }

    void Init ()
    {
        // The guard keeps existing registrations if Init runs again.
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, CustomEvent>();
        }
    }

    public static void StartListening (string eventName, UnityEngine.Events.UnityAction<string, int> listener)
    {
        CustomEvent thisEvent = null;
        // The first listener for a name creates its event, and later listeners join that same
        // event.
        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent))
        {
            thisEvent.AddListener (listener);
        } 
        else
        {
            thisEvent = new CustomEvent ();
            thisEvent.AddListener (listener);
            instance.eventDictionary.Add (eventName, thisEvent);
        }
    }

    public static void StopListening (string eventName, UnityEngine.Events.UnityAction<string, int> listener)
    {
        // This checks the cached field rather than instance, so stopping never searches the scene,
        // and it does nothing if no manager was ever found.
        if (eventManager == null)
        {
            return; 
        }
            
        CustomEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent))
        {
            thisEvent.RemoveListener (listener);
        }
    }

    /// <summary>
    /// eventValue defaults to 0, so callers such as the gyro can pass only a label.
    /// </summary>
    public static void TriggerEvent (string eventName, string eventLabel, int eventValue = 0)
    {
        CustomEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent))
        {
            thisEvent.Invoke(eventLabel, eventValue);
        }
    }
}
