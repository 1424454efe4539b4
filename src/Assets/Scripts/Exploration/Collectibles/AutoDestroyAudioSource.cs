/*
 * Plays the sound, then destroys the object after the clip length divided by the absolute pitch: a
 * 2 s clip at pitch -2 is destroyed after 1 s.
 */
using UnityEngine;

public class AutoDestroyAudioSource : MonoBehaviour
{
    public AudioSource audioSource;

    public void PlaySound()
    {
        audioSource.Play();
        Destroy(gameObject, audioSource.clip.length / Mathf.Abs(audioSource.pitch));
    }
}
