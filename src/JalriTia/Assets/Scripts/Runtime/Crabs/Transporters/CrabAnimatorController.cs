/*
 * Wraps the crab's Animator: four parameter names are hashed once into static IDs, and callers
 * push a normalized speed and the follow, dig-in and dig-out triggers through them. Named
 * animation event callbacks are handed on to an AnimationEventRemapper.
 */
using UnityEngine;
using UnityEngine.Events;

public class CrabAnimatorController : MonoBehaviour
{
    [SerializeField] Animator animator;
    [SerializeField] AnimationEventRemapper eventRemapper;
    /// <summary>
    /// Hashing once here saves a string lookup on every SetFloat and SetTrigger call.
    /// </summary>
    static readonly int speedID = Animator.StringToHash("Speed");
    static readonly int followID = Animator.StringToHash("Follow");
    static readonly int digInID = Animator.StringToHash("DigIn");
    static readonly int digOutID = Animator.StringToHash("DigOut");

    /// <summary>
    /// Updates the speed parameter of the animator.
    /// </summary>
    /// <param name="speedNormalized">Speed of the agent or rigidbody.</param>
    public void UpdateMotion(float speedNormalized)
    {
        animator.SetFloat(speedID, speedNormalized);
    }

    public void AddEventToAnimation(string eventName, UnityAction action, bool triggeredOnce = false)
    {
        // A null action is dropped, so the remapper only ever receives real callbacks.
        if (action != null)
        { 
            eventRemapper.RegisterEvent(eventName, action, triggeredOnce);
        }
    }

    public void FollowSignal()
    {
        animator.SetTrigger(followID);
    }

    public void DigIn()
    {
        animator.SetTrigger(digInID);
    }

    public void DigOut()
    {
        animator.SetTrigger(digOutID);
    }
}
