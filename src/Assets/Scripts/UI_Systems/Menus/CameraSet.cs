/*
 * Keeps a static reference to the latest awakened CameraSet. It assigns its UI orthographic camera
 * to any canvas passed in.
 */
using UnityEngine;

public class CameraSet : MonoBehaviour
{
    public static CameraSet instance;

    public Camera UIOrthographicCamera;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        // The reference is cleared only if this object is the registered one, so a newer CameraSet
        // is not unset.
        if (instance == this)
        {
            instance = null;
        }
    }

    public void SetCanvasCamera(Canvas canvas)
    {
        canvas.worldCamera = UIOrthographicCamera;
    }
}
