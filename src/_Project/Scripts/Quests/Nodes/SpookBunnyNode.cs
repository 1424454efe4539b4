/*
 * Tells the configured bunny to be spooked by the player character's transform, then finishes
 * immediately.
 */
using UnityEngine;

public class SpookBunnyNode : GameNode
{
    public WildBunny bunny;

    private void OnEnable()
    {
        MLPCharacter character = GetCharacter();
        bunny.SpookBunny?.Invoke(character.transform);

        // succesfully passed
        onStepDone(this);
    }
}
