/*
 * Waits for requirementNode to report done, then activates activatedNode and reports done itself.
 * With disableItselfAfterCompletion true it also deactivates itself; with false it stays active.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ProgressionNode : GameNode
{
    public GameNode requirementNode;
    public GameNode activatedNode;

    [FormerlySerializedAs("disable")]
    public bool disableItselfAfterCompletion = true;

    void OnEnable()
    {
        requirementNode.onStepDone += OnRequirementCompleted;
    }

    void OnDisable()
    {
        requirementNode.onStepDone -= OnRequirementCompleted;
    }

    void OnRequirementCompleted(GameNode node)
    {
        gameObject.SetActive(!disableItselfAfterCompletion);

        activatedNode.gameObject.SetActive(true);

        onStepDone(this);
    }
}
