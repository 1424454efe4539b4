/*
 * Each frame, drives a mixer volume parameter from a 0..1 interpolator, mapping 0 to -80 dB and 1
 * to 0 dB.
 */
using UnityEngine;
using UnityEngine.Audio;
using Fenmetro;

public class FadeAudio : MonoBehaviour
{
    public AudioMixer audioMixer;
    public string volumeParameter;

    public FloatInterpolator floatInterpolator;
    
    private float initialValue;

    void Update()
    {
        audioMixer.SetFloat(volumeParameter, (floatInterpolator.value - 1) * 80);
    }

    void OnDisable()
    {
        Update();
    }

    public void FadeIn()
    {
        // Restores the level saved by FadeOut: -20 dB gives (80-20)/80 = 0.75, which Update maps
        // back to -20; before any FadeOut, initialValue is 0, giving 1.
        float targetValue = Mathf.Clamp01((80 + initialValue) / 80);
        floatInterpolator.InterpolateTo(targetValue);
    }

    public void FadeOut()
    {
        audioMixer.GetFloat(volumeParameter, out initialValue);
        floatInterpolator.InterpolateTo(0);
    }
}
