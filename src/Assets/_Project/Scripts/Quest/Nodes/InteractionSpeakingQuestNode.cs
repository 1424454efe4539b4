/*
 * Chains three child nodes into one step: interaction, then repositioning, then a character wait
 * followed by the message sequence, after which this step completes. Each child's onStepDone
 * deactivates it and activates the next stage, so one child is active at a time.
 */
using UnityEngine;

public class InteractionSpeakingQuestNode : GameNode
{
    public InteractableQuestNode interactableQuestNode;
    public RepositionQuestNode repositionQuestNode;
    public MessageSequenceQuestNode speakingPopupsQuestNode;

    // Start is called before the first frame update
    void Start()
    {
        // Subscribed once in Start and removed in OnDestroy, so the chain survives this node being
        // disabled and re-enabled.
        interactableQuestNode.onStepDone += OnInteractionDone;
        repositionQuestNode.onStepDone += OnRepositionDone;
        speakingPopupsQuestNode.onStepDone += OnSpeakingDone;
    }

    private void OnDestroy()
    {
        if(null != interactableQuestNode)
        {
            interactableQuestNode.onStepDone -= OnInteractionDone;
        }
        if(null != repositionQuestNode)
        {
            repositionQuestNode.onStepDone -= OnRepositionDone;
        }
        if(null != speakingPopupsQuestNode)
        {
            speakingPopupsQuestNode.onStepDone -= OnSpeakingDone;
        }
    }

    void OnEnable()
    {
        // Every enable restarts the chain at the interaction stage; ResetNode ignores its active
        // argument.
        this.ResetNode();
    }

    public override void ResetNode(bool active = true)
    {
        interactableQuestNode.gameObject.SetActive(true);
        repositionQuestNode.gameObject.SetActive(false);
        speakingPopupsQuestNode.gameObject.SetActive(false);
    }

    void OnInteractionDone(GameNode quest)
    {
        interactableQuestNode.gameObject.SetActive(false);
        repositionQuestNode.gameObject.SetActive(true);
    }

    public void OnRepositionDone(GameNode quest)
    {
        // The character's state set must be Character.ExplorationStates or the cast throws. Wait
        // later calls OnStartTask, which starts the speaking stage.
        repositionQuestNode.gameObject.SetActive(false);
        ((Character.ExplorationStates)GetCharacter().bodyController.states).Wait(OnStartTask);
    }

    public void OnStartTask()
    {
        speakingPopupsQuestNode.gameObject.SetActive(true);
    }

    void OnSpeakingDone(GameNode quest)
    {
        speakingPopupsQuestNode.gameObject.SetActive(false);
        onStepDone(this);
    }
}
