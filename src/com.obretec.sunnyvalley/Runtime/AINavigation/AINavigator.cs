/*
 * Moves the guide's NavMeshAgent toward a target transform, reports arrival, and tracks whether
 * its butterfly or trail is on camera. Awake wires two DetectWhenOnCamera components to handlers
 * that set visibility flags and re-raise public events; IsVisible is true if either flag is.
 * Update gives the trail detector the live trail bounds, or a unit box at the navigator while the
 * trail is off. MovingToDestination re-samples the target on each call and, once within
 * minDistance, calls FSM.Idle and raises onDestinationReached.
 */
using System;
using System.Collections;
using Fenmetro;
using UnityEngine;
using UnityEngine.AI;

public class AINavigator : MonoBehaviour
{
    /// <summary>
    /// Each event starts with an empty handler, so raising it needs no null check when nothing has
    /// subscribed.
    /// </summary>
    public event Action onDestinationReached = () => { };
    public event Action butterflyBecomeVisible = () => { };
    public event Action butterflyBecomeInvisible = () => { };
    public event Action trailBecomeVisible = () => { };
    public event Action trailBecomeInvisible = () => { };

    /// <summary>
    /// Arrival threshold in world units, compared with the distance between the PlanarXZ positions
    /// in MovingToDestination.
    /// </summary>
    [SerializeField] private float minDistance = 0.03f;

    public MLPCharacter sunny;
    public NavMeshAgent navMeshAgent;
    public AINavigatorAnimatorController animator;
    [SerializeField] private AgentLinkMover linkMover;
    public GameObject visuals;
    public TrailRenderer trail;
    [SerializeField] private DetectWhenOnCamera detectWhenOnCameraButterfly;
    [SerializeField] private DetectWhenOnCamera detectWhenOnCameraTrail;

    private Vector3 currentXZPosition;
    private Vector3 destinationXZPosition;
    private bool isButterflyVisible = false;
    private bool isTrailVisible = false;

    private Coroutine offMeshLinkChecker;
    private Bounds noTrailBounds;

    private bool onCinematic = false;
    public bool IsVisible { get { return isButterflyVisible || isTrailVisible; } }
    /// <summary>
    /// The NavMeshAgent destination - not the Target
    /// </summary>
    public Vector3 Destination { get { return navMeshAgent.destination; } }
    public bool OnCinematic { get { return onCinematic; } set { onCinematic = value; } }

    [SerializeField] private GuideSystemNavigation.FSM_AINavigator FSM;
    [SerializeField] private Transform currentDestination;

    private void Awake()
    {
        noTrailBounds = new Bounds() { size = Vector3.one };

        detectWhenOnCameraButterfly.onInvisible += ButterflyBecameInvisible;
        detectWhenOnCameraButterfly.onVisible += ButterflyBecameVisible;

        detectWhenOnCameraTrail.onInvisible += TrailBecameInvisible;
        detectWhenOnCameraTrail.onVisible += TrailBecameVisible;
    }

    private void Update()
    {
        // The early return keeps the fallback box from overwriting the trail's own bounds.
        if (trail.enabled)
        { detectWhenOnCameraTrail.SetBounds(trail.bounds); return; }

        noTrailBounds.center = transform.position;
        detectWhenOnCameraTrail.SetBounds(noTrailBounds);
    }

    public void MovingToDestination()
    {
        if (currentDestination != null)
        {
            currentXZPosition = transform.position.PlanarXZ();
            NavMeshHit hit;
            // Snaps the target onto the NavMesh within 5 units, so a target slightly off the
            // walkable surface still yields a destination.
            NavMesh.SamplePosition(currentDestination.position, out hit, 5, NavMesh.AllAreas);
            navMeshAgent.destination = hit.position;
            destinationXZPosition = navMeshAgent.destination.PlanarXZ();

            // Arrival only counts while the agent is moving. Example: with minDistance 0.03,
            // planar positions 0.02 apart reach OnDestinationReached.
            if (!navMeshAgent.isStopped && Vector3.Distance(currentXZPosition, destinationXZPosition) <= minDistance)
            {
                OnDestinationReached();
            }
            else
            {
                if (!navMeshAgent.isStopped)
                    trail.enabled = !onCinematic;
            }
        }
    }

    public void Spawn()
    {
        // Clears leftover trail points before the FSM moves the guide to the character's spawn
        // transform.
        ForceResetTrail();
        FSM.Spawn(sunny.shimmerwingSpawn.position, sunny.shimmerwingSpawn.rotation);
    }

    public void Spawn(Transform destination)
    {
        currentDestination = destination;
        ForceResetTrail();
        FSM.Spawn(sunny.shimmerwingSpawn.position, sunny.shimmerwingSpawn.rotation);
    }

    public void Hide() { FSM.Hide(); }

    public void HideNavigatorVisuals()
    {
        animator.Hide();
    }

    private void OnDestinationReached()
    {
        FSM.Idle();
        onDestinationReached();
    }

    /// <summary>
    /// Each handler sets its flag before raising the event, so listeners reading IsVisible see the
    /// new value.
    /// </summary>
    private void ButterflyBecameVisible() { isButterflyVisible = true; butterflyBecomeVisible(); }
    private void ButterflyBecameInvisible() { isButterflyVisible = false; butterflyBecomeInvisible(); }
    private void TrailBecameVisible() { isTrailVisible = true; trailBecomeVisible(); }
    private void TrailBecameInvisible() { isTrailVisible = false; trailBecomeInvisible(); }

    /// <summary>
    /// Enables the agent and probes 0.5-unit spheres at heights that alternate above and below
    /// position while moving outward, at offsets +1, -1, +2, -2, +3 and so on, for up to 101 extra
    /// probes. If none of them hit, a 10-unit sample is taken around the last probe.
    /// </summary>
    public void SetNavMeshAgent(Vector3 position)
    {
        NavMeshHit hit;
        int directionMultiplier = 1;
        Vector3 searchPosition = position;

        navMeshAgent.enabled = true;
        NavMesh.SamplePosition(searchPosition, out hit, 0.5f, NavMesh.AllAreas);
        for (int i = 0; i <= 100 && !hit.hit; ++i)
        {
            searchPosition += Vector3.up * directionMultiplier;
            directionMultiplier = ((Mathf.Abs(directionMultiplier) + 1) * (int) Mathf.Sign(directionMultiplier) * -1);
            NavMesh.SamplePosition(searchPosition, out hit, 0.5f, NavMesh.AllAreas);
        }

        if (!hit.hit) { NavMesh.SamplePosition(searchPosition, out hit, 10, NavMesh.AllAreas); }
        navMeshAgent.destination = hit.position;
        destinationXZPosition = navMeshAgent.destination.PlanarXZ();
        // Starts the agent moving along sunny's facing at full speed rather than from rest.
        navMeshAgent.velocity = sunny.transform.forward.normalized * navMeshAgent.speed;
    }

    /// <summary>
    /// Resets the trail instantly and makes it disapear, it can be seen as a hard reset
    /// </summary>
    public void ForceResetTrail()
    {
        trail.Clear();
        trail.enabled = false;
    }

    /// <summary>
    /// Coroutine for the caller to start: it waits each frame until two or fewer trail points
    /// remain, then does the hard reset.
    /// </summary>
    public IEnumerator ResetTrailWhenEnded()
    {
        while (trail.positionCount > 2) { yield return null; }
        ForceResetTrail();
    }

    private void OnDestroy()
    {
        if (null != detectWhenOnCameraButterfly)
        {
            detectWhenOnCameraButterfly.onInvisible -= ButterflyBecameInvisible;
            detectWhenOnCameraButterfly.onVisible -= ButterflyBecameVisible;
        }

        if (null != detectWhenOnCameraTrail)
        {
            detectWhenOnCameraTrail.onInvisible -= TrailBecameInvisible;
            detectWhenOnCameraTrail.onVisible -= TrailBecameVisible;
        }
    }
}
