/*
 * Looks up named interaction sets and completes once every found set has an instantiated NPC;
 * names with no resource are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaitInteractionSets : GameNode
{
    public string[] interactionSetNames;

    private List<InteractionSet> interactionSets = new List<InteractionSet>();

    private void OnEnable()
    {
        foreach (string name in interactionSetNames)
        {
            InteractionSet interactionSet = GetResource<InteractionSet>(name);
            if (interactionSet)
                interactionSets.Add(interactionSet);
        }
    }

    private void Update()
    {
        // If no name resolved, allSpawned stays true and the step completes on the first Update.
        bool allSpawned = true;
        foreach (InteractionSet interactionSet in interactionSets)
        {
            allSpawned = allSpawned && null != interactionSet.instantiatedNPC;
        }

        if (allSpawned)
            onStepDone(this);
    }
}
