/*
 * Drives the save indicator. FadeIn adds the save canvas's camera to the main camera's URP camera
 * stack so that canvas renders with it. FadeOut fires the icon animator's "out" trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Fenmetro;

public class SaveTransition : MonoBehaviour
{
    [SerializeField] private Canvas fullScreenTransitionCanvasSave;
    [SerializeField] private Animator saveIconAnimator;

    List<Camera> cameraStack;


    public void FadeIn()
    {
        if (null != Fenmetro.NonPersistentSingleton<BaseSystem>.Get().globalReferences.MainCamera)
        {
            cameraStack = Fenmetro.NonPersistentSingleton<BaseSystem>.Get().globalReferences.MainCamera.GetUniversalAdditionalCameraData().cameraStack;
            // Requires a main camera, a stack and a canvas camera; the Contains check keeps
            // repeated FadeIn calls from adding the same camera twice.
            if (null != cameraStack && null != fullScreenTransitionCanvasSave.worldCamera && false == cameraStack.Contains(fullScreenTransitionCanvasSave.worldCamera))
            {
                cameraStack.Add(fullScreenTransitionCanvasSave.worldCamera);
            }
        }
    }

    public void FadeOut()
    {
        saveIconAnimator.SetTrigger("out");
    }
}
