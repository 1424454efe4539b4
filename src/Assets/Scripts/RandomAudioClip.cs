using UnityEngine;

public class RandomAudioClip : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip[] clips = new AudioClip[0];

    public void PlayRandom()
    {
        if (clips.Length == 0)
        {
            return;
        }
        audioSource.clip = clips[Random.Range(0, clips.Length)];
        audioSource.Play();
    }
}
