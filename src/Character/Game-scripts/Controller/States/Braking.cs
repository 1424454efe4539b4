/*
 * Skid-and-stop state entered while moving: it decelerates the body, turns it back toward the
 * input direction captured on entry, and hands control to walking or steering once speed falls to
 * the configured minimum. A separate configuration is used when rollers are enabled, chosen again
 * every frame. The jump button leaves at once, keeping vertical velocity and relaunching
 * horizontally at the minimum speed. Leaving the ground hands off to falling.
 */
using System;
using UnityEngine;
using Fenmetro;

namespace Character
{
    public class Braking : State
    {
        public Action onWalk = () => { };
        public Action onIdle = () => { };
        public Action onFall = () => { };
        public Action onSteering = () => { };
        public Action onJump = () => { };
        public BrakingConfiguration currentConfiguration;
        public BrakingConfiguration walkingConfiguration;
        public BrakingConfiguration rollersConfiguration;
        /// <summary>
        /// Input direction captured on entry; Rotate turns toward it and the walk check measures
        /// against it.
        /// </summary>
        Vector3 direction;
        /// <summary>
        /// Facing on entry, used to scrub the turn-brake animation by how far the body has rotated
        /// since.
        /// </summary>
        Vector3 startRotation;

        private void OnEnable()
        {
            MLPCharacter character = GetCharacter();
            character.bodyController.characterModel.animator.SetTrigger("Slide");
            character.bodyController.characterModel.animator.SetBool("Sliding", true);
            character.bodyController.body.angularVelocity = Vector3.zero;
            startRotation = transform.forward;
            character.bodyController.characterModel.animator.SetFloat("TurnBrakeMotionTime", 0.5f);
            direction = character.inputDirection;

            character.characterVSFX.sfx.PlaySkid();
            character.characterVSFX.driftingParticles.Play();

            if (character.builtinProps)
            {
                if (character.builtinProps.IsRollersEnabled())
                {
                    character.characterVSFX.rollersBrakeParticles.Stop();
                }
            }
        }

        void Update()
        {
            MLPCharacter character = GetCharacter();
            Animator animator = character.bodyController.characterModel.animator;
            bool input = character.input.GetButtonDown(MLPAction.JUMP);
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

            float angle = Vector3.SignedAngle(transform.forward, startRotation, transform.up);
            // Maps a signed angle in -180..180 to 0..1.1; 0° gives 0.55, 90° gives 0.825 and -180°
            // gives 0.
            angle = (angle / 360 + 0.5f) * 1.1f;
            float desiredTimePos = character.bodyController.characterModel.animator.GetFloat("TurnBrakeMotionTime");

            float speed = Vector3.ProjectOnPlane(body.velocity, Vector3.up).magnitude;

            // Mathf.Lerp clamps its factor to 1, so at about 60 fps or lower the value jumps
            // straight to the target.
            animator.SetFloat("TurnBrakeMotionTime", Mathf.Lerp(desiredTimePos, angle, 60 * Time.deltaTime));
            animator.SetFloat("ForwardSpeed", speed);

            if (input)
            {
                // Only the vertical part of the current velocity is kept; the horizontal part is
                // replaced by minSpeed along the input.
                Vector3 exitVelocity = Vector3.Project(character.bodyController.body.velocity, Vector3.up);
                character.bodyController.body.velocity = currentConfiguration.minSpeed *
                    character.inputDirection + exitVelocity;
                onJump();
            }
        }

        private void FixedUpdate()
        {
            MLPCharacter character = GetCharacter();
            if (character.bodyController.grounded)
            {
                Decelerate();
                Rotate();
                // Exit checks run only once speed is at or below minSpeed.
                if (currentConfiguration.minSpeed >= character.bodyController.body.velocity.magnitude)
                {
                    Vector3 forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
                    float angle = Vector3.Angle(forward, direction);
                    // Facing must first be within minAngleToWalk of the captured direction. A
                    // large gap between the facing and the current input then means steering;
                    // otherwise the character walks.
                    if (currentConfiguration.minAngleToWalk >= angle)
                    {
                        Vector3 toDirection = Vector3.ProjectOnPlane(character.inputDirection, Vector3.up);
                        float toAngle = Vector3.Angle(forward, toDirection);
                        if (currentConfiguration.angleToSteer <= toAngle)
                        {
                            onSteering();
                        }
                        else
                        {
                            character.bodyController.characterModel.animator.SetFloat("ForwardSpeed", 0);
                            character.bodyController.characterModel.animator.SetBool("Sliding", false);

                            onWalk();
                        }
                    }
                }
            }
            else
            {
                onFall();
            }
        }

        void Decelerate()
        {
            MLPCharacter character = GetCharacter();
            // The force is scaled by mass, so the resulting deceleration equals acceleration
            // whatever the body's mass.
            var force = -character.bodyController.body.mass * currentConfiguration.acceleration *
                character.bodyController.body.velocity.normalized;
            character.bodyController.body.AddForce(force);
        }

        void Rotate()
        {
            MLPCharacter character = GetCharacter();
            // Dividing the signed angle by 180 gives -1..1; being 90° off yields half of
            // maxAngularSpeed around the up axis.
            float turnValue = Vector3.SignedAngle(Vector3.ProjectOnPlane(
                transform.forward, Vector3.up), direction, Vector3.up) / 180;
            character.bodyController.body.angularVelocity = currentConfiguration.maxAngularSpeed * turnValue * Vector3.up;
        }
    }
}
