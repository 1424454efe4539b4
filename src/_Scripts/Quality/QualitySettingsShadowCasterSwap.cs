/*
 * Swaps which meshes cast shadows when the quality level changes. Update checks the level every
 * frame but reapplies only on a change. Shadows count as high quality when the URP asset's main or
 * additional light shadowmap resolution is 2048 or more. Then high-poly casters cast shadows,
 * two-sided if set, and low-poly casters are either deactivated or left visible without shadows.
 * Otherwise high-poly casters stop casting, and low-poly casters become active and cast shadows,
 * or only shadows when lowPolyShadowsOnly is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;


public class QualitySettingsShadowCasterSwap : MonoBehaviour
{
    public List<MeshRenderer> HighPolyCaster;
    public List<MeshRenderer> LowPolyCaster;
    public bool highPolyTwoSided;
    public bool lowPolyShadowsOnly;

    /// <summary>
    /// Starts at -1, which no quality level index equals, so the first Update always applies the
    /// settings.
    /// </summary>
    int currentQualityLevel = -1;
    private void Update()
    {
        int qualityLevel = QualitySettings.GetQualityLevel();
        if (currentQualityLevel != qualityLevel)
        {
            bool highQualityShadow = false;
            UniversalRenderPipelineAsset settings = ((UniversalRenderPipelineAsset)QualitySettings.renderPipeline);
            // A 1024 main light map with a 2048 additional light map still counts as high quality,
            // because meeting either test is enough.
            if (settings.mainLightShadowmapResolution >= 2048 | settings.additionalLightsShadowmapResolution >= 2048)
                highQualityShadow = true;

            foreach (var meshRenderer in HighPolyCaster)
            {
                if (highQualityShadow)
                {
                    if (highPolyTwoSided)
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided;
                    else
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                }
                else
                {
                    meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }
            foreach (var meshRenderer in LowPolyCaster)
            {
                if (highQualityShadow)
                {
                    if (lowPolyShadowsOnly)
                    {
                        //Disable game object
                        meshRenderer.gameObject.SetActive(false);
                    }
                    else
                    {
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        meshRenderer.gameObject.SetActive(true);
                    }
                }
                else
                {
                    meshRenderer.gameObject.SetActive(true);
                    if (lowPolyShadowsOnly)
                    {
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
                    }
                    else
                    {
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                    }
                }

            }
        }
        currentQualityLevel = qualityLevel;
    }
}
