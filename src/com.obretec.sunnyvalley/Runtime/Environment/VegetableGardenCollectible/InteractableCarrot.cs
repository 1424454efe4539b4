/*
 * Runs a carrot's uproot and pick-up flow and keeps it registered as a guide destination while
 * enabled. Finishing sequenceNode starts the falling object, shows the uproot effect and swaps the
 * carrot's material. The end of the fall starts afterFallingSequence and destroys that effect.
 * Picking the carrot up deactivates this object, so OnDisable unsubscribes and removes the
 * destination.
 */
using UnityEngine;

public class InteractableCarrot : GameNode
{
    public SequenceNode sequenceNode;
    public SequenceNode afterFallingSequence;
    public PickTriggerNode pickTrigger;
    public AnimatedInteractableCarrot interactableCarrot;

    private void OnEnable()
    {
        sequenceNode.onStepDone += OnSequenceDone;
        interactableCarrot.fallingObject.onFinishFalling += OnFinishedFalling;
        interactableCarrot.fallingObject.onFallStart += interactableCarrot.EnableItemFx;
        pickTrigger.onStepDone += OnPickUp;
        GuideSystem guideSystem = GetResource<GuideSystem>("");
        GuideDestinationPriority priority = interactableCarrot.transform.GetComponent<GuideDestinationPriority>();
        // Without a GuideDestinationPriority the carrot registers at int.MaxValue, so
        // GetDestination prefers it over any reachable point of lower priority.
        if (priority != null) { guideSystem.AddDestination(priority.Destination); }
        else { guideSystem.AddDestination(new DestinationPoint(interactableCarrot.transform, int.MaxValue)); }
        
    }

    private void OnDisable()
    {
        sequenceNode.onStepDone -= OnSequenceDone;
        interactableCarrot.fallingObject.onFinishFalling -= OnFinishedFalling;
        pickTrigger.onStepDone -= OnPickUp;
        interactableCarrot.fallingObject.onFallStart -= interactableCarrot.EnableItemFx;
        GuideSystem guideSystem = GetResource<GuideSystem>("");
        GuideDestinationPriority priority = interactableCarrot.transform.GetComponent<GuideDestinationPriority>();
        // Removal builds a fresh point and relies on DestinationPoint value equality, so the
        // priority component must hold the value it had on enable.
        if (priority != null) { guideSystem.RemoveDestination(priority.Destination); }
        else { guideSystem.RemoveDestination(new DestinationPoint(interactableCarrot.transform, int.MaxValue)); }
    }

    private void OnSequenceDone(GameNode questNode)
    {
        interactableCarrot.fallingObject.Fall();
        interactableCarrot.uprootFX.SetActive(true);
        interactableCarrot.SwapMaterial();
    }

    private void OnFinishedFalling()
    {
        afterFallingSequence.gameObject.SetActive(true);
        Destroy(interactableCarrot.uprootFX);
    }

    private void OnPickUp(GameNode node)
    {
        gameObject.SetActive(false);
    }

}
