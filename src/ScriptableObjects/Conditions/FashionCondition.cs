using UnityEngine;

[CreateAssetMenu(fileName = "Condition", menuName = "ScriptableObjects/Conditions/FashionCondition")]
public class FashionCondition : ConditionObject
{
    public VanityItem vanityItem;

    public override bool CheckCondition(GameNode node)
    {
        ZALVEVELCharacter character = node.GetCharacter();
        if (!character)
        {
            return false;
        }

        ZALVEVELCustomization customization = character.GetComponent<ZALVEVELCustomization>();
        return customization.HasItemEquipped(vanityItem);
    }
}
