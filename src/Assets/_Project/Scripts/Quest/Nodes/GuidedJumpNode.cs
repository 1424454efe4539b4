/*
 * Launches the GuidedJump on enable and completes the step when it reports OnJumpFinished; the
 * handler is removed on disable.
 */
using UnityEngine;


[RequireComponent(typeof(GuidedJump))]
public class GuidedJumpNode : GameNode
{
    public GuidedJump guidedJump;

    void OnEnable()
    {
        guidedJump.OnJumpFinished += OnJumpFinished;
        guidedJump.Launch();
    }

    void OnDisable()
    {
        guidedJump.OnJumpFinished -= OnJumpFinished;
    }

    void OnJumpFinished()
    {
        onStepDone(this);
    }
}
