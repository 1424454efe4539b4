/*
 * Plays one clip; a request made while it plays is remembered and replays the clip after it stops,
 * if still recent.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioClipChannel : MonoBehaviour
{
    public AudioSource audioSource;
    public float requestTolerance = 0.5f;
    public float lastRequest = float.NegativeInfinity;
    private float duration;
    void Start()
    {
        duration = audioSource.clip.length;
    }

    public void Play()
    {
        if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }
        else
        {
            lastRequest = Time.time;
        }
    }

    void Update()
    {
        // With a 2 s clip and tolerance 0.5, only a request in the last second before it stopped
        // triggers the replay.
        if (!audioSource.isPlaying && Time.time - (requestTolerance * duration) < lastRequest)
        {
            Play();
        }
    }
}
