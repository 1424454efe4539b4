/*
 * Completes once total seconds of game time have passed since enabling, checked in FixedUpdate.
 */
using UnityEngine;

public class TimerNode : GameNode
{
    public float total = 1f;

    private float startTime = 0.0f;

    private void OnEnable()
    {
        startTime = Time.time;
    }

    private void FixedUpdate()
    {
        if (Time.time >= startTime + total)
        {
            onStepDone(this);
        }
    }

    /// <summary>
    /// Reset this node.
    /// </summary>
    /// <param name="active">Is the node active?</param>
    public override void ResetNode(bool active = true)
    {
        // Restarts the countdown before activation; with total 1 and a reset at time 5, completion
        // comes from time 6 on.
        startTime = Time.time;
        gameObject.SetActive(active);
    }
}
