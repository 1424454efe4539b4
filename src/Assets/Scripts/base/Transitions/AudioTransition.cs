/*
 * Switches a FadeAudio object on for each fade and off again when its interpolator reports the
 * fade finished, so the mixer volume is driven only while a fade runs. Deactivation runs
 * FadeAudio's OnDisable, which applies the final volume once more.
 */
using UnityEngine;
using UnityEngine.Audio;
using Fenmetro;

public class AudioTransition : MonoBehaviour
{
    public FadeAudio fadeAudio;

    void Start()
    {
        fadeAudio.floatInterpolator.onInterpolationFinishedEvent += OnFadeFinished;
    }

    void OnDestroy()
    {
        if (null != fadeAudio)
        {
            fadeAudio.floatInterpolator.onInterpolationFinishedEvent -= OnFadeFinished;
        }
    }

    public void FadeIn()
    {
        fadeAudio.gameObject.SetActive(true);
        fadeAudio.FadeIn();
    }

    public void FadeOut()
    {
        fadeAudio.gameObject.SetActive(true);
        fadeAudio.FadeOut();
    }

    private void OnFadeFinished()
    {
        fadeAudio.gameObject.SetActive(false);
    }
}
