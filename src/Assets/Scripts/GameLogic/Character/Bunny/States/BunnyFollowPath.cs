/*
 * Moves a WildBunny along its PathSteering path on each physics step. When the path finishes, it
 * restarts if loop is set and otherwise invokes onEnd. Velocity persists between steps, is scaled
 * by the path's slow factor, kept along the ground surface, capped at movementSpeed and written to
 * the body, while Update passes the body's speed to the animator.
 */
using UnityEngine;

[RequireComponent(typeof(PathSteering))]
public class BunnyFollowPath : Character.State
{
    public bool loop;
    public float movementSpeed = 1.5f;

    public PathSteering pathSteering;

    /// <summary>
    /// Accumulated velocity; on enable it starts from the body's full velocity.
    /// </summary>
    private Vector3 velocity;

    private void OnEnable()
    {
        var bunny = GetCharacter<WildBunny>();
        velocity = bunny.body.velocity;
    }

    private void Update()
    {
        var bunny = GetCharacter<WildBunny>();

        if (null != bunny)
        {
            bunny.bunnyAnimator.UpdateMotion(bunny.body.velocity.magnitude);
        }
        else
        {
            Debug.Log("Bunny is NULL");
        }
    }

    private void OnDestroy()
    {
        // The path's GameObject is destroyed together with this state, but only when both
        // references are still set.
        if(null != pathSteering && null != pathSteering.path)
        {
            Destroy(pathSteering.path.gameObject);
        }
    }

    private void FixedUpdate()
    {
        var bunny = GetCharacter<WildBunny>();

        if (null != bunny)
        {
            var path = pathSteering.Steer(bunny.acceleration, movementSpeed, bunny.body.velocity);

            if (pathSteering.finishedPath)
            {
                if(loop)
                {
                    pathSteering.ResetPath();
                }
                else
                {
                    onEnd.Invoke();
                }
            }
            else
            {
                // Each step the new steering is added to the previous velocity and the sum is
                // scaled by slowFactor.
                velocity = (velocity + path) * pathSteering.slowFactor;

                if (Physics.Raycast(bunny.transform.position, Vector3.down, out RaycastHit hit, 0.5f,
                    LayerMask.GetMask("Uncharacter")))
                {
                    var forward = Vector3.Cross(bunny.transform.right, hit.normal).normalized;
                    var newForward = Vector3.Lerp(bunny.transform.forward, forward, Time.fixedDeltaTime);
                    bunny.transform.forward = newForward;

                    // Crossing the unit normal with velocity and back removes the part along the
                    // normal, so on flat ground (1, -1, 0) becomes (1, 0, 0).
                    var pathSideDirection = Vector3.Cross(hit.normal, velocity);
                    velocity = Vector3.Cross(pathSideDirection, hit.normal);
                }

                if (velocity.magnitude > movementSpeed)
                {
                    velocity.Normalize();
                    velocity *= movementSpeed;
                }

                var factorForward = Vector3.SignedAngle(bunny.transform.forward, velocity, Vector3.up) / 180.0f;

                // Unlike in the other states, the whole body velocity is replaced here, including
                // its vertical part.
                bunny.body.velocity = velocity;
                bunny.body.angularVelocity = Vector3.up * factorForward * bunny.rotationSpeed;
            }
        }
    }
}
