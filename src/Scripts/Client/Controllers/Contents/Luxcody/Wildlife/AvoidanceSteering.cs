/*
 * Pushes the object horizontally away from avoidTransform, with strength set by animationCurve
 * over distance divided by radius.
 */
using UnityEngine;

public class AvoidanceSteering : MonoBehaviour
{
    public Vector3 Steer(float acceleration, float radius, Transform avoidTransform)
    {
        var direction = Vector3.ProjectOnPlane(transform.position - avoidTransform.position, Vector3.up);
        // A curve value of 1 gives zero force; 0 gives full acceleration.
        var force = (1 - animationCurve.Evaluate(direction.magnitude / radius)) * acceleration;
        return direction.normalized * force;
    }

    public AnimationCurve animationCurve;
}
