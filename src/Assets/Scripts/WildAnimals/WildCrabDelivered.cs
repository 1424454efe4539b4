/*
 * Crab state that steers the crab on the horizontal plane toward a delivery point, then calls
 * DisableCrab once within 0.1 units of it.
 */
using Fenmetro;
using UnityEngine;

public class WildCrabDelivered : Character.State {
    WildCrab crab;
    public ArrivalSteering arrivalSteering;
    public Transform deliveredPosition;

    private void Awake()
    {
        base.Awake();
        crab = GetCharacter<WildCrab>();
    }

    private void OnEnable()
    {
        // Clears linear and angular velocity so the steering starts from rest.
        crab.body.velocity = crab.body.angularVelocity = Vector3.zero;
        crab.crabAnimController.FollowSignal();
    }

    void FixedUpdate()
    {
        var dir = Vector3.ProjectOnPlane(deliveredPosition.position - crab.transform.position, Vector3.up);

        if(dir.magnitude > 0.1f) {
            crab.body.velocity += arrivalSteering.Steer(crab.speed, crab.acceleration, crab.body.velocity, deliveredPosition.position);
            // Steering adds to the velocity every physics step, so the result is clamped to
            // crab.speed.
            if(crab.body.velocity.magnitude > crab.speed) {
                crab.body.velocity = crab.body.velocity.normalized * crab.speed;
            }

            // Dividing the heading error by 180 maps it to -1..1. For example, a target 90 degrees
            // to the left gives -0.5 times angularAcceleration as the yaw rate.
            var angularSignedAngle = Vector3.SignedAngle(crab.transform.forward, crab.body.velocity, Vector3.up) / 180f;
            crab.body.angularVelocity = Vector3.up * angularSignedAngle * crab.angularAcceleration;
        }
        else {
            crab.DisableCrab();
        }
    }

    void Update() {
        crab.crabAnimController.UpdateMotion(crab.body.velocity.magnitude);
    }
}
