// Stand-in for Cinemachine's virtual cameras and their pipeline components: a priority, a lens and the component settings the game tunes.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        public int m_Priority = 10;

        public int Priority
        {
            get => m_Priority;
            set => m_Priority = value;
        }

        public GameObject VirtualCameraGameObject => gameObject;

        void OnEnable()
        {
            CinemachineCore.Instance.AddCamera(this);
        }

        void OnDisable()
        {
            CinemachineCore.Instance.RemoveCamera(this);
        }
    }

    [System.Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
        public float Dutch;
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T component = GetComponent<T>();
            if (component == null)
            {
                Transform pipeline = transform.Find("cm");
                component = pipeline != null ? pipeline.GetComponent<T>() : null;
            }
            return component;
        }

        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            // This stub adds the component to the camera's own GameObject and keeps any component
            // already there; Cinemachine instead adds it to the hidden pipeline child and destroys
            // the existing component of the same stage.
            return gameObject.AddComponent<T>();
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public float m_ScreenX = 0.5f;
        public float m_ScreenY = 0.5f;
    }

    public class CinemachineTrackedDolly : CinemachineComponentBase
    {
        public float m_PathPosition;
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
    }
}
