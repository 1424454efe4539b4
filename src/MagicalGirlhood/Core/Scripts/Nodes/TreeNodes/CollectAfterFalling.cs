/*
 * Once the linked FallingObject finishes falling, sends the magic bit to follow the node's
 * character body and enables the collection trigger.
 */
using UnityEngine;

public class CollectAfterFalling : MonoBehaviour
{
    public MagicBit magicBit;
    public Collider magicBitCollectionTrigger;
    public FallingObject fallingObject;

    private void OnEnable()
    {
        fallingObject.onFinishFalling += Collect;
    }

    private void OnDisable()
    {
        fallingObject.onFinishFalling -= Collect;
    }

    private void Collect()
    {
        magicBit.ForceFollowTarget(fallingObject.parentNode.GetCharacter().bodyController.body, 0f);
        magicBitCollectionTrigger.enabled = true;
    }
}
