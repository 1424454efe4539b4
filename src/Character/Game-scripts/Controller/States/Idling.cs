/*
 * Standing state. It zeroes motion on entry and keeps the body still on the ground, eases the
 * animator toward rest, and rotates the character toward its last travel direction. It hands off
 * to steering when the input points far behind, to walking on any input, to jumping on the jump
 * button and to falling when ungrounded. The rollers or walking configuration is chosen again
 * every frame.
 */
using System;
using UnityEngine;
using Fenmetro;

namespace Character
{
    public class Idling : State
    {
        public Action onWalk = () => { };
        public Action onJump = () => { };
        public Action onFall = () => { };
        public Action onSteering = () => { };
        public WalkingConfiguration currentConfiguration;
        public WalkingConfiguration walkingConfiguration;
        public WalkingConfiguration rollersConfiguration;
        public float maxAngularSpeed = 1;
        public float angleToSteer = 120;
        public AnimationCurve angularVelocityCurve;

        private void OnEnable()
        {
            MLPCharacter character = GetCharacter();

            character.bodyController.body.velocity = Vector3.zero;
            character.bodyController.body.angularVelocity = Vector3.zero;
            Animator animator = character.bodyController.characterModel.animator;
            // Velocity was just zeroed, so TargetSpeed is set to 0.
            animator.SetFloat("TargetSpeed", character.bodyController.body.velocity.magnitude);
            animator.SetBool("Sliding", false);
            animator.SetBool("Jumping", false);
        }

        private void Update()
        {
            MLPCharacter character = GetCharacter();

            Animator animator = character.bodyController.characterModel.animator;
            Rigidbody body = character.bodyController.body;

            if (character.builtinProps)
            {
                currentConfiguration =
                    character.builtinProps.IsRollersEnabled() ?
                    rollersConfiguration :
                    walkingConfiguration;
            }
            else
            {
                currentConfiguration = walkingConfiguration;
            }


            float currentForwardSpeed = animator.GetFloat("ForwardSpeed");
            // Eases ForwardSpeed toward 0 at a rate of 16 per second of frame time, so the run
            // blend fades instead of cutting.
            animator.SetFloat("ForwardSpeed", Mathf.Lerp(currentForwardSpeed, 0, 16 * Time.deltaTime));

            float prevTurnRate = animator.GetFloat("TurnRate");
            float lerp = currentConfiguration.animatorTurnRateLerp;
            // Yaw rate in degrees per second is divided by 320 and clamped to -1..1; a turn of
            // 160°/s gives 0.5.
            float desiredTurnRate = Mathf.Lerp(prevTurnRate, Mathf.Clamp(
                body.angularVelocity.y * Mathf.Rad2Deg / 320f, -1, 1), lerp * Time.deltaTime);
            animator.SetFloat("PrevTurnRate",  prevTurnRate);
            animator.SetFloat("TurnRate", desiredTurnRate);

            animator.SetBool("Grounded", character.bodyController.grounded);

            if (character.input.GetButtonDown(MLPAction.JUMP))
            {
                onJump();
            }
        }

        private void FixedUpdate()
        {
            MLPCharacter character = GetCharacter();
            if (character.bodyController.grounded)
            {
                Vector3 forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
                Vector3 toDirection = Vector3.ProjectOnPlane(character.inputDirection, Vector3.up);
                // With no input, toDirection is zero and Vector3.Angle returns 0, so idling never
                // steers on zero input.
                float angle = Vector3.Angle(forward, toDirection);

                // With the default angleToSteer of 120, input more than 120° from the facing hands
                // off to steering.
                if (angleToSteer <= angle)
                {
                    onSteering();
                }
                else
                {
                    Rotate();
                    // Only the vertical velocity is kept, so the body does not slide while it
                    // turns in place.
                    Vector3 velocity = Vector3.up * Vector3.Dot(character.bodyController.body.velocity, Vector3.up);
                    character.bodyController.body.velocity = velocity;
                    if (0 < character.inputDirection.magnitude)
                    {
                        onWalk();
                    }
                }
            }
            else
            {
                onFall();
            }
        }

        void Rotate()
        {
            MLPCharacter character = GetCharacter();
            float turnValue = Vector3.SignedAngle(Vector3.ProjectOnPlane(transform.forward,
                Vector3.up), character.lastDirection, Vector3.up) / 180;
            // The multiplier is 1 when already facing lastDirection and 0 when facing opposite;
            // the curve maps it to speed. For example, 90° off gives turnValue 0.5 and speed
            // curve(0.5) times maxAngularSpeed.
            float angularMultipler = 1 - Mathf.Abs(turnValue);
            float angularVelocity = angularVelocityCurve.Evaluate(angularMultipler);
            character.bodyController.body.angularVelocity =
                Mathf.Sign(turnValue) * maxAngularSpeed * angularVelocity * Vector3.up;
        }
    }
}
