/*
 * Passes when the node's character has the configured vanity item equipped, and fails when there
 * is no character. The character needs a customization component.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Condition", menuName = "ScriptableObjects/Conditions/FashionCondition")]
public class FashionCondition : ConditionObject
{
    public VanityItem vanityItem;

    public override bool CheckCondition(GameNode node)
    {
        MLPCharacter character = node.GetCharacter();
        if (!character)
        {
            return false;
        }

        MLPCustomization customization = character.GetComponent<MLPCustomization>();
        return customization.HasItemEquipped(vanityItem);
    }
}
