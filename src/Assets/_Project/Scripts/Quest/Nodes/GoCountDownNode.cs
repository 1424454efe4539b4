/*
 * Runs the scene's GoCountDown and completes the step when its countdown finishes, or at once when
 * no GoCountDown resource is found.
 */
using UnityEngine;

public class GoCountDownNode : GameNode
{
    void OnEnable()
    {
        GoCountDown gCountDown = GetResource<GoCountDown>("");
        if(gCountDown != null)
        {
            // Subscribing before BeginCountdown ensures the finish is caught; OnDisable removes
            // the handler so later countdowns do not complete this node.
            gCountDown.OnCountdownFinished += OnCountdownFinished;
            gCountDown.BeginCountdown();
        }
        else 
        {
            onStepDone(this);
        }
    }

    void OnDisable()
    {
        GoCountDown gCountDown = GetResource<GoCountDown>("");
        if(gCountDown != null)
        {
            gCountDown.OnCountdownFinished -= OnCountdownFinished;
        }
    }

    void OnCountdownFinished() 
    {
        onStepDone(this);
    }
}
