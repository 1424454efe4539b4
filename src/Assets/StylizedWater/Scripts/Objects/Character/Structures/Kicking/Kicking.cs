/*
 * Kicking performs a kick at destination. When enabled it aims kickStartRotating at
 * -destination.forward, moves the spine collider to the "NoWallsInteraction" layer and zeroes the
 * body velocity. Update slides the character horizontally from its start toward destination over
 * translationTime. When the rotation state reports the kick, it switches to walkTiming, invokes
 * onKick and vibrates; walkTiming's end raises onEnd. OnDisable puts the collider's layer back and
 * unsubscribes.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Fenmetro;

namespace Character
{
    public class Kicking : State
    {
        public System.Action onIdle = () => { };
        /// <summary>
        /// Unlike the other actions it has no default, so it must be assigned before OnKick runs.
        /// </summary>
        public System.Action onKick;
        public KickStartRotating kickStartRotating;
        public Timing walkTiming;
        public Transform destination;
        public float translationTime = 0.4f;

        private float startTranslatingTime;
        private Vector3 startPosition;
        private int originalLayeer;

        void OnEnable()
        {
            var character = this.GetCharacter();
            var animator = character.bodyController.characterModel.animator;
            animator.SetBool("Sliding", false);

            this.kickStartRotating.onEnd += this.OnKick;
            this.walkTiming.onEnd += this.OnKickingDone;

            this.kickStartRotating.direction = -destination.forward;
            this.SetCurrrent(this.kickStartRotating);

            // Saved before it is overwritten so that OnDisable can put the collider back on its
            // layer.
            this.originalLayeer = character.bodyController.spineCollider.layer;
            character.bodyController.spineCollider.SetLayerRecursively(LayerMask.NameToLayer("NoWallsInteraction"));

            this.startTranslatingTime = Time.time;
            // The start is taken from this state's own transform, while Update moves the
            // character's transform.
            this.startPosition = this.transform.position;

            character.bodyController.body.velocity = Vector3.zero;
            animator.SetFloat("TargetSpeed", 0);
            animator.SetFloat("ForwardSpeed", 0);
        }

        void OnDisable()
        {
            this.kickStartRotating.onEnd -= this.OnKick;
            this.walkTiming.onEnd -= this.OnKickingDone;
            var character = this.GetCharacter();
            character.bodyController.spineCollider.SetLayerRecursively(this.originalLayeer);

        }

        void OnTranslatingDone()
        {
            this.kickStartRotating.direction = -destination.forward;
            this.SetCurrrent(this.kickStartRotating);
        }

        void Update()
        {
            var deltaTranslate = Time.time - this.startTranslatingTime;
            // Vertical offset is dropped, so the character keeps the start height while sliding.
            var direction = Vector3.ProjectOnPlane(destination.position - this.startPosition, Vector3.up);
            // With translationTime 0.4, at 0.2 s the step is 0.5, halfway there; after 0.4 s it
            // clamps at 1 and stays over destination.
            var newStep = Mathf.Clamp01(deltaTranslate / this.translationTime);
            this.GetCharacter().transform.position = this.startPosition + newStep * direction;
        }

        private void OnKick()
        {
            this.SetCurrrent(this.walkTiming);
            this.onKick();
            // The arguments are passed as they stand to the system's vibration handler.
            NonPersistentSingleton<BaseSystem>.Get().vibrationHandler.Vibrate(0, 0.1f, 0, VibrationType.kick);
        }

        private void OnKickingDone()
        {
            this.onEnd();
        }
    }
}
