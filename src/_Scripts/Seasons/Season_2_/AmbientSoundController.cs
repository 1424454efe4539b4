/*
 * Wraps one audio source so that swapping its clip and starting playback are separate calls.
 */
using UnityEngine;

public class AmbientSoundController : MonoBehaviour
{
    public AudioSource ambientSound;

    public void Play()
    {
        ambientSound.Play();
    }
    public void ChangeSound(AudioClip audioClip)
    {
        ambientSound.clip = audioClip;
    }
}
