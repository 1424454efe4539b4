/*
 * Runs a talk-then-challenge quest by chaining child quest nodes through their events and
 * activating one child GameObject at a time. Interacting with the opening node starts the quest
 * and turns on the default virtual camera. When the opening talk ends, the options prompt appears,
 * and the chosen option leads to a yes or no message sequence. The yes path then enables the run
 * challenge node, whose fade-in turns the camera off. Both the no path and the finished challenge
 * end the same way: the opening node is re-enabled, the character walks, the camera goes off and
 * onStepDone is raised.
 */
using UnityEngine;

public class RunChallengeQuest : GameNode
{
    public InteractionSpeakingQuestNode questStepOpen;
    public MessageOptionsQuestNode messageOptionsQuestNode;
    public MessageSequenceQuestNode noSelectedSequenceQuestNode;
    public MessageSequenceQuestNode yesSelectedSequenceQuestNode;
    public RunChallengeGameNode runChallengeGameNode;
    public GameObject defaultVirtualCamera;

    /// <summary>
    /// Subscriptions happen in Start, so any event a child raises before this object has started is
    /// missed.
    /// </summary>
    void Start()
    {
        questStepOpen.onStepDone += OnOpenDone;
        questStepOpen.interactableQuestNode.onStepDone += OnQuestStarted;
        messageOptionsQuestNode.onOptionSelected += OnOptionSelected;
        noSelectedSequenceQuestNode.onStepDone += OnNoSelectedDone;
        yesSelectedSequenceQuestNode.onStepDone += OnYesDone;
        runChallengeGameNode.onFadeIn += OnFullscreenFadeIn;
        runChallengeGameNode.onStepDone += OnRunChallengeDone;
    }

    private void OnDestroy()
    {
        if (null != questStepOpen)
            questStepOpen.onStepDone -= OnOpenDone;
        if (null != messageOptionsQuestNode)
            messageOptionsQuestNode.onOptionSelected -= OnOptionSelected;

        if (null != noSelectedSequenceQuestNode)
            noSelectedSequenceQuestNode.onStepDone -= OnNoSelectedDone;

        if (null != yesSelectedSequenceQuestNode)
            yesSelectedSequenceQuestNode.onStepDone -= OnYesDone;

        if (null != runChallengeGameNode)
            runChallengeGameNode.onStepDone -= OnRunChallengeDone;
    }

    void OnQuestStarted(GameNode quest)
    {
        onStepStarted(this);
        defaultVirtualCamera.SetActive(true);
    }

    void OnOpenDone(GameNode quest)
    {
        questStepOpen.gameObject.SetActive(false);

        messageOptionsQuestNode.gameObject.SetActive(true);
    }

    void OnOptionSelected(int option)
    {
        messageOptionsQuestNode.gameObject.SetActive(false);

        // Option 0 is the yes answer and 1 the no answer; any other index only hides the prompt
        // and leaves no step active.
        switch (option)
        {
            case 0:
                OnYesSelected();
                break;
            case 1:
                OnNoSelected();
                break;
        }
    }

    void OnNoSelected()
    {
        noSelectedSequenceQuestNode.gameObject.SetActive(true);
    }

    void OnNoSelectedDone(GameNode quest)
    {
        noSelectedSequenceQuestNode.gameObject.SetActive(false);

        // Re-enabling the opening node lets the conversation be started again, and Walk puts the
        // character back into its walking state after standing for the talk.
        questStepOpen.gameObject.SetActive(true);
        GetCharacter().bodyController.states.Walk();

        defaultVirtualCamera.SetActive(false);

        onStepDone(this);
    }

    void OnYesSelected()
    {
        yesSelectedSequenceQuestNode.gameObject.SetActive(true);
    }

    void OnYesDone(GameNode quest)
    {
        yesSelectedSequenceQuestNode.gameObject.SetActive(false);
        runChallengeGameNode.gameObject.SetActive(true);
    }

    void OnFullscreenFadeIn()
    {
        defaultVirtualCamera.SetActive(false);
    }

    void OnRunChallengeDone(GameNode quest)
    {
        runChallengeGameNode.gameObject.SetActive(false);

        questStepOpen.gameObject.SetActive(true);
        GetCharacter().bodyController.states.Walk();

        defaultVirtualCamera.SetActive(false);

        onStepDone(this);
    }

}
