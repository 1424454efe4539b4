/*
 * Burrow state that enables the NavMeshAgent and makes the rigidbody kinematic, gravity-free,
 * uninterpolated and motionless before running the supplied entering callback. The update,
 * fixed-update and exit hooks do nothing, so all burrowing work lives in that callback.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class CrabBurrowState : IState
{
    readonly string stateID;
    NavMeshAgent agent;
    Rigidbody body;
    System.Action EnteringAction;
    public CrabBurrowState(string stateID, NavMeshAgent agent, Rigidbody body, Action EnteringAction)
    {
        this.stateID = stateID;
        this.agent = agent;
        this.body = body;
        this.EnteringAction = EnteringAction;
    }

    public string StateID => stateID;
    public void EnterState()
    {
        agent.enabled = true;
        body.isKinematic = true;
        body.useGravity = false;
        body.interpolation = RigidbodyInterpolation.None;
        body.velocity = Vector3.zero;
        EnteringAction();
    }

    public void UpdateState()
    {

    }

    public void FixedUpdateState()
    {
        
    }

    public void ExitState()
    {
        
    }
}
