/*
 * Parent state machine for free movement. It owns the child states and routes their transition
 * events to methods that make one child current. OnEnable subscribes every child event and
 * OnDisable removes the same set. The public entry points let other systems force a kick, wait,
 * cast, reposition or jump. Several of them also preset walking's deceleration to its configured
 * maximum when leaving the ground or jumping.
 */
using Fenmetro;
using System;
using UnityEngine;

namespace Character
{
    public class ExplorationStates : State
    {
        public MLPCharacter character;
        public Idling idling;
        public Braking braking;
        public Walking walking;
        public Steering steering;
        public Falling falling;
        public Repositioning repositioning;
        public Jumping jumping;
        public Waiting waiting;
        public Kicking kicking;
        public JumpGuided jumpGuided;
        public Alicorning alicorning;

        /// <summary>
        /// Every subscription here must have a matching removal in OnDisable; otherwise each
        /// re-enable adds another handler and a transition would run twice.
        /// </summary>
        public virtual void OnEnable()
        {
            idling.onWalk += Walk;
            idling.onFall += Fall;
            idling.onJump += OnJump;
            idling.onSteering += Steer;
            steering.onWalk += Walk;
            steering.onBrake += Brake;
            steering.onIdle += Idle;
            steering.onFall += Fall;
            steering.onJump += OnJump;
            walking.onIdle += Idle;
            walking.onFalling += Fall;
            walking.onSteering += Steer;
            walking.onBrake += Brake;
            walking.onJump += OnJump;
            falling.onEnd += Walk;
            falling.onJump += OnJump;
            braking.onIdle += Idle;
            braking.onWalk += Walk;
            braking.onSteering += Steer;
            braking.onFall += Fall;
            braking.onJump += OnJump;
            jumping.onEnd += OnJumpingEnd;
            kicking.onIdle += Idle;
            jumpGuided.onWalk += Walk;
        }

        public virtual void OnDisable()
        {
            idling.onWalk -= Walk;
            idling.onFall -= Fall;
            idling.onJump -= OnJump;
            idling.onSteering -= Steer;
            steering.onWalk -= Walk;
            steering.onBrake -= Brake;
            steering.onIdle -= Idle;
            steering.onFall -= Fall;
            steering.onJump -= OnJump;
            walking.onIdle -= Idle;
            walking.onFalling -= Fall;
            walking.onSteering -= Steer;
            walking.onBrake -= Brake;
            walking.onJump -= OnJump;
            falling.onEnd -= Walk;
            falling.onJump -= OnJump;
            braking.onIdle -= Idle;
            braking.onWalk -= Walk;
            braking.onSteering -= Steer;
            braking.onFall -= Fall;
            braking.onJump -= OnJump;
            jumping.onEnd -= OnJumpingEnd;
            kicking.onIdle -= Idle;
            jumpGuided.onWalk -= Walk;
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

        public void Fall()
        {
            SetCurrrent(falling);
            // Preset after switching so walking's deceleration starts at its maximum.
            walking.currentDeceleration = walking.currentConfiguration.maxDeceleration;
        }

        public void GuidedJump()
        {
            SetCurrrent(jumpGuided);
            walking.currentDeceleration = walking.currentConfiguration.maxDeceleration;
        }

        void Steer()
        {
            SetCurrrent(steering);
        }

        public void Kick(Transform destination, Action onKick, Action onKickingDone)
        {
            kicking.destination = destination;
            kicking.onKick = onKick;
            kicking.onEnd = onKickingDone;
            SetCurrrent(kicking);
        }

        /// <summary>
        /// The callback is stored before switching so the waiting state has it when it starts. If
        /// waiting is already current it will not start again, so the callback is run here
        /// directly.
        /// </summary>
        public override void Wait(Action startTaskCallback)
        {
            waiting.waitingTask = startTaskCallback;
            if (waiting != current)
            {
                SetCurrrent(waiting);
            }
            else
            {
                startTaskCallback();
            }
        }

        public override void Wait()
        {
            if (waiting != current)
            {
                SetCurrrent(waiting);
            }
        }

        /// <summary>
        /// Mode and callback are set before switching so Alicorning.OnEnable reads them. If casting
        /// is already current, OnEnable does not run again and the callback fires at once without
        /// replaying the cast.
        /// </summary>
        public override void Alicorn(Action startTaskCallback, AlicorningMode mode)
        {
            alicorning.mode = mode;
            alicorning.waitingTask = startTaskCallback;

            if (alicorning != current)
            {
                SetCurrrent(alicorning);
            }
            else
            {
                startTaskCallback();
            }
        }

        public override void Reposition(Transform destination, Action onRepositionDone)
        {
            // Parameters are assigned before switching so the repositioning state has them when it
            // starts.
            repositioning.destination = destination;
            repositioning.onRepositionDone = onRepositionDone;
            SetCurrrent(repositioning);
        }

        public virtual void OnJumpingEnd()
        {
            SetCurrrent(walking);
        }

        void OnJump()
        {
            // Clears any launch velocity left over from an earlier Jump call before entering
            // jumping.
            jumping.ResetInitialVelocity();
            SetCurrrent(jumping);
            walking.currentDeceleration = walking.currentConfiguration.maxDeceleration;
        }

        public void Jump(Vector3 initialVelocity)
        {
            SetCurrrent(jumping);

            // The velocity is set after jumping becomes current. flying's GameObject is turned off
            // first, so if SetCurrrent activates it, Unity runs its OnEnable again with the new
            // velocity.
            jumping.SetInitialVelocity(initialVelocity);
            jumping.flying.gameObject.SetActive(false);
            jumping.SetCurrrent(jumping.flying);
            walking.currentDeceleration = walking.currentConfiguration.maxDeceleration;
        }
    }
}
