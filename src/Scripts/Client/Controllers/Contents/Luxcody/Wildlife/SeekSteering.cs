/*
 * Returns the horizontal direction to destination scaled by acceleration, whatever the distance.
 */
using UnityEngine;

public class SeekSteering : MonoBehaviour
{
    public Vector3 Steer(float acceleration, Vector3 destination)
    {
        var direction = Vector3.ProjectOnPlane(destination - transform.position, Vector3.up);
        return direction.normalized * acceleration;
    }
}
