/*
 * State whose only behaviour is running the supplied action on each FixedUpdateState call;
 * entering, updating and exiting do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class BunnyPostHerdingState : IState
{
    private readonly string stateID;
    public string StateID => stateID;

    private Action FixedUpdateAction;

    public BunnyPostHerdingState(string stateID, Action FixedUpdateAction)
    {
        this.stateID = stateID;
        this.FixedUpdateAction = FixedUpdateAction;
    }
    public void EnterState() { }
    public void UpdateState() { }
    public void FixedUpdateState()
    {
        FixedUpdateAction();
    }
    public void ExitState() { }
}
