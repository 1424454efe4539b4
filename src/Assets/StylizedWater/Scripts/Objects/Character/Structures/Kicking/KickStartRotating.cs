/*
 * KickStartRotating turns the character toward direction before a kick and finishes when the model
 * raises its "OnKick" animation event. OnEnable gives the animator the signed turn angle, fires
 * "Kick", plays the kick sound, stops the body and registers the event. FixedUpdate interpolates
 * the transform rotation from the enable-time rotation to LookRotation(direction) over
 * maxRotationTime and keeps lastDirection flat on direction. OnDisable unregisters the event and
 * zeroes the animator's speed and turn values.
 */
using Fenmetro;
using UnityEngine;

namespace Character
{
    public class KickStartRotating : State
    {
        public Vector3 direction;
        public float maxRotationTime = 0.5f;
        private float angularSpeed;
        private Quaternion startRotation;
        private float startTime;

        void OnEnable()
        {
            MLPCharacter character = this.GetCharacter();
            var animator = character.bodyController.characterModel.animator;
            // Signed degrees about up; for example, facing +Z with direction +X gives +90.
            var angle = Vector3.SignedAngle(Vector3.ProjectOnPlane(character.transform.forward, Vector3.up), this.direction, Vector3.up);
            animator.SetFloat("KickStartRotate", angle);
            animator.SetTrigger("Kick");
            (this.parent.parent as ExplorationStates).character.characterVSFX.sfx.PlayKick();
            animator.SetFloat("TargetSpeed", 0);
            animator.SetFloat("ForwardSpeed", 0);

            // Scales maxRotationTime by the fraction of a half turn, so a 90° turn with 0.5 gives
            // 0.25 s; angularSpeed is the angle in radians over that time.
            var step = Vector3.Angle(character.transform.forward, this.direction) * this.maxRotationTime / 180f;
            this.angularSpeed = Mathf.Deg2Rad * angle / step;

            var body = character.bodyController.body;
            body.velocity = Vector3.zero;
            body.angularVelocity = Vector3.zero;
            character.bodyController.characterModel.RegisterEvent("OnKick", this.OnKick);

            // Start time and rotation are fixed here so that FixedUpdate interpolates from a
            // stable origin.
            this.startTime = UnityEngine.Time.time;
            this.startRotation = character.transform.rotation;
        }

        void OnDisable()
        {
            var character = this.GetCharacter();
            character.bodyController.characterModel.UnregisterEvent("OnKick", this.OnKick);
            var animator = character.bodyController.characterModel.animator;
            animator.SetFloat("PrevTurnRate", 0);
            animator.SetFloat("TurnRate", 0);
            animator.SetFloat("ForwardSpeed", 0);
            animator.SetFloat("TargetSpeed", 0);
        }

        void FixedUpdate()
        {
            var character = this.GetCharacter();

            // Normalised elapsed time in [0, 1]; the turn always takes maxRotationTime and then
            // holds at the target.
            var deltaTime = Mathf.Clamp01((UnityEngine.Time.time - this.startTime) / this.maxRotationTime);

            var nextRotation = Quaternion.LookRotation(this.direction, Vector3.up);
            // Interpolates from the saved start rather than the current rotation, so the result
            // depends only on elapsed time.
            character.transform.rotation = Quaternion.Lerp(this.startRotation, nextRotation, deltaTime);

            character.lastDirection = Vector3.ProjectOnPlane(this.direction, Vector3.up).normalized;
        }

        void OnKick()
        {
            // In Kicking this is wired to OnKick, which switches to walkTiming.
            this.onEnd();
        }
    }
}
