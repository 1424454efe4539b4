/*
 * Dispatches events by type: Register files each Action<T> under typeof(T), Raise invokes the
 * handlers stored for the event, and Unregister removes them, discarding empty lists and the table
 * itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Created on first Register and reset to null when Unregister empties it, hence the null
    /// checks.
    /// </summary>
    private Dictionary<Type, List<Delegate>> handlers;

    public void Register<T>(Action<T> eventHandler) where T : IEvent
    {
        if (handlers == null)
        {
            handlers = new Dictionary<Type, List<Delegate>>();
        }
        if (handlers.ContainsKey(typeof(T)))
        {
            handlers[typeof(T)].Add(eventHandler);
        }
        else
        {
            List<Delegate> list = new List<Delegate>();
            list.Add(eventHandler);
            handlers.Add(typeof(T), list);
        }
    }

    // Event domain calls when it has a relevant event
    public void Raise<T>(T domainEvent) where T : IEvent
    {
        if (handlers != null)
        {
            if (handlers.ContainsKey(typeof(T)))
            {
                // Iterating a copy lets a handler register or unregister during dispatch without
                // breaking the loop.
                foreach (var handler in handlers[domainEvent.GetType()].ToArray())
                {
                    var action = (Action<T>)handler;

                    action(domainEvent);
                }
            }
        }
    }

    public void Unregister<T>(Action<T> eventHandler) where T : IEvent
    {
        if (handlers != null)
        {
            if (handlers.ContainsKey(typeof(T)))
            {
                // List.Remove drops only the first matching entry, and Register allows duplicates,
                // so a handler added twice needs two calls.
                handlers[typeof(T)].Remove(eventHandler);
                if (handlers[typeof(T)].Count <= 0)
                {
                    handlers.Remove(typeof(T));
                    if (handlers.Count <= 0)
                    {
                        handlers = null;
                    }
                }
            }
        }
    }

    // End of game, for example
    public void ClearCallbacks()
    {
        if (handlers != null)
        {
            handlers.Clear();
        }
    }
}
