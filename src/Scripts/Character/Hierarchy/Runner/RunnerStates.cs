/*
 * Top-level runner state holder. It exposes its sub-states as fields and switches between them
 * through SetCurrrent. While enabled, it wires racing's jump to the jumping state and jumping's
 * end back to racing.
 */
using UnityEngine;

namespace Character {
    public class RunnerStates : State
    {
        public MLPCharacter character;
        public Racing racing;
        public Waiting waiting;
        public Waiting end;
        public RunnerJumping jumping;
        public RunnerEnteringCinematic enteringCinematic;
        public RunnerBrake brake;

        public virtual void OnEnable()
        {
            // These are paired with the removals in OnDisable, so repeated enables do not stack
            // duplicate handlers.
            racing.onJump += Jump;
            jumping.onEnd += Race;
        }

        public virtual void OnDisable()
        {
            racing.onJump -= Jump;
            jumping.onEnd -= Race;
        }

        public override MLPCharacter GetCharacter()
        {
            return character;
        }

        public override void Wait(System.Action startTaskCallback)
        {
            // The callback is stored before SetCurrrent, so the waiting state already holds it
            // when it becomes current.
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

        private void Jump()
        {
            SetCurrrent(jumping);
        }

        private void Race()
        {
            SetCurrrent(racing);
        }
    }
}
