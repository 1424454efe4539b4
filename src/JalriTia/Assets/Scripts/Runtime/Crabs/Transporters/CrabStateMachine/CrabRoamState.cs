/*
 * Roaming state: entering enables the NavMeshAgent at the configured speed, makes the rigidbody
 * kinematic without gravity or interpolation, warps the agent onto the body's position and then
 * runs the entering callback. Each frame runs the update callback. Unlike the follow state, it
 * leaves isStopped and stoppingDistance at whatever values the previous state left.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class CrabRoamState : IState
{
    readonly string stateID;
    NavMeshAgent agent;
    Rigidbody body;
    private Action EnteringAction;
    private Action UpdateAction;
    private float speed;
    public string StateID => stateID;

    public CrabRoamState(string stateID, NavMeshAgent agent, Rigidbody body, Action EnteringAction, Action UpdateAction, float speed)
    {
        this.stateID = stateID;
        this.agent = agent;
        this.body = body;
        this.EnteringAction = EnteringAction;
        this.UpdateAction = UpdateAction;
        this.speed = speed;
    }

    public void EnterState()
    {
        agent.enabled = true;
        agent.speed = speed;
        body.isKinematic = true;
        body.useGravity = false;
        body.interpolation = RigidbodyInterpolation.None;
        agent.Warp(body.transform.position);
        EnteringAction();
    }

    public void UpdateState()
    {
        UpdateAction();
    }

    public void FixedUpdateState()
    {
        
    }

    public void ExitState()
    {
        
    }
}
