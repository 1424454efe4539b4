/*
 * Stops the agent and plays the idle animation. Each frame it raises onSpawn with the character's
 * spawn pose while the navigator is more than maxDistanceToCharacter away.
 */
using System;
using UnityEngine;

namespace GuideSystemNavigation
{
    public class AINavigatorIdleState : AINavigatorState
    {
        public event Action<Vector3, Quaternion> onSpawn = (position, rotation) => { };

        /// <summary>
        /// This default is half the fly state's default of 30, so an idle navigator is moved back
        /// sooner.
        /// </summary>
        [SerializeField] private float maxDistanceToCharacter = 15f;
        AINavigator navigator;

        private void OnEnable()
        {
            navigator = GetNavigator();
            navigator.navMeshAgent.isStopped = true;
            navigator.animator.Idle();
        }

        void Update()
        {
            Transform spawn = navigator.sunny.shimmerwingSpawn;
            if (Vector3.Distance(navigator.transform.position, spawn.position) > maxDistanceToCharacter)
            {
                // There is no return or flag, so onSpawn keeps firing every frame until the state
                // changes.
                onSpawn(spawn.position, spawn.rotation);
            }
        }
    }
}
