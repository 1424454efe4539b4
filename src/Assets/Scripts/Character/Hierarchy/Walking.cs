/*
 * Moves the character on the ground, on foot or on rollers. FixedUpdate checks grounding, input
 * and speed, then either hands off to idle, brake, steering or falling through the on* delegates,
 * or calls Accelerate and then Rotate. Accelerate pushes the rigidbody toward a target speed
 * snapped to gait values, and Rotate sets the yaw angular velocity. Update copies the body's
 * motion into animator parameters, picks the walking or rollers configuration, and drives the
 * gallop, roller and step effects. Accelerate and Rotate share brakeLocked and signedAngle:
 * Accelerate sets the lock on a hard stop and releases it using the angle Rotate measured on the
 * previous step, and Rotate stops turning while the lock holds.
 */
using UnityEngine;

namespace Character
{
    public class Walking : State
    {
        //===============================================================
        // Custom data types ============================================
        //===============================================================
        public WalkingConfiguration currentConfiguration;

        /// <summary>
        /// Scales maxSpeed in Accelerate and the speed fraction in Rotate. It does not scale
        /// walkSpeed, which Accelerate uses on NotRunnable platforms.
        /// </summary>
        public float speedMultiplier = 1;

        public WalkingConfiguration walkingConfiguration;
        public WalkingConfiguration rollersConfiguration;

        //===============================================================
        // Internal data      ===========================================
        //===============================================================
        private float signedAngle;
        /// <summary>
        /// Written by Accelerate in FixedUpdate and sent to the animator's TargetSpeed in Update.
        /// </summary>
        private float targetSpeed;
        /// <summary>
        /// Set by a hard brake in Accelerate. While it is set, Accelerate forces deceleration and
        /// Rotate holds angular velocity at zero.
        /// </summary>
        private bool brakeLocked;
        /// <summary>
        /// Makes the WalkBrake trigger fire only once per stop. It is cleared as soon as the
        /// character is no longer decelerating toward a near-zero target.
        /// </summary>
        private bool walkBrake;
        /// <summary>
        /// Set just before onIdle so that OnDisable, if that hand-off disables this state, leaves
        /// the Braking animator flag unchanged.
        /// </summary>
        private bool idleBool;

        /// <summary>
        /// Seconds spent under the brake lock, counted up to brakeLockCooldown in fixed steps.
        /// </summary>
        private float brakeLockTimer;

        /// <summary>
        /// Forward direction captured on enable. Update measures the turn since then to drive
        /// TurnBrakeMotionTime.
        /// </summary>
        private Vector3 startRotation;
        /// <summary>
        /// Motion time read on enable, so the turn-driven value continues from where the animator
        /// left off instead of starting from the raw angle.
        /// </summary>
        private float slideMotionTimeOffset;

        //===============================================================
        // Internal Physics ============================================
        //===============================================================
        public float currentDeceleration;
        /// <summary>
        /// Speed at or below which, with exactly zero input, FixedUpdate hands off to idle.
        /// </summary>
        public float minSpeedToIdling;
        //===============================================================
        // Callbacks   ==================================================
        //===============================================================
        private void OnEnable()
        {
            startRotation = transform.forward;
            Animator animator = GetCharacter().bodyController.characterModel.animator;
            animator.SetBool("Sliding", false);

            slideMotionTimeOffset = animator.GetFloat("TurnBrakeMotionTime");

            animator.SetBool("Braking", false);
            animator.SetBool("Jumping", false);
            animator.SetBool("RunnerGame", false);
            animator.SetBool("QuestCelebrating", false);
        }
        /// <summary>
        /// Stops all movement effects and clears the brake lock, so a later activation starts
        /// unlocked with its timer at zero.
        /// </summary>
        private void OnDisable()
        {
            MLPCharacter character = GetCharacter();
            Animator animator = character.bodyController.characterModel.animator;
            currentDeceleration = currentConfiguration.deceleration;

            brakeLocked = false;
            brakeLockTimer = 0;
            character.characterVSFX.stepsFX.Stop();
            character.characterVSFX.sfx.gallop.Stop();
            character.characterVSFX.sfx.rollers.Stop();
            animator.SetBool("WalkBrake", false);

            // Leaving for idle keeps the Braking flag set. Every other exit clears it.
            if (idleBool)
            {
                idleBool = false;
                return;
            }
            animator.SetBool("Braking", false);
        }
        private void Update()
        {
            MLPCharacter mlpCharacter = GetCharacter();
            Animator bodyAnimator = mlpCharacter.bodyController.characterModel.animator;

            Rigidbody body = mlpCharacter.bodyController.body;
            bool b1 = false;
            // Without builtin props the walking configuration is used. b1 also picks gallop or
            // roller sound further down.
            if ( null != mlpCharacter.builtinProps)
            {
                b1 = mlpCharacter.builtinProps.IsRollersEnabled();
                if (mlpCharacter.builtinProps)
                {
                    currentConfiguration = b1 ? rollersConfiguration : walkingConfiguration;
                }
                else
                {
                    currentConfiguration = walkingConfiguration;
                }
            }
            else
            {
                currentConfiguration = walkingConfiguration;
            }
            // Only horizontal speed is used, so jumping or falling does not speed up the
            // animation.
            Vector3 bodyVelocityOnGround = Vector3.ProjectOnPlane(body.velocity, Vector3.up);

            bodyAnimator.SetFloat("TargetSpeed", targetSpeed);

            float currentSpeed = bodyAnimator.GetFloat("ForwardSpeed");
            float forwardSpeedAnim;
            // The animated speed falls toward the real speed at rate 3.5 and rises at rate 10, so
            // slowing blends more gently than speeding up. At 60 fps the Lerp factor is about
            // 0.058 falling and 0.167 rising.
            if (bodyVelocityOnGround.magnitude < currentSpeed)
            {
                forwardSpeedAnim = Mathf.Lerp(currentSpeed, bodyVelocityOnGround.magnitude, 3.5f * Time.deltaTime);
            }
            else
            {
                forwardSpeedAnim = Mathf.Lerp(currentSpeed, bodyVelocityOnGround.magnitude, 10 * Time.deltaTime);
            }
            bodyAnimator.SetFloat("ForwardSpeed", forwardSpeedAnim);

            //Higher speed animation
            
            float a = 1;
            float distanceToTargetSpeed;
            // Above an animated speed of 1, the playback multiplier blends from a speed-normalized
            // value toward 1.2 as the gap to the target speed grows, reaching 1.2 at a gap of 7.5.
            // For example, target 4.08 and forward 2.58 give a factor of 0.2. The result is never
            // lower than frdSpdMultiMin.
            if (forwardSpeedAnim > 1)
            {
                distanceToTargetSpeed = targetSpeed - forwardSpeedAnim;
                float normalizedFrdSpd = (bodyVelocityOnGround.magnitude - currentConfiguration.frdSpdMultiOffset) / currentConfiguration.frdSpdMultiModifier + 1;
                a = Mathf.Lerp(normalizedFrdSpd, 1.2f, Mathf.Clamp01(distanceToTargetSpeed / 7.5f));
            }
            bodyAnimator.SetFloat("ForwardSpeedMultiplier", Mathf.Max(a, currentConfiguration.frdSpdMultiMin));

            Vector3 modelOrientation = mlpCharacter.bodyController.model.transform.forward;
            // Pitch of the model's forward vector from the horizontal, made negative when it
            // points downhill.
            float angleOnGround = Vector3.Angle(modelOrientation, new Vector3(modelOrientation.x, 0, modelOrientation.z));
            if (modelOrientation.y < 0)
            {
                angleOnGround *= -1;
            }
            bodyAnimator.SetFloat("Slope", angleOnGround);

            float turnSpeedAnim = bodyAnimator.GetFloat("TurnRate");

            float turnRate = 15f;
            // Yaw rate in degrees per second divided by 320 and clamped to -1..1. For example, 160
            // deg/s gives 0.5, and anything above 320 gives 1.
            float targetTurnAmount = Mathf.Clamp(body.angularVelocity.y * Mathf.Rad2Deg / 320f, -1f, 1f);
            float turnSpeed = Mathf.Lerp(turnSpeedAnim, targetTurnAmount, turnRate * Time.deltaTime);

            // The previous frame's value is written before the new one, so both are available to
            // the animator.
            bodyAnimator.SetFloat("PrevTurnRate", turnSpeedAnim);
            bodyAnimator.SetFloat("TurnRate", turnSpeed);
            bodyAnimator.SetBool("Grounded", mlpCharacter.bodyController.grounded);

            var jump = mlpCharacter.input.GetButtonDown(MLPAction.JUMP);

            
             // Turn since enable as a fraction of a full circle, plus the starting motion time; 90
             // degrees adds 0.25. At rate 60 the Lerp factor reaches 1 at 60 fps, so the value
             // snaps to the target.
             float sAngle = Vector3.SignedAngle(transform.forward, startRotation, transform.up);
            sAngle = (sAngle / 360f) + slideMotionTimeOffset;
            float mTime = mlpCharacter.bodyController.characterModel.animator.GetFloat("TurnBrakeMotionTime");
            mlpCharacter.bodyController.characterModel.animator.SetFloat("TurnBrakeMotionTime", Mathf.Lerp(mTime, sAngle, 60f * Time.deltaTime));

            // Exactly one of gallop or rollers plays each frame, pitched by full velocity
            // magnitude, and the other is stopped.
            if (!b1)
            {
                mlpCharacter.characterVSFX.sfx.gallop.Play(body.velocity.magnitude);
                mlpCharacter.characterVSFX.sfx.rollers.Stop();
            }
            else
            {
                mlpCharacter.characterVSFX.sfx.gallop.Stop();
                mlpCharacter.characterVSFX.sfx.rollers.Play(body.velocity.magnitude);

            }
            // Step effects run above 1 unit per second. The IsPlaying check keeps them from
            // restarting every frame.
            if (1 < body.velocity.magnitude)
            {
                if (!mlpCharacter.characterVSFX.stepsFX.IsPlaying())
                {
                    mlpCharacter.characterVSFX.stepsFX.Play();
                }
            }
            else
            {
                mlpCharacter.characterVSFX.stepsFX.Stop();
            }
            // The jump is checked last, so this frame's animator values are already written before
            // onJump runs.
            if (jump)
            {
                onJump();
            }
        }
        private void FixedUpdate()
        {
            MLPCharacter mlpCharacter = GetCharacter();

            if (mlpCharacter.bodyController.grounded)
            {
                // Idle needs exactly zero input and speed at or below minSpeedToIdling. Each
                // hand-off returns early, so no force is applied on the step that leaves this
                // state.
                if ((minSpeedToIdling >= mlpCharacter.bodyController.body.velocity.magnitude)
                    && (0 == mlpCharacter.inputDirection.magnitude))
                {
                    idleBool = true;
                    onIdle();
                    return;
                }
                Vector3 transfForward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
                Vector3 inputOnGround = Vector3.ProjectOnPlane(mlpCharacter.inputDirection, Vector3.up);
                float angleBetweenOnGround = Vector3.Angle(transfForward, inputOnGround);

                // Vector3.Angle gives 0 when the input is zero, so no input never reaches brake or
                // steer here. A turn of angleToBrake or more becomes a brake above minSpeedToBrake
                // and otherwise a possible steer.
                if (currentConfiguration.angleToBrake <= angleBetweenOnGround)
                { //Brake or steering
                    if (currentConfiguration.minSpeedToBrake < mlpCharacter.bodyController.body.velocity.magnitude)
                    { // Brake
                        onBrake();
                        return;
                    }
                    else
                    {
                        // Below 1 rad/s of angular speed the character hands off to steering. A
                        // body already turning faster keeps walking so the turn carries on.
                        if (1 > mlpCharacter.bodyController.body.angularVelocity.magnitude)
                        { // Roughly straight
                            onSteering();
                            return;
                        }
                        Accelerate();
                        Rotate();
                        return;
                    }
                }

                Accelerate();
                Rotate();
                return;
            }
            // Any non-grounded step hands off to falling.
            onFalling();
        }

        /// <summary>
        /// Finds a target speed from input strength and facing and snaps it to gait speeds. It then
        /// takes the larger of accelerating toward that target or decelerating from the current
        /// speed, and updates the brake lock. Last, it applies exactly the force that gives the
        /// chosen surface velocity in one physics step.
        /// </summary>
        private void Accelerate()
        {
            MLPCharacter mlpCharacter = GetCharacter();
            Animator characterAnim = mlpCharacter.bodyController.characterModel.animator;
            Rigidbody characterBody = mlpCharacter.bodyController.body;

            float currentMaxSpeed = currentConfiguration.maxSpeed * speedMultiplier;


            // On a platform tagged NotRunnable the cap is walkSpeed, and speedMultiplier is
            // ignored.
            if (null != mlpCharacter.bodyController.currentPlatform)
            {
                if (mlpCharacter.bodyController.currentPlatform.CompareTag("NotRunnable"))
                {
                    currentMaxSpeed = currentConfiguration.walkSpeed;
                }
                else
                {
                    currentMaxSpeed = currentConfiguration.maxSpeed * speedMultiplier;
                }

            }

            float forceDirectionModifier = currentConfiguration.inputDirectionCurve.Evaluate(mlpCharacter.inputDirection.magnitude);
            // Zero curve output or an active brake lock selects deceleration; otherwise
            // walkingDeceleration is used. This local shadows the field of the same name.
            float currentDeceleration = 0 == forceDirectionModifier || brakeLocked ? currentConfiguration.deceleration : currentConfiguration.walkingDeceleration;

            // The field moves toward the chosen value by DK times fixedDeltaTime of the gap each
            // step. For example, DK 5, dt 0.02, field 10 and target 4 give a drop of 0.6, to 9.4.
            float decelerationDiff = this.currentDeceleration - currentDeceleration;
            float newDeceleration = currentConfiguration.DK * decelerationDiff * Time.fixedDeltaTime;

            this.currentDeceleration -= newDeceleration;

            // Normalizing before scaling makes the vector's length equal the curve output, or 0
            // for zero input.
            Vector3 localInputDirection = forceDirectionModifier * Vector3.ProjectOnPlane(mlpCharacter.inputDirection, mlpCharacter.bodyController.normal).normalized;
            Vector3 prjTransformForward = Vector3.ProjectOnPlane(mlpCharacter.transform.forward, mlpCharacter.bodyController.normal).normalized;

            float acceleration = currentConfiguration.acceleration * localInputDirection.magnitude;
            // Facing factor: 1 when the input matches facing, 0.5 at a right angle, 0 when
            // opposite.
            float a = (1 + Vector3.Dot(localInputDirection, prjTransformForward)) / 2f;
            // Interpolates between minSpeed and the cap by input strength. For example, minSpeed
            // 1, cap 5 and strength 0.5 give 3. Facing the input, the band check then snaps 3 to
            // 2.4.
            float targetSpeedAux = (0 < localInputDirection.magnitude) ? (currentMaxSpeed - currentConfiguration.minSpeed) * localInputDirection.magnitude + currentConfiguration.minSpeed : 0;
            targetSpeed = a * targetSpeedAux;


            // Speeds inside the three bands snap to fixed gait values; the trot band snaps up to
            // 1.44 and the others snap down. Values below 0.48, from 1.44 to 2.4, and at or above
            // 4.08 pass through unchanged.
            if (0.96f > targetSpeed && targetSpeed >= 0.48f)
            {
                //walk
                targetSpeed = 0.48f;
            }
            else if (1.44f > targetSpeed && targetSpeed >= 0.96f)
            {
                //trot
                targetSpeed = 1.44f;
            }
            else if (4.08f > targetSpeed && targetSpeed >= 2.4f)
            {
                //medium run
                targetSpeed = 2.4f;
            }


            float currentSpeed = Vector3.ProjectOnPlane(characterBody.velocity, mlpCharacter.bodyController.normal).magnitude;
            // Acceleration stops at targetSpeed and deceleration stops at 0. Taking the larger of
            // the two means the body never slows faster than currentDeceleration. For example,
            // current 3, target 2.4, deceleration 9.4 and dt 0.02 give 2.4 and 2.81, so 2.81 is
            // used.
            float acceleratedSpeed = Mathf.Min(currentSpeed + (acceleration * Time.fixedDeltaTime), targetSpeed);
            float deceleratedSpeed = Mathf.Max(currentSpeed - (this.currentDeceleration * Time.fixedDeltaTime), 0);

            float newSpeed = Mathf.Max(acceleratedSpeed, deceleratedSpeed);

            //Brake stop breaking
            if (brakeLocked)
            {
                brakeLockTimer += Time.fixedDeltaTime;

                if (brakeLockTimer >= currentConfiguration.brakeLockCooldown)
                {
                    brakeLockTimer = currentConfiguration.brakeLockCooldown;
                    brakeLocked = false;
                }
                else if (Mathf.Abs(signedAngle) > 30)
                {
                    brakeLockTimer = currentConfiguration.brakeLockCooldown;
                    brakeLocked = false;
                }
                else
                {
                    newSpeed = deceleratedSpeed;
                }
            }

            // Deceleration winning with a near-zero target counts as stopping. Above
            // brakeSpeedThreshold this is a hard brake that triggers Brake, skids and sets the
            // lock. Otherwise, with exactly zero input, WalkBrake fires once.
            if (newSpeed == deceleratedSpeed && targetSpeed < 0.01f)
            {
                if (!brakeLocked)
                {
                    if (currentConfiguration.brakeSpeedThreshold < currentSpeed)
                    {
                        characterAnim.SetTrigger("Brake");
                        mlpCharacter.characterVSFX.sfx.PlaySkid();
                        mlpCharacter.characterVSFX.sfx.PlaySkid();
                        brakeLocked = true;
                        brakeLockTimer = 0;
                        if (mlpCharacter.builtinProps)
                        {
                            if (mlpCharacter.builtinProps.IsRollersEnabled())
                            {
                                mlpCharacter.characterVSFX.rollersBrakeParticles.Play();
                            }
                        }

                    }
                    else if (!walkBrake && 0 == mlpCharacter.inputDirection.magnitude)
                    {
                        characterAnim.SetTrigger("WalkBrake");
                        walkBrake = true;
                    }
                }
                characterAnim.SetBool("Braking", true);
            }
            else
            {
                characterAnim.SetBool("Braking", false);
                characterAnim.SetBool("WalkBrake", false);
                walkBrake = false;
            }

            // Keeps the velocity component along the surface normal and replaces the in-surface
            // part with newSpeed. The direction is the facing, or the input itself when it is
            // within 10 degrees of the facing.
            Vector3 verticalSpeed = Vector3.Project(characterBody.velocity, mlpCharacter.bodyController.normal);
            Vector3 targetDirection = prjTransformForward;
            float angleBetween = Vector3.Angle(prjTransformForward, localInputDirection);
            if (10 >= angleBetween && 0 < localInputDirection.magnitude)
            {
                targetDirection = localInputDirection.normalized;
            }
            Vector3 neededVelocity = verticalSpeed + (newSpeed * targetDirection) - characterBody.velocity;

            Vector3 neededVelocityOnSurface = Vector3.ProjectOnPlane(neededVelocity, mlpCharacter.bodyController.normal);


            // The in-surface velocity change times mass over fixedDeltaTime, applied in the
            // default force mode, changes velocity by exactly that amount in one step.
            Vector3 neededForce = characterBody.mass * neededVelocityOnSurface / Time.fixedDeltaTime;
            characterBody.AddForce(neededForce);
        }

        /// <summary>
        /// Sets yaw angular velocity directly. Its sign comes from the angle to the input, or to
        /// lastDirection with no input. Its size is angularVelocityCurve of how closely the facing
        /// already matches, times linearToAngularVelocity of the speed fraction, times
        /// maxAngularSpeed.
        /// </summary>
        private void Rotate()
        {
            MLPCharacter mlpCharacter = GetCharacter();
            Vector3 characterForwardOnGround = Vector3.ProjectOnPlane(mlpCharacter.transform.forward, Vector3.up);

            if (0 == mlpCharacter.inputDirection.magnitude)
            {
                signedAngle = Vector3.SignedAngle(characterForwardOnGround, mlpCharacter.lastDirection, Vector3.up);
            }
            else
            {
                signedAngle = Vector3.SignedAngle(characterForwardOnGround, mlpCharacter.inputDirection, Vector3.up);
            }

            if (!brakeLocked)
            {
                float signedAngleNormalized = signedAngle / 180;
                // 1 when already facing the target direction, 0 when facing opposite; 90 degrees
                // gives 0.5.
                float maxAngleClamped = 1.0f - Mathf.Abs(signedAngleNormalized);
                float angularDirection = Mathf.Sign(signedAngleNormalized) * currentConfiguration.angularVelocityCurve.Evaluate(maxAngleClamped);

                Vector3 velocityOnGround = Vector3.ProjectOnPlane(mlpCharacter.bodyController.body.velocity, Vector3.up);
                // Ground speed as a fraction of the scaled max speed, clamped to 0..1.
                float velocityDirectionNormalized = Mathf.Clamp01(velocityOnGround.magnitude / (currentConfiguration.maxSpeed * speedMultiplier));
                float angularSpeedModifier = currentConfiguration.linearToAngularVelocity.Evaluate(velocityDirectionNormalized);

                mlpCharacter.bodyController.body.angularVelocity = angularSpeedModifier * currentConfiguration.maxAngularSpeed * angularDirection * Vector3.up;
            }
            else
            {
                // Turning is held at zero and lastDirection follows the facing. With no input
                // after the lock ends, signedAngle then starts near zero.
                mlpCharacter.bodyController.body.angularVelocity = Vector3.zero;
                mlpCharacter.lastDirection = Vector3.ProjectOnPlane(mlpCharacter.transform.forward, Vector3.up).normalized;
            }
        }

        /// <summary>
        /// Empty defaults make invoking a delegate with no subscriber do nothing. A parent such as
        /// HerdingCrabsStates adds its transitions with +=.
        /// </summary>
        public System.Action onIdle = () => { };
        public System.Action onBrake = () => { };
        public System.Action onJump = () => { };
        public System.Action onSteering = () => { };
        public System.Action onFalling = () => { };
        public System.Action<System.Action> onWaitingTask = (a) => { };
        public System.Action<Transform, System.Action> onReposition = (a, b) => { };

        /// <summary>
        /// Takes effect on the next Accelerate and Rotate.
        /// </summary>
        public void ApplySpeedMultiplier(float spm)
        {
            speedMultiplier = spm;
        }
    }
}
