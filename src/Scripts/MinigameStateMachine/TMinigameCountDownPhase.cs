/*
 * Phase that restarts its sequence node on entry and moves the minigame on when the node reports a
 * finished step. It does nothing on update or exit.
 */
using UnityEngine;

public class CountDownPhase : MinigamePhase
{
    [SerializeField] protected MinigameBase minigameBase;
    public SequenceNode sequenceNode;
    [SerializeField] protected bool skip = false;

    private void OnEnable()
    {
        // The handler is attached only while this phase is enabled, so a disabled phase ignores
        // the node finishing.
        sequenceNode.onStepDone += OnSequenceDone;
    }

    private void OnDisable()
    {
        sequenceNode.onStepDone -= OnSequenceDone;
    }

    public override void EnterPhase()
    {
        bool shouldSkip = false;
        if (skip && shouldSkip)
        {
            minigame.MoveToNextPhase();
            return;
        }

        sequenceNode.ResetNode(true);
    }

    public override void ExitPhase()
    {

    }

    public override void UpdatePhase()
    {
    }

    private void OnSequenceDone(GameNode questNode)
    {
        minigame.MoveToNextPhase();
    }
}
