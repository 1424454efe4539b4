/*
 * Puts the character into its wait state, starts the quest celebration animation, and reports the
 * step done on the first Update after enabling.
 */
using UnityEngine;

public class CelebratingNode : GameNode
{
    private void OnEnable()
    {
        MLPCharacter character = GetCharacter();
        character.bodyController.states.Wait();
        Animator animator = character.bodyController.characterModel.animator;
        animator.SetBool("QuestCelebrating", true);
        animator.SetTrigger("QuestCelebration");
    }

    private void Update()
    {
        onStepDone(this);
    }
}
