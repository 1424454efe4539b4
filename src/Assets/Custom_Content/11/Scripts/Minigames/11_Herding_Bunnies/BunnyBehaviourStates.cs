/*
 * Two states for Bunny's machine, both of which hand the bunny from its NavMeshAgent to its
 * Rigidbody on entry. The exiting state runs its callback every physics step. The herding state
 * runs its callback once on entry and leaves movement to outside calls.
 */
using UnityEngine;
using UnityEngine.AI;

public class BunnyExitingState : IState
{
    private readonly string stateID;

    NavMeshAgent agent;
    Rigidbody body;

    System.Action FixedUpdateAction;

    public string StateID => stateID;

    public BunnyExitingState(string stateID, NavMeshAgent agent, Rigidbody body, System.Action FixedUpdateAction)
    {
        this.stateID = stateID;
        this.agent = agent;
        this.body = body;
        this.FixedUpdateAction = FixedUpdateAction;
    }

    public void EnterState()
    {
        // The agent is disabled so it no longer overrides the transform. Rotation about X and Z is
        // frozen, so collisions can only turn the bunny around Y. Nothing is undone on exit;
        // Bunny.Initialize restores the agent-driven setup.
        agent.enabled = false;
        body.isKinematic = false;
        body.useGravity = true;
        body.interpolation = RigidbodyInterpolation.Interpolate;
        body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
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

public class BunnyHerdingState : IState
{
    private readonly string stateID;

    NavMeshAgent agent;
    Rigidbody body;

    System.Action EnteringStateAction;

    public string StateID => stateID;

    public BunnyHerdingState(string stateID, NavMeshAgent agent, Rigidbody body, System.Action EnteringStateAction)
    {
        this.stateID = stateID;
        this.agent = agent;
        this.body = body;
        this.EnteringStateAction = EnteringStateAction;
    }

    public void EnterState()
    {
        // This is the same hand-over as the exiting state, and the entry callback runs after it,
        // so the callback already sees the physics setup.
        agent.enabled = false;
        body.isKinematic = false;
        body.useGravity = true;
        body.interpolation = RigidbodyInterpolation.Interpolate;
        body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        EnteringStateAction();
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
