/*
 * Plays a given clip on its AudioSource and ignores null clips.
 */
using UnityEngine;

public class SoundSelector : MonoBehaviour
{
    [SerializeField]
    AudioSource audioSource;

    public void PlayAudio(AudioClip audio)
    {
        if(audio != null)
        {
            audioSource.clip = audio;
            audioSource.Play();    
        }
    }
}
