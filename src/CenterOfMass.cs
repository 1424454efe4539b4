/*
 * On Awake, moves the assigned body's center of mass to this transform's local position.
 */
using UnityEngine;

public class CenterOfMass : MonoBehaviour
{
    public Rigidbody body;
    
    void Awake()
    {
        body.centerOfMass = transform.localPosition;
    }
}
