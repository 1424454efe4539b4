/*
 * Flying runs the airborne part of a jump on the character's rigidbody. When enabled it sets the
 * body velocity to initialVelocity, marks the animator as jumping and plays the take-off effect.
 * Each FixedUpdate it turns the body toward character.lastDirection and pushes horizontal velocity
 * toward the input speed with constant forces. It ends through onEnd once the body is grounded and
 * not rising faster than 1.2. Update only feeds smoothed fall, forward and turn values to the
 * animator, and playLanding, latched during flight, decides whether the landing sound plays.
 */
using UnityEngine;
using Fenmetro;

namespace Character
{
    public class Flying : State
    {
        public float fallRateHeight = 1f;
        public float speed = 3f;
        public float acceleration = 1f;
        public float maxAngularSpeed = 20f;
        public float minSpeedToPlayLanding = -2f;
        /// <summary>
        /// OnEnable copies this onto the body, so it has to be set before the object is activated;
        /// Jumping sets it through ResetInitialVelocity or SetInitialVelocity.
        /// </summary>
        public Vector3 initialVelocity;
        /// <summary>
        /// Reset on each enable and latched true once the vertical speed drops below
        /// minSpeedToPlayLanding.
        /// </summary>
        private bool playLanding;

        protected virtual void OnEnable()
        {
            var character = this.GetCharacter();
            var animator = character.bodyController.characterModel.animator;
            character.bodyController.body.velocity = this.initialVelocity;
            animator.SetBool("Grounded", false);
            animator.SetBool("Jumping", true);
            character.characterVSFX.takeOffVFX.Play();
            this.playLanding = false;
        }

        void OnDisable()
        {
            // Fires whenever this object is deactivated, whether it landed or a parent switched
            // away from it.
            this.GetCharacter().bodyController.characterModel.animator.SetTrigger("Land");
        }

        protected virtual void Update()
        {
            var character = this.GetCharacter();
            var body = character.bodyController.body;
            var animator = character.bodyController.characterModel.animator;
            // Launch speed that reaches fallRateHeight under gravity, v = sqrt(2gh); with gravity
            // -9.81 and height 1 this is about 4.43.
            var initSpeed = Mathf.Sqrt(2 * -Physics.gravity.y * fallRateHeight);
            // Maps vertical speed linearly to 0.3025 * (v0 - vy) / v0: 0 at vy = v0, about 0.30 at
            // the apex (vy = 0), and about 0.61 at vy = -v0.
            var fallRate = 0.55f * -(character.bodyController.body.velocity.y - initSpeed) / (initSpeed / 0.55f);
            // Moves the parameter a fraction 4 * deltaTime toward the target each frame, about
            // 0.067 at 60 fps, so changes are eased rather than snapped.
            animator.SetFloat("FallRate", Mathf.Lerp(animator.GetFloat("FallRate"), fallRate, 4f * Time.deltaTime));

            var horizontalVelocity = Vector3.ProjectOnPlane(character.bodyController.body.velocity, Vector3.up);
            var prevFowardSpeed = character.bodyController.characterModel.animator.GetFloat("ForwardSpeed");
            character.bodyController.characterModel.animator.SetFloat("ForwardSpeed", Mathf.Lerp(prevFowardSpeed, horizontalVelocity.magnitude, 10f * Time.deltaTime));

            //ROTATE
            var deltaAngularSpeed = body.angularVelocity.y * Mathf.Rad2Deg / 320f;
            // The line above converts yaw rate to degrees per second divided by 320, so 160°/s
            // gives 0.5; the value is clamped to [-1, 1] before being eased in at 15 * deltaTime.
            var prevTurnRate = animator.GetFloat("TurnRate");
            var lerpT = 15;
            var turnRate = Mathf.Lerp(prevTurnRate, Mathf.Clamp(deltaAngularSpeed, -1.0f, 1.0f), lerpT * Time.deltaTime);
            animator.SetFloat("TurnRate", turnRate);
        }

        void FixedUpdate()
        {
            var character = this.GetCharacter();
            var body = character.bodyController.body;

            this.Rotate();
            this.Accelerate();

            // Once true, it stays true for the rest of this flight even if the body starts rising
            // again.
            if(!this.playLanding)
            {
                this.playLanding = body.velocity.y < minSpeedToPlayLanding;
            }

            //Landing
            if(1.2f >= body.velocity.y && character.bodyController.grounded)
            {
                // Landing needs contact and a vertical speed no higher than 1.2, so ground contact
                // while still moving up fast at take-off does not end the flight.
                character.bodyController.characterModel.animator.SetBool("Jumping", false);
                // With no input, only the vertical part of the velocity is kept, so the character
                // stops horizontally where it lands.
                if(0 == character.inputDirection.magnitude)
                {
                    character.bodyController.body.velocity = Vector3.Project(character.bodyController.body.velocity, Vector3.up);
                }
                character.characterVSFX.PlayLandingFX(character);
                if(this.playLanding)
                {
                    character.characterVSFX.sfx.landing.PlayRandom();
                }
                // In Jumping this is wired to OnFlyingEnd, which deactivates this object and ends
                // the jump.
                this.onEnd();
            }
        }

        /// <summary>
        /// Proportional yaw steering: the signed angle to lastDirection over 180 scales
        /// maxAngularSpeed, so 90° off with the default 20 gives 10 rad/s about the up axis.
        /// </summary>
        void Rotate()
        {
            var character = this.GetCharacter();
            var deltaAngle = Vector3.SignedAngle(Vector3.ProjectOnPlane(character.transform.forward, Vector3.up), character.lastDirection, Vector3.up) / 180f;
            character.bodyController.body.angularVelocity = this.maxAngularSpeed * deltaAngle * Vector3.up;
        }

        /// <summary>
        /// Splits horizontal velocity into a part along lastDirection and a sideways remainder. It
        /// pushes the along part toward speed * input magnitude and brakes the remainder, each with
        /// a force of mass * acceleration.
        /// </summary>
        void Accelerate()
        {
            var character = this.GetCharacter();
            var forwardSpeed = speed * character.inputDirection.magnitude;
            var forwardDirection = character.lastDirection.normalized;
            var velocityForward = forwardSpeed * forwardDirection;

            var body = character.bodyController.body;
            var horizontalVelocity = Vector3.ProjectOnPlane(body.velocity, Vector3.up);
            var forwardVelocity = Vector3.Project(horizontalVelocity, forwardDirection);

            //Maximum
            if(velocityForward.magnitude - forwardVelocity.magnitude < 0)
            {
                // When the target is slower than the current along-direction speed, the target
                // keeps its direction but takes the current magnitude, so forward motion is not
                // slowed. With zero input, normalized is zero, so the target stays zero.
                velocityForward = velocityForward.normalized * forwardVelocity.magnitude;
            }

            //Accelrate
            var acceleratingVelocity = velocityForward - forwardVelocity;
            if(0 < acceleratingVelocity.magnitude)
            {
                // The force magnitude is constant whatever the size of the gap, so each physics
                // step changes velocity by acceleration * fixedDeltaTime in the gap's direction.
                var fowardForce = (body.mass * acceleration * acceleratingVelocity.normalized);
                body.AddForce(fowardForce);
            }

            //Break
            var velocityToBreak = horizontalVelocity - forwardVelocity;
            if(0 < velocityToBreak.magnitude)
            {
                // Opposes any horizontal motion that is not along lastDirection with the same
                // constant magnitude.
                var brakeForce = -velocityToBreak.normalized * body.mass * acceleration;
                body.AddForce(brakeForce);
            }
        }

    }
}
