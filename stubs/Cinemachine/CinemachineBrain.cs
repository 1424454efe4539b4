// Stand-in for Cinemachine's CinemachineBrain: each LateUpdate it shows the live virtual camera of highest priority, blending as its default blend says.
using UnityEngine;

namespace Cinemachine
{
    [System.Serializable]
    public struct CinemachineBlendDefinition
    {
        /// <summary>
        /// Only Cut and EaseInOut exist here; the real Style enum also has EaseIn, EaseOut, HardIn,
        /// HardOut, Linear and Custom.
        /// </summary>
        public enum Style
        {
            Cut,
            EaseInOut
        }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

        CinemachineVirtualCameraBase _live;
        Vector3 _fromPosition;
        Quaternion _fromRotation;
        float _fromFieldOfView;
        float _blendElapsed;
        float _blendTime;

        public ICinemachineCamera ActiveVirtualCamera => isActiveAndEnabled ? CinemachineCore.Instance.TopCamera() : null;

        public Camera OutputCamera => GetComponent<Camera>();

        void OnEnable()
        {
            CinemachineCore.Instance.AddBrain(this);
        }

        void OnDisable()
        {
            CinemachineCore.Instance.RemoveBrain(this);
            _live = null;
            _blendTime = 0f;
        }

        void LateUpdate()
        {
            CinemachineVirtualCameraBase live = CinemachineCore.Instance.TopCamera();
            if (live == null)
            {
                return;
            }
            Camera output = OutputCamera;
            if (live != _live)
            {
                bool blend = _live != null && m_DefaultBlend.m_Style != CinemachineBlendDefinition.Style.Cut && m_DefaultBlend.m_Time > 0f;
                _blendTime = blend ? m_DefaultBlend.m_Time : 0f;
                _blendElapsed = 0f;
                // Blends start from a frozen snapshot of the brain's own pose and field of view,
                // whereas the real brain blends from the outgoing camera's live state.
                _fromPosition = transform.position;
                _fromRotation = transform.rotation;
                _fromFieldOfView = output != null ? output.fieldOfView : 0f;
                _live = live;
            }
            var lens = live is CinemachineVirtualCamera vcam ? vcam.m_Lens : new LensSettings { FieldOfView = _fromFieldOfView };
            Vector3 position = live.transform.position;
            Quaternion rotation = live.transform.rotation * Quaternion.AngleAxis(lens.Dutch, Vector3.forward);
            float fieldOfView = lens.FieldOfView;
            if (_blendTime > 0f)
            {
                _blendElapsed += Time.deltaTime;
                float t = Mathf.Clamp01(_blendElapsed / _blendTime);
                t = t * t * (3f - 2f * t);
                position = Vector3.Lerp(_fromPosition, position, t);
                rotation = Quaternion.Lerp(_fromRotation, rotation, t);
                fieldOfView = Mathf.Lerp(_fromFieldOfView, fieldOfView, t);
                if (_blendElapsed >= _blendTime)
                {
                    _blendTime = 0f;
                }
            }
            transform.SetPositionAndRotation(position, rotation);
            if (output != null)
            {
                output.fieldOfView = fieldOfView;
            }
        }
    }
}
