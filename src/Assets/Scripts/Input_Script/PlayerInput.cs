/*
 * Combines one player's input sources. A button counts as down, held or released if any source
 * reports it, and the axes are summed and clipped to length 1. Input can be switched off entirely
 * or narrowed to a list of allowed actions. Update polls each registered button action, calls its
 * callbacks with true on press and false on release, and then sends the left axis to the axis
 * callbacks every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    public List<MLPInput> inputs = new List<MLPInput>();

    private bool inputEnabled = true;
    private List<MLPAction> allowedActions;
    private readonly Dictionary<MLPAction, Action<bool>> buttonEvents = new Dictionary<MLPAction, Action<bool>>();
    /// <summary>
    /// Starts with an empty handler so invoking needs no null check; callers cannot remove it
    /// because they never hold it.
    /// </summary>
    private Action<Vector3> axisEvents = (axis) => { };

    private bool IsAllowed(MLPAction mlpAction)
    {
        // A null list allows every action, while an empty list blocks them all.
        return inputEnabled && (allowedActions == null || allowedActions.Contains(mlpAction));
    }

    public bool GetButtonDown(MLPAction mlpAction)
    {
        return IsAllowed(mlpAction) && inputs.Exists(input => input != null && input.GetButtonDown(mlpAction));
    }

    public bool GetButton(MLPAction mlpAction)
    {
        return IsAllowed(mlpAction) && inputs.Exists(input => input != null && input.GetButton(mlpAction));
    }

    public bool GetButtonUp(MLPAction mlpAction)
    {
        return IsAllowed(mlpAction) && inputs.Exists(input => input != null && input.GetButtonUp(mlpAction));
    }

    private Vector3 GetAxis()
    {
        Vector3 axis = Vector3.zero;

        // Any allowed-action list, even one containing UP or DOWN, zeroes both axes.
        if (inputEnabled && allowedActions == null)
        {
            foreach (MLPInput input in inputs)
            {
                if (input != null)
                {
                    axis += input.GetAxis();
                }
            }
        }

        // Keyboard (1,0,0) plus pad (1,0,0) has length 2 and becomes (1,0,0); sums of length 1 or
        // less pass unchanged.
        return 1f < axis.magnitude ? axis.normalized : axis;
    }

    public Vector3 GetRightAxis()
    {
        Vector3 axis = Vector3.zero;

        if (inputEnabled && allowedActions == null)
        {
            foreach (MLPInput input in inputs)
            {
                if (input != null)
                {
                    axis += input.GetRightAxis();
                }
            }
        }

        return 1f < axis.magnitude ? axis.normalized : axis;
    }

    public void RegisterButtonEvent(MLPAction mlpAction, Action<bool> callback)
    {
        // For a new action, TryGetValue leaves callbacks null, and null plus a delegate is just
        // that delegate.
        buttonEvents.TryGetValue(mlpAction, out Action<bool> callbacks);
        buttonEvents[mlpAction] = callbacks + callback;
    }

    public void UnregisterButtonEvent(MLPAction mlpAction, Action<bool> callback)
    {
        if (buttonEvents.TryGetValue(mlpAction, out Action<bool> callbacks))
        {
            // Removing the last callback leaves null in the dictionary, which Update skips.
            buttonEvents[mlpAction] = callbacks - callback;
        }
    }

    public void RegisterAxisEvent(Action<Vector3> callback)
    {
        axisEvents += callback;
    }

    public void UnregisterAxisEvent(Action<Vector3> callback)
    {
        axisEvents -= callback;
    }

    public void SetAllowedActions(List<MLPAction> actions)
    {
        // The list is copied, so later changes to the caller's list have no effect.
        allowedActions = new List<MLPAction>(actions);
    }

    public void ClearAllowedActions()
    {
        allowedActions = null;
    }

    public void EnableInput(bool enable = true)
    {
        inputEnabled = enable;
    }

    private void Update()
    {
        // Iterates over a copy so that callbacks can register or unregister during the loop
        // without breaking enumeration.
        foreach (KeyValuePair<MLPAction, Action<bool>> buttonEvent in new List<KeyValuePair<MLPAction, Action<bool>>>(buttonEvents))
        {
            if (buttonEvent.Value != null)
            {
                // Down is checked first, so a press and release reported in the same frame trigger
                // only true.
                if (GetButtonDown(buttonEvent.Key))
                {
                    buttonEvent.Value(true);
                }
                else if (GetButtonUp(buttonEvent.Key))
                {
                    buttonEvent.Value(false);
                }
            }
        }

        // Axis callbacks run every frame and receive zero while input is off or restricted.
        axisEvents(GetAxis());
    }
}
