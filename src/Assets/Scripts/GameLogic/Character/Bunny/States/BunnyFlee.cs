/*
 * Drives a fleeing WildBunny by blending path-following steering with avoidance of the character
 * set through SetCharacterTransform. FixedUpdate accumulates this steering into a horizontal
 * velocity capped at the bunny's movement speed, turns the body toward it, and reverses the path
 * when the path stops heading away from that character. Exits reported by the detection area are
 * forwarded through OnCharacterLeftArea.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AvoidanceSteering), typeof(PathSteering))]
public class BunnyFlee : Character.State
{
    public AvoidanceSteering avoidanceSteering;
    public PathSteering pathSteering;

    public float maxDeviation = 1.0f;

    private Transform characterTransform;

    /// <summary>
    /// Horizontal velocity carried between physics steps; on enable it starts from the body's
    /// velocity without its vertical part, so fleeing continues the current motion.
    /// </summary>
    private Vector3 velocity = Vector3.zero;

    public Action<GameObject> OnCharacterLeftArea = delegate { };

    void OnEnable()
    {
        var bunny = GetCharacter<WildBunny>();
        bunny.detectionArea.onCharacterExit += OnCharacterExitArea;

        velocity = Vector3.ProjectOnPlane(bunny.body.velocity, Vector3.up);
    }

    void OnDisable()
    {
        GetCharacter<WildBunny>().detectionArea.onCharacterExit -= OnCharacterExitArea;
    }

    private void FixedUpdate()
    {
        var bunny = GetCharacter<WildBunny>();

        if (null != bunny)
        {
            // With Uncharacter-layer ground within 0.5 units below, forward is tilted toward the
            // slope; the cross of right and the normal lies along the surface.
            if (Physics.Raycast(bunny.transform.position, Vector3.down, out RaycastHit hit, 0.5f, LayerMask.GetMask("Uncharacter")))
            {
                var forward = Vector3.Cross(bunny.transform.right, hit.normal).normalized;
                var newForward = Vector3.Lerp(bunny.transform.forward, forward, 10.0f * Time.fixedDeltaTime);
                bunny.transform.forward = newForward;
            }

            var avoidance = avoidanceSteering.Steer(bunny.acceleration, bunny.detectionRadius, characterTransform);
            var path = pathSteering.Steer(bunny.acceleration, bunny.movementSpeed, bunny.body.velocity);

            var distanceDeviation = pathSteering.path.CalcPositionByClosestPoint(bunny.transform.position, false, false) 
                - bunny.transform.position;

            if(distanceDeviation.magnitude > maxDeviation)
            {
                // This reduces to deviation divided by maxDeviation: 3 units off a 1-unit limit
                // triples the path pull back toward the path.
                var factor = 2.0f * (distanceDeviation.magnitude / (maxDeviation * 2.0f));
                path *= factor;
            }

            // The vector points from the character to the bunny, which is the fleeing direction.
            var directionToCharacter = (bunny.transform.position - characterTransform.position).normalized;

            // A dot below 0.5 means the path heads more than 60 degrees away from the fleeing
            // direction.
            if (Vector3.Dot(path.normalized, Vector3.ProjectOnPlane(directionToCharacter, Vector3.up)) < 0.5f)
            {
                pathSteering.SwapDirection();
            }

            velocity += path + avoidance;

            if (velocity.magnitude > bunny.movementSpeed)
            {
                velocity.Normalize();
                velocity *= bunny.movementSpeed;
            }

            // The signed yaw is mapped into the range -1 to 1, so a 90 degree turn spins at half
            // of rotationSpeed.
            var factorForward = Vector3.SignedAngle(bunny.transform.forward, velocity, Vector3.up) / 180.0f;

            // The vertical part of the body's velocity is kept so that gravity still applies.
            var rbVelocity = Vector3.Project(bunny.body.velocity, Vector3.up);

            bunny.body.velocity = rbVelocity + velocity;
            bunny.body.angularVelocity = Vector3.up * factorForward * bunny.rotationSpeed;
        }
    }

    private void Update()
    {
        var bunny = GetCharacter<WildBunny>();
        bunny.bunnyAnimator.UpdateMotion(bunny.body.velocity.magnitude);
    }

    private void OnCharacterExitArea(GameObject character, GameObject other)
    {
        OnCharacterLeftArea.Invoke(character);
    }

    public void SetCharacterTransform(Transform transform)
    {
        characterTransform = transform;
    }
}
