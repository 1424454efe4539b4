/*
 * Plays a looping walking sound that changes with speed and fades in each new clip along a volume
 * curve. Play picks a clip band from the speed, and Update raises the volume back to the level the
 * source had when enabled.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WalkingParameters
{
    public float maxSpeed;
    public AudioClip clip;
}

public class WalkingAudio : MonoBehaviour
{
    public AudioSource audioSource;

    public List<WalkingParameters> parameters = new List<WalkingParameters>();

    public int lastIndex = -1;

    public float initialVolume;
    public float curveTime;
    private float startCurveTime;
    public AnimationCurve volumeCurve;

    private void OnEnable()
    {
        initialVolume = audioSource.volume;
    }

    public void Play(float speed)
    {
        int index = -1;
        // Scanning from the end, the highest index whose maxSpeed is below the speed wins. With
        // thresholds [0, 2, 4] and a speed of 3, index 1 is chosen. A speed of 0 matches nothing
        // and leaves the current clip playing.
        for (int i = parameters.Count - 1; i >= 0 && index < 0; i--)
        {
            if (parameters[i].maxSpeed < speed)
            {
                index = i;
            }
        }
        // The clip restarts only when the band changes. Stop sets lastIndex to −1, so the next
        // Play always restarts.
        if (0 <= index && index < parameters.Count && index != lastIndex)
        {
            lastIndex = index;
            WalkingParameters parameter = parameters[index];
            audioSource.clip = parameter.clip;
            startCurveTime = Time.time;
            audioSource.volume = 0;
            audioSource.Play();
        }
    }

    public void Stop()
    {
        lastIndex = -1;
        audioSource.volume = 0;
        audioSource.Stop();
    }

    public void Update()
    {
        // easing audio source
        if (0 <= lastIndex && audioSource.volume < initialVolume)
        {
            // Time since the band change, as a fraction of curveTime, read from the curve. The
            // fade stops once the volume reaches initialVolume.
            float time = (Time.time - startCurveTime) / curveTime;
            float rate = volumeCurve.Evaluate(time);
            float volume = initialVolume * rate;
            audioSource.volume = volume;
        }
    }
}
