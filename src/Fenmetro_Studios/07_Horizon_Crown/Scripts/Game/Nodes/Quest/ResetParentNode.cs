/*
 * On enable, resets the parent node with active set to true.
 */
using UnityEngine;

public class ResetParentNode : GameNode
{
    void OnEnable()
    {
        parent.ResetNode(true);
    }
}
