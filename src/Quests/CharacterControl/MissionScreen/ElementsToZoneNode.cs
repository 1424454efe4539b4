/*
 * Runs a mission in which child zone elements must be brought into their zones. Each arrival
 * reports an order index to the mission screen, may start the reaction node that matches the
 * arrival count, and plays a random sound. Completion needs three things: every element in its
 * zone, every reaction node finished, and either the world-to-GUI animation done or no mission
 * data. The final step happens in OnWorldToGUIDone, or in Update if reactions are still running.
 */
using System.Collections.Generic;
using System.Linq;

using Fenmetro;

using UnityEngine;

public class ElementsToZoneNode : GameNode
{
    public List<GameNode> reactionNodes = new List<GameNode>();

    public List<ZoneElementNode> elements;
    public PickElementsMissionScreenData missionData;

    public RandomAudioClip randomAudioClip;

    /// <summary>
    /// Count of reaction nodes that have not yet reported done; it goes up by one per node on
    /// enable.
    /// </summary>
    private int reactions;
    /// <summary>
    /// Set once everything except the reactions is done, so that Update can finish when the
    /// reactions reach zero.
    /// </summary>
    private bool allWorldToGuiDone;

    private void OnEnable()
    {

        allWorldToGuiDone = false;
        reactions = 0;

        // Elements are rebuilt from the children on every enable, replacing any list set in the
        // inspector.
        elements = new List<ZoneElementNode>(GetComponentsInChildren<ZoneElementNode>());
        foreach (ZoneElementNode element in elements)
        {
            element.onStepDone += OnElementReachedZone;
        }

        foreach (GameNode node in reactionNodes)
        {
            reactions++;
            node.onStepDone += DecreaseReactions;
        }

        MissionScreen missionScreen = GetResource<MissionScreen>("");
        missionScreen.Show(missionData);
        missionScreen.worldToGUIAnimationNode.onStepDone += OnWorldToGUIDone;
    }

    private void OnDisable()
    {
        foreach (ZoneElementNode element in elements)
        {
            element.onStepDone -= OnElementReachedZone;
        }

        foreach (GameNode node in reactionNodes)
        {
            node.onStepDone -= DecreaseReactions;
        }

        MissionScreen missionScreen = GetResource<MissionScreen>("");
        missionScreen.worldToGUIAnimationNode.onStepDone -= OnWorldToGUIDone;

    }

    private void DecreaseReactions(GameNode node)
    {
        reactions--;
    }

    private void OnElementReachedZone(GameNode node)
    {
        int elementsInZone = elements.Count(item => item.reachedZone);

        ZoneElementNode zoneElementNode = (ZoneElementNode)node;
        // Ordered missions use the element's own index, or its list position when that index is
        // -1. Unordered missions use arrival order, so the second arrival gets 1.
        int elementOrder = missionData.ordered ?
                            (zoneElementNode.elementIndex > -1 ? zoneElementNode.elementIndex : elements.IndexOf(zoneElementNode))
                            : (elementsInZone - 1);

        MissionScreen missionScreen = GetResource<MissionScreen>("");
        missionScreen.OnElementPicked(missionData, elementOrder, zoneElementNode.element.transform);

        // Reaction nodes follow arrival order: with two reactions and three elements, the first
        // two arrivals start reactions 0 and 1, and the third starts none.
        if (reactionNodes.Count > 0
            && (elementsInZone - 1) < reactionNodes.Count
            && reactionNodes[elementsInZone - 1])
        {
            reactionNodes[elementsInZone - 1].gameObject.SetActive(true);
        }

        bool allItemsAreInZone = true;
        foreach (ZoneElementNode element in elements)
        {
            allItemsAreInZone = allItemsAreInZone && element.reachedZone;
        }

        if (allItemsAreInZone)
        {
            missionScreen.AllItemsCollected();
            ((Character.ExplorationStates)GetCharacter().bodyController.states).Wait();
            if (!missionData)
            {
                allWorldToGuiDone = true;
            }
        }

        if (randomAudioClip != null)
        {
            randomAudioClip.PlayRandom();
        }
    }

    private void OnWorldToGUIDone(GameNode questNode)
    {
        bool allItemsAreInZone = true;
        foreach (ZoneElementNode element in elements)
        {
            allItemsAreInZone = allItemsAreInZone && element.reachedZone;
        }

        if (allItemsAreInZone && reactions <= 0)
        {
            onStepDone.Invoke(this);
        }
        else if (allItemsAreInZone)
        {
            allWorldToGuiDone = true;
        }
    }

    void Update()
    {
        if (allWorldToGuiDone && reactions <= 0)
        {
            onStepDone.Invoke(this);
        }
    }
}
