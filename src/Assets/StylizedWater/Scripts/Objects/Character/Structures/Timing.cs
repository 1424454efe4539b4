/*
 * Timing raises onEnd once delay seconds have passed since it was enabled, and meanwhile keeps
 * easing the animator's TurnRate from the yaw rate. Subclasses that override OnEnable call the
 * base to start the timer.
 */
using UnityEngine;

namespace Character
{
    public class Timing : State
    {
        public float delay = 0.1666666f; //10 frames
        private float startTime;

        protected virtual void OnEnable()
        {
            this.startTime = Time.time;
        }

        protected virtual void Update()
        {
            // Keeps firing every frame after the delay until deactivated, and the turn update
            // still runs in the frame it fires.
            if(this.delay <= (Time.time - this.startTime))
            {
                this.onEnd();
            }

            var character = this.GetCharacter();
            var body = character.bodyController.body;
            var animator = character.bodyController.characterModel.animator;

            var deltaAngularSpeed = body.angularVelocity.y * Mathf.Rad2Deg / 320f;
            var prevTurnRate = animator.GetFloat("TurnRate");
            var lerpT = 15;
            var turnRate = Mathf.Lerp(prevTurnRate, Mathf.Clamp(deltaAngularSpeed, -1.0f, 1.0f), lerpT * Time.deltaTime);
            animator.SetFloat("TurnRate", turnRate);
        }
    }
}
