/*
 * A trigger zone that changes a character's speed while they stand in it. On entry, a trigger
 * collider carrying an MLPCharacter gets speedMultiplier applied to its walking state. Leaving the
 * zone or disabling it resets the multiplier to 1.
 */
using UnityEngine;

public class BunnyMud : MonoBehaviour
{
    [SerializeField] private MLPCharacter sunny;
    [SerializeField] private float speedMultiplier;
    private void OnTriggerEnter(Collider other)
    {
        if (other.isTrigger)
        {
            var newSunny = other.GetComponent<MLPCharacter>();
            if (newSunny != null)
            {
                this.sunny = newSunny;
                (newSunny.bodyController.states as Character.HerdingBunniesStates).walking.ApplySpeedMultiplier(speedMultiplier);
                // Current velocity is scaled too, so 0.5 halves it at once on entry. Exit resets
                // only the multiplier, not velocity.
                newSunny.bodyController.body.velocity = newSunny.bodyController.body.velocity * speedMultiplier;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var newSunny = other.GetComponent<MLPCharacter>();
        if(newSunny != null && other.isTrigger)
        {
            (newSunny.bodyController.states as Character.HerdingBunniesStates).walking.ApplySpeedMultiplier(1);
            sunny = null;
        }
    }

    private void OnDisable()
    {
        // sunny is cleared on exit, so this reset happens only if the zone is disabled while a
        // character is inside.
        if (sunny != null)
        {
            (sunny.bodyController.states as Character.HerdingBunniesStates).walking.ApplySpeedMultiplier(1);
        }
    }
}
