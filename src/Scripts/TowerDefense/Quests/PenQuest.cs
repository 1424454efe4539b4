/*
 * Chains quest steps: finishing open starts pick, pick starts the sequence, and the sequence
 * starts the closing sequence. When the closing sequence ends, the character walks, the closing
 * node hides, the bridge node is reset, and this node reports done. Each finished step is disposed
 * before the next one is reset.
 */
using UnityEngine;

public class PenQuest : GameNode
{
	public GameNode questStepOpen;
	public PickElementsQuestNode questStepPick;
	public SequenceNode sequenceNode;
	public SequenceNode closingSequenceNode;
	public SequenceNode unicyclingBridgeNode;

	void OnEnable()
	{
		// Both handlers sit on one event and run in subscription order, so OnOpenDone runs before
		// OnQuestSelected reports this quest as started.
		questStepOpen.onStepDone += OnOpenDone;
		questStepOpen.onStepDone += OnQuestSelected;

		questStepPick.onStepDone += OnPickDone;

		closingSequenceNode.onStepDone += OnBringDone;

		sequenceNode.onStepDone += OnSequenceDone;
	}

	void OnDisable()
	{
        questStepOpen.onStepDone -= OnOpenDone;
        questStepOpen.onStepDone -= OnQuestSelected;

		questStepPick.onStepDone -= OnPickDone;

        closingSequenceNode.onStepDone -= OnBringDone;

		sequenceNode.onStepDone -= OnSequenceDone;
    }

    void OnQuestSelected(GameNode quest)
	{
        onStepStarted(this);
    }

    void OnOpenDone(GameNode quest)
	{
		questStepOpen.Dispose();
		GetCharacter().bodyController.states.Walk();

		questStepPick.ResetNode(true);
    }

	void OnPickDone(GameNode quest)
	{
        questStepPick.Dispose();

		sequenceNode.ResetNode(true);
    }

	void OnSequenceDone(GameNode obj)
	{
		sequenceNode.Dispose();

		closingSequenceNode.ResetNode(true);
	}

	void OnBringDone(GameNode quest)
	{
        GetCharacter().bodyController.states.Walk();
        closingSequenceNode.gameObject.SetActive(false);

        unicyclingBridgeNode.ResetNode(true);

		onStepDone(this);
	}
}
