/*
 * Drives a gather-elements mission step. On enable it collects every PickInteractionNode under
 * this object, listens for each pick, and shows the MissionScreen with missionScreenData. Each
 * pick is reported to the screen by that node's position in the list, and the screen is told once
 * all are picked. The step completes only when the screen's worldToGUIAnimationNode finishes with
 * every element picked. Subscriptions made in OnEnable are removed in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;

public class GatherElementsNode : GameNode
{
    public PickElementsMissionScreenData missionScreenData;

    public List<PickInteractionNode> pickInteractionNodes;

    void OnEnable()
    {
        // The list is rebuilt on each enable, so the child order that GetComponentsInChildren
        // returns defines the index sent to the screen.
        pickInteractionNodes = new List<PickInteractionNode>(GetComponentsInChildren<PickInteractionNode>());

        foreach(var pickInteraction in pickInteractionNodes)
        {
            pickInteraction.onStepDone += OnPicked;
        }

        var screen = GetResource<MissionScreen>("");
        screen.Show(missionScreenData);
        screen.worldToGUIAnimationNode.onStepDone += OnWorldToGUIDone;
    }

    void OnDisable()
    {
         foreach(var pickInteraction in pickInteractionNodes)
        {
            pickInteraction.onStepDone -= OnPicked;
        }

        var screen = GetResource<MissionScreen>("");
        screen.worldToGUIAnimationNode.onStepDone -= OnWorldToGUIDone;
    }

    void OnPicked(GameNode questNode)
    {
        var node = (PickInteractionNode) questNode;
        // The index is the node's slot, not the pick order. For example, the second child node
        // reports index 1 even if it is picked first.
        var index = pickInteractionNodes.IndexOf(node);
        var screen = GetResource<MissionScreen>("");
        screen.OnElementPicked(missionScreenData, index, node.visuals);

        //Detect Completion
        bool allPicked = true;
        foreach(var pickInteraction in pickInteractionNodes)
        {
            allPicked = allPicked && pickInteraction.picked;
        }

        if(allPicked)
        {
            //Hide minimal pickables UI 
            screen.AllItemsCollected();
        }
    }

    void OnWorldToGUIDone(GameNode questNode)
    {
        bool allPicked = true;
        foreach(var pickInteraction in pickInteractionNodes)
        {
            allPicked = allPicked && pickInteraction.picked;
        }

        // Completion waits for worldToGUIAnimationNode's step to end after all picks, not for the
        // last pick itself. An animation that ends while something is still unpicked does nothing.
        if(allPicked)
            onStepDone(this);
    }
}
