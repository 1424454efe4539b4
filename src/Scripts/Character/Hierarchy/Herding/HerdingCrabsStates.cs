/*
 * Parent state for the herding game that wires its idling, walking, steering and braking children
 * together. Each child's on* delegate is subscribed to a method here that makes the matching child
 * current, so the children never refer to each other. The subscriptions are added in OnEnable and
 * removed pair for pair in OnDisable.
 */
using UnityEngine;

namespace Character {
    public class HerdingCrabsStates : State
    {
        public MLPCharacter character;

        public Idling idling;
        public Braking braking;
        public Walking walking;
        public Steering steering;
        public Waiting waiting;

        public virtual void OnEnable()
        {
            idling.onWalk += Walk;
            idling.onSteering += Steer;
            steering.onWalk += Walk;
            steering.onBrake += Brake;
            steering.onIdle += Idle;
            walking.onIdle += Idle;
            walking.onSteering += Steer;
            walking.onBrake += Brake;
            braking.onIdle += Idle;
            braking.onWalk += Walk;
            braking.onSteering += Steer;
        }

        /// <summary>
        /// Removes exactly the pairs added in OnEnable, so the children's delegates no longer reach
        /// this parent while it is disabled.
        /// </summary>
        public virtual void OnDisable()
        {
            idling.onWalk -= Walk;
            idling.onSteering -= Steer;
            steering.onWalk -= Walk;
            steering.onBrake -= Brake;
            steering.onIdle -= Idle;
            walking.onIdle -= Idle;
            walking.onSteering -= Steer;
            walking.onBrake -= Brake;
            braking.onIdle -= Idle;
            braking.onWalk -= Walk;
            braking.onSteering -= Steer;
        }

        public override MLPCharacter GetCharacter()
        {
            return character;
        }

        public override void Idle()
        {
            SetCurrrent(idling);
        }

        public override void Walk()
        {
            SetCurrrent(walking);
        }

        public void Brake()
        {
            SetCurrrent(braking);
        }

        private void Steer()
        {
            SetCurrrent(steering);
        }

        /// <summary>
        /// After a jump, control returns to walking instead of idling.
        /// </summary>
        public virtual void OnJumpingEnd()
        {
            SetCurrrent(walking);
        }
        
        /// <summary>
        /// The callback is stored on the waiting child before it becomes current, so it is in place
        /// when that child enables.
        /// </summary>
        public override void Wait(System.Action startTaskCallback)
        {
            waiting.waitingTask = startTaskCallback;
            SetCurrrent(waiting);
        }
    }
}
