/*
 * Game node for the pumpkin-growing step. Each finished interaction sequence triggers a grow on
 * the pumpkin, and each growth report activates the next reaction node in list order. On completed
 * growth the node raises onStepDone; otherwise it resets the interaction node so the player can
 * interact again.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

public class GrowPumpkinNode : GameNode
{
    public InteractablePumpkin pumpkin;
    public List<GameNode> growReactionNodes = new List<GameNode>();
    public GameNode interactionNode;

    private int reactionCount = 0;

    private Character.ExplorationStates explorationStates;

    private void OnEnable()
    {
        interactionNode.onStepDone += OnInteractionSequenceFinished;
        pumpkin.OnPumpkinFinishedGrowing += OnPumpkinFinishedGrowing;

        pumpkin.OnBecomeInteractable();
    }

    private void OnInteractionSequenceFinished(GameNode node)
    {
        if(pumpkin.IsLastInteraction())
        {
            // Before the final growth, the character is told to wait through its
            // ExplorationStates; the cast gives null for any other states type.
            var explorationState = GetCharacter().bodyController.states as Character.ExplorationStates;
            explorationState.Wait();
        }

        pumpkin.OnPumpkinInteracted();
    }

    private void OnPumpkinFinishedGrowing(bool completedGrowth)
    {
        if (reactionCount < growReactionNodes.Count)
        {
            // Reports beyond the number of reaction nodes activate nothing; null entries are
            // skipped.
            growReactionNodes[reactionCount]?.gameObject.SetActive(true);
            reactionCount++;
        }

        if (completedGrowth)
        {
            onStepDone.Invoke(this);
        }
        else
        {
            interactionNode.ResetNode();
        }
    }
}
