/*
 * Starts the linked FallingObject's fall each time the StampingNode raises onKick while this
 * component is enabled. Repeat kicks during a fall are ignored by FallingObject.
 */
using UnityEngine;

public class InteractableRamp : MonoBehaviour
{
    //------------------------
    // References
    //------------------------  

    [SerializeField] private StampingNode stampingNode;

    [SerializeField] private FallingObject fallingObject;

    //------------------------
    // Properties
    //------------------------

    //------------------------
    // Serialized
    //------------------------

    //------------------------
    // Unity events
    //------------------------

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so the handler is never added twice.
        stampingNode.onKick += OnKicked;
    }

    private void OnDisable()
    {
        stampingNode.onKick -= OnKicked;
    }

    //------------------------
    // Own Methods
    //------------------------

    private void OnKicked()
    {
        fallingObject.Fall();
    }
}
