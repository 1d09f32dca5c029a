/*
 * Keeps one scene-wide table of named events, each holding listeners that take an object array.
 * StartListening creates an event the first time its name is used and adds the listener,
 * TriggerEvent invokes every listener under that name, and StopListening removes one. The static
 * instance is found in the scene on first access and initialized then, which also keeps its
 * GameObject across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Assets.scripts.EventManager;

public class EventManager : MonoBehaviour
{
    public bool showDebugEvents;
    private Dictionary<string, GameEvent> eventDictionary;
    private static EventManager eventManager;

    public static EventManager instance
    {
        get
        {
            if (!eventManager)
            {
                // The first access searches the scene. If no manager exists, an error is logged
                // and null is returned to the caller.
                eventManager = FindObjectOfType(typeof(EventManager)) as EventManager;

                if (!eventManager)
                {
                    Debug.LogError("There needs to be one active EventManager script on a GameObject in your scene.");
                }
                else
                {
                    eventManager.Init();
                }
            }

            return eventManager;
        }
    }

    private void Init()
    {
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, GameEvent>();
            DontDestroyOnLoad(gameObject);
        }
    }

    public static void StartListening(string eventName, UnityAction<object[]> listener)
    {
        GameEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new GameEvent();
            thisEvent.AddListener(listener);
            instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction<object[]> listener)
    {
        // Checks the cached field rather than instance, so calling this never starts a scene
        // search.
        if (eventManager == null) return;
        GameEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    /// <summary>
    /// A name with no listeners is ignored. The debug log prints the array object itself, not its
    /// items.
    /// </summary>
    public static void TriggerEvent(string eventName, params object[] arguments)
    {
        GameEvent thisEvent = null;

        if (instance.showDebugEvents)
        {
            Debug.Log(eventName + "\t" + arguments);
        }

        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke(arguments);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        // Passes null as the params array, so listeners receive a null array rather than an empty
        // one.
        TriggerEvent(eventName, null);
    }
}
