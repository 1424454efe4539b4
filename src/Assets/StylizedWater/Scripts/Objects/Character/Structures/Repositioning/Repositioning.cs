/*
 * Repositioning moves the character to destination in two steps. translating walks to
 * destination.position; when it ends, rotating turns toward destination.forward; when that ends,
 * onRepositionDone is invoked. The child callbacks are attached once in Start and removed in
 * OnDestroy, so they stay in place across enable and disable cycles.
 */
using UnityEngine;

namespace Character
{
    public class Repositioning : State
    {
        public Translating translating;
        public Rotating rotating;
        public Transform destination;
        public System.Action onRepositionDone;
        public System.Action<System.Action> onWaitingTask = (a) => { };

        void Start()
        {
            this.translating.onEnd += this.OnTranslatingDone;
            this.rotating.onEnd += this.OnRotatingDone;
        }

        void OnDestroy()
        {
            // Unity's == null is true for destroyed objects, so unsubscribing is skipped for a
            // child that is already gone.
            if(null != this.translating)
            {
                this.translating.onEnd -= this.OnTranslatingDone;
            }

            if(null != this.rotating)
            {
                this.rotating.onEnd -= this.OnRotatingDone;
            }
        }

        void OnEnable()
        {
            var animator = this.GetCharacter().bodyController.characterModel.animator;
            animator.SetBool("Sliding", false);
            animator.SetBool("Jumping", false);

            // The position is read at enable, so moving destination afterwards does not change
            // this walk.
            this.translating.destination = this.destination.position;
            this.SetCurrrent(this.translating);
        }

        void OnTranslatingDone()
        {
            this.rotating.direction = this.destination.forward;
            this.SetCurrrent(this.rotating);
        }

        void OnRotatingDone()
        {
            // Has no default, so the caller must set it before the sequence completes.
            this.onRepositionDone();
        }
    }
}
