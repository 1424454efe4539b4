/*
 * Waiting brings the character to a stop and then runs waitingTask once. On enable, a moving body
 * triggers a brake animation, either a hard brake with a skid sound above speed 3 or a walk brake,
 * and lastDirection takes the current facing. While grounded, each FixedUpdate removes
 * acceleration * fixedDeltaTime of speed and clears spin. The first time the speed is 0.01 or
 * less, the velocity is zeroed and waitingTask is called. done resets on each enable.
 */
using UnityEngine;

namespace Character
{
    public class Waiting : State
    {
        public float acceleration = 1f;
        public System.Action waitingTask;
        private bool done;

        void OnEnable()
        {
            this.done = false;
            var character = this.GetCharacter();
            var animator = character.bodyController.characterModel.animator;
            var body = character.bodyController.body;

            // Skipped when the animator is already braking, so entering again mid-brake does not
            // retrigger it.
            if(0.01 <= body.velocity.magnitude && !animator.GetBool("Braking"))
            {
                if(body.velocity.magnitude > 3f)
                {
                    animator.SetTrigger("Brake");
                    character.characterVSFX.sfx.PlaySkid();
                }
                else
                {
                    animator.SetTrigger("WalkBrake");
                }
                animator.SetBool("Braking", true);
            }

            character.lastDirection = Vector3.ProjectOnPlane(this.transform.forward, Vector3.up).normalized;
        }

        void OnDisable()
        {
            this.GetCharacter().bodyController.characterModel.animator.SetBool("Braking", false);
        }

        void Update()
        {
            var character = this.GetCharacter();
            var animator = character.bodyController.characterModel.animator;
            var body = character.bodyController.body;
            animator.SetFloat("TargetSpeed", 0);
            animator.SetFloat("ForwardSpeed", body.velocity.magnitude);
            animator.SetFloat("TurnRate", 0);
            animator.SetBool("Sliding", false);
        }

        void FixedUpdate()
        {
            var character = this.GetCharacter();

            if(character.bodyController.grounded)
            {
                var animator = character.bodyController.characterModel.animator;
                var body = character.bodyController.body;
                body.angularVelocity = Vector3.zero;

                animator.SetBool("Grounded", true);
                animator.SetBool("Jumping", false);
                this.Decelerate();
                if(!this.done)
                {
                    // done latches, so waitingTask runs at most once per enable.
                    this.done = 0.01f >= body.velocity.magnitude;
                    if(this.done)
                    {
                        body.velocity = Vector3.zero;
                        // A null task is allowed; the state then just stops the body.
                        if(null != this.waitingTask)
                        {
                            this.waitingTask();
                        }
                    }
                }
            }
        }

        void Decelerate()
        {
            var rigidBody = this.GetCharacter().bodyController.body;
            // Example: speed 2, acceleration 1, dt 0.02 gives 1.98, reaching 0 after 100 steps (2
            // s); the direction is kept, and a zero velocity stays zero.
            var increasedSpeed = Mathf.Max(rigidBody.velocity.magnitude - acceleration * Time.fixedDeltaTime, 0);
            rigidBody.velocity = increasedSpeed * rigidBody.velocity.normalized;
        }
    }
}
