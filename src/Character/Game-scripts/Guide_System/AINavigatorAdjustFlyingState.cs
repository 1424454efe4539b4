/*
 * A navigator state that hands the navigator's current position to SetNavMeshAgent, resumes the
 * agent, and switches the parent machine to its fly state once the remaining distance is at most
 * minDistance.
 */
using UnityEngine;

namespace GuideSystemNavigation
{
    public class AINavigatorAdjustFlyingState : AINavigatorState
    {
        [SerializeField] private float minDistance = 0.1f;
        AINavigator navigator;

        private void OnEnable()
        {
            navigator = GetNavigator();
            navigator.SetNavMeshAgent(navigator.transform.position);
            navigator.navMeshAgent.isStopped = false;
        }

        void Update()
        {
            if (navigator.navMeshAgent.remainingDistance <= minDistance)
            {
                // The cast needs the parent to be an FSM_AINavigator; if it is not, it throws
                // InvalidCastException.
                parent.SetCurrent(((FSM_AINavigator)parent).fly);
            }
        }
    }
}
