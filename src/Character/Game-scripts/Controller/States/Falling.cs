/*
 * Airborne state that adds a short coyote-time window to Flying, during which the jump button
 * still counts as a grounded jump.
 */
using UnityEngine;
using Fenmetro;
using System;

namespace Character
{
    public class Falling : Flying
    {
        public Action onJump = () => { };
        public float coyoteTime;
        float startCoyoteTime;

        protected override void OnEnable()
        {
            Rigidbody body = GetCharacter().bodyController.body;
            // Captured before base.OnEnable so the inherited start-up uses the velocity the body
            // had when it left the ground.
            initialVelocity = body.velocity;
            base.OnEnable();
            startCoyoteTime = Time.time;
        }

        protected override void Update()
        {
            MLPCharacter character = GetCharacter();
            Rigidbody body = character.bodyController.body;
            if (character.input.GetButtonDown(MLPAction.JUMP))
            {
                // With coyoteTime 0.15, a press 0.1 s after falling began raises onJump; a press
                // at 0.2 s does not.
                float elapsedTime = Time.time - startCoyoteTime;
                if (coyoteTime >= elapsedTime)
                    onJump();
            }
            base.Update();
        }
    }
}
