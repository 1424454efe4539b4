/*
 * Holds the data for one NPC interaction. On enable, it gives the instantiated NPC's speaker a
 * look-at animator controller.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

public class InteractionSet : MonoBehaviour
{
    public AssetReference npc;
    public string nameToInstantiateWith;
    public RuntimeAnimatorController lookAtAnimatorController;

    public GameObject instantiatedNPC;

    private void OnEnable()
    {
        // instantiatedNPC must be assigned before this component is enabled. The controller is
        // swapped only when a look-at animator exists.
        var speakerCharacter = instantiatedNPC.GetComponentInChildren<SpeakerCharacter>();
        if(speakerCharacter && speakerCharacter.lookAtAnimator) {
            speakerCharacter.lookAtAnimator.runtimeAnimatorController = lookAtAnimatorController;
        }
    }
}
