using System;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Exit state that hands the crab from navigation to physics. Entering disables the NavMeshAgent
/// and makes the rigidbody dynamic, with gravity and interpolation. Each physics step then runs the
/// supplied callback, so movement here comes from the rigidbody rather than the agent.
/// </summary>
public class CrabExitState : IState
{
    public string StateID => stateID;

    readonly string stateID;
    NavMeshAgent agent;
    Rigidbody body;
    Action FixedUpdateAction;

    public CrabExitState(string stateID, NavMeshAgent agent, Rigidbody body, Action fixedUpdateAction)
    {
        this.stateID = stateID;
        this.agent = agent;
        this.body = body;
        FixedUpdateAction = fixedUpdateAction;
    }

    public void EnterState()
    {
        agent.enabled = false;
        body.isKinematic = false;
        body.useGravity = true;
        body.interpolation = RigidbodyInterpolation.Interpolate;
    }

    public void UpdateState()
    {
        
    }

    public void FixedUpdateState()
    {
        FixedUpdateAction();
    }

    public void ExitState()
    {
        
    }
}
