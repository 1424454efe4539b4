using UnityEngine;

/// <summary>
/// Receives another node and resets it
/// </summary>
public class ResetNode : GameNode
{
    public GameNode nodeToReset;

    void OnEnable()
    {
        if (nodeToReset)
        {
            nodeToReset.ResetNode(true);
        }
        
        onStepDone(this);
    }
}
