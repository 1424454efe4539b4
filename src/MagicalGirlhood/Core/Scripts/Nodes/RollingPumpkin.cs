/*
 * Rolls a pumpkin rigid body along a path while a character is inside its push trigger. Pushing
 * lowers the angular drag and plays audio. Each physics step redirects the velocity along
 * PathSteering's steering, keeping the horizontal speed, and sets the angular velocity to match
 * rolling on the ground collider.
 */
using UnityEngine;

public class RollingPumpkin : MonoBehaviour
{
    public PathSteering pathSteering;
    public Rigidbody body;
    public CharacterTrigger pushTrigger;
    public CapsuleCollider groundCollider;
    public CapsuleCollider pushCollider;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private float pushingDrag = 1f;
    [SerializeField] private float notPushingDrag = 6.5f;

    private bool pushing = false;
    private Transform pusherTransform;


    private void OnEnable()
    {
        pushTrigger.onCharacterEnter += OnPush;
        pushTrigger.onCharacterExit += OnStopPush;

        body.isKinematic = false;
        // Starts non-kinematic and at rest under physics.
        body.velocity = Vector3.zero;
    }

    private void OnPush(GameObject character, GameObject other)
    {
        pushing = true;

        pusherTransform = character.transform;

        body.angularDrag = pushingDrag;

        audioSource.Play();
    }

    private void OnStopPush(GameObject character, GameObject other)
    {
        pushing = false;

        body.angularDrag = notPushingDrag;

        audioSource.Stop();
    }

    private void FixedUpdate()
    {
        if (pushing)
        {
            Vector3 pusherToRollingPumpkin = transform.position - pusherTransform.position;
            Vector3 pusherDirection = pusherToRollingPumpkin.normalized;

            // If the pusher is ahead of the pumpkin along the path tangent (dot ≤ 0), the path
            // direction is reversed and motion stopped, so the pumpkin heads the way it is pushed.
            if (Vector3.Dot(pathSteering.tangent, Vector3.ProjectOnPlane(pusherDirection, Vector3.up)) <= 0f)
            {
                pathSteering.SwapDirection();
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }

        Vector3 steering = pathSteering.Steer(1f, 1f, body.velocity);
        if (steering != Vector3.zero)
        {
            var steeringOnXZ = steering.normalized;
            var velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
            // Replaces only the horizontal direction and keeps the horizontal speed; vertical
            // speed is untouched so gravity still applies.
            var scaledDirection = steeringOnXZ * velocity.magnitude;
            body.velocity = new Vector3(scaledDirection.x, body.velocity.y, scaledDirection.z);

            var rotationAxis = Vector3.Cross(Vector3.up, body.velocity.normalized).normalized;
            // Rolling without slipping uses ω = v / r, with r scaled by the x scale. Example: 2
            // units/s with radius 0.5 at scale 1 gives 4 rad/s about the axis perpendicular to up
            // and to the motion.
            body.angularVelocity = rotationAxis * (body.velocity.magnitude / (groundCollider.radius * transform.localScale.x));
        }
        else
        {
            // Without steering, horizontal motion is cleared.
            body.velocity = new Vector3(0, body.velocity.y, 0);
        }
    }
}
