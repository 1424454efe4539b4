/*
 * Waits for a player interaction sequence to finish and counts that as picking up an item. On
 * enable it adds the visuals to the guide system as a destination. On the first completion it
 * marks the item picked, hides the sequence, removes that destination and reports done.
 */
using UnityEngine;

public class PickInteractionNode : GameNode
{
    public GameNode interactionSequence;
    public Transform visuals;

    public bool picked;

    void OnEnable()
    {
        interactionSequence.onStepDone += OnInteractionFinished;

        GuideSystem guideSystem = GetResource<GuideSystem>();
        var priorityDestination = visuals.transform.GetComponent<GuideDestinationPriority>();
        // A GuideDestinationPriority on the visuals supplies its own destination; otherwise a
        // plain point at the visuals is used, the same choice as on removal.
        if (priorityDestination != null)
        {
            guideSystem.AddDestination(priorityDestination.Destination);
        }
        else
        {
            guideSystem.AddDestination(new DestinationPoint(visuals.transform));
        }
    }

    void OnDisable()
    {
        interactionSequence.onStepDone -= OnInteractionFinished;
        // Switches the sequence back on so it is active the next time this node is enabled.
        interactionSequence.gameObject.SetActive(true);
    }

    private void OnInteractionFinished(GameNode node)
    {
        // Later completions are ignored until ResetNode clears picked.
        if (!picked)
        {
            picked = true;
            interactionSequence.gameObject.SetActive(false);

            GuideSystem guideSystem = GetResource<GuideSystem>();
            var priorityDestination = visuals.transform.GetComponent<GuideDestinationPriority>();
            if (priorityDestination != null)
            {
                guideSystem.RemoveDestination(priorityDestination.Destination);
            }
            else
            {
                guideSystem.RemoveDestination(new DestinationPoint(visuals.transform));
            }

            onStepDone(this);
        }
    }

    public override void ResetNode(bool active = true)
    {
        picked = false;
    }
}
