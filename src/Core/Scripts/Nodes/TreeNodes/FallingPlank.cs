/*
 * Plays a plank's fall animation when the linked StampingNode reports a kick. When restored data
 * contains "on", it jumps to the fallen animation without sound and hides the stamping node's
 * parent object.
 */
using UnityEngine;

public class FallingPlank : MonoBehaviour
{
    //------------------------
    // References
    //------------------------  

    public StampingNode stampingNode;

    [SerializeField] private Animator animator;

    //------------------------
    // Properties
    //------------------------

    //------------------------
    // Serialized
    //------------------------

    [SerializeField] private DataObject dataObject;

    //------------------------
    // Unity events
    //------------------------

    private void OnEnable ()
    {
        // Subscribed only while enabled; OnDisable removes it, so a disabled plank ignores kicks.
        stampingNode.onKick += OnKicked;
    }

    private void OnDisable ()
    {
        stampingNode.onKick -= OnKicked;
    }

    //------------------------
    // Own Methods
    //------------------------

    private void OnKicked ()
    {
        animator.SetTrigger("fall");
    }

    public void OnData ()
    {
        // Only the presence of the key matters; its value is ignored.
        if (dataObject.data.TryGetValue("on", out object value))
        {
            animator.SetTrigger("fallWithoutSound");
            stampingNode.parent.gameObject.SetActive(false);
        }
    }
}
