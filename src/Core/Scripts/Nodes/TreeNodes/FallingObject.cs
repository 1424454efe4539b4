/*
 * Moves an object along a ballistic arc from where it is to a destination Transform, optionally
 * bouncing a set number of times. Fall picks a launch speed that lifts the object heightOffset
 * above its start, then a horizontal speed that reaches the destination as it drops to the
 * destination's height. Update advances the arc each frame until the object passes the destination
 * in the horizontal plane. On landing it either calls Bounce, which shortens the next hop and
 * relaunches, or raises onFinishFalling and disables itself.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class FallingObject : MonoBehaviour
{
    //------------------------
    // References
    //------------------------  

    public Transform destination;

    //------------------------
    // Properties
    //------------------------

    public GameNode parentNode;
    /// <summary>
    /// Raised only after the last landing, once no bounces remain; the *AfterFalling components
    /// subscribe here.
    /// </summary>
    public Action onFinishFalling = () => { };
    /// <summary>
    /// Receives the computed flight time of every launch, bounce relaunches included.
    /// </summary>
    public Action<float> onFallStart = (a) => { };

    public float heightOffset = 1f;
    [Range(0f,1f)]
    public float bounceFriction = .5f;
    /// <summary>
    /// Scales Physics.gravity in both the launch calculation and the per-frame arc.
    /// </summary>
    public float gravityMultiplier = 1f;

    //------------------------
    // Serialized
    //------------------------

    [Header("Configuration")]
    public uint bounces = 0;

    [Header("Events")]
    public UnityEvent OnStartFallEvent;

    //------------------------
    // Private
    //------------------------  

    private bool falling = false;
    /// <summary>
    /// Seconds since the current launch, reset to zero by Fall.
    /// </summary>
    private float T = 0f;
    private float H;
    /// <summary>
    /// Vertical launch speed and constant horizontal speed, set by Fall and read each frame by
    /// Update.
    /// </summary>
    private float V0y;
    private float Vx;

    private Vector3 initialPosition;
    private Vector3 initialDirection;

    //------------------------
    // Unity events
    //------------------------

    private void OnEnable()
    {
        if(null == parentNode)
        {
            parentNode = GetComponentInParent<GameNode>();
        }
    }

    private void Update()
    {
        if (falling)
        {
            T += Time.deltaTime;

            float g = Physics.gravity.y * gravityMultiplier;
            // Height offset above initialPosition, with g negative here. Example: heightOffset 1
            // and gravity -9.81 give V0y ≈ 4.43, so the apex is about 0.45 s in, 1 unit up.
            float height = H + V0y * T + .5f * g * Mathf.Pow(T, 2);
            float distance = T * Vx;

            Vector3 directionToDestination = destination.position - transform.position;
            Vector3 initialPlanarDirection = Vector3.ProjectOnPlane(initialDirection, Vector3.up).normalized;

            Vector3 planarMovement = distance * initialPlanarDirection;
            Vector3 verticalMovement = height * Vector3.up;

            Vector3 planarDirectionToDestination = Vector3.ProjectOnPlane(directionToDestination, Vector3.up);
            Vector3 planarInitialToDestinationDirection = Vector3.ProjectOnPlane(destination.position - initialPosition, Vector3.up);

            // The landing test uses the horizontal plane only. Once the remaining planar vector to
            // the destination points against the start-to-destination vector (dot ≤ 0), the object
            // has passed it and snaps onto it, whatever its height.
            if (Vector3.Dot(planarDirectionToDestination, planarInitialToDestinationDirection) <= 0f)
            {
                transform.position = destination.position;
                falling = false;

                if (bounces > 0)
                {
                    // Each bounce continues in the planar direction of the original launch.
                    Bounce(initialPlanarDirection);
                }
                else
                {
                    onFinishFalling();

                    // Disabling stops Update; Fall re-enables the component.
                    this.enabled = false;
                }
            }
            else
            {
                Vector3 relativeFallingPosition = planarMovement + verticalMovement;
                transform.position = initialPosition + relativeFallingPosition;
            }
        }
    }

    //------------------------
    // Own Methods
    //------------------------

    public void Fall()
    {
        // Calls are ignored mid-fall, so repeated kicks don't restart the arc.
        if (falling)
        {
            return;
        }

        this.enabled = true;

        T = 0f;

        float g = Mathf.Abs(Physics.gravity.y)  * gravityMultiplier;
        // Upward speed that rises exactly heightOffset, from v = sqrt(2 g h).
        V0y = Mathf.Sqrt(2f * g * heightOffset);

        // Time to reach the apex.
        float delayedTime = V0y / g;

        Vector3 targetToSourceVector = transform.position - destination.position;

        float targetHeight = Vector3.Dot(targetToSourceVector, Vector3.up);

        // Time to drop from the apex to the destination height; targetHeight is how far the start
        // sits above the destination. Example: start 2 above, heightOffset 1, g 9.81 gives T2top ≈
        // 0.78 s, and with the 0.45 s climb the flight takes ≈ 1.23 s.
        float T2top = Mathf.Sqrt(2f * (targetHeight + heightOffset) / g);

        float flyingTime = delayedTime + T2top;

        Vector3 horizontalVector = Vector3.ProjectOnPlane(targetToSourceVector, Vector3.up);
        float horizontalDistance = horizontalVector.magnitude;

        // Horizontal speed is constant, so horizontal arrival coincides with the vertical drop
        // ending.
        Vx = horizontalDistance / flyingTime;

        initialPosition = transform.position;
        initialDirection = (destination.position - transform.position);

        falling = true;

        onFallStart?.Invoke(flyingTime);

        OnStartFallEvent?.Invoke();
    }

    public void Bounce(Vector3 bounceDirection)
    {
        // This moves the destination Transform itself and changes heightOffset and bounceFriction
        // permanently on the component. Example with friction 0.5: the first bounce hops 0.5 units
        // at half the height and leaves friction at 0.25. The second hops 0.25 units at a quarter
        // of the remaining height.
        destination.position += bounceDirection * bounceFriction;
        heightOffset *= bounceFriction;
        bounceFriction *= bounceFriction;

        --bounces;

        Fall();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        if(destination)
        {
            Gizmos.DrawWireSphere(destination.position, .25f);
            Gizmos.DrawLine(transform.position, destination.position);

            // Previews the landing and bounce points using the same friction progression as
            // Bounce, starting from the current position.
            Vector3 bounceDirection = Vector3.ProjectOnPlane(destination.position - transform.position, Vector3.up).normalized;
            Vector3 try_point = destination.position;
            float friction = bounceFriction;
            for (int i = 0; i < bounces; i++)
            {
                Vector3 next_point = try_point + bounceDirection * friction;
                Gizmos.DrawWireSphere(next_point, .25f);
                Gizmos.DrawLine(try_point, next_point);
                try_point = next_point;
                friction *= friction;
            }
        }
    }
}
