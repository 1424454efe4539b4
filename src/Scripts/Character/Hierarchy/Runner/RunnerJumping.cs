/*
 * Jump state that sets the animator's jump flags on enable and waits jumpDelay seconds of physics
 * time. It then replaces vertical velocity with the launch speed for jumpHeight, keeping
 * horizontal velocity. After launch, each physics step ends the jump through onEnd once vertical
 * speed is 1.2 or less and the body is grounded. Update feeds the animator a FallRate based on how
 * far vertical speed has dropped from launch speed, and OnDisable fires Land.
 */
using UnityEngine;

namespace Character {
    public class RunnerJumping : State
    {
        //===============================================================
        // Custom data types ============================================
        //===============================================================
        public float jumpHeight = 1;
        public float jumpDelay = 0.1f;
        //===============================================================
        // Internal data      ===========================================
        //===============================================================
        float timer;
        bool jumped;
        //===============================================================
        // Callbacks   ==================================================
        //===============================================================
        void OnEnable()
        {
            timer = 0;
            jumped = false;
            MLPCharacter mlpCharacter = GetCharacter();
            Animator jumpingAnimator = mlpCharacter.bodyController.characterModel.animator;
            Rigidbody bodyController = mlpCharacter.bodyController.body;

            jumpingAnimator.SetBool("Grounded", false);
            jumpingAnimator.SetBool("Jumping", true);
            jumpingAnimator.SetTrigger("Jump");
        }
        void OnDisable()
        {
            GetCharacter().bodyController.characterModel.animator.SetTrigger("Land");
        }
        void Update()
        {
            MLPCharacter mlpCharacter = GetCharacter();
            Animator bodyAnimator = mlpCharacter.bodyController.characterModel.animator;

            // FallRate simplifies to 0.3025 * (1 - vy / launch speed). That gives 0 at launch,
            // 0.3025 at the apex and before launch, and 0.605 when falling at launch speed.
            float expectedVelocity = Mathf.Sqrt(2 * -Physics.gravity.y * jumpHeight);
            float fallAnimRate = 1f;
            float f1 = -0.55f * fallAnimRate;
            float hitVelocity = -(mlpCharacter.bodyController.body.velocity.y - expectedVelocity);
            float f2 = expectedVelocity / -f1;
            var result = -f1 * hitVelocity / f2;

            bodyAnimator.SetFloat("FallRate", result);
        }
        void FixedUpdate()
        {
            timer += Time.fixedDeltaTime;
            MLPCharacter mlpCharacter = GetCharacter();

            Rigidbody body = mlpCharacter.bodyController.body;
            if (timer >= jumpDelay && !jumped)
            {

                // The upward speed replaces, rather than adds to, any existing vertical velocity.
                Vector3 upForce = Vector3.up * Mathf.Sqrt(2 * -Physics.gravity.y * jumpHeight);
                Vector3 prjVelocity = Vector3.ProjectOnPlane(body.velocity, Vector3.up);
                body.velocity = prjVelocity + upForce;

                jumped = true;
            }
            if (jumped)
            {
                var y = body.velocity.y;
                // Launch sets y to about 4.43, above 1.2, so the still-grounded body does not end
                // the jump on its launch step. A jumpHeight of about 0.073 or less gives a launch
                // speed of 1.2 or less, which meets this test right away.
                bool falling = 1.2f >= y;
                if (falling && mlpCharacter.bodyController.grounded)
                {
                    mlpCharacter.bodyController.characterModel.animator.SetBool("Jumping", false);
                    onEnd();
                }
            }
        }
    }
}
