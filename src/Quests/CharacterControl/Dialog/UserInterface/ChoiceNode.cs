/*
 * Branches a dialogue on the option picked in a message options node: option 0 activates the
 * accept node and option 1 activates the decline node. This node completes when the accept branch
 * finishes, or when the decline branch finishes unless acceptRequired is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogueOptionFlowNode : GameNode
{
    public MessageOptionsQuestNode messageOptions;
    public GameNode dialogueNode;

    public GameNode acceptNode;
    public GameNode declineNode;

    [Tooltip("If completion of acceptance node is required to complete this node.")]
    public bool acceptRequired;

    private void OnEnable()
    {
        messageOptions.onOptionSelected += OnOptionSelected ;
        acceptNode.onStepDone += OnAcceptFinished;
        declineNode.onStepDone += OnDeclineFinished;
    }

    private void OnDisable()
    {
        messageOptions.onOptionSelected -= OnOptionSelected ;
        acceptNode.onStepDone -= OnAcceptFinished;
        declineNode.onStepDone -= OnDeclineFinished;
    }

    private void OnOptionSelected(int index)
    {
        // Indexes other than 0 and 1 are ignored, so no branch starts.
        switch(index)
        {
            case 0:
                OnAccept();
                break;
            case 1:
                OnDecline();
                break;

        }
    }

    private void OnAccept()
    {
        acceptNode.gameObject.SetActive(true);
    }

    private void OnDecline()
    {
        declineNode.gameObject.SetActive(true);
    }

    private void OnAcceptFinished(GameNode node)
    {
        onStepDone.Invoke(this);
    }

    private void OnDeclineFinished(GameNode node)
    {
        // With acceptRequired set, finishing the decline branch leaves this node incomplete.
        if(!acceptRequired)
        {
            onStepDone.Invoke(this);
        }
    }

    public override void ResetNode(bool active = true)
    {
        // Both branches are reset with active false, and the dialogue node is reset with true.
        base.ResetNode(active);
        acceptNode.ResetNode(false);
        declineNode.ResetNode(false);
        dialogueNode.ResetNode(true);
    }
}
