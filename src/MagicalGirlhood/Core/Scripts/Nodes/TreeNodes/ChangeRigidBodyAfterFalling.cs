/*
 * Sets the body's isKinematic to the configured value once the linked FallingObject finishes its
 * final landing, subscribing only while enabled.
 */
using UnityEngine;

public class ChangeRigidBodyAfterFalling : MonoBehaviour
{
    public FallingObject fallingObject;
    public Rigidbody body;
    public bool isKinematic;

    private void OnEnable()
    {
        fallingObject.onFinishFalling += ActivateObjects;
    }

    private void OnDisable()
    {
        fallingObject.onFinishFalling -= ActivateObjects;
    }

    private void ActivateObjects()
    {
        body.isKinematic = isKinematic;
    }
}
