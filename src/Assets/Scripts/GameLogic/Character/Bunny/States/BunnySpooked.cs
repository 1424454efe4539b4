/*
 * Turns the bunny in place toward lookAtTransform, which the owning state machine sets before
 * switching here. It plays the spooked animation and ends when the OnSpookedEnd animation event
 * fires.
 */
using UnityEngine;

public class BunnySpooked : Character.State
{
    WildBunny bunny;

    [HideInInspector]
    public Transform lookAtTransform;

    private void OnEnable()
    {
        bunny = GetCharacter<WildBunny>();
        bunny.body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

        bunny.bunnyAnimator.Spooked();
        bunny.bunnyAnimator.AddEventToAnimation("OnSpookedEnd", () => onEnd.Invoke(), false);
    }

    private void FixedUpdate()
    {
        // The signed angle divided by 180 gives -1 to 1; a target 90 degrees off yields ±0.5, so
        // turning runs at half rotationSpeed and slows as the bunny faces it.
        var factorToLookAt = Vector3.SignedAngle(bunny.transform.forward,
            (lookAtTransform.position - bunny.transform.position).normalized, Vector3.up) / 180.0f;

        bunny.body.angularVelocity = Vector3.up * factorToLookAt * bunny.rotationSpeed;

        var rbVelocity = Vector3.Project(bunny.body.velocity, Vector3.up);
        bunny.body.velocity = rbVelocity;
    }
}
