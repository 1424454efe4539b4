/*
 * Turns a chain of waypoints, the children of one parent, into a horizontal movement axis of fixed
 * magnitude along the segment from the current waypoint to the next.
 */
using Fenmetro;
using UnityEngine;

public class WaypointCharacterInput : MLPInput
{
    public float magnitude;
    public Transform wayPointsParent;

    int current = 0;

    public override Vector3 GetAxis()
    {
        Vector3 axis = Vector3.zero;
        if (wayPointsParent)
        {
            var next = Math3d.Mod(current + 1, wayPointsParent.childCount);
            var currTransform = wayPointsParent.GetChild(current);
            var nextTransform = wayPointsParent.GetChild(next);

            var d = Vector3.ProjectOnPlane(nextTransform.position - currTransform.position, Vector3.up);
            var p = Vector3.ProjectOnPlane(nextTransform.position - transform.position, Vector3.up);

            axis = magnitude * d.normalized;
            var dot = Vector3.Dot(p, d);

            // A non-positive dot product means the character has reached or passed the next
            // waypoint along that segment, so that waypoint becomes current.
            if (dot <= 0)
            {
                current = next;
            }
        }
        return axis;
    }
}
