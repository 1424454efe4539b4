/*
 * Computes a horizontal steering change that moves a body toward a destination at maxSpeed and
 * eases it down inside slowingRadius. The result is the difference from the current velocity,
 * capped at acceleration.
 */
using UnityEngine;

public class ArrivalSteering : MonoBehaviour
{
    [Min(0)]
    public float slowingRadius = 0.35f;

    public Vector3 Steer(float maxSpeed, float acceleration, Vector3 currentVelocity, Vector3 destination)
    {
        Vector3 direction = Vector3.ProjectOnPlane(destination - transform.position, Vector3.up);
        Vector3 targetVelocity;

        float distance = direction.magnitude;

        if (distance < slowingRadius)
        {
            // Example: with slowingRadius 0.35 and distance 0.175, the target speed is half of
            // maxSpeed.
            targetVelocity = direction.normalized * (maxSpeed) * (distance / slowingRadius);
        }
        else
        {
            targetVelocity = direction.normalized * (maxSpeed);
        }

        Vector3 steering = targetVelocity - currentVelocity;

        if (steering.magnitude > acceleration)
        {
            steering = steering.normalized * acceleration;
        }

        return steering;
    }
}
