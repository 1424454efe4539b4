/*
 * Runs its direct child nodes one at a time in transform order. On enable it deactivates every
 * child, subscribes to their completion and activates the first. Each finished child is disposed
 * and the next one activated; after the last, the sequence raises its own onStepDone.
 */
using System.Collections.Generic;
using UnityEngine;

public class SequenceNode : GameNode
{
    private List<GameNode> nodes = new List<GameNode>();
    private int current;

    void OnEnable()
    {
        nodes.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            // Only direct children are collected; deeper nodes are left to their own parents.
            GameNode node = transform.GetChild(i).GetComponent<GameNode>();
            if (null != node)
            {
                node.gameObject.SetActive(false);
                node.onStepDone += OnChildDone;
                nodes.Add(node);
            }
        }

        // Starting at -1 makes Next activate index 0. With no children, Next immediately reports
        // the sequence as done.
        current = -1;
        Next();
    }

    void OnDisable()
    {
        // Unsubscribing here matters because OnEnable subscribes again, and a handler added twice
        // would advance the sequence twice.
        foreach (GameNode node in nodes)
        {
            node.onStepDone -= OnChildDone;
        }
    }

    public override void ResetNode(bool active = true)
    {
        foreach (GameNode node in nodes)
        {
            node.ResetNode(false);
        }

        // Deactivating first runs OnDisable, which unsubscribes. The base then reactivates, so
        // OnEnable restarts from the first child with fresh subscriptions.
        gameObject.SetActive(false);
        base.ResetNode(active);
    }

    private void OnChildDone(GameNode node)
    {
        // Completion reports from any child other than the current one are ignored, including late
        // or repeated ones.
        if (current < 0 || current >= nodes.Count || node != nodes[current])
        {
            return;
        }

        node.Dispose();
        Next();
    }

    private void Next()
    {
        current++;
        if (current < nodes.Count)
        {
            nodes[current].gameObject.SetActive(true);
        }
        else
        {
            onStepDone(this);
        }
    }
}
