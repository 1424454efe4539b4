/*
 * Parent state for the sky dash. It holds the flying, waiting, end, entering-cinematic and brake
 * children and makes one of them current through SetCurrrent. GetCharacter returns the character
 * assigned in the inspector.
 */
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace Character {
    public class DashThroughTheSkyStates : State
    {
        public  MLPCharacter character;
        public DashThroughTheSkyFlying flying;
        public DashThroughTheSkyWaiting waiting;
        public DashThroughTheSkyEnd end;
        public DashThroughTheSkyEnteringCinematic enteringCinematic;
        public DashThroughTheSkyBrake brake;
        public virtual void OnEnable()
        {
          
        }
        public virtual void OnDisable()
        {
          
        }

        public override MLPCharacter GetCharacter()
        {
            return character;
        }
        
        /// <summary>
        /// The callback is handed to the waiting child before that child is made current, so it is
        /// already in place when the child enables.
        /// </summary>
        public override void Wait(System.Action startTaskCallback)
        {
            waiting.waitingTask = startTaskCallback;
            SetCurrrent(waiting);
        }
        public void EnteringCinematic()
        {
            SetCurrrent(enteringCinematic);
        }
        public void OnBrake()
        {
            SetCurrrent(brake);
        }
        public void OnEnd()
        {
            SetCurrrent(end);
        }
    }
}
