/*
 * Runs a quest as a chain of child nodes (start, objectives, completed) linked through their
 * onStepDone callbacks. When the start node finishes, it is hidden and either every objective or
 * only the first is activated. Each finished objective is hidden and the next objective or the
 * completed node is activated. When the completed node finishes, the quest fires OnQuestComplete,
 * stores a "completed" flag in its DataObject and reports its own step done.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[RequireComponent(typeof(DataObject))]
public class QuestNode : GameNode
{
    public GameNode startNode;
    public List<GameNode> objectiveNodes;
    public GameNode completedNode;
    public DataObject dataObject;

    public Action OnQuestComplete = () => { };
    public bool enableAllObjectives;

    void OnEnable()
    {
        // With no objectives, no callbacks are attached at all, so the quest never advances.
        if (objectiveNodes.Count == 0)
        {
            return;
        }

        startNode.onStepDone += OnQuestStarted;

        foreach (GameNode objectiveNode in objectiveNodes)
        {
            objectiveNode.onStepDone += OnObjectiveCompleted;
        }

        completedNode.onStepDone += OnQuestFinished;
    }

    /// <summary>
    /// Detaches exactly the handlers OnEnable attached, under the same empty-list guard, so
    /// re-enabling does not add duplicate subscriptions.
    /// </summary>
    void OnDisable()
    {
        if (objectiveNodes.Count == 0)
        {
            return;
        }

        startNode.onStepDone -= OnQuestStarted;

        foreach (GameNode objectiveNode in objectiveNodes)
        {
            objectiveNode.onStepDone -= OnObjectiveCompleted;
        }

        completedNode.onStepDone -= OnQuestFinished;
    }

    void OnQuestStarted(GameNode node)
    {
        onStepStarted(this);

        node.gameObject.SetActive(false);

        if (enableAllObjectives)
        {
            foreach (GameNode objectiveNode in objectiveNodes)
            {
                objectiveNode.gameObject.SetActive(true);
            }
        }
        else
        {
            objectiveNodes[0].gameObject.SetActive(true);
        }
    }

    void OnObjectiveCompleted(GameNode node)
    {
        // IndexOf gives -1 for a node not in the list, which makes this 0. For the second of three
        // objectives (position 1), it gives 2, the next objective to show.
        int index = objectiveNodes.IndexOf(node) + 1;

        node.gameObject.SetActive(false);

        if (enableAllObjectives)
        {
            // In parallel mode, the completed node appears only after every objective has
            // deactivated itself, whatever the order.
            if (!objectiveNodes.Exists(n => n.gameObject.activeSelf))
            {
                completedNode.gameObject.SetActive(true);
            }
        }
        else if (index >= objectiveNodes.Count)
        {
            completedNode.gameObject.SetActive(true);
        }
        else
        {
            objectiveNodes[index].gameObject.SetActive(true);
        }
    }

    void OnQuestFinished(GameNode node)
    {
        OnQuestComplete?.Invoke();

        SaveQuestCompleted();

        completedNode.gameObject.SetActive(false);

        onStepDone(this);
    }

    /// <summary>
    /// Objectives and the completed node are reset inactive, and only the start node is reset
    /// active, so the quest replays from its start.
    /// </summary>
    public override void ResetNode(bool active = true)
    {
        base.ResetNode(active);

        foreach (GameNode objectiveNode in objectiveNodes)
        {
            objectiveNode.ResetNode(false);
        }
        completedNode.ResetNode(false);
        startNode.ResetNode(true);
    }

    private void SaveQuestCompleted()
    {
        // Skipped when there is no DataObject or no data dictionary, so nothing is saved in that
        // case.
        if (null != dataObject && dataObject.data != null)
        {
            if (!dataObject.data.ContainsKey("completed"))
            {
                dataObject.data.Add("completed", true);
            }
            else
            {
                dataObject.data["completed"] = true;
            }
            dataObject.Save();
        }
    }
}
