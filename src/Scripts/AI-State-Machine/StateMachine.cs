/*
 * String-keyed state machine: ChangeState exits the current state and enters the new one, and
 * BlockStateChange can freeze transitions. Only IDs are stored, so CurrentState, LastState and
 * TransitionTo look the state up on each read and return null for unregistered IDs.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateMachine 
{
    [SerializeField] private string current = string.Empty;
    public IState CurrentState => states.ContainsKey(current) ? states[current] : null;

    [SerializeField] private string last = string.Empty;
    public IState LastState => states.ContainsKey(last) ? states[last] : null;

    [SerializeField] private string transitionTo = string.Empty;
    public IState TransitionTo => states.ContainsKey(transitionTo) ? states[transitionTo] : null;

    public bool CanChangeState => canChangeState;

    private Dictionary<string, IState> states = new Dictionary<string, IState>();
    private bool canChangeState = true;

    [SerializeField] private bool initialized = false;
    public bool Initialized => initialized;

    public StateMachine()
    {
        initialized = true;
    }

    public void Register(IState state)
    {
        if (state != null)
        {
            // A second state with the same ID replaces the first.
            states[state.StateID] = state;
        }
    }

    public void Unregister(IState state)
    {
        if (states.ContainsKey(state.StateID))
        {
            states.Remove(state.StateID);
        }
    }

    public void ChangeState(string stateID)
    {
        if (!canChangeState)
            return;

        // Requesting the current ID does nothing, so a state is never re-entered; since current
        // starts empty, an empty ID is ignored at first.
        if (stateID == null || string.Equals(stateID, current))
            return;

        if (states.ContainsKey(stateID))
        {
            transitionTo = stateID;
        }
        else
        {
            transitionTo = string.Empty;
        }

        if (states.ContainsKey(current))
        {
            states[current].ExitState();
        }

        last = current;
        // An unregistered ID still becomes current, so CurrentState returns null and the next
        // change skips ExitState. Example: roam to hole exits roam, sets last to roam, then enters
        // hole.
        current = stateID;

        if (states.ContainsKey(stateID))
        {
            states[stateID].EnterState();
        }

        transitionTo = string.Empty;
    }

    public void BlockStateChange(bool block)
    {
        canChangeState = !block;
    }
}
/// <summary>
/// A state that does nothing in any hook, carrying only an ID.
/// </summary>
public class State_Empty_State : IState
{
    private readonly string stateID;
    public string StateID => stateID;

    public State_Empty_State(string stateID)
    {
        this.stateID = stateID;
    }
    public void EnterState() { }
    public void UpdateState() { }
    public void FixedUpdateState() { }
    public void ExitState() { }
}
