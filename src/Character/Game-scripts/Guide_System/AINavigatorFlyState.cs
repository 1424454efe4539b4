/*
 * While active, moves the navigator toward its destination each frame and watches two ways out. It
 * raises onSpawn with the character's spawn pose when farther than maxDistanceToCharacter, and
 * raises onIdle once the agent has not moved for stuckTime seconds.
 */
using System;
using UnityEngine;

namespace GuideSystemNavigation
{
    public class AINavigatorFlyState : AINavigatorState
    {
        /// <summary>
        /// Both events default to no-op handlers, so they can be raised without null checks.
        /// </summary>
        public event Action<Vector3, Quaternion> onSpawn = (position, rotation) => { };
        public event Action onIdle = () => { };

        [SerializeField] private float maxDistanceToCharacter = 30f;
        [SerializeField] private float stuckTime = 1f;
        AINavigator navigator;
        float currentStuckTime;

        private void OnEnable()
        {
            navigator = GetNavigator();
            navigator.navMeshAgent.isStopped = false;
            navigator.animator.Fly();
            currentStuckTime = 0;
        }

        void Update()
        {
            Transform spawn = navigator.sunny.shimmerwingSpawn;
            if (Vector3.Distance(navigator.transform.position, spawn.position) > maxDistanceToCharacter)
            {
                onSpawn(spawn.position, spawn.rotation);
                // Returning here skips movement and the stuck check on that frame. The event fires
                // again each frame while the navigator is still too far.
                return;
            }

            navigator.MovingToDestination();
            // Any nonzero velocity resets the timer to zero. Otherwise it gains one frame's time,
            // so with stuckTime 1 at 60 fps about 60 still frames are needed.
            currentStuckTime = navigator.navMeshAgent.velocity.sqrMagnitude > 0f ? 0f : currentStuckTime + Time.deltaTime;
            // Once the threshold is reached, onIdle fires every frame while this component stays
            // active and enabled.
            if (isActiveAndEnabled && currentStuckTime >= stuckTime)
            {
                onIdle();
            }
        }
    }
}
