/*
 * Keeps one AudioClipChannel per clip, each on a child object named after the clip and holding an
 * AudioSource with that clip and playOnAwake off. Play creates the channel on first use, or again
 * if the stored one was destroyed and compares equal to null, and then plays it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioClipChannels : MonoBehaviour
{
    private readonly Dictionary<AudioClip, AudioClipChannel> channels = new Dictionary<AudioClip, AudioClipChannel>();

    public void Play(AudioClip clip)
    {
        if (!channels.TryGetValue(clip, out AudioClipChannel channel) || channel == null)
        {
            GameObject channelObject = new GameObject(clip.name);
            channelObject.transform.SetParent(transform, false);
            AudioSource audioSource = channelObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.clip = clip;
            channel = channelObject.AddComponent<AudioClipChannel>();
            channel.audioSource = audioSource;
            channels[clip] = channel;
        }
        channel.Play();
    }
}
