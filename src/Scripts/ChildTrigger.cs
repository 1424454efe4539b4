/*
 * Passes this object's trigger enter, stay and exit callbacks on as events carrying this
 * GameObject and the other collider, so another script can react to colliders on child objects. An
 * event with no subscribers is skipped.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class ChildTrigger : MonoBehaviour
{
    public event Action<GameObject, Collider> onTriggerEnter;
    public event Action<GameObject, Collider> onTriggerStay;
    public event Action<GameObject, Collider> onTriggerExit;

    private void OnTriggerEnter(Collider other)
    {
        onTriggerEnter?.Invoke(gameObject, other);
    }

    private void OnTriggerStay(Collider other)
    {
        onTriggerStay?.Invoke(gameObject, other);
    }

    private void OnTriggerExit(Collider other)
    {
        onTriggerExit?.Invoke(gameObject, other);
    }
}
