/*
 * Steering turns a grounded character toward the input direction before handing over to walking or
 * idle. Each FixedUpdate it rotates the body through the rotator. Within minAngle it raises onWalk
 * or onIdle; between minAngle and minAngleToAccelerate with input it also sets velocity along the
 * input; leaving the ground raises onFall. Update picks the walking or rollers configuration,
 * zeroes the animator's locomotion values, eases TurnRate and raises onJump on a jump press.
 */
using Fenmetro;
using UnityEngine;
using UnityEngine.Events;

namespace Character
{
    public class Steering : State
    {
        public float speed = 3f;
        public float acceleration = 1f;
        public float minSpeed = 0.1f;
        public float minSpeedToBreak = 1f;
        public float minAngle = 10f;
        public float minAngleToAccelerate = 45f;

        public WalkingConfiguration currentConfiguration;

        public System.Action onIdle = () => { };
        public System.Action onBrake = () => { };
        public System.Action onWalk = () => { };
        public System.Action onJump = () => { };
        public System.Action onFall = () => { };

        public System.Action<System.Action> onWaitingTask = (a) => { };
        public System.Action<Transform, System.Action> onReposition = (a, b) => { };

        public WalkingConfiguration walkingConfiguration;
        public WalkingConfiguration rollersConfiguration;
        public CurveRotator rotator;

        void OnEnable()
        {
            this.GetCharacter().bodyController.body.velocity = Vector3.zero;
        }

        void Update()
        {
            var character = this.GetCharacter();
            var animator = character.bodyController.characterModel.animator;
            var body = character.bodyController.body;

            // Without builtinProps the walking configuration is used.
            if(character.builtinProps)
                currentConfiguration = character.builtinProps.IsRollersEnabled() ? rollersConfiguration : walkingConfiguration;
            else
                currentConfiguration = walkingConfiguration;

            animator.SetFloat("TargetSpeed", 0);
            animator.SetFloat("ForwardSpeed", 0);
            animator.SetBool("Braking", false);
            animator.SetBool("Sliding", false);

            //ROTATE
            var deltaAngularSpeed = body.angularVelocity.y * Mathf.Rad2Deg / 320f;
            var prevTurnRate = animator.GetFloat("TurnRate");
            var lerpT = currentConfiguration.animatorTurnRateLerp * 1.666667f; // *60 / 36 -> fixedUpdate to update. *1.666667f
            var turnRate = Mathf.Lerp(prevTurnRate, Mathf.Clamp(deltaAngularSpeed, -1.0f, 1.0f), lerpT * Time.deltaTime);
            animator.SetFloat("TurnRate", turnRate);

            if(character.input.GetButtonDown(MLPAction.JUMP))
            {
                this.onJump();
            }
        }

        void FixedUpdate()
        {
            var character = this.GetCharacter();
            if(character.bodyController.grounded)
            {
                this.rotator.Rotate(character.bodyController.body, character.inputDirection);

                var forward = Vector3.ProjectOnPlane(this.transform.forward, Vector3.up);
                var finalDirection = Vector3.ProjectOnPlane(character.inputDirection, Vector3.up);
                var angle = Vector3.Angle(forward, finalDirection);
                // With no input, the flat input is zero and Unity's Vector3.Angle returns 0, so
                // this branch is taken and onIdle is called.
                if(this.minAngle >= angle)
                {
                    if(0 < character.inputDirection.magnitude)
                    {
                        this.onWalk();
                    }
                    else
                    {
                        this.onIdle();
                    }
                }
                else if(this.minAngleToAccelerate > angle && 0 < character.inputDirection.magnitude)
                {
                    // Between minAngle and minAngleToAccelerate (defaults 10° and 45°) it moves
                    // while turning; at 45° or more it only turns.
                    this.Accelerate();
                }
            }
            else
            {
                // Raised on every physics step while airborne, until the parent switches away.
                this.onFall();
            }
        }

        /// <summary>
        /// Ramps the total speed toward speed * input magnitude by at most acceleration * input
        /// magnitude * fixedDeltaTime up, or acceleration * fixedDeltaTime down. The result then
        /// multiplies the unnormalised input vector. For example, input magnitude 0.5, speed 3,
        /// acceleration 1, dt 0.02, at rest: increased is 0.01, so the velocity magnitude becomes
        /// 0.005.
        /// </summary>
        void Accelerate()
        {
            var character = this.GetCharacter();
            var rigidBody = character.bodyController.body;
            var maxSpeed = acceleration * character.inputDirection.magnitude;
            var desiredSpeed = speed * character.inputDirection.magnitude;
            var currentVelocity = rigidBody.velocity.magnitude;
            var increasedSpeed = Mathf.Min(currentVelocity + maxSpeed * Time.fixedDeltaTime, desiredSpeed);
            var decreasedSpeed = Mathf.Max(currentVelocity - acceleration * Time.fixedDeltaTime, 0);
            var desiredAcceleration = Mathf.Max(increasedSpeed, decreasedSpeed);
            rigidBody.velocity = desiredAcceleration * character.inputDirection;
        }
    }
}
