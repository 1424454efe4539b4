/*
 * Runs a chain of child steps: wait for the character to enter a trigger, then switch on a shot
 * camera and put the character into its wait state, run a timer node, then a message sequence
 * node. Each stage activates the next child and deactivates the finished one; the last stage turns
 * the camera off, restores idle and reports this step done.
 */
using UnityEngine;

public class WaitAndSpeakNode : GameNode
{
    public CharacterTrigger characterTrigger;
    public TimerNode waitNode;
    public MessageSequenceQuestNode messageSequenceQuestNode;
    public GameObject shotCamera;
        
    private void OnEnable()
    {
        characterTrigger.onCharacterEnter += OnCharacterEnter;
        waitNode.onStepDone += OnWaitDone;
        messageSequenceQuestNode.onStepDone += OnSquenceDone;
        // Resets the children on every enable so only the trigger is live, whatever a previous run
        // left active.
        characterTrigger.gameObject.SetActive(true);
        waitNode.gameObject.SetActive(false);
        messageSequenceQuestNode.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        characterTrigger.onCharacterEnter -= OnCharacterEnter;
        waitNode.onStepDone -= OnWaitDone;
        messageSequenceQuestNode.onStepDone -= OnSquenceDone;
    }

    private void OnCharacterEnter(GameObject characterObject, GameObject other)
    {
        MLPCharacter character = GetCharacter();

        if (characterObject == character.gameObject)
        {
            shotCamera.gameObject.SetActive(true);
            characterTrigger.gameObject.SetActive(false);
            character.bodyController.states.Wait(OnWaiting);
        }
    }

    private void OnWaiting()
    {
        waitNode.gameObject.SetActive(true);
    }

    private void OnWaitDone(GameNode questNode)
    {
        waitNode.gameObject.SetActive(false);
        messageSequenceQuestNode.gameObject.SetActive(true);
    }

    private void OnSquenceDone(GameNode questNode)
    {
        messageSequenceQuestNode.gameObject.SetActive(false);
        shotCamera.gameObject.SetActive(false);
        GetCharacter().bodyController.states.Idle();
        onStepDone(this);
    }
}
