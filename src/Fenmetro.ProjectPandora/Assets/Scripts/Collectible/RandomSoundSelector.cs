/*
 * Plays clips on one AudioSource, choosing random clips by stepping an index by a random offset. A
 * flag marks a special clip in progress: while that clip is still sounding, further requests of
 * either kind are ignored. Once it stops, the next request clears the flag and plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomSoundSelector : MonoBehaviour
{
    [SerializeField]
    AudioSource audioSource;

    [SerializeField]
    private List<AudioClip> randomAudios;

    [SerializeField]
    private List<AudioClip> specialAudios;

    /// <summary>
    /// specialSound is set while a special clip is the current one; lastIndex is the last list
    /// position chosen and is shared by the random and special lists.
    /// </summary>
    bool specialSound;
    int lastIndex;

    public void StartAudio()
    {
        if (!specialSound)
        {
            var index = UnityEngine.Random.Range(0, randomAudios.Count);
            // Random.Range with int bounds excludes the maximum, so the step is 0 to Count - 1.
            // With 4 clips, lastIndex 2 and step 3, the next index is (2 + 3) % 4 = 1. The list
            // must not be empty, because the modulo needs a nonzero count.
            lastIndex = (lastIndex + index) % randomAudios.Count;
            audioSource.clip = randomAudios[lastIndex];
            audioSource.Play();
        }
        else
        {
            // While a special clip is still playing, the random request is dropped.
            if (!audioSource.isPlaying)
            {
                specialSound = false;
                var index = UnityEngine.Random.Range(0, randomAudios.Count);
                lastIndex = (lastIndex + index) % randomAudios.Count;
                audioSource.clip = randomAudios[lastIndex];
                audioSource.Play();
            }    
        }
    }

    public void PauseAudio()
    {
        audioSource.Pause();
    }

    public void RestartAudio()
    {
        audioSource.UnPause();
    }

    public void StopAudio()
    {
        audioSource.Stop();
    }

    public void RepeatAudio()
    {
        audioSource.Play();
    }

    public void StartSpecialAudio(int index)
    {
        if (!specialSound)
        {
            // An index past the end is clamped to the last special clip, so 5 with 3 clips plays
            // clip 2.
            int validIndex = (index >= specialAudios.Count) ? specialAudios.Count - 1 : index;
            audioSource.clip = specialAudios[validIndex];
            audioSource.Play();
            specialSound = true;
        }
        else
        {
            if (!audioSource.isPlaying)
            {
                specialSound = false;
                int validIndex = (index >= specialAudios.Count) ? specialAudios.Count - 1 : index;
                audioSource.clip = specialAudios[validIndex];
                audioSource.Play();
                specialSound = true;
            }
        }
    }
    /// <summary>
    /// Chooses a special clip with the same stepping rule as StartAudio, applied to the special
    /// list.
    /// </summary>
    public void StartRandomSpecialAudio()
    {
        if (!specialSound)
        {
            var index = UnityEngine.Random.Range(0, specialAudios.Count);
            lastIndex = (lastIndex + index) % specialAudios.Count;
            audioSource.clip = specialAudios[lastIndex];
            audioSource.Play();
            specialSound = true;
        }
        else
        {
            if (!audioSource.isPlaying)
            {
                specialSound = false;
                var index = UnityEngine.Random.Range(0, specialAudios.Count);
                lastIndex = (lastIndex + index) % specialAudios.Count;
                audioSource.clip = specialAudios[lastIndex];
                audioSource.Play();
                specialSound = true;
            }
        }
    }
}
