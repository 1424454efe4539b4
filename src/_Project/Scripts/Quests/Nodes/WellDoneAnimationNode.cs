/*
 * Turns the character toward the main camera and triggers a Dance animation after repositioning,
 * while reporting the step done straight away.
 */
using Fenmetro;
using UnityEngine;

public class WellDoneAnimationNode : GameNode
{
    private void OnEnable()
    {
        MLPCharacter character = GetCharacter();

        // The camera offset is flattened to XZ and projected against the character's up, so the
        // facing ignores height.
        Vector3 lookDir = Vector3.ProjectOnPlane(
            (Vector3)(BaseSystem.Get().globalReferences.MainCamera.transform.position - character.transform.position).XZ(),
            character.transform.up).normalized;

        Vector3 pos = character.transform.position;
        Quaternion rot = Quaternion.LookRotation(lookDir, character.transform.up);

        transform.SetPositionAndRotation(pos, rot);

        // The dance is started from Reposition's callback, not here.
        character.bodyController.states.Reposition(transform, () =>
            {
                CallAnimation();
            });

        onStepDone(this);
    }

    private void CallAnimation()
    {
        MLPCharacter character = GetCharacter();
        character.bodyController.states.Wait(() => { });
        character.bodyController.characterModel.animator.SetTrigger("Dance");
    }
}
