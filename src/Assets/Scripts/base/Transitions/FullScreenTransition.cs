/*
 * Queues callbacks around a FadeUI screen fade. FadeIn queues an action for when the fade-in
 * completes, and FadeOut queues one for when the fade-out completes and the fade object has been
 * switched off. Starting either direction first runs and clears the other direction's pending
 * actions. A fade interrupted by the opposite call therefore still fires its callbacks, just
 * early.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Fenmetro;

public class FullScreenTransition : MonoBehaviour
{
    public FadeUI fadeUI;

    private List<System.Action> fadeInActions = new List<System.Action>();
    private List<System.Action> fadeOutActions = new List<System.Action>();

    void Awake()
    {
        fadeUI.onFadeIn += OnFadeIn;
        fadeUI.onFadeOut += OnFadeOut;
    }

    void OnDestroy()
    {
        if (null != fadeUI)
        {
            fadeUI.onFadeIn -= OnFadeIn;
            fadeUI.onFadeOut -= OnFadeOut;
        }
    }

    public void FadeIn(System.Action action = null)
    {
        foreach (System.Action fadeOutAction in fadeOutActions)
        {
            fadeOutAction();
        }
        fadeOutActions.Clear();
        
        // The same delegate is queued at most once per pending fade, and null is ignored.
        if (null != action && -1 == fadeInActions.IndexOf(action))
        {
            fadeInActions.Add(action);
        }

        fadeUI.gameObject.SetActive(true);
        fadeUI.FadeIn();
    }

    public void FadeOut(System.Action action = null, bool forceFade = false)
    {
        foreach (System.Action fadeInAction in fadeInActions)
        {
            fadeInAction();
        }
        fadeInActions.Clear();

        if (null != action && -1 == fadeOutActions.IndexOf(action))
        {
            fadeOutActions.Add(action);
        }

        fadeUI.FadeOut();
    }

    private void OnFadeIn(FadeUI fadeUI)
    {
        foreach (System.Action fadeInAction in fadeInActions)
        {
            fadeInAction();
        }
        fadeInActions.Clear();
    }

    /// <summary>
    /// Hides the fade object before running the queued fade-out actions, then clears them so each
    /// runs once.
    /// </summary>
    private void OnFadeOut(FadeUI fadeUI)
    {
        this.fadeUI.gameObject.SetActive(false);

        foreach (System.Action fadeOutAction in fadeOutActions)
        {
            fadeOutAction();
        }
        fadeOutActions.Clear();
    }
}
