/*
 * Plays a message's voice clip by alternating between paired Localize components and AudioSources.
 * The audio term is assigned to the current slot's Localize, the paired source's clip is played,
 * and the index moves to the next slot. Returns the clip length, or 0 when nothing plays, in which
 * case every source is stopped.
 */
using I2.Loc;
using UnityEngine;

public class PopupAudio : MonoBehaviour
{
    public Localize[] localizes = default;
    public AudioSource[] audioSources = default;

    private int index = 0;
    /// <summary>
    /// Holds the source used most recently; PopupsUI pauses and resumes it.
    /// </summary>
    public AudioSource audioSource = null;
    public float Play(MessageObject messageObject)
    { 
        var soundDuration = 0f;
        if (null != messageObject)
        {
            if (!string.IsNullOrEmpty(messageObject.audioTerm))
            {
                localizes[index].Term = messageObject.audioTerm;
                audioSource = audioSources[index];
                if (null != audioSource.clip)
                {
                    soundDuration = audioSource.clip.length;
                    audioSource.Play();
                    if (messageObject.stopPrevoiusAudio)
                    {
                        // The next slot is the one about to be reused. With two slots, playing on
                        // slot 0 stops slot 1, cutting off the previous line.
                        var indexTo = (index + 1) % localizes.Length;
                        audioSources[indexTo].Stop();
                    }
                }
                else
                {
                    foreach (var item in audioSources)
                    {
                        item.Stop();
                    }
                }
                // Advances even when the clip is missing; with two slots the index goes 0, 1, 0.
                index = (index + 1) % localizes.Length;
            }
            else
            {
                foreach (var item in audioSources)
                {
                    item.Stop();
                }
            }
        }
        else
        {
            foreach (var item in audioSources)
            {
                item.Stop();
            }
        }

        return soundDuration;
    }
}
