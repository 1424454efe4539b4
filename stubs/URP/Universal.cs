// Stand-in for the Universal Render Pipeline (UnityEngine.Rendering.Universal): the pipeline asset, renderer data, camera data and post-processing overrides keep their settings.
using System.Collections.Generic;

namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        [SerializeField] float m_RenderScale = 1f;
        [SerializeField] float m_ShadowDistance = 50f;
        [SerializeField] int m_MainLightShadowmapResolution = 2048;
        [SerializeField] int m_AdditionalLightsShadowmapResolution = 2048;

        public float renderScale
        {
            get => m_RenderScale;
            set => m_RenderScale = Mathf.Clamp(value, 0.1f, 2f);
        }

        public float shadowDistance
        {
            get => m_ShadowDistance;
            set => m_ShadowDistance = Mathf.Max(0f, value);
        }

        public int mainLightShadowmapResolution
        {
            get => m_MainLightShadowmapResolution;
            set => m_MainLightShadowmapResolution = value;
        }

        public int additionalLightsShadowmapResolution
        {
            get => m_AdditionalLightsShadowmapResolution;
            set => m_AdditionalLightsShadowmapResolution = value;
        }
    }

    public abstract class ScriptableRendererFeature : ScriptableObject
    {
        [SerializeField] bool m_Active = true;

        public bool isActive => m_Active;

        public void SetActive(bool active)
        {
            m_Active = active;
        }
    }

    public abstract class ScriptableRendererData : ScriptableObject
    {
        [SerializeField] List<ScriptableRendererFeature> m_RendererFeatures = new List<ScriptableRendererFeature>();

        public List<ScriptableRendererFeature> rendererFeatures => m_RendererFeatures;
    }

    public class ForwardRendererData : ScriptableRendererData
    {
    }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        [SerializeField] List<Camera> m_Cameras = new List<Camera>();

        /// <summary>
        /// Always returns the list; URP returns null with a warning when the camera's render type
        /// is not Base.
        /// </summary>
        public List<Camera> cameraStack => m_Cameras;
    }

    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            if (!camera.gameObject.TryGetComponent(out UniversalAdditionalCameraData data))
            {
                data = camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
            }
            return data;
        }
    }

    /// <summary>
    /// Has no parameters here; URP's Bloom has settings such as intensity and threshold.
    /// </summary>
    public sealed class Bloom : VolumeComponent
    {
    }

    public sealed class DepthOfField : VolumeComponent
    {
    }

    public sealed class Tonemapping : VolumeComponent
    {
    }

    public sealed class ColorAdjustments : VolumeComponent
    {
    }

    public sealed class MotionBlur : VolumeComponent
    {
    }
}
