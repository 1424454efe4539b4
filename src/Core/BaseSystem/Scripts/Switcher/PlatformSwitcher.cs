/*
 * Applies graphics settings to the Universal Render Pipeline and, when enabled, adjusts render
 * scale each frame to hold a target frame rate. Start calls UpdateGraphicsParameters, which copies
 * the pc* inspector values into the active fields and pushes them to vSync,
 * Application.targetFrameRate, the first renderer feature and the global volume's post-processing
 * overrides. Update smooths frame time, derives realFPS and, with dynamic resolution on, moves an
 * index through DynamicResSteps. The index moves forward on below-target frames and back after a
 * sustained on-target period. The chosen entry becomes the URP asset's renderScale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class PlatformSwitcher : MonoBehaviour
{

    public enum TargetFPS { Thirty = 0, Sixty = 1 };

    public bool smoothDeltaTime;
    public int targetFPS;
    public float realFPS;
    /// <summary>
    /// Smoothed frame time in seconds, starting near 1/30 s; Update eases it toward Time.deltaTime
    /// and uses it both for realFPS and for timing how long the frame rate has held.
    /// </summary>
    private float deltaTime = 0.0333333f;
    private float durationAtTargetFPS;
    private float fpsShiftVel;
    private float fpsShiftVelTarget;
    bool activeAO = true;
    bool activeBloom = true;
    bool activeDof = true;
    bool activeTonemap = true;
    bool activeColorAdjust = true;

    bool activeMotionBlur = false;
    bool activeDynamicRes = false;

    public Volume globalVolumeObject;
    public UniversalRenderPipelineAsset urpAsset;
    public ForwardRendererData rendererData;

    /// <summary>
    /// Added to realFPS before the comparison with targetFPS, so with 0.25 a measured 59.8 at a
    /// target of 60 becomes 60.05 and counts as on target.
    /// </summary>
    public float dynamicResDeadzone = 0.25f;
    private int framesSinceDynamicResChanged = 0;
    private int framesBelowTargetFPS = 0;
    /// <summary>
    /// Smoothed seconds of on-target frames needed before the index steps back one entry in
    /// DynamicResSteps.
    /// </summary>
    public float targetFPSDurationThreshold = 1f; //1sec
    public int notAtTargetFPSFrameThreshold = 1;

    /// <summary>
    /// With 0 the first below-target frame moves the index; with N, N below-target frames must pass
    /// since the last change.
    /// </summary>
    public int dynamicResChangedThreshold = 0;
    MSAASamples sMSAA = MSAASamples.MSAA2x;
    bool sAO = true;
    bool sTonemap = true;
    bool sColorAdjust = true;
    bool sDynamicRes = true;
    private bool skipDeltaTimeThisFrame;
    /// <summary>
    /// Render scales picked by targetDynamicResStep; it needs at least one entry while dynamic
    /// resolution is active, because Update indexes it every frame.
    /// </summary>
    public List<float> DynamicResSteps;
    private int targetDynamicResStep;

    public int debugTargetFPS;
    /// <summary>
    /// One-shot inspector switch: the next Update reapplies UpdateGraphicsParameters and then
    /// clears it.
    /// </summary>
    public bool REAPPLY_SETTINGS;
    public bool dockedSwitch = false;

    private TargetFPS sTargetFPS = TargetFPS.Thirty;
    private bool sBloom = false;
    private bool sDof = false;
    private bool sMotionBlur = false;

    [Header("Nintendo Switch")]
    public TargetFPS switchTargetFPS = TargetFPS.Sixty;
    public MSAASamples switchMSAA = MSAASamples.MSAA2x;
    public bool switchAO = true;
    public bool switchBloom = false;
    public bool switchDof = false;
    public bool switchMotionBlur = false;
    public bool switchTonemap = true;
    public bool switchColorAdjust = true;
    public bool switchDynamicRes = true;

  
    public UniversalRenderPipelineAsset urpAssetSwitch;
    public ForwardRendererData rendererSwitch;

    [Header("Nintendo Switch Handheld")]
    public TargetFPS switchHandheldTargetFPS = TargetFPS.Thirty;
    public MSAASamples switchHandheldMSAA = MSAASamples.MSAA2x;
    public bool switchHandheldAO = true;
    public bool switchHandheldBloom = false;
    public bool switchHandheldDof = false;
    public bool switchHandheldMotionBlur = false;
    public bool switchHandheldTonemap = true;
    public bool switchHandheldColorAdjust = true;
    public bool switchHandheldDynamicRes = true;

    public UniversalRenderPipelineAsset urpAssetSwitchHandheld;

    public int androidTargetFPS;
    [Header("Android")]
    public MSAASamples androidMSAA = MSAASamples.MSAA2x;
    public bool androidAO = true;
    public bool androidBloom = false;
    public bool androidDof = false;
    public bool androidMotionBlur = false;
    public bool androidTonemap = true;
    public bool androidColorAdjust = true;
    public bool androidDynamicRes = true;

  
    public int xboTargetFPS;
    [Header("Xbox One")]
    public MSAASamples xboMSAA = MSAASamples.MSAA4x;
    public bool xboAO = true;
    public bool xboBloom = true;
    public bool xboDof = true;
    public bool xboTonemap = true;
    public bool xboColorAdjust = true;
    public bool xboMotionBlur = false;
    public bool xboDynamicRes = false;


 

    public int ps4TargetFPS;
    [Header("Playstation 4")]
    public MSAASamples ps4MSAA = MSAASamples.MSAA4x;
    public bool ps4AO = true;
    public bool ps4Bloom = true;
    public bool ps4Dof = true;
    public bool ps4Tonemap = true;
    public bool ps4ColorAdjust = true;
    public bool ps4MotionBlur = false;
    public bool ps4DynamicRes = false;

  

 
    public int xbsTargetFPS;
    [Header("Xbox Series")]
    public MSAASamples xbsMSAA = MSAASamples.MSAA8x;
    public bool xbsAO = true;
    public bool xbsBloom = true;
    public bool xbsDof = true;
    public bool xbsTonemap = true;
    public bool xbsColorAdjust = true;
    public bool xbsMotionBlur = false;
    public bool xbsDynamicRes = false;


   

    public int ps5TargetFPS;
    [Header("Playstation 5")]
    public MSAASamples ps5MSAA = MSAASamples.MSAA8x;
    public bool ps5AO = true;
    public bool ps5Bloom = true;
    public bool ps5Dof = true;
    public bool ps5Tonemap = true;
    public bool ps5ColorAdjust = true;
    public bool ps5MotionBlur = false;
    public bool ps5DynamicRes = false;

 

    public int pcTargetFPS;
    [Header("Windows PC")]
    public MSAASamples pcMSAA = MSAASamples.MSAA4x;
    public bool pcAO = true;
    public bool pcBloom = true;
    public bool pcDof = true;
    public bool pcTonemap = true;
    public bool pcColorAdjust = true;
    public bool pcMotionBlur;
    public bool pcDynamicRes;

    void Start()
    {
        UpdateGraphicsParameters();
    }


  
    void Update()
    {
        // After a step change the average restarts at 1/targetFPS rather than carrying older
        // frames; a target of 60 gives 0.01667 s.
        if (skipDeltaTimeThisFrame)
        {
            this.skipDeltaTimeThisFrame = false;
            deltaTime = 1f/this.targetFPS;
        }
        else
        {
            // Exponential moving average with weight 1/8: from 0.0333 s, a 0.05 s frame moves it
            // to 0.0333 + 0.0167 × 0.125 ≈ 0.0354 s.
            deltaTime += (Time.deltaTime - deltaTime) * 0.125f;
        }
        
        if (smoothDeltaTime)
        {
            realFPS = 1.0f / deltaTime;
        }
        else
        {
            realFPS = 1.0f / Time.deltaTime;
        }
        if (REAPPLY_SETTINGS)
        {
            UpdateGraphicsParameters();
            REAPPLY_SETTINGS = false;
        }
        if (activeDynamicRes)
        {
          
            // The deadzone stays in realFPS, so while dynamic resolution is on the public field
            // reads slightly above the measured rate.
            this.realFPS += this.dynamicResDeadzone;
            if(this.realFPS < this.targetFPS)
            {
                if(this.framesSinceDynamicResChanged >= this.dynamicResChangedThreshold)
                {
                    // Below target and allowed to change: advance one entry, clamped at the last
                    // index; skipDeltaTimeThisFrame is set only when the index actually moved.
                    this.targetDynamicResStep += 1;
                    if(this.targetDynamicResStep >= this.DynamicResSteps.Count)
                    {
                        this.targetDynamicResStep -= 1;
                    }
                    else
                    {
                        this.skipDeltaTimeThisFrame = true;
                    }
                    this.durationAtTargetFPS = 0f;
                    this.framesSinceDynamicResChanged = 0;
                }
                else
                {
                    // Change not yet allowed, so the frames since the last change are counted
                    // toward dynamicResChangedThreshold.
                    this.framesBelowTargetFPS += 1;
                    this.framesSinceDynamicResChanged += 1;
                }
            }
            else
            {
                // On target: accumulate smoothed time; reaching targetFPSDurationThreshold lets
                // the index step back.
                this.durationAtTargetFPS += deltaTime;
                this.framesBelowTargetFPS = 0;


                if (this.durationAtTargetFPS >= this.targetFPSDurationThreshold)
                {
                    // Step back one entry, clamped at 0, and restart both the duration and the
                    // frame counter.
                    this.targetDynamicResStep -= 1;
                    if(this.targetDynamicResStep < 0)
                    {
                        this.targetDynamicResStep = 0;
                    }
                    else
                    {
                        this.skipDeltaTimeThisFrame = true;
                    }
                    this.durationAtTargetFPS = 0f;
                    this.framesSinceDynamicResChanged = 0;
                }
            }
            // The selected entry is written to the URP asset every frame, not only when the index
            // changes.
            this.urpAsset.renderScale = this.DynamicResSteps[this.targetDynamicResStep];
        }
        else
        {
            // Without dynamic resolution the render scale is held at 1.
            this.urpAsset.renderScale = 1;
        }
        //Debug Purposes
        Application.targetFrameRate = debugTargetFPS;


    }

    /// <summary>
    /// Only the pc* fields are read here; the Switch, Android and console groups are not used by
    /// this method.
    /// </summary>
    void UpdateGraphicsParameters()
    {
        targetFPS = pcTargetFPS;
        activeAO = pcAO;
        activeBloom = pcBloom;
        activeDof = pcDof;
        activeTonemap = pcTonemap;
        activeColorAdjust = pcColorAdjust;
        activeMotionBlur = pcMotionBlur;
        activeDynamicRes = pcDynamicRes;

        // Unity honours targetFrameRate on most platforms only when vSyncCount is 0, so vSync is
        // switched off first.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = targetFPS;

        // Update writes debugTargetFPS to targetFrameRate every frame, so it is seeded here;
        // realFPS starts at the target.
        debugTargetFPS = targetFPS;
        realFPS = targetFPS;

        // Ambient occlusion is toggled through whichever renderer feature sits at index 0 of
        // rendererData.
        rendererData.rendererFeatures[0].SetActive(activeAO);

        // TryGet yields null when the profile lacks that override, so each effect is set only if
        // present and otherwise skipped.
        globalVolumeObject.profile.TryGet<Bloom>(out Bloom bloomProfile);
        if (bloomProfile)
        {
            bloomProfile.active = activeBloom;
        }

        globalVolumeObject.profile.TryGet<DepthOfField>(out DepthOfField dofProfile);
        if (dofProfile)
        {
            dofProfile.active = activeDof;
        }

        globalVolumeObject.profile.TryGet<Tonemapping>(out Tonemapping tonemapperProfile);
        if (tonemapperProfile)
        {
            tonemapperProfile.active = activeTonemap;
        }

        globalVolumeObject.profile.TryGet<ColorAdjustments>(out ColorAdjustments colorAdjustmentsProfile);
        if (colorAdjustmentsProfile)
        {
            colorAdjustmentsProfile.active = activeColorAdjust;
        }

        globalVolumeObject.profile.TryGet<MotionBlur>(out MotionBlur MotionBlurProfile);
        if (MotionBlurProfile)
        {
            MotionBlurProfile.active = activeMotionBlur;
        }
    }

    private void DynamicResolution()
    {
    }

}
