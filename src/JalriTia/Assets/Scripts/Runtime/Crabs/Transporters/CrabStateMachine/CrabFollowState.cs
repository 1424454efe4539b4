/*
 * Following state built from two callbacks: the update action runs every frame and the exit action
 * runs when the machine leaves this state. Entering re-enables and resumes the NavMeshAgent at the
 * configured speed with a 1-unit stopping distance, and freezes the rigidbody as kinematic.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class CrabFollowState : IState
{
    readonly string stateID;
    NavMeshAgent agent;
    Rigidbody body;
    private Action UpdateAction;
    private Action ExitAction;
    private float speed;
    public string StateID => stateID;

    public CrabFollowState(string stateID, NavMeshAgent agent, Rigidbody body, Action updateAction, Action exitAction, float speed)
    {
        this.stateID = stateID;
        this.agent = agent;
        this.body = body;
        UpdateAction = updateAction;
        ExitAction = exitAction;
        this.speed = speed;
    }

    public void EnterState()
    {
        agent.enabled = true;
        agent.isStopped = false;
        agent.speed = speed;
        agent.stoppingDistance = 1f;
        body.isKinematic = true;
        body.useGravity = false;
        body.interpolation = RigidbodyInterpolation.None;
        // Warping to the body's current position makes the agent start from where physics last
        // left the crab.
        agent.Warp(body.transform.position);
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
        ExitAction();
    }
}
