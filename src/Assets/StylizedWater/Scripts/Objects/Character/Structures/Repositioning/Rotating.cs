/*
 * Rotating turns the character in place toward direction through CurveRotator, forcing the body
 * velocity to zero each physics step. It ends once facing within minAngle degrees. Update keeps
 * the animator's speeds at zero and eases TurnRate from the yaw rate.
 */
using UnityEngine;

namespace Character
{
    public class Rotating : State
    {
        public Vector3 direction;
        public float minAngle = 1f;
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
            animator.SetFloat("TargetSpeed", 0);
            animator.SetFloat("ForwardSpeed", 0);

            var deltaAngularSpeed = body.angularVelocity.y * Mathf.Rad2Deg / 320f;
            var prevTurnRate = animator.GetFloat("TurnRate");
            var lerpT = 15;
            var turnRate = Mathf.Lerp(prevTurnRate, Mathf.Clamp(deltaAngularSpeed, -1.0f, 1.0f), lerpT * Time.deltaTime);
            animator.SetFloat("TurnRate", turnRate);
        }


        void FixedUpdate()
        {
            var character = this.GetCharacter();
            var body = character.bodyController.body;
            this.rotator.Rotate(character.bodyController.body, this.direction);

            // Cleared after the rotator runs so that turning does not move the body.
            body.velocity = Vector3.zero;

            // Unsigned 3D angle in degrees between this state's transform forward and direction, 0
            // to 180.
            var angle = Vector3.Angle(this.transform.forward, this.direction);
            if(this.minAngle >= angle)
            {
                // Stores the facing actually reached so that the next state keeps this heading.
                character.lastDirection = Vector3.ProjectOnPlane(this.transform.forward, Vector3.up);
                // Raised on every physics step while within minAngle, until the parent switches
                // away.
                this.onEnd();
            }
        }
    }
}
