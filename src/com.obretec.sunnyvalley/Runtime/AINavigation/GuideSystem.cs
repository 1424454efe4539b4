/*
 * Keeps the points the guide may lead to and chooses among them, steering its FSM as the list
 * changes: adding a new point, or removing one while others remain, calls FSM.Wait, and removing
 * the last one calls FSM.Stop. GetDestination picks the highest-priority point that has a complete
 * NavMesh path from the character, breaking ties by path length. On arrival the guide idles if the
 * navigator is on camera; otherwise it hides unless it is signaling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Use this class to enable or disable all required resources for the guide to work properly
/// </summary>
public class GuideSystem : MonoBehaviour
{
    public List<DestinationPoint> destinations = new List<DestinationPoint>();
    public MLPCharacter character;
    public GameNode parent;
    public AINavigator navigator;
    [SerializeField] private Transform currentDestination;
    [SerializeField] private GuideSystemNavigation.FSM_GuideSystem FSM;

    public Transform CurrentDestination { get {return currentDestination; } }

    private void Awake()
    {
        parent = GetComponentInParent<GameNode>();
        // Hands the parent node's character to the navigator, whose Spawn reads its spawn
        // transform.
        character = parent.GetCharacter();
        navigator.onDestinationReached += OnDestinationReached;
        navigator.sunny = character;
        transform.position = Vector3.zero;
    }

    /// <summary>
    /// Removes guide from current map, must be enabled by any other script
    /// </summary>
    public void StopGuide()
    {
        // Stop runs before the FSM object is deactivated; RestartGuide reactivates it first, then
        // calls Wait.
        FSM.Stop();
        FSM.gameObject.SetActive(false);
    }

    public void RestartGuide()
    {
        FSM.gameObject.SetActive(true);
        FSM.Wait();
    }

    public void ForceGuideToShow()
    {
        navigator.Spawn(GetDestination());
    }

    private bool IsPlayerNear()
    {
        return navigator.IsVisible;
    }

    private void OnDestinationReached()
    {
        // Proximity is judged only by on-camera visibility. The signaling check compares exact
        // types, so derived states still hide.
        if (IsPlayerNear()) { FSM.Idle(); }
        else if (FSM.current.GetType() != typeof(GuideSystemNavigation.GuideSystemSignalingState))
        { navigator.Hide(); }
    }

    public void AddDestination(DestinationPoint destination)
    {
        // Points that are equal by value are ignored and cause no FSM change.
        if (!destinations.Contains(destination))
        {
            destinations.Add(destination);
            OnAddDestination(destination);
        }
    }

    private void OnAddDestination(DestinationPoint destination)
    {
        FSM.Wait();
    }

    public void RemoveDestination(DestinationPoint destination)
    {
        destinations.Remove(destination);
        OnRemoveDestination(destination);
    }

    private void OnRemoveDestination(DestinationPoint destination)
    {
        if (destinations.Count == 0)
        { FSM.Stop();
            return;
        }
        
        FSM.Wait();
    }

    public Transform GetDestination()
    {
        // Starting at int.MinValue lets the first reachable point win even at the lowest priority,
        // since any finite distance beats infinity.
        int highestPriority = int.MinValue;
        Transform ret = null;
        NavMeshPath path = new NavMeshPath();
        float minDistance = float.PositiveInfinity;
        float distance;
        Vector3 position = character.transform.position;
        for (int i = 0; i < destinations.Count; i++)
        {
            NavMeshHit hit;
            NavMesh.SamplePosition(destinations[i].transform.position, out hit, 5f, NavMesh.AllAreas);
            NavMesh.CalculatePath(position, hit.position, NavMesh.AllAreas, path);

            if (path.status == NavMeshPathStatus.PathComplete)
            {
                distance = 0;
                // Path length sums the corner segments: corners (0,0,0), (3,0,0) and (3,0,4) give
                // 3 + 4 = 7.
                for (int j = 1; j < path.corners.Length; j++)
                { distance += Vector3.Distance(path.corners[j - 1], path.corners[j]); }

                // Priority beats distance: priority 1 at 20 units wins over priority 0 at 5, and
                // between priority-1 points at 20 and 12, the one at 12 wins.
                if (highestPriority < destinations[i].priority ||
                    (highestPriority == destinations[i].priority && distance < minDistance))
                {
                    highestPriority = destinations[i].priority;
                    minDistance = distance;
                    ret = destinations[i].transform;
                }
            }

        }
        if (ret != null)
        {
            currentDestination = ret;
            return ret;
        }

        // With an empty list or no reachable point, the character becomes the destination.
        currentDestination = character.transform;
        return character.transform;
    }

    [ContextMenu("DrawDestination")]
    public void DrawDestination()
    {
        NavMeshHit hit;
        NavMesh.SamplePosition(currentDestination.transform.position, out hit, 5f, NavMesh.AllAreas);
        Debug.DrawLine(hit.position + Vector3.left, hit.position + Vector3.right, Color.green, 2);
        Debug.DrawLine(hit.position + Vector3.back, hit.position + Vector3.forward, Color.green, 2);
        Debug.DrawLine(hit.position + Vector3.down, hit.position + Vector3.up, Color.green, 2);
    }

}
