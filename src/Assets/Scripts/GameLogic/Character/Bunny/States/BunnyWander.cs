/*
 * Makes a WildBunny alternate between idling for a random time and walking to a random point
 * within wanderRadius of an origin. The origin is the position at Awake, or with the reset flag,
 * the position where the state is enabled. Rigidbody rotation is fully frozen while idle and only
 * freed around the vertical axis while walking. Disabling unsubscribes from the detection area and
 * resets the bunny to idle.
 */
using UnityEngine;

public class BunnyWander : BunnyIdling
{
    /// <summary>
    /// Idle duration in seconds, drawn between x and y on enable and after each arrival.
    /// </summary>
    public Vector2 idleTimeRange = new Vector2(1.5f, 3.0f);

    [Min(0.0f)]
    public float wanderRadius = 1.5f;

    public ArrivalSteering arrivalSteering;

    public bool resetWAnderAreaOnEnable;

    protected bool destinationReached = true;

    protected float startTime;
    protected float idleTime;

    protected Vector3 destination = Vector3.zero;

    protected Vector3 velocity = Vector3.zero;

    protected Vector3 wanderAreaOrigin = Vector3.zero;

    protected void Awake()
    {
        base.Awake();
        wanderAreaOrigin = transform.position;
    }

    protected override void OnEnable()
    {
        wildBunny = GetCharacter<WildBunny>();
        wildBunny.detectionArea.onCharacterEnter += OnCharacterEnteredArea;

        wildBunny.body.constraints = RigidbodyConstraints.FreezeRotation;

        if (resetWAnderAreaOnEnable)
        {
            // Destination is set too, so a stale target from before cannot be used.
            wanderAreaOrigin = destination = wildBunny.transform.position;
        }

        startTime = Time.time;
        idleTime = Random.Range(idleTimeRange.x, idleTimeRange.y);
    }

    protected override void OnDisable()
    {
        wildBunny.detectionArea.onCharacterEnter -= OnCharacterEnteredArea;
        // Velocity is cleared and arrival is marked so the next enable begins idle with no
        // leftover motion.
        velocity = Vector3.zero;
        destinationReached = true;
    }

    private void FixedUpdate()
    {
        if (!destinationReached)
        {
            Move();
        }
        else if (Time.time >= startTime + idleTime)
        {
            ObtainDestination();
        }

        // The vertical velocity is kept and the horizontal velocity is overwritten every step,
        // which holds the bunny still while idle.
        var rbVelocity = Vector3.Project(wildBunny.body.velocity, Vector3.up);

        wildBunny.body.velocity = rbVelocity + velocity;
    }

    protected void ObtainDestination()
    {
        // For example, a sample of (0.4, -0.2) with a radius of 1.5 gives the horizontal offset
        // (0.6, 0, -0.3).
        var randWanderCircle = Random.insideUnitCircle * wanderRadius;

        destination = wanderAreaOrigin + new Vector3(randWanderCircle.x, 0.0f, randWanderCircle.y);
        destinationReached = false;

        // Yaw is freed so the angular velocity set in Move can turn the bunny.
        wildBunny.body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    }

    protected void Move()
    {
        var directionToDestination = Vector3.ProjectOnPlane(destination - transform.position, Vector3.up);

        // Arrival counts once the bunny is within 0.15 units horizontally: the body stops, a new
        // idle period starts, and rotation is frozen again.
        if (directionToDestination.magnitude < 0.15f)
        {
            velocity = Vector3.zero;
            wildBunny.body.velocity = velocity;
            wildBunny.body.angularVelocity = Vector3.zero;
            startTime = Time.time;
            idleTime = Random.Range(idleTimeRange.x, idleTimeRange.y);
            destinationReached = true;

            wildBunny.body.constraints = RigidbodyConstraints.FreezeRotation;

            return;
        }

        if (Physics.Raycast(wildBunny.transform.position, Vector3.down, out RaycastHit hit, 0.5f, LayerMask.GetMask("Uncharacter")))
        {
            var forward = Vector3.Cross(wildBunny.transform.right, hit.normal).normalized;
            var newForward = Vector3.Lerp(wildBunny.transform.forward, forward, 10.0f * Time.fixedDeltaTime);
            wildBunny.transform.forward = newForward;
        }

        // The arrival steering is added to the persisting velocity, which FixedUpdate then applies
        // to the body.
        var wanderWithPhysics = arrivalSteering.Steer(wildBunny.movementSpeed, wildBunny.acceleration, velocity, destination);

        velocity += wanderWithPhysics;

        if (velocity.magnitude > wildBunny.movementSpeed)
        {
            velocity.Normalize();
            velocity *= wildBunny.movementSpeed;
        }

        // Only the turn is applied here, at a rate proportional to the signed yaw over 180
        // degrees.
        var factorForward = Vector3.SignedAngle(wildBunny.transform.forward, velocity, Vector3.up) / 180.0f;

        wildBunny.body.angularVelocity = Vector3.up * factorForward * wildBunny.rotationSpeed;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, wanderRadius);
    }
}
