/*
 * Steers a character along a BGCcMath spline and reports progress through finishedPath and
 * slowFactor. STRICT mode keeps a target point on the curve at currentRatio and advances it by
 * ratioIncrement each time the character gets past it. LOSSY mode projects the character onto the
 * curve on every call and aims at a point offset along it. Both return a horizontal unit direction
 * scaled by acceleration, so the caller must limit speed.
 */
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using UnityEngine;

public class PathSteering : MonoBehaviour
{
    public enum PathSteeringMode
    {
        STRICT, LOSSY
    }

    public PathSteeringMode steeringMode = PathSteeringMode.LOSSY;

    public BGCcMath path;
    public float slowDistance = 1f;
    public float minDistance = 0.15f;

    public float ratioIncrement = 0.1f;

    public bool forward { get; private set; } = true;

    public bool finishedPath { get; private set; }

    private float currentRatio = 0;

    private Vector3 pos = Vector3.zero;
    public Vector3 closestPoint { get; private set; } = Vector3.zero;
    public Vector3 tangent { get; private set; } = Vector3.zero;

    /// <summary>
    /// Between 0 and 1: distance to the aim point divided by slowDistance, so 0.5 at half of
    /// slowDistance.
    /// </summary>
    public float slowFactor { get; private set; }

    private void OnEnable()
    {
        slowFactor = 1;
        currentRatio = 0;

        if (steeringMode == PathSteeringMode.STRICT)
        {
            closestPoint = path.CalcPositionByDistanceRatio(currentRatio);
            tangent = path.CalcTangentByDistanceRatio(currentRatio);
        }
    }

    public Vector3 Steer(float acceleration, float movementSpeed, Vector3 velocity)
    {
        if (steeringMode == PathSteeringMode.STRICT)
        {
            return StrictSteering(acceleration, movementSpeed, velocity);
        }
        else
        {
            return LossySteering(acceleration, movementSpeed);
        }
    }

    private Vector3 LossySteering(float acceleration, float movementSpeed)
    {
        path.CalcPositionByClosestPoint(transform.position, out float ratio);
        // The out value from the projection is shifted by movementSpeed forward or backward and is
        // then used as a distance to pick the aim point.
        ratio += forward ? (movementSpeed) : (-movementSpeed);

        pos = path.CalcPositionByDistance(ratio);
        var direction = Vector3.ProjectOnPlane(pos - transform.position, Vector3.up);

        slowFactor = Mathf.Clamp01(direction.magnitude / slowDistance);
        // Recomputed on every call, so in LOSSY mode finishedPath can turn false again.
        finishedPath = direction.magnitude < minDistance;

        return direction.normalized * acceleration;
    }

    internal void ResetPath()
    {
        finishedPath = false;
        currentRatio = 0;
        closestPoint = path.CalcPositionByDistanceRatio(currentRatio);
    }

    private Vector3 StrictSteering(float acceleration, float movementSpeed, Vector3 velocity)
    {
        // A negative dot means the target lies behind the character along the tangent. With
        // tangent +x, the target at x 1 and the character at x 1.2, the offset is -0.2, so the
        // target advances.
        if (Vector3.Dot(tangent, Vector3.ProjectOnPlane(closestPoint - transform.position, Vector3.up)) < 0)
        {
            currentRatio += forward ? ratioIncrement : -ratioIncrement;

            // Going forward, the path ends only once the ratio exceeds 1.01; going backward, once
            // it drops below 0. The ratio is then clamped and no steering is returned.
            if ((forward && currentRatio > 1.01f) || (!forward && currentRatio < 0))
            {
                finishedPath = true;
                currentRatio = Mathf.Clamp01(currentRatio);
                return Vector3.zero;
            }

            tangent = path.CalcTangentByDistanceRatio(currentRatio);
            tangent = forward ? tangent : -tangent;

            closestPoint = path.CalcPositionByDistanceRatio(currentRatio);
        }

        Vector3 direction = Vector3.ProjectOnPlane(closestPoint - transform.position, Vector3.up);

        // slowFactor changes only while the target sits exactly on the end ratio; elsewhere it
        // keeps its last value.
        if ((forward && currentRatio == 1) || (!forward && currentRatio == 0))
        {
            slowFactor = Mathf.Clamp01(direction.magnitude / slowDistance);
        }

        return direction.normalized * acceleration;
    }
    
    public void SwapDirection()
    {
        forward = !forward;

        // Steps the target one increment in the new direction and negates the tangent for backward
        // travel, so the pass test in StrictSteering still holds.
        if (steeringMode == PathSteeringMode.STRICT)
        {
            currentRatio += forward ? ratioIncrement : -ratioIncrement;

            currentRatio = Mathf.Clamp01(currentRatio);

            closestPoint = path.CalcPositionByDistanceRatio(currentRatio);

            tangent = path.CalcTangentByDistanceRatio(currentRatio);
            tangent = forward ? tangent : -tangent;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(closestPoint, 1);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(closestPoint, closestPoint + tangent * 2);
    }
}
