/*
 * On enable, unpauses or pauses the given audio source, depending on enable; a missing source is
 * skipped. Update reports done every enabled frame.
 */
using UnityEngine;


public class ToggleAudioSourceNode : GameNode
{
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private bool enable;

    void OnEnable()
    {
        if (audioSource == null)
        {
            return;
        }

        if (enable)
        {
            audioSource.UnPause();
        }
        else
        {
            audioSource.Pause();
        }
    }

    void Update()
    {
        onStepDone(this);
    }
}
