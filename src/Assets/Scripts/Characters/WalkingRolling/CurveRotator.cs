/*
 * Sets a Rigidbody's yaw angular velocity from the angle between its flat forward direction and a
 * target direction, shaped by a curve.
 */
using UnityEngine;

public class CurveRotator : MonoBehaviour
{
    public float maxAngularSpeed;
    public AnimationCurve curve;

    public void Rotate(Rigidbody body, Vector3 direction)
    {
        Vector3 forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
        float angle = Vector3.SignedAngle(forward, direction, Vector3.up) / 180;
        // The angle divided by 180 lies in −1..1, so position is 1 when facing the target and 0
        // when facing away. A 90° gap gives 0.5.
        float position = 1 - Mathf.Abs(angle);
        float rate = curve.Evaluate(position);
        body.angularVelocity = Mathf.Sign(angle) * maxAngularSpeed * rate * Vector3.up;
    }
}
