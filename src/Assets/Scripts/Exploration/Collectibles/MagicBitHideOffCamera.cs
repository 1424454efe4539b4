/*
 * Hides a magic bit's mesh renderers and animators while the DetectWhenOnCamera detector reports
 * it off screen, and shows them again when it becomes visible. Awake subscribes to the detector
 * and switches it on. ActivateHideOnCamera and DeactivateHideOnCamera toggle the detector's
 * detectorActive flag, and hideActive makes repeated calls do nothing. OnDestroy removes the
 * subscriptions when the detector still exists.
 */
using UnityEngine;

public class MagicBitHideOffCamera : MonoBehaviour
{
    [SerializeField] DetectWhenOnCamera detector;

    public DetectWhenOnCamera Detector { get => detector; }

    [SerializeField] bool autoFill = true;

    [SerializeField] MeshRenderer[] meshRenderers;
    [SerializeField] Animator[] animators;

    bool hideActive;

    void Awake()
    {
        detector.onVisible += ShowMagicBit;
        detector.onInvisible += HideMagicBit;

        ActivateHideOnCamera();
    }

    public void ActivateHideOnCamera()
    {
        if (!hideActive)
        {
            detector.detectorActive = true;
            hideActive = true;
        }
    }

    public void DeactivateHideOnCamera()
    {
        if (hideActive)
        {
            detector.detectorActive = false;
            hideActive = false;
        }
    }

    void ShowMagicBit()
    {
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].enabled = true;
        }

        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = true;
            // Playing the appear clip at normalized time 1 jumps to its last frame, so the bit
            // reappears fully shown instead of replaying the appear animation.
            animators[i].Play("MagicBit_appear01_AN", -1, 1);
        }
    }

    void HideMagicBit()
    {
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].enabled = false;
        }

        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = false;
        }
    }


    void OnDestroy()
    {
        if (null != detector)
        {
            detector.onVisible -= ShowMagicBit;
            detector.onInvisible -= HideMagicBit;
        }
    }


}
