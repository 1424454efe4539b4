/*
 * Disables the agent, shows the visuals with the fly animation, then raises onFly every frame once
 * spawnTime seconds have passed since entry.
 */
using UnityEngine;

namespace GuideSystemNavigation
{
    public class AINavigatorSpawnState : AINavigatorState
    {
        /// <summary>
        /// Defaults to a no-op handler, so raising it needs no null check.
        /// </summary>
        public event System.Action onFly = () => { };

        [SerializeField] private float spawnTime = 0.5f;
        float currentSpawnTime;

        private void OnEnable()
        {
            AINavigator navigator = GetNavigator();
            navigator.navMeshAgent.enabled = false;
            navigator.visuals.SetActive(true);
            navigator.animator.Fly();
            // The timer restarts each time the state is entered, so every spawn waits the full
            // spawnTime.
            currentSpawnTime = 0;
        }

        void Update()
        {
            currentSpawnTime += Time.deltaTime;
            if (currentSpawnTime >= spawnTime)
            {
                onFly();
            }
        }
    }
}
