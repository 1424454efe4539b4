/*
 * Crab state for leaving a cave. The crab starts dug in and kinematic, and OnTriggerReached plays
 * the dig-out animation, whose "ChangeToRoam" event turns physics on and starts movement. The crab
 * then follows the path steering until the path finishes and onEnd fires. When the state is
 * disabled, the crab's current position becomes its spawn point.
 */
using Fenmetro;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class WildCrabOutFromCave : Character.State {
    [SerializeField]
    private PathSteering pathSteering;

    WildCrab crab;
    bool move;

    Vector3 velocity = Vector3.zero;

    private void Awake()
    {
        base.Awake();
        crab = GetCharacter<WildCrab>();
        crab.crabAnimController.DigIn();
        crab.body.isKinematic = true;
    }

    private void OnDisable()
    {
        crab.SpawnPoint = crab.transform.position;
    }

    public void OnTriggerReached()
    {
        // The callback runs from the animation event, so movement begins only when the dig-out
        // animation reaches that point.
        crab.crabAnimController.AddEventToAnimation("ChangeToRoam", () => { move = true; crab.body.isKinematic = false; });
        crab.crabAnimController.DigOut();
    }

    void FixedUpdate()
    {
        if (!move) { return; }

        var steering = pathSteering.Steer(crab.acceleration, crab.speed, crab.body.velocity);
        if (pathSteering.finishedPath)
        {
            onEnd.Invoke();
            return;
        }

        // Steering is accumulated in a field and damped by slowFactor each step, rather than read
        // back from the body's velocity.
        velocity = (velocity + steering) * pathSteering.slowFactor;

        RaycastHit hit;

        if (Physics.Raycast(crab.transform.position, -Vector3.up, out hit, 0.5f, LayerMask.GetMask("Uncharacter")))
        {
            var desiredRight = Vector3.Cross(crab.transform.right, hit.normal).normalized;
            var right = Vector3.Lerp(crab.transform.forward, desiredRight, Time.fixedDeltaTime);
            crab.transform.forward = right;

            // The double cross product removes the part of the velocity along the ground normal,
            // keeping motion on the surface.
            var vs = Vector3.Cross(hit.normal, velocity);
            velocity = Vector3.Cross(vs, hit.normal);
        }

        if (velocity.magnitude > crab.speed)
        {
            velocity.Normalize();
            velocity *= crab.speed;
        }

        var angular = Vector3.SignedAngle(crab.transform.forward, velocity, Vector3.up) / 180f;

        crab.body.velocity = velocity;
        crab.body.angularVelocity = Vector3.up * angular * crab.angularAcceleration;
    }
}
