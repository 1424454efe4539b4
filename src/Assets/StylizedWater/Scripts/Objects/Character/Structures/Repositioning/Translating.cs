/*
 * Translating walks the character in a straight line from where it was enabled toward destination.
 * While grounded, FixedUpdate sets the body velocity along the start-to-destination line, steers
 * the yaw toward that line, and raises onEnd once the destination has been passed. Update feeds
 * the animator its locomotion values. While airborne nothing is driven, and OnDisable zeroes the
 * animator values.
 */
using UnityEngine;

namespace Character
{
    public class Translating : State
    {
        public float speed = 3f;
        public float acceleration = 1f;
        public float maxDistance = 0.05f;
        public float maxSpeed = 2f;
        public float maxAngularSpeed = 1f;
        public Vector3 destination;

        private Vector3 startPosition;
        private bool done;

        void OnEnable()
        {
            // Fixes the path direction; if destination equals this point, the path vector is zero
            // and the first grounded step ends the state.
            this.startPosition = this.transform.position;
            
            var animator = this.GetCharacter().bodyController.characterModel.animator;
        }

        void Update()
        {
            var character = this.GetCharacter();
            if(character.bodyController.grounded)
            {
                var animator = character.bodyController.characterModel.animator;
                var body = character.bodyController.body;

                animator.SetFloat("TargetSpeed", speed);
                animator.SetBool("Grounded", true);
                var horizontalVelocity = Vector3.ProjectOnPlane(character.bodyController.body.velocity, Vector3.up);
                animator.SetFloat("ForwardSpeed", horizontalVelocity.magnitude);

                //ROTATE
                var deltaAngularSpeed = body.angularVelocity.y * Mathf.Rad2Deg / 320f;
                var prevTurnRate = animator.GetFloat("TurnRate");
                var lerpT = 12;
                var turnRate = Mathf.Lerp(prevTurnRate, Mathf.Clamp(deltaAngularSpeed, -1.0f, 1.0f), lerpT * Time.deltaTime);
                // The previous value is written before the new one, so the animator sees both.
                animator.SetFloat("PrevTurnRate", prevTurnRate);
                animator.SetFloat("TurnRate", turnRate);
            }
        }

        void OnDisable()
        {
            var animator = this.GetCharacter().bodyController.characterModel.animator;
            animator.SetFloat("PrevTurnRate", 0);
            animator.SetFloat("TurnRate", 0);
            animator.SetFloat("ForwardSpeed", 0);
            animator.SetFloat("TargetSpeed", 0);
        }

        void FixedUpdate()
        {
            var character = this.GetCharacter();
            if(character.bodyController.grounded)
            {
                this.Accelerate();
                this.Rotate();

                // Path direction, from the enable-time start to destination.
                var finalDirection = this.destination - this.startPosition;
                var distance = this.destination - this.transform.position;

                // Stays positive until the destination is crossed along the path; start (0,0,0),
                // destination (2,0,0) and position x = 2.1 give a dot of -0.2, which ends the
                // state.
                var isGoingForward = 0 < Vector3.Dot(finalDirection, distance);
                if(!isGoingForward)
                {
                    this.onEnd();
                }
            }
        }

        /// <summary>
        /// Sets the tangential speed along the path on the ground plane. The target speed scales
        /// with 0.5 * (1 + cos) of the angle between facing and path: full when aligned, half at
        /// 90°, zero facing away. The speed rises by at most acceleration * fixedDeltaTime toward
        /// the target, or falls by at most that much when above it.
        /// </summary>
        void Accelerate()
        {
            var character = this.GetCharacter();
            var finalDirection = this.destination - this.startPosition;
            // Path direction laid onto the ground plane given by the body's normal.
            var forward = Vector3.ProjectOnPlane(finalDirection.normalized, character.bodyController.normal).normalized;
            var forwardSpeed = Vector3.ProjectOnPlane(character.transform.forward, character.bodyController.normal).normalized;

            var maxSpeed = acceleration * forward.magnitude;
            var desiredSpeed = 0.5f * (1 + Vector3.Dot(forward, forwardSpeed)) * speed * forward.magnitude;
            var prevSpeed = Vector3.ProjectOnPlane(character.bodyController.body.velocity, character.bodyController.normal).magnitude;
            // For example, speed 3, acceleration 1, dt 0.02, aligned and starting at rest:
            // increased is 0.02 and decreased is 0, so the new speed is 0.02.
            var increasedSpeed = Mathf.Min(prevSpeed + maxSpeed * Time.fixedDeltaTime, desiredSpeed);
            var decreasedSpeed = Mathf.Max(prevSpeed - acceleration * Time.fixedDeltaTime, 0);
            // Max of the two means a speed above the target bleeds off at the acceleration rate
            // instead of dropping to the target at once.
            var desiredAcceleration = Mathf.Max(increasedSpeed, decreasedSpeed);
            var projected = Vector3.Project(character.bodyController.body.velocity, character.bodyController.normal);
            // Keeps the component along the normal and replaces the tangential part with the path
            // direction, whatever way the body was moving.
            character.bodyController.body.velocity = projected + desiredAcceleration * forward.normalized;
        }

        /// <summary>
        /// Proportional steering toward the path: 180° off gives maxAngularSpeed, 90° off gives
        /// half of it.
        /// </summary>
        void Rotate()
        {
            var character = this.GetCharacter();
            var forward = Vector3.ProjectOnPlane(character.transform.forward, Vector3.up);
            var finalDirection = Vector3.ProjectOnPlane(this.destination - this.startPosition, Vector3.up);
            var deltaAngle = Vector3.SignedAngle(forward, finalDirection, Vector3.up) / 180f;
            character.bodyController.body.angularVelocity = this.maxAngularSpeed * deltaAngle * Vector3.up;
        }
    }
}
