/*
 * Asks the character to enter its wait state and completes once the callback arrives; without a
 * callback the request is repeated every 1.5 seconds.
 */
using UnityEngine;

public class WaitingNode : GameNode
{
    private bool done = false;
    private float endTime = 0.0f; // in case timeout script error

    private void OnEnable()
    {
        TryToWait();
    }

    private void OnDisable()
    {
        done = false;
    }

    /// <summary>
    /// Try to wait.
    /// </summary>
    private void TryToWait()
    {
        GetCharacter().bodyController.states.Wait(OnWaiting);
        endTime = Time.time + 1.5f;
    }

    private void OnWaiting()
    {
        done = true;
    }

    private void Update()
    {
        if (done)
        {
            onStepDone(this);
        }
        else if (endTime < Time.time)
        {
            // For example, enabled at time 10 with no callback yet, it requests again just after
            // 11.5.
            TryToWait();
        }
    }
}
