/*
 * Maps event names to UnityEvents. Inspector entries seed the table on first access, and Remap
 * invokes the listeners for a name. Code can add or remove listeners at runtime, and adding to an
 * unknown name creates a new event for it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventRemapper : MonoBehaviour
{
    [System.Serializable]
    private class EventData
    {
        public string eventName;
        public UnityEvent eventMethod = new UnityEvent();
    }

    [SerializeField] private EventData[] eventDatas;

    private Dictionary<string, UnityEvent> data;
    /// <summary>
    /// Built lazily on first use; a duplicate eventName in the array makes ToDictionary throw.
    /// </summary>
    private Dictionary<string, UnityEvent> Data => data ?? (data = eventDatas.ToDictionary(data => data.eventName, data => data.eventMethod));

    private void Remap(string eventName)
    {
        // Unknown names are ignored.
        if (Data.TryGetValue(eventName, out UnityEvent eventAction))
        {
            eventAction.Invoke();
        }
    }

    public void RegisterEvent(string eventName, UnityAction action, bool triggeredOnce = false)
    {
        if (!Data.TryGetValue(eventName, out UnityEvent eventAction))
        {
            eventAction = new UnityEvent();
            Data.Add(eventName, eventAction);
        }

        if (triggeredOnce)
        {
            // The lambda captures the variable action, which after this line holds the combined
            // delegate. AddListener receives that same delegate, so RemoveListener matches it and
            // the listener runs once, then removes itself.
            action += () => { UnregisterEvent(eventName, action); };
        }

        eventAction.AddListener(action);
    }

    public void UnregisterEvent(string eventName, UnityAction action)
    {
        if (Data.TryGetValue(eventName, out UnityEvent eventAction))
        {
            eventAction.RemoveListener(action);
        }
    }
}
