/*
 * Brakes a moving bunny with a constant opposing force and turns it toward its direction of
 * travel. It raises OnStopped once speed falls to minimumSpeed, and it forwards detection-area
 * entries through OnCharacterEnterArea.
 */
using UnityEngine;
using System;

/// <summary>
/// Bunny slows down before coming to a full stop
/// </summary>
public class BunnyStopping : Character.State
{
    private WildBunny bunny;

    public Action OnStopped = delegate { };

    public Action<GameObject> OnCharacterEnterArea = delegate { };

    public float deAcceleration = 0.8f;

    public float minimumSpeed = 0.5f;

    private Collider detectionAreaCollider;

    protected void Awake()
    {
        base.Awake();
        bunny = GetCharacter<WildBunny>();
        detectionAreaCollider = bunny.detectionArea.GetComponent<Collider>();
    }

    private void OnEnable()
    {
        bunny.detectionArea.onCharacterEnter += OnCharacterEnteredArea;

        // Toggling the trigger collider makes physics re-detect overlaps, so a character already
        // inside the area is reported again on entering this state.
        detectionAreaCollider.enabled = false;
        detectionAreaCollider.enabled = true;
    }

    private void OnDisable()
    {
        GetCharacter<WildBunny>().detectionArea.onCharacterEnter -= OnCharacterEnteredArea;
    }

    private void FixedUpdate()
    {
        var bunny = GetCharacter<WildBunny>();

        // The force is deAcceleration times mass against the velocity, so deceleration stays at
        // deAcceleration regardless of mass; with 0.8 and mass 2 the force is 1.6.
        var newVel = bunny.body.velocity.normalized * -(deAcceleration * bunny.body.mass);
        bunny.body.AddForce(newVel);

        var factorForward = Vector3.SignedAngle(bunny.transform.forward, bunny.body.velocity, Vector3.up) / 180.0f;

        bunny.body.angularVelocity = Vector3.up * factorForward * bunny.rotationSpeed;

        // At or below minimumSpeed the bunny is snapped to rest, and OnStopped fires on each fixed
        // step until the owner switches state.
        if (bunny.body.velocity.magnitude <= minimumSpeed)
        {
            bunny.body.velocity = Vector3.zero;
            bunny.body.angularVelocity = Vector3.zero;

            OnStopped.Invoke();
        }
    }

    private void Update()
    {
        var bunny = GetCharacter<WildBunny>();
        bunny.bunnyAnimator.UpdateMotion(bunny.body.velocity.magnitude);
    }

    private void OnCharacterEnteredArea(GameObject character, GameObject other)
    {
        OnCharacterEnterArea.Invoke(character);
    }
}
