/*
 * State that makes the bunny hop in place. On enable it makes the body kinematic, fires the
 * animator's "Jump" trigger and records the start position. Each frame it then moves the local
 * position from the start to start plus finalLocalPosition along animationCurve over timeAnimation
 * seconds. The animator speed is rescaled per sub-state so the start, jumping and end clips take
 * 15%, 70% and 50% of timeAnimation. After timeAnimation it invokes onEnd; characters that enter
 * the detection area meanwhile are passed on through OnCharacterEnterArea.
 */
using System;
using UnityEngine;

public class WildBunnyJump : Character.State
{
    [SerializeField]
    private Animator bunnyAnimator;

    public AnimationCurve animationCurve;
    public float timeAnimation;
    private float timeJumpingAnimation;
    private float timeJumpingStartAnimation;
    private float timeJumpingEndAnimation;

    public Vector3 finalLocalPosition;
    private Vector3 startLocalPosition;
    private float timer;

    private AnimatorStateInfo bunnyAnimatorStateInfo;
    private float evaluateValue;

    public Action<GameObject> OnCharacterEnterArea = (GameObject a) => { };

    private void OnEnable()
    {
        var wildBunny = GetCharacter<WildBunny>();
        wildBunny.detectionArea.onCharacterEnter += OnCharacterEnteredArea;

        wildBunny.body.isKinematic = true;
        wildBunny.body.velocity = Vector3.zero;

        // Locks horizontal position and all rotation during the hop; OnDisable leaves only X and Z
        // rotation frozen.
        wildBunny.body.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;

        wildBunny.bunnyAnimator.UpdateMotion(0);
        bunnyAnimator.speed = 1f;
        PlayAnimation();
        startLocalPosition = wildBunny.transform.localPosition;
    }

    private void OnDisable()
    {
        var wildBunny = GetCharacter<WildBunny>();
        wildBunny.detectionArea.onCharacterEnter -= OnCharacterEnteredArea;

        wildBunny.body.isKinematic = false;
        bunnyAnimator.speed = 1f;

        wildBunny.body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    }

    public void PlayAnimation()
    {
        timeJumpingAnimation = 0;
        timeJumpingStartAnimation = 0;
        timeJumpingEndAnimation = 0;
        // Only the first clip of each name is counted; later clips with the same name are skipped
        // by the nonzero check.
        foreach (AnimationClip clip in bunnyAnimator.runtimeAnimatorController.animationClips)
        {
            switch (clip.name)
            {
                case "bunny_jump_start":
                    if (timeJumpingStartAnimation != 0)
                        continue;
                    timeJumpingStartAnimation += clip.length;
                    continue;
                case "bunny_jump":
                    if (timeJumpingAnimation != 0)
                        continue;
                    timeJumpingAnimation += clip.length;
                    continue;
                case "bunny_jump_end":
                    if (timeJumpingEndAnimation != 0)
                        continue;
                    timeJumpingEndAnimation += clip.length;
                    continue;
            }
        }

        timer = 0;
        bunnyAnimator.SetTrigger("Jump");
        // Speed is clip length over the time the clip should take. A 0.6 s start clip with
        // timeAnimation 2 gives 0.3/0.15 = 2, so the clip plays in 0.3 s. timeAnimation must be
        // positive.
        bunnyAnimator.speed = (timeJumpingStartAnimation / timeAnimation) / 0.15f;
    }

    private void Update()
    {
        var wildBunny = GetCharacter<WildBunny>();
        timer += Time.deltaTime;
        // Past the duration, onEnd fires and this frame applies no movement.
        if (timer > timeAnimation)
        {
            timer = timeAnimation;
            onEnd.Invoke();
            return;
        }

        evaluateValue = timer / timeAnimation;
        evaluateValue = animationCurve.Evaluate(evaluateValue);
        // Clamping keeps curves that overshoot 0 or 1 between the start and end positions.
        evaluateValue = Mathf.Clamp01(evaluateValue);

        bunnyAnimatorStateInfo = bunnyAnimator.GetCurrentAnimatorStateInfo(0);

        // Checked on layer 0 only; these names must match the animator's state names.
        if (bunnyAnimatorStateInfo.IsName("Jumping"))
        {
            bunnyAnimator.speed = (timeJumpingAnimation / timeAnimation) / 0.7f;
        }
        else if (bunnyAnimatorStateInfo.IsName("JumpStart"))
        {
            bunnyAnimator.speed = (timeJumpingStartAnimation / timeAnimation) / 0.15f;
        }
        else if (bunnyAnimatorStateInfo.IsName("JumpEnd"))
        {
            bunnyAnimator.speed = (timeJumpingEndAnimation / timeAnimation) / 0.5f;
        }

        wildBunny.transform.localPosition = Vector3.Lerp(startLocalPosition, startLocalPosition + finalLocalPosition, evaluateValue);
    }

    void OnCharacterEnteredArea(GameObject character, GameObject other)
    {
        OnCharacterEnterArea.Invoke(character);
    }
}
