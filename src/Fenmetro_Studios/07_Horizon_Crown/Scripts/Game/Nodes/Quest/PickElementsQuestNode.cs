/*
 * Runs a pick-up quest step over every PickTriggerNode found among this object's children. On
 * enable it shows the mission screen and subscribes to each trigger, to each reaction node and to
 * the screen's world-to-GUI animation. Each pick tells the screen which slot to fill and switches
 * on the reaction node that matches the pick count. The step reports done only when every trigger
 * is picked, the world-to-GUI animation has reported, and, if waitForReaction is set, every
 * reaction node has reported done. That report comes either from the animation callback or later
 * from Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenmetro;
using UnityEngine;

public class PickElementsQuestNode : GameNode
{
    public PickElementsMissionScreenData missionScreenData;
    public List<PickTriggerNode> pickTriggerNodes;
    public List<GameNode> reactionNodes = new List<GameNode>();

    [SerializeField]
    private bool waitForReaction = true;

    /// <summary>
    /// Starts at the number of reaction nodes and drops by one each time one of them reports done,
    /// so three reaction nodes give 3, then 1 after two finish; completion waits while it stays
    /// above zero.
    /// </summary>
    private int reactions;
    /// <summary>
    /// Set once everything is picked but reactions are still running, so Update can finish the step
    /// when they end.
    /// </summary>
    private bool allWorldToGuiDone = false;

    void OnEnable()
    {
        allWorldToGuiDone = false;

        reactions = 0;

        // Rebuilt on every enable so the subscriptions made here match the ones removed in
        // OnDisable.
        pickTriggerNodes = new List<PickTriggerNode>(GetComponentsInChildren<PickTriggerNode>());

        foreach (PickTriggerNode pickTriggerNode in pickTriggerNodes)
        {
            pickTriggerNode.onStepDone += OnPicked;
        }

        foreach (GameNode reactionNode in reactionNodes)
        {
            reactions++;
            reactionNode.onStepDone += DecreaseReactions;
        }

        MissionScreen missionScreen = GetResource<MissionScreen>();
        missionScreen.Show(missionScreenData);
        missionScreen.worldToGUIAnimationNode.onStepDone += OnWorldToGUIDone;
    }

    void OnDisable()
    {
        foreach (PickTriggerNode pickTriggerNode in pickTriggerNodes)
        {
            pickTriggerNode.onStepDone -= OnPicked;
        }

        foreach (GameNode reactionNode in reactionNodes)
        {
            reactionNode.onStepDone -= DecreaseReactions;
        }

        MissionScreen missionScreen = GetResource<MissionScreen>();
        missionScreen.worldToGUIAnimationNode.onStepDone -= OnWorldToGUIDone;
    }

    void DecreaseReactions(GameNode node) 
    {
        reactions--;
    }

    void OnPicked(GameNode questNode)
    {
        PickTriggerNode thisNode = (PickTriggerNode)questNode;

        // Includes the trigger that just fired, because PickTriggerNode sets picked before raising
        // onStepDone.
        int num = pickTriggerNodes.Count(item => item.picked);

        // Ordered missions use the trigger's position in the list; otherwise the pick count
        // decides, so the third pick fills slot 2.
        int thisIndex = (missionScreenData.ordered) ? thisIndex = pickTriggerNodes.IndexOf(thisNode) : num - 1;

        MissionScreen missionScreen = GetResource<MissionScreen>();

        missionScreen.OnElementPicked(missionScreenData, thisIndex, thisNode.visuals.transform);

        if (reactionNodes.Count > 0)
        {
            // The nth pick activates reactionNodes[n-1]; picks past the end of the list, and null
            // entries, activate nothing.
            if (num - 1 < reactionNodes.Count)
            {   
                if (reactionNodes[num - 1])
                {
                    reactionNodes[num - 1].gameObject.SetActive(true);
                }
            }
        }

        bool allPicked = true;
        foreach (PickTriggerNode pickTriggerNode in pickTriggerNodes)
        {
            allPicked = allPicked && pickTriggerNode.picked;
        }

        if (allPicked)
        {
            missionScreen.AllItemsCollected();
            if (!missionScreenData) allWorldToGuiDone = true;
        }
    }

    void OnWorldToGUIDone(GameNode questNode)
    {
        bool allPicked = true;
        foreach (PickTriggerNode pickTriggerNode in pickTriggerNodes)
        {
            allPicked = allPicked && pickTriggerNode.picked;
        }

        // If all are picked and reactions are done or not awaited, finish now; otherwise the flag
        // below hands the wait over to Update.
        if (allPicked)
        {
            if (!waitForReaction || reactions <= 0)
            {
                onStepDone(this);
                return;
            }
        }

        if (allPicked) allWorldToGuiDone = true;
    }

    void Update()
    {
        if (allWorldToGuiDone)
        {
            if (!waitForReaction || reactions <= 0)
            {
                onStepDone(this);
                return;
            }
        }
    }
}
