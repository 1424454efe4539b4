/*
 * Runs a bunny through a hole. On enable it stops physics, slides the bunny into the hole set by
 * SetHole, waits travelTime, teleports it to the hole's Target and plays the exit animation. When
 * that animation raises "ChangeToRoam", physics returns and the bunny is steered forward out of
 * the exit until it passes a point ahead of it, then onEnd is invoked. SetHole must be called
 * before the state is enabled, since the coroutine reads bunnyHole at once. Hole detection stays
 * off for the whole sequence.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class BunnyUsingHole : Character.State
{
    public UnityEvent<GameObject> OnBunnyInsideHole;

    public float travelTime = 1f;
    public float timeToEnterHole = 0.5f;
    public float exitDistance = 1f;
    public float acceleration = 0.1f;

    public SeekSteering seek;

    public Action<BunnyHole> OnBunnyStartExitHole = (a) => { };

    private BunnyHole bunnyHole;

    private WaitForSeconds waitForTravelTime;

    protected  void Awake()
    {
        base.Awake();
        // Built once, so later changes to travelTime do not change the wait.
        waitForTravelTime = new WaitForSeconds(travelTime);
    }

    private void OnEnable()
    {
        var bunny = GetCharacter<WildBunny>();
        StartCoroutine(InteractWithHole());
        bunny.holeDetectionArea.enabled = false;
    }

    private void OnDisable()
    {
        var bunny = GetCharacter<WildBunny>();
        bunny.holeDetectionArea.enabled = true;
    }

    internal void SetHole(BunnyHole hole)
    {
        bunnyHole = hole;
    }

    private IEnumerator InteractWithHole()
    {
        yield return StartCoroutine(JumpInsideTheHole());

        yield return waitForTravelTime;

        JumpOutsideTheHole();
    }

    private IEnumerator JumpInsideTheHole()
    {
        var bunny = GetCharacter<WildBunny>();

        bunny.body.velocity = Vector3.zero;
        bunny.body.angularVelocity = Vector3.zero;

        // A kinematic body and a disabled collider let the transform be moved directly without
        // physics interfering; MoveOutsideHole undoes both.
        bunny.body.isKinematic = true;
        bunny.bunnyCollider.enabled = false;

        bunny.bunnyAnimator.UpdateMotion(0);

        bunny.bunnyAnimator.JumpToHole(() => { bunnyHole.PlayParticlesAndSound(true); });

        var currentTime = 0f;

        var originalPosition = bunny.transform.position;
        var originalForward = bunny.transform.forward;

        // A zero entry time snaps the bunny into the hole, which also avoids a division by zero in
        // the lerp.
        if (timeToEnterHole == 0f)
        {
            bunny.transform.position = bunnyHole.transform.position;
            yield return null;
        }
        else
        {
            while (currentTime < timeToEnterHole)
            {
                bunny.transform.position = Vector3.Lerp(originalPosition, bunnyHole.transform.position, currentTime / timeToEnterHole);
                // Facing uses twice the progress, so it finishes turning by half the entry time:
                // at 0.25 of 0.5 seconds the position is halfway while the facing is fully turned.
                bunny.transform.forward = Vector3.Lerp(originalForward, (bunnyHole.transform.position - originalPosition).normalized, 2 * (currentTime / timeToEnterHole));
                currentTime += Time.deltaTime;
                yield return null;
            }
        }

        OnBunnyInsideHole?.Invoke(bunnyHole.gameObject);
    }

    private void JumpOutsideTheHole()
    {
        var bunny = GetCharacter<WildBunny>();
        bunny.transform.position = bunnyHole.Target.transform.position;
        bunny.transform.forward = bunnyHole.Target.transform.forward;

        OnBunnyStartExitHole?.Invoke(bunnyHole.Target);
        // ExitHole starts only when the animator reports the "ChangeToRoam" event.
        bunny.bunnyAnimator.AddEventToAnimation("ChangeToRoam", () => { StartCoroutine(ExitHole()); });

        bunny.bunnyAnimator.ExitHole(() => { bunnyHole.Target.PlayParticlesAndSound(false); });
    }

    IEnumerator ExitHole()
    {
        yield return MoveOutsideHole();

        onEnd.Invoke();
    }

    IEnumerator MoveOutsideHole()
    {
        var bunny = GetCharacter<WildBunny>();
        bunny.bunnyCollider.enabled = true;
        bunny.body.isKinematic = false;

        Vector3 destination = bunnyHole.Target.transform.position + bunnyHole.Target.transform.forward * exitDistance;
        Vector3 steering = Vector3.zero;

        // Loops while the destination is still in front of the bunny's facing; once the bunny
        // passes it the dot turns negative and the loop ends.
        while (Vector3.Dot(transform.forward, (destination - transform.position).normalized) > 0)
        {
            // Steering accumulates each physics step and is capped at movementSpeed; with
            // acceleration 0.1 and speed 3.5, a straight run needs 35 steps to reach full speed.
            steering += seek.Steer(acceleration, destination);
            if (steering.magnitude > bunny.movementSpeed)
            {
                steering.Normalize();
                steering *= bunny.movementSpeed;
            }
            bunny.body.velocity = steering;
            bunny.bunnyAnimator.UpdateMotion(bunny.body.velocity.magnitude);

            yield return new WaitForFixedUpdate();
        }
    }
}
