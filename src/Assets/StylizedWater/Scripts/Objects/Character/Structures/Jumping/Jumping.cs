/*
 * Jumping is a parent state that runs takingOff and then flying as its children. Enabling it
 * activates takingOff; when the take-off timer ends it switches to flying, and when flying ends it
 * hides flying and raises its own onEnd. The child callbacks are added in OnEnable and removed in
 * OnDisable so they do not stack up across jumps. Flying's launch velocity comes from
 * ResetInitialVelocity or SetInitialVelocity.
 */
using Fenmetro;
using UnityEngine;
using UnityEngine.Events;

namespace Character
{
    public class Jumping : State
    {
        public float speed = 3f;
        public TakingOff takingOff;
        public Flying flying;
        public float jumpHeight;
        public System.Action onWalk = () => { };
        public System.Action onWait = () => { };
        public System.Action<Transform, System.Action> onReposition = (a, b) => { };

        void OnEnable()
        {
            this.GetCharacter().bodyController.characterModel.animator.SetBool("Sliding", false);
            // Activating takingOff runs its OnEnable at once and starts its timer before the
            // callbacks below are attached.
            this.SetCurrrent(this.takingOff);
            this.takingOff.onEnd += this.OnTakingOffEnd;
            this.flying.onEnd += this.OnFlyingEnd;

            var character = this.GetCharacter();
            character.characterVSFX.sfx.PlayJump();
        }

        void OnDisable()
        {
            this.takingOff.onEnd -= this.OnTakingOffEnd;
            this.flying.onEnd -= this.OnFlyingEnd;
        }

        void OnTakingOffEnd()
        {
            this.SetCurrrent(this.flying);
        }

        void OnFlyingEnd()
        {
            this.flying.gameObject.SetActive(false);
            this.onEnd();
        }

        public void ResetInitialVelocity()
        {
            var body = this.GetCharacter().bodyController.body;
            // Vertical launch speed for jumpHeight, sqrt(2gh); jumpHeight 1 with gravity -9.81
            // gives about 4.43 upward, and the current horizontal velocity is kept alongside it.
            var up = Vector3.up * Mathf.Sqrt(2 * -Physics.gravity.y * jumpHeight);
            var horizontalVelocity = Vector3.ProjectOnPlane(body.velocity, Vector3.up);
            this.flying.initialVelocity = horizontalVelocity + up;
        }

        public void SetInitialVelocity(Vector3 initialVelocity)
        {
            this.flying.initialVelocity = initialVelocity;
        }
    }
}
