/*
 * State for a bunny bound for a hole: entering hands movement to the NavMeshAgent and makes the
 * Rigidbody kinematic and gravity-free, so physics stops moving it, then runs the supplied
 * entering action; the other hooks do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class BunnyHoleState : IState
{
    private readonly string stateID;
    public string StateID => stateID;

    private NavMeshAgent agent;
    private Rigidbody body;

    private Action EnteringAction;

    public BunnyHoleState(string stateID, NavMeshAgent agent, Rigidbody body, Action enteringAction)
    {
        this.stateID = stateID;
        this.agent = agent;
        this.body = body;
        EnteringAction = enteringAction;
    }
    public void EnterState()
    {
        agent.enabled = true;
        agent.isStopped = false;
        agent.stoppingDistance = 1.0f;
        body.isKinematic = true;
        body.useGravity = false;
        body.interpolation = RigidbodyInterpolation.None;
        // Clears leftover physics velocity before the agent takes over.
        body.velocity = Vector3.zero;
        EnteringAction();
    }
    public void UpdateState() { }
    public void FixedUpdateState() { }
    public void ExitState() { }
}
