/*
 * Fills a set of images from empty to full over a fixed duration, then reports completion, as a
 * hold-to-skip meter. Enabling the component resets the fill and the start time.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class SkipTutorialButton : MonoBehaviour
{
    public float duration = 3;
    public List<Image> fillingBackgrounds;
    private float startTime;

    public Action onAnimtionFinished = delegate { };

    private void OnEnable()
    {
        foreach (var background in fillingBackgrounds)
        {
            background.fillAmount = 0;
        }
        // Unscaled time keeps the meter filling even while Time.timeScale is zero.
        startTime = Time.unscaledTime;
    }

    private void Update()
    {
        var diff = Time.unscaledTime - startTime;
        foreach (var background in fillingBackgrounds)
        {
             // The fill is elapsed time over duration, clamped to 0..1. With duration 3, after 1.5
             // s every image is half full.
             background.fillAmount = Mathf.Clamp01(diff / duration);  
        }
        Debug.Log("Skip diff: " + diff);
        // The completion callback fires on every frame once duration is reached, for as long as
        // the component stays enabled.
        if (diff >= duration)
        {
            this.onAnimtionFinished();
        }
    }
}
