/*
 * Event carrying the primary and secondary key-binding dictionaries, stored by reference as passed
 * to the constructor, so later changes to those dictionaries show through.
 */
using System.Collections.Generic;
using UnityEngine.InputSystem;

public class Event_KeyboardRemapFinished : IEvent
{
    public Dictionary<GamepadAction, Key> primaryConfig;

    public Dictionary<GamepadAction, Key> secondaryConfig;

    public Event_KeyboardRemapFinished(Dictionary<GamepadAction, Key> primaryConfig, Dictionary<GamepadAction, Key> secondaryConfig)
    {
        this.primaryConfig = primaryConfig;
        this.secondaryConfig = secondaryConfig;
    }
}
