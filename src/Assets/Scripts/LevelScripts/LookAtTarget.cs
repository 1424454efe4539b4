/*
 * Component that exposes a public target Transform and has no behaviour of its own.
 */
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
    public Transform target;
}
