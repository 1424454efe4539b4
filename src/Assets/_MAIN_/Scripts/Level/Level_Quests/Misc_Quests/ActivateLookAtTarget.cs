/*
 * Quest step that enables or disables a named LookAtTarget when activated, then reports itself
 * done on Update.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class ActivateLookAtTarget : GameNode
{
    public string lookerName;
    public bool active;

    private void OnEnable()
    {
        var lookAtTarget = this.GetResource<LookAtTarget>(lookerName);
        if (lookAtTarget)
        {
            lookAtTarget.enabled = active;
        }
    }

    private void Update()
    {
        onStepDone.Invoke(this);
    }
}
