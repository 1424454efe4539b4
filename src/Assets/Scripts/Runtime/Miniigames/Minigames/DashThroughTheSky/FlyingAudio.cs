/*
 * Holds an AudioSource reference and an inspector-editable list of clips for the flying minigame's
 * audio.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlyingAudio : MonoBehaviour
{
    public AudioSource audioSource;
    public List<AudioClip> audios = new List<AudioClip>();

    private float startCurveTime;
    private float timePlaying;
    private AudioClip newClip;

    float step;

    public void Play()
    {
    }

    public void Stop()
    {
    }

    public void Resume()
    {
    }

    public void Update()
    {
    }
}
