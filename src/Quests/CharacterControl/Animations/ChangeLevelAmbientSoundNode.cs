/*
 * Swaps the ambient sound controller's clip and plays it on enable; completion is reported from
 * Update.
 */
using UnityEngine;

public class ChangeLevelAmbientSoundNode : GameNode
{
    public AudioClip newAmbientSound;

    private void OnEnable()
    {
        var ambientSoundController = GetResource<AmbientSoundController>("");
        ambientSoundController.ChangeSound(newAmbientSound);
        ambientSoundController.Play();
    }

    private void Update()
    {
       onStepDone.Invoke(this); 
    }
}
