/*
 * On enable, sets the framing transposer's normalized screen X and Y on the active Cinemachine
 * camera, then completes from Update.
 */
using Cinemachine;
using UnityEngine;

public class ChangeScreenXNode : GameNode
{
    public float xValue = 0.5f;
    public float yValue = 0.5f;

    /// <summary>
    /// Requires brain 0 to have an active virtual camera that is a CinemachineVirtualCamera with a
    /// framing transposer; a value of 0.5 keeps the target centred.
    /// </summary>
    private void OnEnable()
    {
        var cinemachineBrain = CinemachineCore.Instance.GetActiveBrain(0);
        var virtualCam = cinemachineBrain.ActiveVirtualCamera.VirtualCameraGameObject;
        var cinemachineVirtualCamera = virtualCam.GetComponent<CinemachineVirtualCamera>();
        var framingTransposer = cinemachineVirtualCamera.GetCinemachineComponent<CinemachineFramingTransposer>();

        framingTransposer.m_ScreenX = xValue;
        framingTransposer.m_ScreenY = yValue;
    }

    private void Update()
    {
       onStepDone.Invoke(this); 
    }
}
