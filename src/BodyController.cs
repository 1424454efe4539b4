/*
 * Keeps a rigidbody character upright and floating over the ground on a spring. Each physics step
 * it resets the body to yaw-only rotation, has the feet cast their rays, then casts from the
 * caster down. If that ray misses, a grounded foot's hit is used instead. A walkable hit turns the
 * model toward the slope and pushes the body along the ground normal with a damped spring. Move
 * only stores the input direction, which the next physics step reads. Collision callbacks forward
 * to the states object.
 */
using Fenmetro;
using UnityEngine;

public class BodyController : MonoBehaviour
{
    public Character.State states;
    public Rigidbody body;
    public Transform caster;
    public float rayLength;
    public Transform model;
    public CharacterModel characterModel;
    public Feet feet;
    public bool grounded = false;
    public Vector3 normal;
    public float K;
    public RaycastHit hit;
    public Vector3 direction;
    public bool run = false;
    public Transform centerOfMass;
    public GameObject currentPlatform;

    public float maxSlope = 45f;
    public float sqrt4ACScale = 1.0f;

    public float animatorMoveRotLerpRate = 9f;
    public float animatorMoveSpeedLerpRate = 10f;

    public int initialSpineLayer;
    public GameObject spineCollider;

    void Start()
    {
        // Rigidbody.centerOfMass is in the body's local space, so the marker's localPosition only
        // matches if it is a direct child of the body.
        body.centerOfMass = centerOfMass.localPosition;
        // Remembers the spine collider's starting layer so FixedUpdate can restore it whenever the
        // body is grounded.
        if (spineCollider) initialSpineLayer = spineCollider.layer;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate()
    {
        // Angle between desired and current up
        float angle = Vector3.Angle(transform.up, Vector3.up);

        // With t = 1 the Lerp jumps straight to the target, so any tilt of a degree or more is
        // cleared at once and only the yaw is kept.
        if (1.0f <= angle)
        {
            float t = 1;
            Quaternion correctRotation = transform.rotation;
            correctRotation.eulerAngles = new Vector3(0, correctRotation.eulerAngles.y, 0);
            transform.rotation = Quaternion.Lerp(transform.rotation, correctRotation, t);
        }

        // Must run before the fallback below, because that code reads each foot's grounded flag
        // and hit from this step.
        feet.CastNormals();

        grounded = false;
        // The 0.01 margin lets a hit just past rest length still count as ground, while the spring
        // block below skips it.
        bool raycast = Physics.Raycast(caster.position, -Vector3.up, out hit, rayLength + 0.01f, LayerMask.GetMask("Uncharacter"));

        Foot fl = feet.feet[0];
        Foot fr = feet.feet[1];

        // The first foot is preferred over the second, so the feet array needs at least two
        // entries.
        if (!raycast && (fl.grounded || fr.grounded))
        {
            Foot foot = fl.grounded ? fl : fr;

            raycast = true;
            hit = foot.hit;
        }

        normal = Vector3.up;
        currentPlatform = null;

        if (raycast)
        {
            float groundAngle = Vector3.Angle(Vector3.up, hit.normal);
            // A hit steeper than maxSlope, such as 50° against 45°, leaves grounded false, the
            // normal as world up and no spring force.
            grounded = groundAngle <= maxSlope;

            if (grounded)
            {
                if (spineCollider && spineCollider.layer != initialSpineLayer) spineCollider.SetLayerRecursively(initialSpineLayer);
                normal = hit.normal.normalized;
                currentPlatform = hit.collider.gameObject;

                // Crossing right with the normal gives a forward direction tangent to the ground.
                // At a fixed step of 0.02 s the model moves 20% of the way there each step.
                var circleForward = Vector3.Cross(transform.right, normal).normalized;
                var newForward = Vector3.Lerp(model.forward, circleForward, 10.0f * Time.fixedDeltaTime);
                model.forward = newForward;

                if (hit.distance <= rayLength)
                {
                    float vnormal = Vector3.Dot(body.velocity, normal);

                    // When the body moves into the surface faster than 0.1 along the normal, it is
                    // placed on the ground plane and its velocity into the ground is removed.
                    if ((-0.1f > vnormal) && (caster.localPosition.y >= hit.distance))
                    {
                        Vector3 indentation = Vector3.ProjectOnPlane(transform.position - hit.point, normal);
                        transform.position = hit.point + indentation;
                        body.velocity = Vector3.ProjectOnPlane(body.velocity, normal);
                    }

                    // The value is negative while compressed. For example, rayLength 1 and a hit
                    // distance of 0.8 give -0.2, so -K*xd pushes with 0.2K.
                    float xd = hit.distance - rayLength;

                    // With no move input the spring pushes straight up, so on a slope it adds no
                    // sideways push that would make the body slide.
                    Vector3 localNormal = 0.0f < direction.magnitude ? normal : Vector3.up;

                    float vel = Vector3.Dot(localNormal, body.velocity);

                    // sqrt(4Km) equals 2*sqrt(Km), which is critical damping, so a scale of 1
                    // settles without bouncing. For example, K = 100 and mass 1 give 20 times the
                    // velocity.
                    float force = -K * xd - (sqrt4ACScale * Mathf.Sqrt(4f * K * body.mass) * vel);

                    // Only a push is applied. A negative result, which would pull the body down
                    // toward the ground, is dropped.
                    if (0.0f <= force)
                    {
                        body.AddForce(force * localNormal);
                        // The ground gets an equal and opposite push at the contact point, but
                        // only if it is a non-kinematic rigidbody.
                        if (null != hit.collider.attachedRigidbody && (!hit.collider.attachedRigidbody.isKinematic))
                        {
                            hit.collider.attachedRigidbody.AddForceAtPosition(-force * localNormal, hit.point);
                        }
                    }
                }
            }
        }

        float speed = 8;

        var v = body.velocity.magnitude;
    }

    /// <summary>
    /// The state object sees the collision first, and Repel then runs on enter and stay but not on
    /// exit.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        states.CollisionEnter(collision);
        Repel(collision);
    }

    void OnCollisionStay(Collision collision)
    {
        states.CollisionStay(collision);
        Repel(collision);
    }

    void OnCollisionExit(Collision collision)
    {
        states.CollisionExit(collision);
    }

    void Repel(Collision collision)
    {
        for (int i = 0; i < collision.contactCount; i++)
        {
            ContactPoint contact = collision.GetContact(i);
            if (contact.point.y > caster.position.y) continue;

            Vector3 pointProj = Vector3.ProjectOnPlane(contact.point - caster.position, Vector3.up);

            if (0.0f >= pointProj.magnitude) continue;

            Vector3 up = Vector3.Project(body.velocity, Vector3.up);

            float pointContactNormalAngle = Vector3.Angle(contact.normal, Vector3.up);
        }
    }

    /// <summary>
    /// This only stores the direction. FixedUpdate reads it on the next physics step to choose
    /// between the ground normal and world up.
    /// </summary>
    public void Move(Vector3 direction)
    {
        this.direction = direction;
    }
}
