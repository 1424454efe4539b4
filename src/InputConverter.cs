/*
 * Turns a raw input axis into a world direction. The base converter returns the axis unchanged,
 * while the player converter maps it onto the main camera's horizontal forward and right.
 */
using Fenmetro;
using UnityEngine;

public class InputConverter : MonoBehaviour
{
    public virtual Vector3 Convert(Vector3 axis)
    {
        return axis;
    }
}

public class PlayerInputConverter : InputConverter
{
    public override Vector3 Convert(Vector3 axis)
    {
        Transform cameraTransform = BaseSystem.Get().globalReferences.MainCamera.transform;

        // Flattening both camera axes before normalizing keeps camera pitch from shortening or
        // tilting movement.
        Vector3 cameraForward = Vector3.ProjectOnPlane(cameraTransform.forward, Vector3.up);
        Vector3 cameraRight = Vector3.ProjectOnPlane(cameraTransform.right, Vector3.up);

        Vector3 cameraForwardNormalized = cameraForward.normalized;
        Vector3 cameraRightNormalized = cameraRight.normalized;

        return cameraForwardNormalized * axis.z + cameraRightNormalized * axis.x;
    }
}
