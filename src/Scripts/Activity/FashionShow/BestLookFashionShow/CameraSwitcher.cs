/*
 * Each space key press hides the current child virtual camera and shows the next one, drawn from
 * all children found at Start, including inactive ones.
 */
using Cinemachine;
using Fenmetro;
using UnityEngine;
using UnityEngine.InputSystem;

public class CameraSwitcher : MonoBehaviour
{
    CinemachineVirtualCamera[] cameras;
    int index;

    void Start()
    {
        cameras = GetComponentsInChildren<CinemachineVirtualCamera>(true);
    }

    void Update()
    {
        // Keyboard.current is null when no keyboard is present.
        if (null != Keyboard.current && Keyboard.current.spaceKey.wasPressedThisFrame)
        {
            cameras[index].gameObject.SetActive(false);
            index = Math3d.Mod(index + 1, cameras.Length);
            cameras[index].gameObject.SetActive(true);
        }
    }
}
