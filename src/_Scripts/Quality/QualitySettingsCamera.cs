/*
 * Holds a URP camera data field; Start is empty.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class QualitySettingsCamera : MonoBehaviour
{
    UniversalAdditionalCameraData camURP;

    void Start()
    {
    }
}
