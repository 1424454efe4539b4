// Stand-in for Cinemachine's CinemachineCore and ICinemachineCamera: the registry of enabled virtual cameras and active brains.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Brains and enabled virtual cameras are kept in lists, and re-adding an entry moves it to the
    /// end. Because TopCamera uses &gt;=, the latest camera among equal priorities wins.
    /// </summary>
    public interface ICinemachineCamera
    {
        GameObject VirtualCameraGameObject { get; }
    }

    public sealed class CinemachineCore
    {
        public static CinemachineCore Instance { get; } = new CinemachineCore();

        readonly List<CinemachineBrain> _brains = new List<CinemachineBrain>();
        readonly List<CinemachineVirtualCameraBase> _cameras = new List<CinemachineVirtualCameraBase>();

        public CinemachineBrain GetActiveBrain(int index)
        {
            return _brains[index];
        }

        internal void AddBrain(CinemachineBrain brain)
        {
            _brains.Remove(brain);
            _brains.Add(brain);
        }

        internal void RemoveBrain(CinemachineBrain brain)
        {
            _brains.Remove(brain);
        }

        internal void AddCamera(CinemachineVirtualCameraBase vcam)
        {
            _cameras.Remove(vcam);
            _cameras.Add(vcam);
        }

        internal void RemoveCamera(CinemachineVirtualCameraBase vcam)
        {
            _cameras.Remove(vcam);
        }

        internal CinemachineVirtualCameraBase TopCamera()
        {
            CinemachineVirtualCameraBase top = null;
            foreach (CinemachineVirtualCameraBase vcam in _cameras)
            {
                if (vcam.isActiveAndEnabled && (top == null || vcam.Priority >= top.Priority))
                {
                    top = vcam;
                }
            }
            return top;
        }
    }
}
