/*
 * Roaming state for a bunny: entering switches it to NavMeshAgent movement with a kinematic,
 * gravity-free Rigidbody and runs the entering action, and each UpdateState runs the update
 * action.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class BunnyRoamState : IState
{
    private readonly string stateID;
    public string StateID => stateID;

    private NavMeshAgent agent;
    private Rigidbody body;

    private Action EnteringAction;
    private Action UpdateAction;

    public BunnyRoamState(string stateID, NavMeshAgent agent, Rigidbody body, Action EnteringAction, Action UpdateAction)
    {
        this.stateID = stateID;
        this.agent = agent;
        this.body = body;
        this.EnteringAction = EnteringAction;
        this.UpdateAction = UpdateAction;
    }
    public void EnterState()
    {
        agent.enabled = true;
        agent.isStopped = false;
        agent.stoppingDistance = 1.0f;
        body.isKinematic = true;
        body.useGravity = false;
        body.interpolation = RigidbodyInterpolation.None;
        // Warp places the agent where the body currently is, so pathing starts from the bunny's
        // actual position rather than the agent's last one.
        agent.Warp(body.transform.position);
        EnteringAction();
    }
    public void UpdateState()
    {
        UpdateAction();
    }
    public void FixedUpdateState() { }
    public void ExitState() { }
}
