/*
 * Holds only a reference to an Animator and has no behaviour of its own.
 */
using UnityEngine;

public class AnimationEventCallbacks : MonoBehaviour
{
    public Animator animator;
}
