/*
 * Invokes unityEvent once per enable and completes the step on the next Update.
 */
using UnityEngine;
using UnityEngine.Events;

public class InvokeEventNode : GameNode
{
    public UnityEvent unityEvent;

    void OnEnable()
    {
        if(unityEvent != null)
            unityEvent.Invoke();
    }

    void Update()
    {
        onStepDone(this);
    }
}
