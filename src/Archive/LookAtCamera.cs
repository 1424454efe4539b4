/*
 * After every frame's movement, turns this object so it faces the same way as the camera and
 * shares its up direction. If no camera is assigned, it falls back to the main camera from
 * BaseSystem's global references.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    [SerializeField]
    private Camera lookAtCamera;

    private void Start()
    {
        if (lookAtCamera == null)
        {
            lookAtCamera = BaseSystem.Get().globalReferences.MainCamera;
        }
    }
    void LateUpdate()
    {
        transform.LookAt(transform.position + lookAtCamera.transform.rotation * Vector3.back,
            lookAtCamera.transform.rotation * Vector3.up);
    }
}
