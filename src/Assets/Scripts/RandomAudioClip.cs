/*
 * Assigns a clip chosen by the RandomSfx to the audio source, then plays it.
 */
using Fenmetro;
using UnityEngine;

public class RandomAudioClip : MonoBehaviour
{
    public AudioSource audioSource;
    public RandomSfx randomSfx;

    public void PlayRandom()
    {
        audioSource.clip = randomSfx.Pick();
        audioSource.Play();
    }
}
