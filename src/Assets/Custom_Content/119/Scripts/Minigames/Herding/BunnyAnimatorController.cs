/*
 * Drives the bunny's Animator through parameter hashes computed once and connects animation events
 * to code via the remapper. The hole methods register a one-shot callback on the OnHole or OnAir
 * event before firing their trigger. That callback runs when the clip reaches the event and then
 * removes itself.
 */
using UnityEngine;
using UnityEngine.Events;

public class BunnyAnimatorController : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private AnimationEventRemapper eventRemapper;
    private static readonly int speedID = Animator.StringToHash("Speed");

    private static readonly int hideID = Animator.StringToHash("Hide");
    private static readonly int appearID = Animator.StringToHash("Appear");
    private static readonly int fallID = Animator.StringToHash("Fall");
    private static readonly int spookedID = Animator.StringToHash("Spooked");
    private const string onGetInHoleEventName = "OnHole";
    private const string onGetOutHoleEventName = "OnAir";

    public void UpdateMotion(float speedNormalized)
    {
        // The value is written as given; Bunny passes its velocity magnitude.
        animator.SetFloat(speedID, speedNormalized);
    }

    public void AddEventToAnimation(string eventName, UnityAction action, bool triggeredOnce = false)
    {
        // Null actions are skipped. Registrations made without triggeredOnce stay until they are
        // unregistered.
        if (action != null)
        {
            eventRemapper.RegisterEvent(eventName, action, triggeredOnce);
        }
    }

    public void JumpToHole(UnityAction onHole = null)
    {
        if (onHole != null)
        {
            eventRemapper.RegisterEvent(onGetInHoleEventName, onHole, triggeredOnce : true);
        }

        animator.SetTrigger(hideID);
    }

    public void ExitHole(UnityAction onAir = null)
    {
        if (onAir != null)
        {
            eventRemapper.RegisterEvent(onGetOutHoleEventName, onAir, triggeredOnce : true);
        }

        animator.SetTrigger(appearID);
    }

    public void Fall()
    {
        // Fall stays set as a bool until Land clears it, unlike the one-shot triggers.
        animator.SetBool(fallID, true);
    }

    public void Land()
    {
        animator.SetBool(fallID, false);
    }

    public void Spooked()
    {
        animator.SetTrigger(spookedID);
    }
}
