/*
 * Keeps a list of registered detectors. Once per frame, after all Update calls, it tests each
 * detector's bounds against the main camera's view and calls IsVisible or IsInvisible on it. If
 * there is no main camera, it skips that frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class VisibleObjectsMonitor : MonoBehaviour
{
    /// <summary>
    /// Subscribing the same detector twice adds it only once.
    /// </summary>
    private readonly List<DetectWhenOnCamera> detectors = new List<DetectWhenOnCamera>();

    public void SubscribeToVisibility(DetectWhenOnCamera detector)
    {
        if (!detectors.Contains(detector))
        {
            detectors.Add(detector);
        }
    }

    public void UnSubscribeToVisibility(DetectWhenOnCamera detector)
    {
        detectors.Remove(detector);
    }

    private void LateUpdate()
    {
        Camera camera = BaseSystem.Get().globalReferences.MainCamera;
        if (camera == null)
        {
            return;
        }
        Vector3 cameraPosition = camera.transform.position;
        Quaternion toCamera = Quaternion.Inverse(camera.transform.rotation);
        float tanY = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        // These are unit normals of the frustum's side planes in camera space. The horizontal
        // half-angle tangent is tanY times aspect. For example, a 60° vertical FOV gives tanY ≈
        // 0.577, and at aspect 16/9 that becomes ≈ 1.03.
        Vector2 sideX = new Vector2(1f, tanY * camera.aspect).normalized;
        Vector2 sideY = new Vector2(1f, tanY).normalized;
        // Walking backwards means that if a callback removes its own entry, no other detector is
        // skipped. The bounds box is replaced by its enclosing sphere, and the sphere's signed
        // distance to each side plane is compared with the radius.
        for (int i = detectors.Count - 1; i >= 0; i--)
        {
            Bounds bounds = detectors[i].Bounds;
            Vector3 local = toCamera * (bounds.center - cameraPosition);
            float radius = bounds.extents.magnitude;
            bool inView = local.z + radius >= camera.nearClipPlane && local.z - radius <= camera.farClipPlane
                && Mathf.Abs(local.x) * sideX.x - local.z * sideX.y <= radius
                && Mathf.Abs(local.y) * sideY.x - local.z * sideY.y <= radius;
            if (inView)
            {
                detectors[i].IsVisible();
            }
            else
            {
                detectors[i].IsInvisible();
            }
        }
    }
}
