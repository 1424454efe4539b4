/*
 * Turns an input direction into a steered yaw and a planar velocity, one fixed step at a time.
 * SetDirection stores the latest input, and each FixedUpdate runs Rotation and then Position, in
 * that order. Rotation ramps a turning speed toward the remaining angle, or makes an instant pivot
 * for sharp reversals, and accumulates the yaw in rotationInterpTarget. Position picks a target
 * speed from the stick strength and the turn angle. It handles a timed brake lock when input drops
 * at high speed, and it eases the velocity field toward forward × speed, using a low friction
 * while sliding. The results live in public fields and are not written to the Rigidbody here.
 */
using UnityEngine;

public class MovementDirector : MonoBehaviour
{
	public float rotationBaseAccel = 1f;
	public float rotationBaseMaxSpeed = 320f;
	public float rotationBaseSpeedRunning = 160f;

	public float rotationBaseSpeedRangeOffset = 2.4f;
	public float rotationBaseSpeedRangeScale = 1f;
	public float rotationSpeedTargetMultiplier = 5f;
	public float rotationOffsetLerpSpeed = 8f;

	public float kineticFrictionTresholdExit = 1f;
	public float kineticFrictionTresholdEnter = 1.8f;
	public float min180Speed = 1.2f;

	/// <summary>
	/// The latest input, whose magnitude is the stick strength. It is zero when there is no input.
	/// </summary>
	private Vector3 direction;

	public float rotationRate;
	public Quaternion rotationInterpTarget = Quaternion.Euler(Vector3.zero);
	public Quaternion rotationInterpPrev = Quaternion.Euler(Vector3.zero);

	private float rotationSpeedTarget;
	public float rotationSpeed;
	public float rotAngleDistance;
	public float rotationNewMaxSpeed;
	public float deltaAngleTest;

	public float rotationOffset;

	public Vector3 moveDir;
	public bool playerInput = false;
	public float animatorForwardSpeed;

	public Vector3 slideStartingRotation;
	public bool sliding;

	public bool slideTrigger;

	public float baseSpeed = 2.4f;
	public float baseSpeedRunning = 4.8f;
	public float minSpeed = 0.24f;
	public float finalBaseSpeed = 2.5f;

	public float baseAccel = 5f;
	public float baseDeAccel = 10f;

	public float baseStaticFriction = 0.3f;
	public float baseKineticFriction = 0.1f;

	public float animatorForwardSpeedMultiplier = 1f;

	public float turn180threshold = 140;
	public bool brakeLocked = false;
	/// <summary>
	/// Set when a brake lock expires and cleared whenever input returns. A character that keeps
	/// coasting after an unlock can't lock again until the stick is moved.
	/// </summary>
	bool doNotBrakeLock = false;
	float brakeLockCooldownTimer = 0;
	public float brakeLockCooldown = 0.33333334f;
	public bool brakeLockTrigger = false;
	/// <summary>
	/// Counts consecutive fixed steps with no input. A brake lock can fire only on the third such
	/// step.
	/// </summary>
	private int inputNeutralTickDuration = 0;

	public float minAccelerationAngle = 60;

	public float speed;
	public Vector3 velocity;
	public float targetSpeed;
	public bool running = false;
	public float jumpForce = 1f;
	public float fallRateAnimatorMultiplier;

	public Rigidbody body;

	//=== Public Interface ======================================

	//Gets the direction from the MovementManager
	public void SetDirection(Vector3 direction)
	{
		this.direction = direction;
	}

	/// <summary>
	/// Rotation must run first, because Position reads the rotAngleDistance it computes for this
	/// step.
	/// </summary>
	private void FixedUpdate()
	{
		Rotation();
		Position();
	}

    public float CalculateAnimateFallRate()
    {
		// Maps the vertical velocity from +jumpForce to −jumpForce onto 0 to 1, then scales it by
		// the multiplier. For example, with jumpForce 1 and a multiplier of 1, vy = 0 gives 0.5
		// and vy = −1 gives 1.
		return fallRateAnimatorMultiplier * -(body.velocity.y - jumpForce) / (jumpForce * 2);
    }

	//Method rotating character to field direction. 
    private void Rotation()
    {
		// Keeps the yaw from the last step so rotationRate can measure how far this step turned.
		rotationInterpPrev = rotationInterpTarget;

		// With no input or during a brake lock, moveDir keeps its last value, so the character
		// still finishes turning toward the last direction it was given.
		if (direction.magnitude > 0 && !brakeLocked)
		{
			moveDir = direction;
			playerInput = true;
		}
        else
        {
			playerInput = false;
        }

		deltaAngleTest = Vector3.Angle(transform.forward, moveDir);


		float SlideRotFac;

		if (sliding)
        {
			SlideRotFac = 2f / 1.5f;

			rotationNewMaxSpeed = 420;
		}
        else
        {
			SlideRotFac = 1;

            // New Way
            rotationNewMaxSpeed = Mathf.Clamp(rotationBaseMaxSpeed * SlideRotFac - Mathf.Clamp01((body.velocity.magnitude - rotationBaseSpeedRangeOffset) / 2.4f) * rotationBaseSpeedRangeScale, rotationBaseSpeedRunning, rotationBaseMaxSpeed);
        }

        // New Way
        rotationNewMaxSpeed = Mathf.Clamp(rotationBaseMaxSpeed * 1f - Mathf.Clamp01((body.velocity.magnitude - rotationBaseSpeedRangeOffset) / 2.4f) * rotationBaseSpeedRangeScale, rotationBaseSpeedRunning, rotationBaseMaxSpeed);


        // Find the direction to rotate in
        rotAngleDistance = Vector3.SignedAngle(transform.forward, moveDir, Vector3.up);

		// Positive angles mean a right turn. For example, a 30° gap when not sliding gives 30 × 5
		// × 1 × 1.5 = 225°/s, or 300°/s while sliding. The result is capped by
		// rotationNewMaxSpeed, which stays between 319 and 320 with the default values.
		rotationSpeedTarget = Mathf.Clamp(rotAngleDistance * rotationSpeedTargetMultiplier * SlideRotFac * 1.5f, -rotationNewMaxSpeed, rotationNewMaxSpeed);

        // Increases or decreases rotation speeds gradually up to target speed
        if (rotationSpeed > rotationSpeedTarget)
        {
            // If the character is still turning one way but the target now lies the other way, the
            // speed snaps to zero instead of ramping down one unit per step.
            if (rotationSpeed > 0 && rotAngleDistance < 0)
            {
                rotationSpeed = 0;
            }
            else
            {
				rotationSpeed -= rotationBaseAccel;
                if (rotationSpeed < rotationSpeedTarget)
                {
                    rotationSpeed = rotationSpeedTarget;
                }
            }
        }
        else if (rotationSpeed < rotationSpeedTarget)
        {
            if (rotationSpeed < 0 && rotAngleDistance > 0)
            {
                rotationSpeed = 0;
            }
            else
            {
				rotationSpeed += rotationBaseAccel;
                if (rotationSpeed > rotationSpeedTarget)
                {
                    rotationSpeed = rotationSpeedTarget;
                }
            }
        }

        // Step rotation by turnspeed increase
        // base circle pivot turn

        if (Mathf.Abs(rotAngleDistance) > turn180threshold && moveDir.magnitude > 0.9f // Attempt at braking then turning
			&& (transform.forward * speed - velocity).magnitude <= kineticFrictionTresholdEnter && min180Speed < speed && min180Speed < velocity.magnitude)
        {
			// Turn fast!
			rotationOffset = rotAngleDistance;
			// A sharp reversal while moving steadily above min180Speed is handled as a pivot. The
			// speed is zeroed, the yaw is left unchanged this step, and the full angle goes into
			// rotationOffset, which Position uses to rotate the velocity direction.
			rotationInterpTarget = Quaternion.Euler(0.0f, rotationInterpTarget.eulerAngles.y, 0.0f);
			speed = 0;
			rotationSpeed = rotAngleDistance * 4;
        }
        else
        {
			// Outside a pivot, the offset decays toward zero by a factor of 8 × dt per step while
			// the yaw advances by rotationSpeed × dt.
			rotationOffset = Mathf.Lerp(rotationOffset, 0, rotationOffsetLerpSpeed * Time.fixedDeltaTime);

			rotationInterpTarget = Quaternion.Euler(0.0f, rotationInterpTarget.eulerAngles.y + (rotationSpeed * Time.fixedDeltaTime), 0.0f);
		}




		// The degrees turned this step × 0.002875 / dt, made negative for left turns. For example,
		// a steady 225°/s gives about 0.65.
		rotationRate = Quaternion.Angle(rotationInterpTarget, rotationInterpPrev) * 0.002875f / Time.fixedDeltaTime;
		if (Mathf.DeltaAngle(rotationInterpPrev.eulerAngles.y, rotationInterpTarget.eulerAngles.y) < 0) // Left or Right Rotation
			rotationRate = -rotationRate;
	}


    private void Position()
    {
        // Calculate acceleration towards target speed
        if (direction.magnitude == 0 || brakeLocked)
        {
            targetSpeed = 0;
            // The lock triggers only above speed 3, after two neutral steps, and only when no lock
            // is active or recently expired. It zeroes the target speed for brakeLockCooldown
            // seconds.
            if (speed > 3 && !brakeLocked && !doNotBrakeLock && inputNeutralTickDuration > 1)
            {
                brakeLockTrigger = true;
				brakeLocked = true;
				doNotBrakeLock = false;
                brakeLockCooldownTimer = brakeLockCooldown;
			}
            
            inputNeutralTickDuration++;
        }
        else if (running)
        {
            inputNeutralTickDuration = 0;
			doNotBrakeLock = false;
			targetSpeed = baseSpeedRunning;
		}
        else
        {
            inputNeutralTickDuration = 0;
			doNotBrakeLock = false; // after unlock, requires progressing to neutral to allow relock

			targetSpeed = Mathf.Max(direction.magnitude * finalBaseSpeed, minSpeed);

			// The walking speed is snapped into bands. A stick strength of 0.3 gives 0.75, which
			// becomes 0.48. A strength of 0.5 gives 1.25, which becomes 1.44. Values below 0.48,
			// down to the 0.24 floor, are left as they are.
			if (targetSpeed < 0.96f && targetSpeed >= 0.48f)
            {
				targetSpeed = 0.48f;
			} else if (targetSpeed < 1.44f && targetSpeed >= 0.96f)
            {
				targetSpeed = 1.44f;
			}




        }

        float ir90 = 45;
        float rr90 = 180 - ir90;
        float ar = Mathf.Abs(rotAngleDistance);

        // The speed cap shrinks as the turn angle grows past 45°. At 54° the result is (54 − 45) /
        // 90 = 0.1, so approach is 0.9. From minAccelerationAngle (60° by default) and above,
        // approach is forced to 0.
        float apr_c = Mathf.Clamp((ar - ir90)/(rr90/1.5f), 0, 0.9f);
        float approach = 1f - apr_c;


        // Stop if rotating behind
        if (minAccelerationAngle <= ar)
        {
            approach = 0;
        }


        // Whatever branch chose it, the target never exceeds finalBaseSpeed × approach.
        targetSpeed = Mathf.Clamp(targetSpeed, 0, finalBaseSpeed * approach);

        if (direction.magnitude == 0 || brakeLocked)
        {
			// use deaccel
			speed = Mathf.Max(speed - (baseDeAccel * Time.fixedDeltaTime), targetSpeed);
        }
        else if (speed > targetSpeed) // Slow down
        {
			speed = Mathf.Max(speed - (baseAccel * Time.fixedDeltaTime), targetSpeed); // deccelerate
        }
        else if (speed < targetSpeed)
        {
			speed = Mathf.Min(speed + (baseAccel * Time.fixedDeltaTime), targetSpeed); // accelerate
        }



        // Brake lock management
        if (brakeLocked)
        {
			// When this countdown reaches zero, the lock is released and doNotBrakeLock is set.
			brakeLockCooldownTimer -= Time.fixedDeltaTime;
            if (brakeLockCooldownTimer <= 0)
            {
				brakeLocked = false;
                doNotBrakeLock = true;
            }
        }

        // During a pivot, rotationOffset turns the velocity toward the new heading before the
        // body's forward direction has caught up.
        Vector3 targetVelocity = (Quaternion.Euler(0, rotationOffset, 0) * transform.forward * speed);

        Vector3 veldiff = targetVelocity - velocity;

        // Hysteresis: sliding starts when the velocity gap exceeds 1.8 and ends only when it drops
        // below 1.0, so values in between keep the current state. slideTrigger is raised only on
        // entry.
        if (veldiff.magnitude > kineticFrictionTresholdEnter && !sliding)
        {
            // enable slide Peel step
            if (!sliding)
            {
                slideTrigger = true;
            }
            sliding = true;
        } else if (veldiff.magnitude < kineticFrictionTresholdExit && sliding)
        {
            sliding = false;
        }

        animatorForwardSpeed = playerInput ? Mathf.Max(veldiff.magnitude, speed) : speed; // Animation pacing to ease in/out (walk rate)

        // Above 4.08 the animation speeds up in proportion to the real body speed. For example, a
        // body moving at 6.12 gives 1 + 0.5 = 1.5.
        float af = (animatorForwardSpeed > 4.08f && !brakeLocked ? (body.velocity.magnitude - 4.08f) / 4.08f : 0);
        animatorForwardSpeedMultiplier = 1 + af;

        // The velocity closes a fraction of the gap each step, 0.3 × dt when gripping or 0.1 × dt
        // when sliding, so a slide takes about three times as long to recover.
        float friction = sliding ? baseKineticFriction : baseStaticFriction;
        velocity = velocity + veldiff * friction * Time.fixedDeltaTime;
    }
}
