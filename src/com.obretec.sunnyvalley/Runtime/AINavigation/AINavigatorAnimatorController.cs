/*
 * Fires the Fly, Idle and Hide animator triggers by IDs hashed once into static fields, and
 * forwards animation-event callbacks to an AnimationEventRemapper along with the triggeredOnce
 * flag.
 */
using UnityEngine;
using UnityEngine.Events;

public class AINavigatorAnimatorController : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] AnimationEventRemapper eventRemapper;

    private static readonly int flyID = Animator.StringToHash("Fly");
    private static readonly int idleID = Animator.StringToHash("Idle");
    private static readonly int hideID = Animator.StringToHash("Hide");

    public void AddEventToAnimation(string eventName, UnityAction action, bool triggeredOnce = false)
    {
        // A null action is dropped silently instead of being registered.
        if (action != null)
            eventRemapper.RegisterEvent(eventName, action, triggeredOnce);
    }

    public void Fly()
    {
        animator.SetTrigger(flyID);
    }

    public void Idle()
    {
        animator.SetTrigger(idleID);
    }

    public void Hide()
    {
        animator.SetTrigger(hideID);
    }
}
