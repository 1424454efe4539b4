/*
 * JumpGuided is an airborne state that steers the body with CurveRotator toward the direction
 * captured from character.lastDirection when it was enabled. Unlike Flying, it sets no launch
 * velocity and adds no forces. Update writes the animator's fall, forward and turn values and
 * detects landing, calling onWalk once the body is grounded and not rising faster than 1.2.
 */
using UnityEngine;
using Fenmetro;

namespace Character
{
    public class JumpGuided : State
    {
        public float jumpHeight;
        public Vector3 direction;
        public CurveRotator rotator;
        public System.Action onWalk = () => { };
        public System.Action onIdle = () => { };

        void OnEnable()
        {
            var character = this.GetCharacter();
            character.bodyController.body.angularVelocity = Vector3.zero;
            var animator = character.bodyController.characterModel.animator;
            animator.SetFloat("TargetSpeed", 0);
            animator.SetBool("Grounded", false);
            animator.SetBool("Jumping", true);
            // Captured once, so later changes to lastDirection during the jump do not steer it.
            direction = character.lastDirection;
        }

        void OnDisable()
        {
            this.GetCharacter().bodyController.characterModel.animator.SetTrigger("Land");
        }

        void Update()
        {
            var character = this.GetCharacter();
            var body = character.bodyController.body;
            var animator = character.bodyController.characterModel.animator;
            var initSpeed = Mathf.Sqrt(2 * -Physics.gravity.y * jumpHeight);
            // Unsmoothed, and equal to 0.25 * (v0 - vy) / v0: 0 at vy = v0, 0.25 at the apex, 0.5
            // at vy = -v0.
            var fallRate = 0.5f * -(character.bodyController.body.velocity.y - initSpeed) / (initSpeed * 2);
            animator.SetFloat("FallRate", fallRate);
            // Runs every frame, so as long as this holds and the state is still active, the
            // landing effects and onWalk repeat each frame until the owner switches state.
            if(1.2f >= body.velocity.y && character.bodyController.grounded)
            {
                animator.SetBool("Jumping", false);
                if(0 == character.inputDirection.magnitude)
                {
                    // With no input, the horizontal velocity is cleared so the character lands in
                    // place.
                    character.bodyController.body.velocity = Vector3.Project(character.bodyController.body.velocity, Vector3.up);
                }
                if(character.bodyController.grounded)
                {
                    animator.SetBool("Jumping", false);
                    character.characterVSFX.PlayLandingFX(character);
                    character.characterVSFX.sfx.landing.PlayRandom();
                    this.onWalk();
                }
            }

            var horizontalVelocity = Vector3.ProjectOnPlane(body.velocity, Vector3.up);
            var prevFowardSpeed = character.bodyController.characterModel.animator.GetFloat("ForwardSpeed");
            animator.SetFloat("ForwardSpeed", Mathf.Lerp(prevFowardSpeed, horizontalVelocity.magnitude, 10f * Time.deltaTime));

            //ROTATE
            var deltaAngularSpeed = body.angularVelocity.y * Mathf.Rad2Deg / 320f;
            var prevTurnRate = animator.GetFloat("TurnRate");
            var lerpT = 15;
            var turnRate = Mathf.Lerp(prevTurnRate, Mathf.Clamp(deltaAngularSpeed, -1.0f, 1.0f), lerpT * Time.deltaTime);
            animator.SetFloat("TurnRate", turnRate);
        }


        /// <summary>
        /// Rotation is done in the physics step because the rotator works on the rigidbody.
        /// </summary>
        void FixedUpdate()
        {
            var character = this.GetCharacter();
            this.rotator.Rotate(character.bodyController.body, this.direction);
        }
    }
}
