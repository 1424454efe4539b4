/*
 * Stops the agent, hides the visuals through the navigator and starts its trail-reset coroutine.
 * After hideTime seconds it deactivates the visuals object and disables the agent.
 */
using UnityEngine;

namespace GuideSystemNavigation
{
    public class AINavigatorHideState : AINavigatorState
    {
        [SerializeField] private float hideTime = 0.5f;
        AINavigator navigator;
        float currentHideTime;

        private void OnEnable()
        {
            navigator = GetNavigator();
            // Unity reports an error when isStopped is set on an inactive agent, so the agent is
            // stopped only if it is enabled.
            if (navigator.navMeshAgent.enabled)
            {
                navigator.navMeshAgent.isStopped = true;
            }
            navigator.HideNavigatorVisuals();
            StartCoroutine(navigator.ResetTrailWhenEnded());
            // The timer restarts every time this state is entered.
            currentHideTime = 0;
        }

        void Update()
        {
            currentHideTime += Time.deltaTime;
            // The activeSelf check makes the shutdown run only once per entry, even though the
            // timer keeps counting.
            if (currentHideTime >= hideTime && navigator.visuals.activeSelf)
            {
                navigator.visuals.SetActive(false);
                navigator.navMeshAgent.enabled = false;
            }
        }
    }
}
