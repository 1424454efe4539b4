/*
 * Looks up a MagicBitsReward_2 resource by rewardName on enable. Once that resource reports
 * finished, Update turns off the character's celebrating animation and reports done.
 */
using UnityEngine;

public class RewardNode_2 : GameNode
{
    public string rewardName = "Reward";

    private MagicBitsReward_2 magicBitsReward_2;

    void OnEnable()
    {
        magicBitsReward_2 = GetResource<MagicBitsReward_2>(rewardName);
    }

    void Update()
    {
        if (magicBitsReward_2.finished)
        {
            MLPCharacter character = GetCharacter();
            character.bodyController.characterModel.animator.SetBool("QuestCelebrating", false);
            onStepDone(this);
        }
    }
}
