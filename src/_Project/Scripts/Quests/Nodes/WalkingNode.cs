/*
 * Switches the character to walking and finishes on the next Update; skipping still starts the
 * walk before the base skip.
 */
using UnityEngine;

public class WalkingNode : GameNode
{
    private void OnEnable()
    {
        Walk();
    }

    private void Update()
    {
        onStepDone(this);
    }

    private void Walk()
    {
        GetCharacter().bodyController.states.Walk();
    }

    public override void Skip(System.Action skipDone)
    {
        Walk();
        base.Skip(skipDone);
    }
}
