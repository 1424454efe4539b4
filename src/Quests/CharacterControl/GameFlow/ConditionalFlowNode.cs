/*
 * Evaluates a condition asset on enable and activates either the pass child node or the fail child
 * node; whichever child completes ends this node. A missing condition counts as a fail.
 */
using UnityEngine;

public class ConditionalFlowNode : GameNode
{
    public ConditionObject conditionObject;

    public GameNode passConditionNode;
    public GameNode failConditionNode;

    private void OnEnable()
    {
        passConditionNode.onStepDone += OnFlowFinished;
        failConditionNode.onStepDone += OnFlowFinished;

        var passCondition = false;
        if (conditionObject)
        {
            passCondition = conditionObject.CheckCondition(this);
        }

        if (passCondition)
        {
            passConditionNode.gameObject.SetActive(true);
        }
        else
        {
            failConditionNode.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        passConditionNode.onStepDone -= OnFlowFinished;
        failConditionNode.onStepDone -= OnFlowFinished;
    }

    public override void ResetNode(bool active = true)
    {
        passConditionNode.ResetNode(false);
        failConditionNode.ResetNode(false);

        // Deactivating here runs OnDisable if the object was active, which removes both child
        // subscriptions before the base reset.
        gameObject.SetActive(false);
        base.ResetNode(active);
    }

    private void OnFlowFinished(GameNode node)
    {
        onStepDone.Invoke(this);
    }
}
