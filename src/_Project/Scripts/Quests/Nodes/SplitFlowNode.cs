/*
 * Treats its child GameNodes as alternative branches: any child finishing finishes this node. When
 * a node from splitNodes reports done, only the child that is that node's parent stays active and
 * every other branch is deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplitFlowNode : GameNode
{
    [SerializeField] private List<GameNode> splitNodes;

    private List<GameNode> flowNodes = new List<GameNode>();
    
    private void OnEnable()
    {
        // find children nodes
        flowNodes.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            GameNode node = transform.GetChild(i).GetComponent<GameNode>();
            if (null == node)
                continue;
            flowNodes.Add(node);
            node.onStepDone += FinishNode;
        }

        foreach(GameNode node in splitNodes)
        {
            node.onStepDone += SplitFlow;
        }
    }

    private void OnDisable()
    {
        foreach (GameNode node in flowNodes)
        {
            node.onStepDone -= FinishNode;
        }
    }

    private void FinishNode(GameNode node)
    {
        onStepDone(this);
    }

    private void SplitFlow(GameNode node)
    {
        for (int i = 0; i < flowNodes.Count; i++)
        {
            // A split node whose parent is not one of the children leaves all branches
            // deactivated.
            flowNodes[i].gameObject.SetActive(node.parent == flowNodes[i]);
        }
    }
}
